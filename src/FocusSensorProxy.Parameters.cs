/*
 * Implements the focus sensor's disconnect command and the get and set commands for edge
 * threshold, background removing level, smoothing level and zero-reset offset of one channel. Each
 * parameter command hands a lambda to PerformSensorParameter, which checks state, marks the module
 * Busy, stores the lambda's int in the matching data variable, raises mOperateCompleted carrying
 * that variable, and returns the module to Ready. Gets read through PerformSensorGetCommand, and
 * sets write through PerformSensorSetCommand and then give back the value written. An exception
 * from any of these puts the module in FAILED, which CheckState then refuses.
 */
using System;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.Library;

using TALTALOR.Common.Base;
using TALTALOR.Common.BaseComponents;
using TALTALOR.Common.Logging;

namespace TALTALOR.PeripheralProxy
{
    public partial class FocusSensorProxy
    {
        #region 操作操作
        /// <summary>
        /// 断开服务器连接。
        /// </summary>
        /// <returns></returns>
        protected ICommandResult PerformDisconnectServer()
        {
            // Disconnect calls no CheckState, so it still runs while the module is FAILED or Busy.
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformDisconnectServer --->>>");
            try
            {
                // The counterpart of PerformConnectServer: a sensor that is not connected is left
                // as it is.
                if (!(bool)mIsConnected.Value)
                {
                    return CommandResults.Succeeded;
                }
                // The driver call comes first, so if it throws, IsConnected stays true and no
                // event is raised.
                Driver.DisconnectServer();
                ServiceLocator<IDataClientService, DataClientService>.Service.SetVariable(mIsConnected, false);
                // The completion event of a disconnect carries no variables.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformDisconnectServer Failed,error code:{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.FAILED);
                // A DeviceException fails with its numeric code as the error code, while the log
                // shows its message.
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformDisconnectServer Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                // Any other exception fails with a fixed code instead of its message.
                return CommandResults.Failed("14008");
            }

            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformDisconnectServer ---<<<");
            // A successful disconnect leaves the module state as it was.
            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 获取边缘检测侦限值。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformGetEdgeThreshold(byte machineNo = 1)
        {
            // The value read from channel machineNo, 1 when not given, goes into mEdgeThreshold.
            return PerformSensorParameter("PerformGetEdgeThreshold", mEdgeThreshold, () => PerformSensorGetCommand(no => Driver.GetEdgeThreshold(no), machineNo), machineNo);
        }
        /// <summary>
        /// 设置边缘检测侦限值。
        /// </summary>
        /// <param name="edgeThreshold">边缘检测侦限等级。</param>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformSetEdgeThreshold(int edgeThreshold, byte machineNo = 1)
        {
            return PerformSensorParameter("PerformSetEdgeThreshold", mEdgeThreshold, () =>
            {
                PerformSensorSetCommand((value, no) => Driver.SetEdgeThreshold(value, no), edgeThreshold, machineNo);
                // The variable takes the value requested, not one read back: SetEdgeThreshold(30,
                // 2) writes 30 to channel 2 and sets mEdgeThreshold to 30.
                return edgeThreshold;
            }, machineNo);
        }
        /// <summary>
        /// 获取背景去除等级。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformGetBackgroundRemovingLevelBeforeAddition(byte machineNo = 1)
        {
            return PerformSensorParameter("PerformGetBackgroundRemovingLevelBeforeAddition", mBackgroundRemovingLevel, () => PerformSensorGetCommand(no => Driver.GetBackgroundRemovingLevelBeforeAddition(no), machineNo), machineNo);
        }
        /// <summary>
        /// 设置背景去除等级。
        /// </summary>
        /// <param name="backgroundRemovingLevel">背景去除等级。</param>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformSetBackgroundRemovingLevelBeforeAddition(int backgroundRemovingLevel, byte machineNo = 1)
        {
            return PerformSensorParameter("PerformSetBackgroundRemovingLevelBeforeAddition", mBackgroundRemovingLevel, () =>
            {
                PerformSensorSetCommand((value, no) => Driver.SetBackgroundRemovingLevelBeforeAddition(value, no), backgroundRemovingLevel, machineNo);
                // The requested level, not a read-back, becomes the value of
                // mBackgroundRemovingLevel.
                return backgroundRemovingLevel;
            }, machineNo);
        }
        /// <summary>
        /// 获取平滑化等级。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformGetSmoothingLevel(byte machineNo = 1)
        {
            return PerformSensorParameter("PerformGetSmoothingLevel", mSmoothingLevel, () => PerformSensorGetCommand(no => Driver.GetSmoothingLevel(no), machineNo), machineNo);
        }
        /// <summary>
        /// 设置平滑化等级。
        /// </summary>
        /// <param name="smoothingLevel">平滑化等级。</param>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformSetSmoothingLevel(int smoothingLevel, byte machineNo = 1)
        {
            return PerformSensorParameter("PerformSetSmoothingLevel", mSmoothingLevel, () =>
            {
                PerformSensorSetCommand((value, no) => Driver.SetSmoothingLevel(value, no), smoothingLevel, machineNo);
                // The requested level, not a read-back, becomes the value of mSmoothingLevel.
                return smoothingLevel;
            }, machineNo);
        }
        /// <summary>
        /// 获取零点偏移量。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformGetOffsetAtZeroReset(byte machineNo = 1)
        {
            return PerformSensorParameter("PerformGetOffsetAtZeroReset", mOffset, () => PerformSensorGetCommand(no => Driver.GetOffsetAtZeroReset(no), machineNo), machineNo);
        }
        /// <summary>
        /// 设置零点偏移量。
        /// </summary>
        /// <param name="offset">零点偏移量。</param>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformSetOffsetAtZeroReset(int offset, byte machineNo = 1)
        {
            return PerformSensorParameter("PerformSetOffsetAtZeroReset", mOffset, () =>
            {
                PerformSensorSetCommand((value, no) => Driver.SetOffsetAtZeroReset(value, no), offset, machineNo);
                // The requested offset, not a read-back, becomes the value of mOffset.
                return offset;
            }, machineNo);
        }
        /// <summary>
        /// Runs one get or set of a sensor parameter of the channel, as PerformGetMeasuringObject and
        /// PerformSetMeasuringObject do: CheckState, Busy, the driver call through operate, whose
        /// value goes to the variable, mOperateCompleted with the variable, Ready. An exception sets
        /// FAILED and fails with its message.
        /// </summary>
        private ICommandResult PerformSensorParameter(string method, DataVariable variable, Func<int> operate, byte machineNo)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "{0}(MachineNo:{1}) --->>>", method, machineNo);
            try
            {
                // A refused state returns that result as it is: no Busy, no driver call, no event
                // and no change of module state.
                ICommandResult result = CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "{0} Failed,error code:{1}---<<<", method, result.ErrorCode);
                    return result;
                }
                // The disposal writes the inner exit line even when operate throws, before the
                // catch below runs.
                using (LogEntryExit log = new LogEntryExit(Name, method))
                {
                    // Busy is set before the driver call; CheckState lets Busy pass, so the state
                    // marks progress rather than locking out other commands.
                    SetModuleState(CustomModuleState.Busy);
                    // The variable is set before the event is raised, so subscribers see the new
                    // value; if operate throws, the variable keeps its old value and no event is
                    // raised.
                    variable.Value = operate();
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { variable });
                    // Ready is reached only when the driver call and the event both succeeded.
                    SetModuleState(CustomModuleState.Ready);
                }
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "{0} Failed,error code:{1}---<<<", method, e.Message);
                SetModuleState(CustomModuleState.FAILED);
                // Unlike a disconnect, the error code here is the exception's message, and the
                // module stays FAILED.
                return CommandResults.Failed(e.Message);
            }

            Log.WriteIfEnabled(LogCategory.Trace, Name, "{0} ---<<<", method);
            return CommandResults.Succeeded;
        }
        #endregion
    }
}
