// Stand-in for ANT_Managed_Library (the ANT USB stick's managed library): one simulated ANT USB stick.
// Its radio thread runs the open channels against the sensors in range (Sensors.cs) and hands every
// message to the handlers in order, as the stick's receive thread would: replies to requestMessage and
// setNetworkKey through deviceResponse, channel data, responses and events through the channel's
// channelResponse. Commands never wait for their reply.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace ANT_Managed_Library
{
    public class ANT_Device : IDisposable
    {
        public delegate void dDeviceResponseHandler(ANT_Response response);
        public event dDeviceResponseHandler deviceResponse;

        private const byte mMaxChannels = 8;
        private const byte mMaxNetworks = 3;

        internal readonly object mLock = new object();
        internal readonly Sensors mSensors = new Sensors();
        private readonly bool[] mNetworkKeySet = new bool[mMaxNetworks];
        private readonly ANT_Channel[] mChannels = new ANT_Channel[mMaxChannels];
        private readonly Queue<KeyValuePair<ANT_Channel, ANT_Response>> mReceived = new Queue<KeyValuePair<ANT_Channel, ANT_Response>>();
        private readonly AutoResetEvent mWake = new AutoResetEvent(false);
        private readonly uint mSerialNumber;
        private volatile bool mDisposed;

        public ANT_Device(byte USBDeviceNum, uint baudRate)
        {
            if (USBDeviceNum >= ANT_Common.getNumDetectedUSBDevices())
            {
                throw new InvalidOperationException("ANT USB device " + USBDeviceNum + " not found");
            }
            mSerialNumber = 3870000u + USBDeviceNum;
            for (byte i = 0; i < mMaxChannels; i++)
            {
                mChannels[i] = new ANT_Channel(this, i);
            }
            Thread radio = new Thread(Run);
            radio.Name = "ANT_Device " + USBDeviceNum;
            radio.IsBackground = true;
            radio.Start();
        }

        public ANT_Channel getChannel(int num)
        {
            return mChannels[num];
        }

        public bool setNetworkKey(byte netNumber, byte[] networkKey, uint responseWaitTime)
        {
            bool ok = netNumber < mMaxNetworks && networkKey != null && networkKey.Length == 8;
            lock (mLock)
            {
                if (ok)
                {
                    mNetworkKeySet[netNumber] = true;
                }
                Receive(null, netNumber, ANT_ReferenceLibrary.ANTMessageID.RESPONSE_CHANNEL__0x40, netNumber,
                    (byte)ANT_ReferenceLibrary.ANTMessageID.NETWORK_KEY_0x46,
                    (byte)(ok ? ANT_ReferenceLibrary.ANTEventID.RESPONSE_NO_ERROR_0x00 : ANT_ReferenceLibrary.ANTEventID.CHANNEL_IN_WRONG_STATE_0x15));
            }
            return ok;
        }

        /// <summary>
        /// Asks the stick for a message; the reply comes through deviceResponse. CHANNEL_ID_0x51 gives the
        /// channel's ID, that of the device it found when it searched with wildcards.
        /// </summary>
        public void requestMessage(byte channelNum, ANT_ReferenceLibrary.RequestMessageID messageID)
        {
            lock (mLock)
            {
                switch (messageID)
                {
                case ANT_ReferenceLibrary.RequestMessageID.VERSION_0x3E:
                    Receive(null, 0, ANT_ReferenceLibrary.ANTMessageID.VERSION_0x3E, Encoding.ASCII.GetBytes("SIMUSB1.00\0"));
                    break;
                case ANT_ReferenceLibrary.RequestMessageID.CAPABILITIES_0x54:
                    Receive(null, 0, ANT_ReferenceLibrary.ANTMessageID.RESPONSE_CAPABILITIES_0x54, mMaxChannels, mMaxNetworks, 0, 0);
                    break;
                case ANT_ReferenceLibrary.RequestMessageID.SERIAL_NUMBER_0x61:
                    Receive(null, 0, ANT_ReferenceLibrary.ANTMessageID.RESPONSE_SERIAL_NUMBER_0x61, BitConverter.GetBytes(mSerialNumber));
                    break;
                case ANT_ReferenceLibrary.RequestMessageID.CHANNEL_ID_0x51:
                    Receive(null, channelNum, ANT_ReferenceLibrary.ANTMessageID.CHANNEL_ID_0x51, mChannels[channelNum].ChannelId());
                    break;
                }
            }
        }

        public static void shutdownDeviceInstance(ref ANT_Device deviceToShutdown)
        {
            if (deviceToShutdown != null)
            {
                deviceToShutdown.Dispose();
                deviceToShutdown = null;
            }
        }

        /// <summary>
        /// Closes the stick: its channels stop and no further message is handed on.
        /// </summary>
        public void Dispose()
        {
            mDisposed = true;
            mWake.Set();
        }

        internal bool NetworkKeySet(byte network)
        {
            return mNetworkKeySet[network];
        }

        /// <summary>
        /// Queues a message from the stick for the radio thread to hand on (to the channel, or to
        /// deviceResponse when channel is null). Called under mLock.
        /// </summary>
        internal void Receive(ANT_Channel channel, byte channelNumber, ANT_ReferenceLibrary.ANTMessageID id, params byte[] contents)
        {
            mReceived.Enqueue(new KeyValuePair<ANT_Channel, ANT_Response>(channel,
                new ANT_Response((object)channel ?? this, channelNumber, DateTime.Now, (byte)id, contents)));
            mWake.Set();
        }

        private void Run()
        {
            while (!mDisposed)
            {
                TimeSpan wait = TimeSpan.FromSeconds(1);
                lock (mLock)
                {
                    DateTime now = DateTime.Now;
                    foreach (ANT_Channel channel in mChannels)
                    {
                        TimeSpan next = channel.Tick(now);
                        if (next < wait)
                        {
                            wait = next;
                        }
                    }
                }
                while (!mDisposed)
                {
                    KeyValuePair<ANT_Channel, ANT_Response> message;
                    lock (mLock)
                    {
                        if (mReceived.Count == 0)
                        {
                            break;
                        }
                        message = mReceived.Dequeue();
                    }
                    // Handed on outside the lock: a handler may send commands or wait for its UI thread.
                    if (message.Key == null)
                    {
                        deviceResponse?.Invoke(message.Value);
                    }
                    else
                    {
                        message.Key.Raise(message.Value);
                    }
                }
                mWake.WaitOne(wait < TimeSpan.Zero ? TimeSpan.Zero : wait);
            }
        }
    }
}
