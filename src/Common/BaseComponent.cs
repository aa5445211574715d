using System;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.CimControlFramework.Equipment.Components;
using Cimetrix.Library;
using TALTALOR.Common.Equipment;

namespace TALTALOR.Common.BaseComponents
{
    public enum CustomModuleState { Shutdown, Ready, Busy, FAILED, SHUTDOWN }

    public enum SimModeEnum { Real = 0, Simulator = 1 }

    /// <summary>
    /// The base of every equipment component: connection flag, simulation mode, module state and
    /// the completion event that the operations raise.
    /// </summary>
    public abstract class BaseComponent : Component
    {
        protected BaseComponent(string name)
            : base(name)
        {
            mOperateCompleted = new Event(name, "OperateCompleted");
        }
        #region 属性
        public DataVariable mIsConnected { get; private set; }
        public DataVariable mSimulateMode { get; private set; }
        public Event mOperateCompleted { get; private set; }
        public CustomModuleState mModuleState { get; private set; }
        /// <summary>
        /// Follows the SimulateMode variable, 0 for Real and 1 for Simulator.
        /// </summary>
        public SimModeEnum mSimMode
        {
            get { return (SimModeEnum)Convert.ToInt32(mSimulateMode.Value); }
        }
        #endregion

        #region 基础信息与方法
        protected void SetModuleState(CustomModuleState state)
        {
            mModuleState = state;
        }
        /// <summary>
        /// Fails while the device is not connected or the module is FAILED. Busy passes, so an
        /// operation may call another one while it runs.
        /// </summary>
        protected ICommandResult CheckState()
        {
            if (!(bool)mIsConnected.Value)
            {
                return CommandResults.Failed(Name + " is not connected.");
            }
            if (mModuleState == CustomModuleState.FAILED)
            {
                return CommandResults.Failed(Name + " is FAILED.");
            }
            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 创建变量。Starts disconnected and in the simulator mode.
        /// </summary>
        protected override void CreateVariables()
        {
            mIsConnected = new DataVariable(Name, "IsConnected", DataType.Boolean, "connected to the device.");
            mIsConnected.Value = false;
            mSimulateMode = new DataVariable(Name, "SimulateMode", DataType.Integer, "0 real, 1 simulator.");
            mSimulateMode.Value = (int)SimModeEnum.Simulator;
            ServiceLocator<IDataClientService, DataClientService>.Service.RegisterVariables(new Variable[] { mIsConnected, mSimulateMode });
            base.CreateVariables();
        }
        #endregion
    }

    /// <summary>
    /// The base of the wafer stage: the axis feedback position, read by a queued command.
    /// </summary>
    public abstract class BaseWaferStage : BaseComponent
    {
        protected BaseWaferStage(string name)
            : base(name)
        {
        }
        public DataVariable mXActualPosition { get; private set; }

        /// <summary>
        /// 读取轴反馈位置。
        /// </summary>
        public ICommandProxy AxisFeedBackPosition(Axis axis)
        {
            return EnqueueCommand(() => PerformAxisFeedBackPosition(axis), "AxisFeedBackPosition");
        }
        protected abstract ICommandResult PerformAxisFeedBackPosition(Axis axis);

        protected override void CreateVariables()
        {
            mXActualPosition = new DataVariable(Name, "XActualPosition", DataType.Real64, "X axis feedback position.");
            mXActualPosition.Value = 0.0;
            ServiceLocator<IDataClientService, DataClientService>.Service.RegisterVariables(new Variable[] { mXActualPosition });
            base.CreateVariables();
        }
    }
}
