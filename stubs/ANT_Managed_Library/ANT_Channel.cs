// Stand-in for ANT_Managed_Library (the ANT USB stick's managed library): one channel of the simulated
// stick, a slave (receive) channel. Opened, it searches for a sensor in range that matches its channel
// ID (0 = wildcard) on its frequency, on a network with a key set; found, it receives the sensor's
// broadcast page each channel period and sends it the data given to sendAcknowledgedData. When the
// sensor stops, it gets the events a real stick gives: RX fail, go to search, search timeout and closed.
using System;

namespace ANT_Managed_Library
{
    public class ANT_Channel
    {
        public delegate void dChannelResponseHandler(ANT_Response response);
        public event dChannelResponseHandler channelResponse;

        private static readonly TimeSpan mSearchTimeout = TimeSpan.FromSeconds(10);
        private const int mFailsBeforeSearch = 8;

        private readonly ANT_Device mDevice;
        private readonly byte mNumber;
        private bool mAssigned;
        private bool mOpen;
        private byte mNetwork;
        private ushort mDeviceNumber;
        private byte mDeviceType;
        private byte mTransmissionType;
        private ushort mPeriod = 8192;
        private byte mFrequency = 66;
        private Sensor mFound;
        private bool mTracking;
        private int mFails;
        private DateTime mSearchStart;
        private DateTime mNext;
        private byte[] mToSend;

        internal ANT_Channel(ANT_Device device, byte number)
        {
            mDevice = device;
            mNumber = number;
        }

        public bool assignChannel(ANT_ReferenceLibrary.ChannelType channelType, byte networkNumber, uint responseWaitTime)
        {
            lock (mDevice.mLock)
            {
                mAssigned = !mOpen;
                mNetwork = networkNumber;
                return Response(ANT_ReferenceLibrary.ANTMessageID.ASSIGN_CHANNEL_0x42, !mOpen);
            }
        }

        /// <summary>
        /// deviceNumber, deviceTypeID and transmissionTypeID 0 match any device.
        /// </summary>
        public bool setChannelID(ushort deviceNumber, bool pairingEnabled, byte deviceTypeID, byte transmissionTypeID, uint responseWaitTime)
        {
            lock (mDevice.mLock)
            {
                if (!mOpen)
                {
                    mDeviceNumber = deviceNumber;
                    mDeviceType = deviceTypeID;
                    mTransmissionType = transmissionTypeID;
                }
                return Response(ANT_ReferenceLibrary.ANTMessageID.CHANNEL_ID_0x51, !mOpen);
            }
        }

        /// <summary>
        /// messagePeriod in 1/32768 s.
        /// </summary>
        public bool setChannelPeriod(ushort messagePeriod, uint responseWaitTime)
        {
            lock (mDevice.mLock)
            {
                mPeriod = messagePeriod;
                return Response(ANT_ReferenceLibrary.ANTMessageID.CHANNEL_MESG_PERIOD_0x43, true);
            }
        }

        /// <summary>
        /// RFFreqOffset in MHz above 2400 (ANT+: 57).
        /// </summary>
        public bool setChannelFreq(byte RFFreqOffset, uint responseWaitTime)
        {
            lock (mDevice.mLock)
            {
                mFrequency = RFFreqOffset;
                return Response(ANT_ReferenceLibrary.ANTMessageID.CHANNEL_RADIO_FREQ_0x45, true);
            }
        }

        public bool openChannel(uint responseWaitTime)
        {
            lock (mDevice.mLock)
            {
                bool ok = mAssigned && !mOpen;
                if (ok)
                {
                    mOpen = true;
                    mFound = null;
                    mTracking = false;
                    mSearchStart = DateTime.Now;
                    mNext = mSearchStart + Period;
                }
                return Response(ANT_ReferenceLibrary.ANTMessageID.OPEN_CHANNEL_0x4B, ok);
            }
        }

        public bool closeChannel(uint responseWaitTime)
        {
            lock (mDevice.mLock)
            {
                bool ok = Response(ANT_ReferenceLibrary.ANTMessageID.CLOSE_CHANNEL_0x4C, mOpen);
                if (ok)
                {
                    Closed();
                }
                return ok;
            }
        }

        /// <summary>
        /// Sends 8 data bytes to the device found in the next channel period; the channel answers with the event
        /// EVENT_TRANSFER_TX_COMPLETED_0x05 once the device took the data, EVENT_TRANSFER_TX_FAILED_0x06 if no device
        /// is heard. Does not wait. False if the channel isn't open.
        /// </summary>
        public bool sendAcknowledgedData(byte[] data, uint ackWaitTime)
        {
            lock (mDevice.mLock)
            {
                if (mOpen)
                {
                    mToSend = (byte[])data.Clone();
                }
                return mOpen;
            }
        }

        private TimeSpan Period
        {
            get { return TimeSpan.FromSeconds(mPeriod / 32768.0); }
        }

        internal void Raise(ANT_Response response)
        {
            channelResponse?.Invoke(response);
        }

        /// <summary>
        /// The channel ID as the CHANNEL_ID_0x51 reply gives it: channel, device number (2 bytes, least
        /// significant first), device type, transmission type; those of the device found, if any.
        /// </summary>
        internal byte[] ChannelId()
        {
            ushort number = mFound == null ? mDeviceNumber : mFound.DeviceNumber;
            byte type = mFound == null ? mDeviceType : mFound.DeviceType;
            byte transmission = mFound == null ? mTransmissionType : mFound.TransmissionType;
            return new byte[] { mNumber, (byte)number, (byte)(number >> 8), type, transmission };
        }

        /// <summary>
        /// Runs the channel up to now (under the device's lock); returns the time until its next period.
        /// </summary>
        internal TimeSpan Tick(DateTime now)
        {
            if (!mOpen)
            {
                return TimeSpan.MaxValue;
            }
            if (now < mNext)
            {
                return mNext - now;
            }
            mNext = (now - mNext > Period) ? now + Period : mNext + Period;

            if (mTracking && mDevice.mSensors.InRange(mFound))
            {
                mFails = 0;
                Exchange();
            }
            else if (mTracking)
            {
                mTracking = ++mFails < mFailsBeforeSearch;
                Event(mTracking ? ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_0x02 : ANT_ReferenceLibrary.ANTEventID.EVENT_RX_FAIL_GO_TO_SEARCH_0x08);
                mSearchStart = now;
            }
            else
            {
                Sensor sensor = mFound ?? mDevice.mSensors.Find(mDeviceNumber, mDeviceType, mTransmissionType);
                if (sensor != null && mFrequency == Sensor.Frequency && mDevice.NetworkKeySet(mNetwork) && mDevice.mSensors.InRange(sensor))
                {
                    mFound = sensor;
                    mTracking = true;
                    mFails = 0;
                    Exchange();
                }
                else if (now - mSearchStart >= mSearchTimeout)
                {
                    Event(ANT_ReferenceLibrary.ANTEventID.EVENT_RX_SEARCH_TIMEOUT_0x01);
                    Closed();
                }
            }
            if (mToSend != null && !mTracking)
            {
                Event(ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_FAILED_0x06);
                mToSend = null;
            }
            return mOpen ? mNext - now : TimeSpan.MaxValue;
        }

        /// <summary>
        /// One channel period with the device found: its page comes in, the data to send goes out.
        /// </summary>
        private void Exchange()
        {
            byte[] message = new byte[9];
            message[0] = mNumber;
            Array.Copy(mFound.Page(mDevice.mSensors), 0, message, 1, 8);
            mDevice.Receive(this, mNumber, ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E, message);
            if (mToSend != null)
            {
                mFound.Take(mDevice.mSensors, mToSend);
                Event(ANT_ReferenceLibrary.ANTEventID.EVENT_TRANSFER_TX_COMPLETED_0x05);
                mToSend = null;
            }
        }

        private void Closed()
        {
            mOpen = false;
            mTracking = false;
            mFound = null;
            mToSend = null;
            Event(ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_CLOSED_0x07);
        }

        private bool Response(ANT_ReferenceLibrary.ANTMessageID command, bool ok)
        {
            mDevice.Receive(this, mNumber, ANT_ReferenceLibrary.ANTMessageID.RESPONSE_CHANNEL__0x40, mNumber, (byte)command,
                (byte)(ok ? ANT_ReferenceLibrary.ANTEventID.RESPONSE_NO_ERROR_0x00 : ANT_ReferenceLibrary.ANTEventID.CHANNEL_IN_WRONG_STATE_0x15));
            return ok;
        }

        private void Event(ANT_ReferenceLibrary.ANTEventID code)
        {
            mDevice.Receive(this, mNumber, ANT_ReferenceLibrary.ANTMessageID.RESPONSE_CHANNEL__0x40, mNumber, 1, (byte)code);
        }
    }
}
