// Stand-in for ANT_Managed_Library (the ANT USB stick's managed library): the USB sticks found, as many
// as ANT_STANDIN_STICKS says (default 1).
using System;

namespace ANT_Managed_Library
{
    public static class ANT_Common
    {
        public static uint getNumDetectedUSBDevices()
        {
            string sticks = Environment.GetEnvironmentVariable("ANT_STANDIN_STICKS");
            return string.IsNullOrEmpty(sticks) ? 1 : uint.Parse(sticks);
        }
    }
}
