// Stand-in for the FLS focus sensor device driver. The device is not available here: this driver
// opens nothing and answers as the simulated sensor does.
using TALTALOR.PeripheralProxy;

namespace TALTALOR.Peripheral.Settles.AutoFocus.FLS
{
    public class FocusSensorDriver : FocusSensorDriverSim
    {
    }
}
