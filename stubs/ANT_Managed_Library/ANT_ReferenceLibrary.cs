// Stand-in for ANT_Managed_Library (the ANT USB stick's managed library): the reference enums, with the
// message ids, request ids, channel type and channel response/event codes of the ANT message protocol.
namespace ANT_Managed_Library
{
    public sealed class ANT_ReferenceLibrary
    {
        public enum ChannelType : byte
        {
            BASE_Slave_Receive_0x00 = 0x00,
        }

        public enum RequestMessageID : byte
        {
            VERSION_0x3E = 0x3E,
            CHANNEL_ID_0x51 = 0x51,
            CAPABILITIES_0x54 = 0x54,
            SERIAL_NUMBER_0x61 = 0x61,
        }

        public enum ANTMessageID : byte
        {
            VERSION_0x3E = 0x3E,
            RESPONSE_CHANNEL__0x40 = 0x40,
            ASSIGN_CHANNEL_0x42 = 0x42,
            CHANNEL_MESG_PERIOD_0x43 = 0x43,
            CHANNEL_RADIO_FREQ_0x45 = 0x45,
            NETWORK_KEY_0x46 = 0x46,
            OPEN_CHANNEL_0x4B = 0x4B,
            CLOSE_CHANNEL_0x4C = 0x4C,
            BROADCAST_DATA_0x4E = 0x4E,
            ACKNOWLEDGED_DATA_0x4F = 0x4F,
            CHANNEL_ID_0x51 = 0x51,
            RESPONSE_CAPABILITIES_0x54 = 0x54,
            RESPONSE_SERIAL_NUMBER_0x61 = 0x61,
        }

        /// <summary>
        /// Third byte of a RESPONSE_CHANNEL__0x40 message: the answer to a command (second byte = its
        /// message id) or a channel event (second byte = 1).
        /// </summary>
        public enum ANTEventID : byte
        {
            RESPONSE_NO_ERROR_0x00 = 0x00,
            EVENT_RX_SEARCH_TIMEOUT_0x01 = 0x01,
            EVENT_RX_FAIL_0x02 = 0x02,
            EVENT_TRANSFER_TX_COMPLETED_0x05 = 0x05,
            EVENT_TRANSFER_TX_FAILED_0x06 = 0x06,
            EVENT_CHANNEL_CLOSED_0x07 = 0x07,
            EVENT_RX_FAIL_GO_TO_SEARCH_0x08 = 0x08,
            CHANNEL_IN_WRONG_STATE_0x15 = 0x15,
        }
    }
}
