namespace Ixtezo.Components.SycleLib
{
    public static class Constants
    {
        /// <summary>
        /// Key of the ANT network the sensors use. The ANT+ key is licensed by its owner and not
        /// included: this is the public network key.
        /// </summary>
        public static readonly byte[] NetworkKey = new byte[8];
    }
}
