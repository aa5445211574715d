/*
 * Checks the per-channel get and set services, which name their channel by MachineNo. A Set writes
 * into the simulated sensor's channel, and both Set and Get copy the channel's value into host
 * variables shared by all channels, then raise OperateCompleted carrying them. Because the
 * variables are shared, reading back channel 1 after setting channel 2 proves that a Get reloads
 * from the channel rather than echoing the last value. Each test starts and initializes a fresh
 * component.
 */
using System;
using Cimetrix.CimControlFramework.FactoryAutomation;
using TALTALOR.Common.Base;
using TALTALOR.Common.Equipment;
using Xunit;

namespace FocusSensorProxy.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The null check comes first so that a missing response fails with a clear message instead
        /// of a NullReferenceException; the error code becomes the failure text when the response
        /// is a Nak.
        /// </summary>
        private static void AssertAck(Response response)
        {
            Assert.NotNull(response);
            Assert.True(response.Code == ResponseCode.Ack, response.ErrorCode);
        }

        [Fact]
        public void SetMeasuringObjectReadsBackEdgeThresholdAndBackgroundLevelAndGetFollowsTheChannel()
        {
            var proxy = Host.StartInitialized();
            var channel = Host.Sensor(proxy).GetChannel(1);
            // These values are written straight into the channel, not by request, so seeing them
            // in the variables shows that SetMeasuringObject reads them back from the device.
            channel.EdgeThreshold = 7;
            channel.BackgroundRemovingLevel = 3;

            AssertAck(Host.Post("SetMeasuringObject", "MachineNo", (byte)1, "MeasuringObject", 2));

            Assert.Equal((MeasuringObject)2, channel.MeasuringObject);
            // The number is converted because the variable may hold an enum; MEASURINGOBJECT holds
            // the same value as text, which for 2 is "2".
            Assert.Equal(2, Convert.ToInt32(Host.Value("MeasuringObject")));
            Assert.Equal("2", Host.Value("MEASURINGOBJECT"));
            Assert.Equal(7, Host.Value("EdgeThreshold"));
            Assert.Equal(3, Host.Value("BackgroundRemovingLevel"));
            // One event carries all four variables, in this order.
            Assert.Equal(new[] { "MeasuringObject", "MEASURINGOBJECT", "EdgeThreshold", "BackgroundRemovingLevel" }, Host.TakeEventVariables());

            // Channel 2 was never set, so it gives its start value 0, shown as
            // SurfaceOfOxidePolySi; channel 1 still gives 2.
            AssertAck(Host.Post("GetMeasuringObject", "MachineNo", (byte)2));
            Assert.Equal(0, Convert.ToInt32(Host.Value("MeasuringObject")));
            Assert.Equal("SurfaceOfOxidePolySi", Host.Value("MEASURINGOBJECT"));
            AssertAck(Host.Post("GetMeasuringObject", "MachineNo", (byte)1));
            Assert.Equal(2, Convert.ToInt32(Host.Value("MeasuringObject")));
        }

        /// <summary>
        /// The service name is "Set" or "Get" plus the first column; the request parameter and the
        /// variable name can differ from it, as in the second and fourth rows.
        /// </summary>
        [Theory]
        [InlineData("EdgeThreshold", "EdgeThreshold", "EdgeThreshold")]
        [InlineData("BackgroundRemovingLevelBeforeAddition", "BackgroundRemovingLevel", "BackgroundRemovingLevel")]
        [InlineData("SmoothingLevel", "SmoothingLevel", "SmoothingLevel")]
        [InlineData("OffsetAtZeroReset", "Offset", "Offset")]
        public void SetAndGetKeepEachChannelsOwnSetting(string setting, string parameter, string variable)
        {
            Host.StartInitialized();

            AssertAck(Host.Post("Set" + setting, "MachineNo", (byte)1, parameter, 11));
            Assert.Equal(11, Host.Value(variable));
            AssertAck(Host.Post("Set" + setting, "MachineNo", (byte)2, parameter, 22));
            // The shared variable now holds channel 2's 22, so the Get for channel 1 below must
            // fetch 11 from the channel.
            Assert.Equal(22, Host.Value(variable));

            AssertAck(Host.Post("Get" + setting, "MachineNo", (byte)1));
            Assert.Equal(11, Host.Value(variable));
            AssertAck(Host.Post("Get" + setting, "MachineNo", (byte)2));
            Assert.Equal(22, Host.Value(variable));
            // Four requests give four events, each carrying only this setting's variable.
            Assert.Equal(new[] { variable, variable, variable, variable }, Host.TakeEventVariables());
        }

        [Fact]
        public void SetStatusAndGetStatusFollowTheChannel()
        {
            Host.StartInitialized();

            AssertAck(Host.Post("SetStatus", "MachineNo", (byte)1, "Status", (int)Status.On));
            // Status holds the enum value and STATUS holds its name as text; channel 2 was never
            // set, so it reads Off.
            Assert.Equal(Status.On, Host.Value("Status"));
            Assert.Equal("On", Host.Value("STATUS"));

            AssertAck(Host.Post("GetStatus", "MachineNo", (byte)2));
            Assert.Equal(Status.Off, Host.Value("Status"));
            Assert.Equal("Off", Host.Value("STATUS"));
            AssertAck(Host.Post("GetStatus", "MachineNo", (byte)1));
            Assert.Equal("On", Host.Value("STATUS"));

            AssertAck(Host.Post("SetStatus", "MachineNo", (byte)1, "Status", (int)Status.Off));
            Assert.Equal("Off", Host.Value("STATUS"));
        }

        [Fact]
        public void CommunicationStatusOnStopsMeasurementReadingAndOffTurnsItBackOn()
        {
            var proxy = Host.StartInitialized();
            Host.Sensor(proxy).GetChannel(1).Offset = 5;
            Global.MetroUnitUseNow = MetroUnitType.MetroUnitA;

            // With the status true, the request is still Ack but the variable keeps its start
            // value -1.0; with false, the measurement gives channel 1's offset, 5.
            AssertAck(Host.Post("SetCommunicationStatus", "status", true));
            AssertAck(Host.Post("MeasurementResult", "MachineNo", (byte)1));
            Assert.Equal(-1.0, Host.Value("MetroUnitAMeasureResult"));

            AssertAck(Host.Post("SetCommunicationStatus", "status", false));
            AssertAck(Host.Post("MeasurementResult", "MachineNo", (byte)1));
            Assert.Equal(5.0, Host.Value("MetroUnitAMeasureResult"));
        }

        [Fact]
        public void OperateCommandReachesTheDriverForTheChannelNamed()
        {
            var proxy = Host.StartInitialized();

            AssertAck(Host.Post("OperateCommand", "MachineNo", (byte)2, "OperateCommand", 3));

            Assert.Equal((OperateCommand)3, Host.Sensor(proxy).GetChannel(2).Command);
            // Channel 1 keeps its default command 0, so the command reached only the channel
            // named.
            Assert.Equal((OperateCommand)0, Host.Sensor(proxy).GetChannel(1).Command);
        }

        [Fact]
        public void MeasurementResultWithoutMachineNoFallsBackAndIsAck()
        {
            Host.StartInitialized();

            // A request without MachineNo is still answered with Ack.
            AssertAck(Host.Post("MeasurementResult"));
        }
    }
}
