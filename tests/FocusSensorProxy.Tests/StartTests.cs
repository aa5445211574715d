/*
 * Checks what starting, connecting, shutting down and choosing the driver do. Host.Start calls
 * Start without Initialize, so the component has registered its variables and services but is not
 * connected. Initialize connects through a driver made from a class name: the given name in real
 * mode, or the simulated class when SimulateMode is 1. A class that cannot be made, or a stage
 * that cannot report, leaves the module FAILED with a numbered error code.
 */
using System;
using Cimetrix.CimControlFramework.FactoryAutomation;
using TALTALOR.Common.BaseComponents;
using TALTALOR.Peripheral.Settles.AutoFocus.FLS;
using TALTALOR.PeripheralProxy;
using Xunit;

namespace FocusSensorProxy.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Fifteen sensor services; together with Initialize, ConnectServer and DisconnectServer
        /// they make the eighteen that the next test names.
        /// </summary>
        private static readonly string[] SensorServices =
        {
            "MeasurementResult", "SetCommunicationStatus", "GetStatus", "SetStatus",
            "GetBackgroundRemovingLevelBeforeAddition", "SetBackgroundRemovingLevelBeforeAddition",
            "GetEdgeThreshold", "SetEdgeThreshold", "GetMeasuringObject", "SetMeasuringObject",
            "GetOffsetAtZeroReset", "SetOffsetAtZeroReset", "OperateCommand", "SetSmoothingLevel", "GetSmoothingLevel",
        };

        [Fact]
        public void StartRegistersTheVariablesAndEighteenServicesAndRefusesSensorRequestsBeforeConnect()
        {
            Host.Start();

            Assert.Equal(-1.0, Host.Value("MetroUnitAMeasureResult"));
            Assert.Equal(-1.0, Host.Value("MetroUnitBMeasureResult"));
            Assert.Equal(false, Host.Value("IsConnected"));
            Assert.Equal(0, Host.Value("SimulateMode"));
            Assert.Equal("SurfaceOfOxidePolySi", Host.Value("MEASURINGOBJECT"));
            Assert.Equal("Off", Host.Value("STATUS"));
            foreach (string name in new[] { "EdgeThreshold", "BackgroundRemovingLevel", "SmoothingLevel", "Offset" })
            {
                Assert.Equal(0, Host.Value(name));
            }

            foreach (string service in SensorServices)
            {
                // Every parameter any of these services reads goes in one request, so a Nak can
                // only come from the missing connection and not from a missing parameter.
                Response response = Host.Post(service, "MachineNo", (byte)1, "EdgeThreshold", 1, "BackgroundRemovingLevel", 1,
                    "MeasuringObject", 0, "Offset", 1, "Status", 1, "SmoothingLevel", 1, "OperateCommand", 1, "status", true);
                // A null response means that no handler is registered under that name, or that the
                // handler posted nothing.
                Assert.True(response != null, service + " has no handler");
                Assert.Equal(ResponseCode.Nak, response.Code);
                Assert.Contains("not connected", response.ErrorCode);
            }
            // DisconnectServer answers Ack even when nothing is connected.
            Assert.Equal(ResponseCode.Ack, Host.Post("DisconnectServer").Code);
            Assert.Equal(ResponseCode.Ack, Host.Post("ConnectServer").Code);
            Assert.Equal(ResponseCode.Ack, Host.Post("Initialize").Code);
        }

        [Fact]
        public void InitializeConnectsThroughTheDriverOfTheCurrentModeAndIsReady()
        {
            // SimulateMode starts at 0, so Initialize makes the real FLS class named here.
            var proxy = Host.Start(Host.FlsClass);

            Assert.Equal(ResponseCode.Ack, Host.Post("Initialize").Code);

            Assert.Equal(true, Host.Value("IsConnected"));
            Assert.Equal(CustomModuleState.Ready, proxy.mModuleState);
            Assert.IsType<FocusSensorDriver>(proxy.Driver);
        }

        [Fact]
        public void ConnectServerAndDisconnectServerTurnIsConnectedOnAndOff()
        {
            Host.Start();

            Assert.Equal(ResponseCode.Ack, Host.Post("ConnectServer").Code);
            Assert.Equal(true, Host.Value("IsConnected"));
            Assert.Equal(ResponseCode.Ack, Host.Post("DisconnectServer").Code);
            Assert.Equal(false, Host.Value("IsConnected"));
            // Once disconnected, sensor requests are refused again.
            Assert.Equal(ResponseCode.Nak, Host.Post("GetStatus", "MachineNo", (byte)1).Code);
        }

        [Fact]
        public void ShutdownDisconnectsAndLeavesTheModuleShutDown()
        {
            var proxy = Host.StartInitialized();

            Assert.False(proxy.Shutdown().WaitForCompletion().Failed);

            Assert.Equal(false, Host.Value("IsConnected"));
            Assert.Equal(CustomModuleState.SHUTDOWN, proxy.mModuleState);
        }

        [Fact]
        public void SwitchingSimulateModeMakesTheDriverAgainFromTheOtherClassName()
        {
            var proxy = Host.StartInitialized(Host.FlsClass);
            var real = proxy.Driver;

            Host.Set("SimulateMode", 1);
            // The simulated class is the fallback name passed to the proxy's constructor; reading
            // Driver twice returns one and the same instance.
            Assert.Equal(typeof(FocusSensorDriverSim), proxy.Driver.GetType());
            Assert.Same(proxy.Driver, proxy.Driver);

            Host.Set("SimulateMode", 0);
            Assert.IsType<FocusSensorDriver>(proxy.Driver);
            // Switching back makes a new real driver rather than reusing the first one.
            Assert.NotSame(real, proxy.Driver);
        }

        [Fact]
        public void ADriverClassThatCannotBeMadeFailsInitializeWith14008()
        {
            // The class name cannot be loaded, yet Start succeeds; the failure shows only when
            // Initialize tries to make the driver.
            var proxy = Host.Start("No.Such.Driver,NoSuchAssembly");

            Response response = Host.Post("Initialize");

            Assert.Equal(ResponseCode.Nak, response.Code);
            Assert.Equal("14008", response.ErrorCode);
            Assert.Equal(CustomModuleState.FAILED, proxy.mModuleState);
            Assert.Equal(false, Host.Value("IsConnected"));
        }
    }
}
