// Stand-in for the wafer stage, a device that is not available here. It keeps the X axis position
// that the host sets; AxisFeedBackPosition copies it into mXActualPosition.
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.Library;
using TALTALOR.Common.BaseComponents;
using TALTALOR.Common.Equipment;

namespace TALTALOR.Peripheral.Settles
{
    public class WaferStage : BaseWaferStage
    {
        public WaferStage(string name)
            : base(name)
        {
        }
        /// <summary>
        /// The X axis position, set by the host.
        /// </summary>
        public double XPosition { get; set; }

        protected override ICommandResult PerformAxisFeedBackPosition(Axis axis)
        {
            ServiceLocator<IDataClientService, DataClientService>.Service.SetVariable(mXActualPosition, XPosition);
            return CommandResults.Succeeded;
        }
    }
}
