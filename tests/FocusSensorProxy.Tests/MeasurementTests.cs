/*
 * Checks that a measurement reads the channel of the unit chosen in Global.MetroUnitUseNow and
 * stores it in that unit's own variable and in mCurrentUnitMeasureResult. Host.Start sets
 * MetroUnitUseNow to 0 and drains queued messages and events, so each test picks its unit after
 * starting. A value of -1.0 is what both unit variables hold right after start, before any
 * measurement writes them.
 */
using Cimetrix.CimControlFramework.FactoryAutomation;
using TALTALOR.Common.Base;
using TALTALOR.Common.BaseComponents;
using TALTALOR.Common.Equipment;
using Xunit;

namespace FocusSensorProxy.Tests
{
    public class MeasurementTests
    {
        [Fact]
        public void EachUnitMeasuresOnItsOwnChannelIntoItsOwnVariable()
        {
            var proxy = Host.StartInitialized();
            // Distinct offsets show which channel was read: unit A gives 10 (channel 1) and unit B
            // gives 20 (channel 2), even though the request names MachineNo 5.
            Host.Sensor(proxy).GetChannel(1).Offset = 10;
            Host.Sensor(proxy).GetChannel(2).Offset = 20;

            Global.MetroUnitUseNow = MetroUnitType.MetroUnitA;
            Assert.Equal(ResponseCode.Ack, Host.Post("MeasurementResult", "MachineNo", (byte)5).Code);
            Assert.Equal(10.0, Host.Value("MetroUnitAMeasureResult"));
            Assert.Equal(-1.0, Host.Value("MetroUnitBMeasureResult"));
            Assert.Equal(10.0, proxy.mCurrentUnitMeasureResult);

            Global.MetroUnitUseNow = MetroUnitType.MetroUnitB;
            // Only the selected unit changed, and the field already reads B's stored -1.0, so it
            // follows the current unit rather than keeping the last measurement.
            Assert.Equal(-1.0, proxy.mCurrentUnitMeasureResult);
            // Called directly on the proxy, with no request; A's earlier 10.0 is kept.
            Assert.False(proxy.MeasurementResult().WaitForCompletion().Failed);
            Assert.Equal(10.0, Host.Value("MetroUnitAMeasureResult"));
            Assert.Equal(20.0, Host.Value("MetroUnitBMeasureResult"));
            Assert.Equal(20.0, proxy.mCurrentUnitMeasureResult);
        }

        [Fact]
        public void TheFlsSensorGivesTheStageXInRealModeAndZeroInSimulatorMode()
        {
            Host.StartInitialized(Host.FlsClass);
            Global.MetroUnitUseNow = MetroUnitType.MetroUnitA;
            Host.Stage.XPosition = 12.5;

            Assert.Equal(ResponseCode.Ack, Host.Post("MeasurementResult").Code);
            Assert.Equal(12.5, Host.Value("MetroUnitAMeasureResult"));

            // Setting this host variable swaps the driver to the simulated class, which answers
            // 0.0 here instead of the stage X.
            Host.Set("SimulateMode", 1);
            Assert.Equal(ResponseCode.Ack, Host.Post("MeasurementResult").Code);
            Assert.Equal(0.0, Host.Value("MetroUnitAMeasureResult"));
        }

        [Fact]
        public void WithNoUnitSelectedBothVariablesKeepTheirValuesAndTheEventIsRaised()
        {
            var proxy = Host.StartInitialized();
            Host.Sensor(proxy).GetChannel(1).Offset = 10;
            // Drains the events left by Initialize so the last assertion sees only this request's
            // event.
            Host.TakeEventVariables();

            Assert.Equal(ResponseCode.Ack, Host.Post("MeasurementResult").Code);

            Assert.Equal(-1.0, Host.Value("MetroUnitAMeasureResult"));
            Assert.Equal(-1.0, Host.Value("MetroUnitBMeasureResult"));
            Assert.Equal(0.0, proxy.mCurrentUnitMeasureResult);
            Assert.Equal(new[] { "MetroUnitAMeasureResult", "MetroUnitBMeasureResult" }, Host.TakeEventVariables());
        }

        [Fact]
        public void AStageThatCannotReportFailsWith14009AndLaterRequestsAreRefused()
        {
            // The stage is made but not started; Initialize still succeeds, and the measurement is
            // what fails.
            var proxy = Host.Start(Host.FlsClass, startStage: false);
            Assert.Equal(ResponseCode.Ack, Host.Post("Initialize").Code);
            Global.MetroUnitUseNow = MetroUnitType.MetroUnitA;

            Response response = Host.Post("MeasurementResult");

            Assert.Equal(ResponseCode.Nak, response.Code);
            Assert.Equal("14009", response.ErrorCode);
            Assert.Equal(CustomModuleState.FAILED, proxy.mModuleState);
            // Once FAILED, even an unrelated request is refused.
            Assert.Equal(ResponseCode.Nak, Host.Post("GetStatus", "MachineNo", (byte)1).Code);
        }
    }
}
