// Stand-in for ANT_Managed_Library (the ANT USB stick's managed library): one message received from the
// stick. For channel messages messageContents[0] is the channel number, followed by the message's data.
using System;

namespace ANT_Managed_Library
{
    public class ANT_Response
    {
        public object sender;
        public byte antChannel;
        public DateTime timeReceived;
        public byte responseID;
        public byte[] messageContents;

        public ANT_Response(object sender, byte antChannel, DateTime timeReceived, byte responseID, byte[] messageContents)
        {
            this.sender = sender;
            this.antChannel = antChannel;
            this.timeReceived = timeReceived;
            this.responseID = responseID;
            this.messageContents = messageContents;
        }
    }
}
