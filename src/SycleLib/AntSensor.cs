using System;
using System.Collections.Generic;
using System.Linq;

using ANT_Managed_Library;

namespace Ixtezo.Components.SycleLib
{
    /// <summary>
    /// A paired ANT+ device heard on its own channel of the stick. Its messages come from the
    /// channel or, in simulation, from a replayed ANT log (Handle); data pages are decoded by the
    /// device's class. Detected is raised when the device is heard after the channel opened or lost
    /// it, Dropped when the channel loses it (RX fail and back to search, search timeout, closed).
    /// Acknowledged data pages are sent one at a time: the next once the channel reports the last
    /// sent or failed.
    /// </summary>
    public abstract class AntSensor
    {
        private const byte mNetworkNumber = 0;
        private const byte mRadioFrequency = 57;
        private const uint mResponseWaitTime = 500;

        private readonly byte mDeviceType;
        private readonly ushort mPeriod;
        private readonly object mLock = new object();
        private readonly Queue<byte[]> mToSend = new Queue<byte[]>();

        private ANT_Channel mChannel;
        private bool mSending;
        private bool mDropped;
        private byte[] mPreviousPage;

        internal event EventHandler Detected;
        internal event EventHandler Dropped;

        internal byte ChannelNumber { get; private set; }

        /// <summary>
        /// True while the device is heard.
        /// </summary>
        internal bool Heard { get; private set; }

        /// <summary>
        /// True from Open until the channel is closed, by Close or because its search timed out.
        /// </summary>
        internal bool IsOpen { get; private set; }

        internal AntSensor(byte channelNumber, byte deviceType, ushort period)
        {
            ChannelNumber = channelNumber;
            mDeviceType = deviceType;
            mPeriod = period;
        }

        /// <summary>
        /// Decodes a data page; previous is the page before it on this channel (null for the first).
        /// </summary>
        protected abstract void Decode(byte[] previous, byte[] page);

        /// <summary>
        /// Opens the channel to the paired device on network 0 (whose key the caller set).
        /// </summary>
        internal void Open(ANT_Device device, ushort deviceNumber, byte transmissionType)
        {
            lock (mLock)
            {
                Heard = false;
                mDropped = false;
                mPreviousPage = null;
                mSending = false;
                mToSend.Clear();
                IsOpen = true;
                if (mChannel == null)
                {
                    mChannel = device.getChannel(ChannelNumber);
                    mChannel.channelResponse += OnChannelResponse;
                }
            }
            AntLogger logger = AntLogger.GetLogger();
            byte channel = ChannelNumber;
            logger.Sent(ANT_ReferenceLibrary.ANTMessageID.ASSIGN_CHANNEL_0x42, channel, (byte)ANT_ReferenceLibrary.ChannelType.BASE_Slave_Receive_0x00, mNetworkNumber);
            mChannel.assignChannel(ANT_ReferenceLibrary.ChannelType.BASE_Slave_Receive_0x00, mNetworkNumber, mResponseWaitTime);
            logger.Sent(ANT_ReferenceLibrary.ANTMessageID.CHANNEL_ID_0x51, channel, (byte)deviceNumber, (byte)(deviceNumber >> 8), mDeviceType, transmissionType);
            mChannel.setChannelID(deviceNumber, false, mDeviceType, transmissionType, mResponseWaitTime);
            logger.Sent(ANT_ReferenceLibrary.ANTMessageID.CHANNEL_MESG_PERIOD_0x43, channel, (byte)mPeriod, (byte)(mPeriod >> 8));
            mChannel.setChannelPeriod(mPeriod, mResponseWaitTime);
            logger.Sent(ANT_ReferenceLibrary.ANTMessageID.CHANNEL_RADIO_FREQ_0x45, channel, mRadioFrequency);
            mChannel.setChannelFreq(mRadioFrequency, mResponseWaitTime);
            logger.Sent(ANT_ReferenceLibrary.ANTMessageID.OPEN_CHANNEL_0x4B, channel);
            mChannel.openChannel(mResponseWaitTime);
        }

        /// <summary>
        /// Closes the channel, if it is open; a closed channel raises no Dropped.
        /// </summary>
        internal void Close()
        {
            ANT_Channel channel;
            lock (mLock)
            {
                channel = mChannel;
                mChannel = null;
                Heard = false;
                IsOpen = false;
            }
            if (channel != null)
            {
                channel.channelResponse -= OnChannelResponse;
                AntLogger.GetLogger().Sent(ANT_ReferenceLibrary.ANTMessageID.CLOSE_CHANNEL_0x4C, ChannelNumber);
                channel.closeChannel(mResponseWaitTime);
            }
        }

        /// <summary>
        /// Queues an acknowledged data page for the device. False if there is no open channel.
        /// </summary>
        internal bool Send(byte[] page)
        {
            lock (mLock)
            {
                if (mChannel == null || !IsOpen)
                {
                    return false;
                }
                mToSend.Enqueue(page);
                return mSending || SendNext();
            }
        }

        /// <summary>
        /// Sends the first queued page the channel takes (under mLock).
        /// </summary>
        private bool SendNext()
        {
            mSending = false;
            while (!mSending && mToSend.Count > 0)
            {
                byte[] page = mToSend.Dequeue();
                AntLogger.GetLogger().Sent(ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F, new[] { ChannelNumber }.Concat(page).ToArray());
                mSending = mChannel.sendAcknowledgedData(page, mResponseWaitTime);
            }
            return mSending;
        }

        private void OnChannelResponse(ANT_Response response)
        {
            AntLogger.GetLogger().Received(response, true);
            Handle(response);
        }

        /// <summary>
        /// One message of the channel: data pages, and the channel events that tell of a page sent
        /// or of the device lost.
        /// </summary>
        internal void Handle(ANT_Response response)
        {
            if (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E
                || response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F)
            {
                byte[] page = response.messageContents.Skip(1).Take(8).ToArray();
                byte[] previous;
                bool detected;
                lock (mLock)
                {
                    detected = !Heard;
                    Heard = true;
                    mDropped = false;
                    previous = mPreviousPage;
                    mPreviousPage = page;
                }
                if (detected)
                {
                    Detected?.Invoke(this, EventArgs.Empty);
                }
                Decode(previous, page);
            }
            else if (response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.RESPONSE_CHANNEL__0x40 && response.messageContents[1] == 1)
            {
                bool dropped = false;
                lock (mLock)
                {
                    switch ((ANT_ReferenceLibrary.ANTEventID)response.messageContents[2])
                    {
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_COMPLETED_0x05:
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_FAILED_0x06:
                        if (mChannel != null)
                        {
                            SendNext();
                        }
                        break;
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_CLOSED_0x07:
                        IsOpen = false;
                        goto case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_GO_TO_SEARCH_0x08;
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_SEARCH_TIMEOUT_0x01:
                    case ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_GO_TO_SEARCH_0x08:
                        dropped = !mDropped;
                        mDropped = true;
                        Heard = false;
                        break;
                    }
                }
                if (dropped)
                {
                    Dropped?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
