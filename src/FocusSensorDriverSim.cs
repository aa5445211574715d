using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TALTALOR.Common.Equipment;

namespace TALTALOR.PeripheralProxy
{
    /// <summary>
    /// The simulated focus sensor. It opens nothing and keeps each channel's (machineNo's) settings
    /// in memory. A channel's reading is its zero-reset offset: the simulated surface stands at the
    /// zero point. While the data buffer stores ("AS", cleared by "AQ"), each reading that a sampling
    /// channel (TimerOperation 1, stopped by 0) takes once a sampling period is stored.
    /// </summary>
    public class FocusSensorDriverSim : FocusSensorDriverInterface
    {
        /// <summary>
        /// 板卡通道的设置。
        /// </summary>
        public class Channel
        {
            public MeasuringObject MeasuringObject;
            public int EdgeThreshold;
            public int BackgroundRemovingLevel;
            public int SmoothingLevel;
            public int Offset;
            public Status Status;
            public OperateCommand Command;
            public byte Filter;
            public byte Mode;
            public bool Sampling;
            public List<double> Buffer = new List<double>();
        }

        #region 变量定义
        /// <summary>
        /// The sampling period, 100 ms.
        /// </summary>
        private const int mSamplingPeriod = 100;
        private readonly object mLock = new object();
        private readonly Dictionary<byte, Channel> mChannels = new Dictionary<byte, Channel>();
        private readonly Timer mSamplingTimer;
        private bool mStoring;
        private byte mMeasureChannel = 1;
        #endregion

        public FocusSensorDriverSim()
        {
            mSamplingTimer = new Timer(Sample, null, mSamplingPeriod, mSamplingPeriod);
        }

        /// <summary>
        /// The settings of a channel, made with their defaults on first use.
        /// </summary>
        public Channel GetChannel(byte machineNo)
        {
            lock (mLock)
            {
                Channel channel;
                if (!mChannels.TryGetValue(machineNo, out channel))
                {
                    channel = new Channel();
                    mChannels.Add(machineNo, channel);
                }
                return channel;
            }
        }

        #region 操作操作
        public void ConnectServer(string connectStr) { }
        public void DisconnectServer() { }
        public MeasuringObject GetMeasuringObject(byte machineNo) { return GetChannel(machineNo).MeasuringObject; }
        public void SetMeasuringObject(MeasuringObject measuringObject, byte machineNo) { GetChannel(machineNo).MeasuringObject = measuringObject; }
        public int GetEdgeThreshold(byte machineNo) { return GetChannel(machineNo).EdgeThreshold; }
        public void SetEdgeThreshold(int value, byte machineNo) { GetChannel(machineNo).EdgeThreshold = value; }
        public int GetBackgroundRemovingLevelBeforeAddition(byte machineNo) { return GetChannel(machineNo).BackgroundRemovingLevel; }
        public void SetBackgroundRemovingLevelBeforeAddition(int value, byte machineNo) { GetChannel(machineNo).BackgroundRemovingLevel = value; }
        public int GetSmoothingLevel(byte machineNo) { return GetChannel(machineNo).SmoothingLevel; }
        public void SetSmoothingLevel(int value, byte machineNo) { GetChannel(machineNo).SmoothingLevel = value; }
        public int GetOffsetAtZeroReset(byte machineNo) { return GetChannel(machineNo).Offset; }
        public void SetOffsetAtZeroReset(int value, byte machineNo) { GetChannel(machineNo).Offset = value; }
        public Status GetStatus(byte machineNo) { return GetChannel(machineNo).Status; }
        public void SetStatus(Status status, byte machineNo) { GetChannel(machineNo).Status = status; }
        /// <summary>
        /// The simulated sensor has no communication line to switch.
        /// </summary>
        public void SetCommunicationStatus(Status status) { }
        public void OperateCommand(OperateCommand command, byte machineNo) { GetChannel(machineNo).Command = command; }
        public double MeasurementResult(byte machineNo) { return GetChannel(machineNo).Offset; }

        public void DataCollectionOperation(string command)
        {
            lock (mLock)
            {
                if (command == "AQ")
                {
                    foreach (Channel channel in mChannels.Values)
                    {
                        channel.Buffer.Clear();
                    }
                }
                else if (command == "AS")
                {
                    mStoring = true;
                }
            }
        }
        public void TimerOperation(int operation, byte machineNo)
        {
            GetChannel(machineNo).Sampling = operation == 1;
        }
        public List<double> GetBufferedData(byte machineNo)
        {
            lock (mLock)
            {
                return GetChannel(machineNo).Buffer.ToList();
            }
        }
        /// <summary>
        /// Prepares the measurement of a channel; GetStressData reads that channel.
        /// </summary>
        public void SetMeasureMode(byte machineNo, byte filter, byte mode)
        {
            Channel channel = GetChannel(machineNo);
            channel.Filter = filter;
            channel.Mode = mode;
            mMeasureChannel = machineNo;
        }
        /// <summary>
        /// Waits one sampling period and gives that period's reading.
        /// </summary>
        public List<double> GetStressData()
        {
            Thread.Sleep(mSamplingPeriod);
            return new List<double> { MeasurementResult(mMeasureChannel) };
        }
        #endregion

        private void Sample(object state)
        {
            lock (mLock)
            {
                if (!mStoring)
                {
                    return;
                }
                foreach (Channel channel in mChannels.Values.Where(c => c.Sampling))
                {
                    channel.Buffer.Add(channel.Offset);
                }
            }
        }
    }
}
