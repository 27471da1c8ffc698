using System;
using System.IO;
using System.Linq;
using System.Threading;

using ANT_Managed_Library;

namespace Ixtezo.Components.SycleLib.Pairing
{
    /// <summary>
    /// One kind of ANT+ sensor the Pair dialog looks for, on two channels of the stick. The scan
    /// channel searches for any device of the kind (wildcard channel ID); its first data makes it
    /// ask the stick for the found device's ID, which comes back through the device response, and
    /// OpenRequestChannel then opens the request channel to exactly that device. Its data pages are
    /// decoded into SensorData. In simulation the pages come from a test data file instead.
    /// </summary>
    public abstract class DeviceScanDetails
    {
        public class SensorDataEventArgs : EventArgs
        {
            public SensorDataEventArgs(double sensorData1, double sensorData2)
            {
                SensorData1 = sensorData1;
                SensorData2 = sensorData2;
            }

            public double SensorData1 { get; private set; }
            public double SensorData2 { get; private set; }
        }

        /// <summary>
        /// The network whose key PairDevices sets, and the ANT+ frequency, 2457 MHz.
        /// </summary>
        private const byte mNetworkNumber = 0;
        private const byte mRadioFrequency = 57;
        private const uint mResponseWaitTime = 500;

        private readonly ANT_Device mDevice;
        private readonly byte mRequestChannelNumber;
        private readonly byte mDeviceType;
        private readonly ushort mPeriod;
        private readonly string mTestDataFile;
        private readonly object mLock = new object();

        private ANT_Channel mScanChannel;
        private ANT_Channel mRequestChannel;
        private bool mIdRequested;
        private bool mFound;
        private byte[] mPreviousPage;
        private ManualResetEvent mStopTestData;

        public event EventHandler<EventArgs> SensorFound;
        public event EventHandler<SensorDataEventArgs> SensorData;

        public byte ScanChannelNumber { get; private set; }
        public ushort DeviceNumber { get; private set; }
        public byte TransmissionType { get; private set; }

        /// <param name="deviceType">ANT+ device type of the kind</param>
        /// <param name="period">its channel period, in 1/32768 s</param>
        protected DeviceScanDetails(ANT_Device device, byte scanChannelNumber, byte requestChannelNumber, byte deviceType, ushort period)
        {
            mDevice = device;
            ScanChannelNumber = scanChannelNumber;
            mRequestChannelNumber = requestChannelNumber;
            mDeviceType = deviceType;
            mPeriod = period;
        }

        /// <summary>
        /// Simulation: the sensor is read from testDataFile, in the program's folder.
        /// </summary>
        protected DeviceScanDetails(string testDataFile, ushort period)
        {
            mTestDataFile = testDataFile;
            mPeriod = period;
        }

        /// <summary>
        /// Decodes a data page into the live values; previous is the page before it (null for the
        /// first). Null when the page brings nothing new.
        /// </summary>
        protected abstract SensorDataEventArgs Decode(byte[] previous, byte[] page);

        public void BeginScan()
        {
            lock (mLock)
            {
                mScanChannel = OpenChannel(ScanChannelNumber, 0, 0, OnScanChannelResponse);
            }
        }

        public void OpenRequestChannel(ushort deviceNumber, byte transmissionType)
        {
            lock (mLock)
            {
                if (mScanChannel != null)
                {
                    CloseChannel(ref mScanChannel, OnScanChannelResponse);
                    DeviceNumber = deviceNumber;
                    TransmissionType = transmissionType;
                    mRequestChannel = OpenChannel(mRequestChannelNumber, deviceNumber, transmissionType, OnRequestChannelResponse);
                }
            }
        }

        public void Close()
        {
            lock (mLock)
            {
                if (mStopTestData != null)
                {
                    mStopTestData.Set();
                }
                CloseChannel(ref mScanChannel, OnScanChannelResponse);
                CloseChannel(ref mRequestChannel, OnRequestChannelResponse);
            }
        }

        /// <summary>
        /// Simulation: replays the test data file at the channel period until Close, from the start
        /// again at its end. Its first line holds the device number and transmission type, each
        /// further line one data page as 8 hexadecimal bytes; lines starting with # are comments.
        /// </summary>
        public void ProcessTestData()
        {
            string[] lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mTestDataFile))
                .Where(line => line.Trim().Length > 0 && !line.StartsWith("#")).ToArray();
            string[] id = lines[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            DeviceNumber = ushort.Parse(id[0]);
            TransmissionType = byte.Parse(id[1]);
            byte[][] pages = lines.Skip(1)
                .Select(line => line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(b => Convert.ToByte(b, 16)).ToArray())
                .ToArray();

            mStopTestData = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
                {
                    for (int i = 0; !mStopTestData.WaitOne(mPeriod * 1000 / 32768); i = (i + 1) % pages.Length)
                    {
                        if (i == 0)
                        {
                            mPreviousPage = null;
                        }
                        OnPage(pages[i]);
                    }
                });
            thread.Name = "TestDataThread";
            thread.IsBackground = true;
            thread.Start();
        }

        private ANT_Channel OpenChannel(byte channelNumber, ushort deviceNumber, byte transmissionType, ANT_Channel.dChannelResponseHandler handler)
        {
            ANT_Channel channel = mDevice.getChannel(channelNumber);
            channel.channelResponse += handler;
            channel.assignChannel(ANT_ReferenceLibrary.ChannelType.BASE_Slave_Receive_0x00, mNetworkNumber, mResponseWaitTime);
            channel.setChannelID(deviceNumber, false, mDeviceType, transmissionType, mResponseWaitTime);
            channel.setChannelPeriod(mPeriod, mResponseWaitTime);
            channel.setChannelFreq(mRadioFrequency, mResponseWaitTime);
            channel.openChannel(mResponseWaitTime);
            return channel;
        }

        private static void CloseChannel(ref ANT_Channel channel, ANT_Channel.dChannelResponseHandler handler)
        {
            if (channel != null)
            {
                channel.channelResponse -= handler;
                channel.closeChannel(mResponseWaitTime);
                channel = null;
            }
        }

        private void OnScanChannelResponse(ANT_Response response)
        {
            if (IsData(response) && !mIdRequested)
            {
                mIdRequested = true;
                mDevice.requestMessage(ScanChannelNumber, ANT_ReferenceLibrary.RequestMessageID.CHANNEL_ID_0x51);
            }
        }

        private void OnRequestChannelResponse(ANT_Response response)
        {
            if (IsData(response))
            {
                OnPage(response.messageContents.Skip(1).Take(8).ToArray());
            }
        }

        private static bool IsData(ANT_Response response)
        {
            return response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E
                || response.responseID == (byte)ANT_ReferenceLibrary.ANTMessageID.ACKNOWLEDGED_DATA_0x4F;
        }

        private void OnPage(byte[] page)
        {
            if (!mFound)
            {
                mFound = true;
                SensorFound?.Invoke(this, EventArgs.Empty);
            }
            SensorDataEventArgs data = Decode(mPreviousPage, page);
            mPreviousPage = page;
            if (data != null)
            {
                SensorData?.Invoke(this, data);
            }
        }
    }
}
