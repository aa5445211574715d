/*
 * Each test starts a proxy through Host, sets channel 1's offset to choose the reading the sensor
 * returns, and then checks the messages taken from Host and the proxy's stored data. Stream runs
 * one timed measurement window, and AssertNumberedPairs checks the order and numbering of the
 * messages it returns. Host and Global are static and shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cimetrix.CimControlFramework.FactoryAutomation;
using TALTALOR.Common.Base;
using TALTALOR.Common.Base.Messages;
using TALTALOR.Common.Equipment;
using Xunit;

namespace FocusSensorProxy.Tests
{
    public class StreamTests
    {
        /// <summary>
        /// Streams for about half a second, runs whileStreaming meanwhile, and takes the messages.
        /// </summary>
        private static List<BaseMessage> Stream(TALTALOR.PeripheralProxy.FocusSensorProxy proxy, Action whileStreaming = null)
        {
            Assert.False(proxy.SetMeasureFlag(true).WaitForCompletion().Failed);
            Assert.False(proxy.GetStressData().WaitForCompletion().Failed);
            if (whileStreaming != null)
            {
                whileStreaming();
            }
            Thread.Sleep(550);
            // The flag is cleared only after the sleep, and messages are taken afterwards, so
            // everything sent during the window is collected.
            Assert.False(proxy.SetMeasureFlag(false).WaitForCompletion().Failed);
            return Host.TakeMessages();
        }

        /// <summary>
        /// The messages come in pairs numbered 1..n: the point's result, then its alignment, one lower.
        /// </summary>
        private static void AssertNumberedPairs(List<BaseMessage> messages, string reading)
        {
            // The count must be even and at least four, so there are at least two pairs and no
            // unpaired result. For example, six messages give results with Sequence 1, 2, 3 and
            // alignments with PointSeq 0, 1, 2.
            Assert.True(messages.Count >= 4 && messages.Count % 2 == 0, "messages: " + messages.Count);
            for (int i = 0; i < messages.Count / 2; i++)
            {
                var result = Assert.IsType<SingleStressPointResultMessage>(messages[2 * i]);
                Assert.Equal(MessageType.DataCollection, result.ProcessType);
                Assert.Equal((i + 1).ToString(), result.StressResult["Sequence"]);
                Assert.Equal(reading, result.StressResult["FsResult"]);
                var align = Assert.IsType<SinglePointAlignmentCompleteMessage>(messages[2 * i + 1]);
                Assert.Equal(MessageType.PointAlignmentComplete, align.ProcessType);
                Assert.Equal(i.ToString(), align.PointSeq);
                Assert.True(align.MeasureSuccess);
            }
        }

        [Fact]
        public void TheDataBufferStoresReadingsBetweenStartAndStopAndSetMeasureModeReachesTheDriver()
        {
            var proxy = Host.StartInitialized();
            var sensor = Host.Sensor(proxy);
            // The offset becomes the reading, which is why every stored value is expected to equal
            // 4.0.
            sensor.GetChannel(1).Offset = 4;

            Assert.False(proxy.StartDataBuffer(1).WaitForCompletion().Failed);
            // This wait lets the buffer collect readings; at least two are required below.
            Thread.Sleep(350);
            Assert.False(proxy.GetDataBuffer(1).WaitForCompletion().Failed);
            Assert.False(proxy.StopDataBuffer(1).WaitForCompletion().Failed);
            List<double> stored = sensor.GetBufferedData(1);
            // Waiting after the stop and then comparing counts again shows that nothing is added
            // once the buffer is stopped.
            Thread.Sleep(250);

            Assert.True(stored.Count >= 2, "stored: " + stored.Count);
            Assert.All(stored, reading => Assert.Equal(4.0, reading));
            Assert.Equal(stored.Count, sensor.GetBufferedData(1).Count);
            // Channel 2 was never started, so its buffer is expected to be empty.
            Assert.Empty(sensor.GetBufferedData(2));

            // The assertions show the argument order: mode 3, filter 2, channel 4.
            Assert.False(proxy.SetMeasureMode(3, 2, 4).WaitForCompletion().Failed);
            Assert.Equal(2, sensor.GetChannel(4).Filter);
            Assert.Equal(3, sensor.GetChannel(4).Mode);
        }

        [Fact]
        public void PointModeSendsEveryReadingUntilTheFlagIsCleared()
        {
            var proxy = Host.StartInitialized();
            Host.Sensor(proxy).GetChannel(1).Offset = 7;
            Global.MetroUnitUseNow = MetroUnitType.MetroUnitA;

            var messages = Stream(proxy, () =>
            {
                Assert.Equal(ResponseCode.Ack, Host.Post("MeasurementResult").Code);
                // While the flag is set, the posted result reads -1; after the flag is cleared it
                // reads the offset, 7.
                Assert.Equal(-1.0, Host.Value("MetroUnitAMeasureResult"));
            });

            AssertNumberedPairs(messages, "7");
            // One stored point is kept per message pair.
            Assert.Equal(messages.Count / 2, proxy.mStressData.Count);
            Thread.Sleep(300);
            // After the flag is cleared and 300 ms pass, no further messages arrive.
            Assert.Empty(Host.TakeMessages());
            Assert.Equal(ResponseCode.Ack, Host.Post("MeasurementResult").Code);
            Assert.Equal(7.0, Host.Value("MetroUnitAMeasureResult"));
        }

        [Fact]
        public void LineModeKeepsTheFirstPointAndNumbersFromTheSecond()
        {
            var proxy = Host.StartInitialized();
            Host.Sensor(proxy).GetChannel(1).Offset = 8;
            proxy.mLineModeSecondProcess = true;

            var messages = Stream(proxy);

            AssertNumberedPairs(messages, "8");
            // In line mode's second process, the first point is stored without a message, so
            // stored data holds one more entry than there are pairs.
            Assert.Equal(messages.Count / 2 + 1, proxy.mStressData.Count);
        }

        [Fact]
        public void ReadingsOf2146AreDropped()
        {
            var proxy = Host.StartInitialized();
            Host.Sensor(proxy).GetChannel(1).Offset = 2146;

            // Readings equal to 2146 produce neither messages nor stored points.
            Assert.Empty(Stream(proxy));
            Assert.Empty(proxy.mStressData);
        }
    }
}
