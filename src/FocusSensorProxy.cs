/*
 * Exposes a focus sensor driver as a framework component. Handlers for requests posted through the
 * notification service queue the matching public command, wait for it, and post an Ack, or a Nak
 * with its error code. Public commands queue Perform methods. These typically run CheckState, mark
 * the module Busy, call the driver that the Driver property builds for the simulation mode, and
 * mark the module Ready, or FAILED when an exception is caught. The get and set methods also copy
 * values into variables and raise mOperateCompleted. Stress data needs SetMeasureFlag(true), then
 * GetStressData, whose background loop polls the driver and posts per-point messages, then
 * SetMeasureFlag(false), which waits for that loop to end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cimetrix.CimControlFramework.Configuration;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Equipment;
using Cimetrix.CimControlFramework.Equipment.Components;
using Cimetrix.CimControlFramework.Notifications;
using Cimetrix.CimControlFramework.FactoryAutomation;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.Library;
using Cimetrix.Value;

using TALTALOR.Common.Base;
using TALTALOR.Common.BaseComponents;
using TALTALOR.Common.Logging;
using TALTALOR.Common.Equipment;
using TALTALOR.Common.Base.Messages;

namespace TALTALOR.PeripheralProxy
{
    public partial class FocusSensorProxy : BaseComponent
    {
        /// <summary>
        /// Keeps both driver class names for the Driver property, which picks one by simulation
        /// mode. It also keeps the wafer stage, which PerformMeasurementResult reads instead of the
        /// sensor when the real class name matches one fixed driver name. Setting
        /// mCreateNewDriverObject to true here means the first Driver access always builds a
        /// driver, whatever mode is current then.
        /// </summary>
        public FocusSensorProxy(string name, BaseWaferStage waferStage, string classRealName, string classSimName)
            : base(name)
        {
            NominalServicePeriod = TimeSpan.FromMilliseconds(100);
            // The connect string is read from configuration only here, so a later change to that
            // parameter is not seen by this instance. If the parameter is absent, the empty
            // default is what PerformConnectServer hands to the driver.
            mConnectstr = ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<string>("ECS.FocusSensor.ConnectStr",@"");
            // One list serves the whole component. PerformGetStressData clears it rather than
            // replacing it, and the background stress loop appends to it. Anything holding the
            // public reference therefore sees each run's values as they arrive.
            mStressData = new List<double>();
            mClassRealName = classRealName;
            mClassSimName = classSimName;
            mCreateNewDriverObject = true;
            mWaferStage = waferStage;
        }
        #region 属性
        /// <summary>
        /// Both unit results stay null until CreateVariables assigns them, so
        /// mCurrentUnitMeasureResult must not be read or written before that runs. Afterwards each
        /// holds the last value measured while its unit was the active one.
        /// </summary>
        public DataVariable mMetroUnitAMeasureResult { get; private set; }
        public DataVariable mMetroUnitBMeasureResult { get; private set; }
        /// <summary>
        /// Registered with the data service in CreateVariables, starting from an empty list value.
        /// The protected setter lets a derived class replace the variable itself.
        /// </summary>
        public DataVariable mStressResultMultiPoint { get; protected set; }
  
        public DataVariable mBackgroundRemovingLevel { get; private set; }
        public DataVariable mEdgeThreshold { get; private set; }
        /// <summary>
        /// mMeasuringObject and mMEASURINGOBJECT hold one setting in two forms: the enum as an
        /// integer and its name as text. The get and set commands write both from the same value
        /// and send both in one mOperateCompleted event, so the pair stays in step. mStatus and
        /// mSTATUS below follow the same rule.
        /// </summary>
        public DataVariable mMeasuringObject { get; private set; }
        public DataVariable mMEASURINGOBJECT { get; private set; }
        public DataVariable mOffset { get; private set; }
        public DataVariable mStatus { get; private set; }
        public DataVariable mSTATUS { get; private set; }
        public DataVariable mSmoothingLevel { get; private set; }
        /// <summary>
        /// Routes one measurement value to the variable of whichever metro unit
        /// Global.MetroUnitUseNow names. Reading with neither unit active yields 0. Otherwise the
        /// getter relies on the stored value converting to double, which holds for the Real64
        /// variables made in CreateVariables.
        /// </summary>
        public double mCurrentUnitMeasureResult
        {
            get
            {
                double result = 0;
                if (Global.MetroUnitUseNow == MetroUnitType.MetroUnitA)
                {
                    result = (double)mMetroUnitAMeasureResult.Value;
                }
                else if(Global.MetroUnitUseNow == MetroUnitType.MetroUnitB)
                {
                    result = (double)mMetroUnitBMeasureResult.Value;
                }
                else
                {
                    result = 0;
                }
                return result;
            }
            set
            {
                // With neither unit active, the setter stores nothing but still raises the event
                // below.
                if (Global.MetroUnitUseNow == MetroUnitType.MetroUnitA)
                {
                    mMetroUnitAMeasureResult.Value = value;
                }
                else if (Global.MetroUnitUseNow == MetroUnitType.MetroUnitB)
                {
                    mMetroUnitBMeasureResult.Value = value;
                }
                // The event always carries both unit variables, not only the one written. Example:
                // with unit B active, setting 12.5 updates only the B variable, yet the event also
                // reports A's older value. A listener must pick the variable for the active unit
                // itself.
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mMetroUnitAMeasureResult, mMetroUnitBMeasureResult });
            }
        }
        public string mClassRealName { get; set; }
        public string mClassSimName { get; set; }
        private bool mCreateNewDriverObject { get; set; }

        /// <summary>
        /// Read from configuration on every access rather than cached, with 1 as the default when
        /// the parameter is not set.
        /// </summary>
        public int mMachineNoMC
        {
            get
            {
                return ServiceLocator<IConfigurationClientService, ConfigurationClientService>.Service.GetParameterValue<int>("ECS.FocusSensor.MachinNoUse", 1);
            }
        }
        #endregion

        #region 变量定义
        /// <summary>
        /// Remembers the mode that the current driver object was built for. It starts as Simulator,
        /// so if mSimMode is Real on first use, the mismatch also asks for a new driver; the
        /// constructor's flag already forces one either way.
        /// </summary>
        private SimModeEnum mFocusSimMode = SimModeEnum.Simulator;
        private FocusSensorDriverInterface mFocusSensorDriver;
        private BaseWaferStage mWaferStage;

        /// <summary>
        /// Set by PerformSetCommunicationStatus from the last status it sent: false after Off, true
        /// after any other status. While it is true, PerformMeasurementResult returns success
        /// without reading, so the unit result variables keep their previous values.
        /// </summary>
        private bool mCommunicationOn;

        /// <summary>
        /// mStressModeFlag keeps the background stress loop running and is changed only through
        /// PerformSetMeasureFlag. mStressThreadStarted is raised by PerformGetStressData just
        /// before it starts that loop and lowered only by the loop on exit. It blocks a second run
        /// and makes PerformMeasurementResult skip its read.
        /// </summary>
        private bool mStressModeFlag;        
        private bool mStressThreadStarted;
        private string mConnectstr;
        public bool mIsStressLastPoint = false;
        public List<double> mStressData;
        /// <summary>
        /// Set by outside code. When true, GetStressDataThread holds back the first value of a run
        /// and numbers the following ones from 1; when false, every kept value is numbered from 1
        /// as it arrives. It also decides what SendStressDataToUIAsync does when the list holds
        /// fewer values than the sequence number.
        /// </summary>
        public bool mLineModeSecondProcess;
        /// <summary>
        /// Reset to true at the start of each loop run and cleared after the second kept value in
        /// line mode. The one-step correction of lineCount therefore happens once per run.
        /// </summary>
        private bool mFirstSecondProcess = true;
        /// <summary>
        /// Builds the driver lazily and rebuilds it when the simulation mode changes. Trace: the
        /// constructor leaves the flag true, so the first call creates the class for mSimMode.
        /// Later calls return the same object until mSimMode differs from the mode it was built
        /// for. When creation throws, including a failed cast to FocusSensorDriverInterface, the
        /// error is logged and null is returned while the flag stays true, so the next access tries
        /// again.
        /// </summary>
        public FocusSensorDriverInterface Driver
        {
            get
            {
                if (mFocusSimMode != mSimMode)
                {
                    mCreateNewDriverObject = true;
                }
                // Updated before creation is tried, so after a failed rebuild the next call sees
                // no mode change; the still-true flag is what makes it retry.
                mFocusSimMode = mSimMode;
                try
                {
                    // For any mode other than Real or Simulator, the name stays empty and is
                    // passed to the object creator as is.
                    string className = "";
                    if (mFocusSimMode == SimModeEnum.Real)
                    {
                        className = mClassRealName;
                    }
                    else if (mFocusSimMode == SimModeEnum.Simulator)
                    {
                        className = mClassSimName;
                    }
                    if (mCreateNewDriverObject)
                    {
                        mFocusSensorDriver = (FocusSensorDriverInterface)ObjCreator.CreateObject(className);
                        mCreateNewDriverObject = false;
                    }
                    else if (mFocusSensorDriver == null)
                    {
                        mFocusSensorDriver = (FocusSensorDriverInterface)ObjCreator.CreateObject(className);
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "Create focus sensor object failed." + ex.Message);
                    // Callers use the result directly, as in Driver.GetStatus(...). A null here
                    // therefore becomes a NullReferenceException inside their try blocks and
                    // reaches the caller as a failed command result.
                    return null;
                }
                return mFocusSensorDriver;
            }            
        }
        #endregion

        #region 请求操作操作
        /// <summary>
        /// Every request handler below follows this shape: pull typed arguments out of the request,
        /// queue the matching public command, block on WaitForCompletion, then post one response. A
        /// failed result becomes a Nak carrying the command's error code, and success becomes an
        /// Ack with an empty code. The closing trace line is written only on success, because the
        /// failure branch returns early.
        /// </summary>
        private void ConnectServer(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "ConnectServer --->>>");

            Response response = null;

            Request request = e.Request;
            // Blocking here holds the handler's calling thread until the queued command has
            // finished and produced its result.
            ICommandResult result = ConnectServer().WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "ConnectServer Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.WriteIfEnabled(LogCategory.Trace, Name, "ConnectServer ---<<<");
        }
        private void DisconnectServer(object sender, RequestPostedEventArgs e)
        {
            Log.Write(LogCategory.Trace, Name, "DisconnectServer --->>>");

            Response response = null;

            Request request = e.Request;
            // Queues PerformDisconnectServer through the public DisconnectServer command; the
            // response follows the same Ack and Nak rule as the connect handler.
            ICommandResult result = DisconnectServer().WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "DisconnectServer Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "DisconnectServer ---<<<");
        }
        private void Initialize(object sender, RequestPostedEventArgs e)
        {
            Log.Write(LogCategory.Trace, Name, "Initialize --->>>");

            Response response = null;

            Request request = e.Request;
            ICommandResult result = Initialize().WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "Initialize Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "Initialize ---<<<");
        }

        private void GetBackgroundRemovingLevelBeforeAddition(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "GetBackgroundRemovingLevelBeforeAddition --->>>");

            Response response = null;

            Request request = e.Request;
            // MachineNo is taken from the request as a byte and selects the sensor channel the
            // driver addresses.
            byte machineNO = (byte)request.Parameters["MachineNo"].GetValue();
            ICommandResult result = GetBackgroundRemovingLevelBeforeAddition(machineNO).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "GetBackgroundRemovingLevelBeforeAddition Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "GetBackgroundRemovingLevelBeforeAddition ---<<<");
        }
        private void SetBackgroundRemovingLevelBeforeAddition(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "SetBackgroundRemovingLevelBeforeAddition --->>>");

            Response response = null;

            Request request = e.Request;
            // Both values are taken from the request before anything is queued. The public method
            // takes the level first and the machine number second.
            byte machineNO = (byte)request.Parameters["MachineNo"].GetValue();
            int backgroundRemovingLevel = (int)request.Parameters["BackgroundRemovingLevel"].GetValue();
            ICommandResult result = SetBackgroundRemovingLevelBeforeAddition(backgroundRemovingLevel, machineNO).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "SetBackgroundRemovingLevelBeforeAddition Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "SetBackgroundRemovingLevelBeforeAddition ---<<<");
        }
        private void GetEdgeThreshold(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "GetEdgeThreshold --->>>");

            Response response = null;

            Request request = e.Request;
            byte machineNO = (byte)request.Parameters["MachineNo"].GetValue();
            
            ICommandResult result = GetEdgeThreshold(machineNO).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "GetEdgeThreshold Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "GetEdgeThreshold ---<<<");
        }
        private void SetEdgeThreshold(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "SetEdgeThreshold --->>>");

            Response response = null;

            Request request = e.Request;
            byte machineNO = (byte)request.Parameters["MachineNo"].GetValue();
            int edgeThreshold = (int)request.Parameters["EdgeThreshold"].GetValue();
            ICommandResult result = SetEdgeThreshold(edgeThreshold, machineNO).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "SetEdgeThreshold Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "SetEdgeThreshold ---<<<");
        }
        private void GetMeasuringObject(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "GetMeasuringObject --->>>");

            Response response = null;

            Request request = e.Request;
            byte machineNO = (byte)request.Parameters["MachineNo"].GetValue();
            // The response carries only Ack or Nak and an error code, never the value read. For
            // the get commands shown here, the value goes into the component's data variables and
            // the mOperateCompleted event.
            ICommandResult result = GetMeasuringObject(machineNO).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "GetMeasuringObject Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "GetMeasuringObject ---<<<");
        }
        private void SetMeasuringObject(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "SetMeasuringObject --->>>");

            Response response = null;

            Request request = e.Request;
            byte machineNO = (byte)request.Parameters["MachineNo"].GetValue();
            // The request carries the measuring object as an Int32, which is cast to the enum
            // without a range check. A number that names no member still reaches the driver.
            MeasuringObject measuringObject = (MeasuringObject)((Int32)request.Parameters["MeasuringObject"].GetValue());
            
            ICommandResult result = SetMeasuringObject(measuringObject, machineNO).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "SetMeasuringObject Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "SetMeasuringObject ---<<<");
        }

        private void GetOffsetAtZeroReset(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "GetOffsetAtZeroReset --->>>");

            Response response = null;

            Request request = e.Request;
            byte machineNO = (byte)request.Parameters["MachineNo"].GetValue();
            ICommandResult result = GetOffsetAtZeroReset(machineNO).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "GetOffsetAtZeroReset Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "GetOffsetAtZeroReset ---<<<");
        }
        private void SetOffsetAtZeroReset(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "SetOffsetAtZeroReset --->>>");

            Response response = null;

            Request request = e.Request;
            byte machineNO = (byte)request.Parameters["MachineNo"].GetValue();
            int offset = (int)request.Parameters["Offset"].GetValue();
            ICommandResult result = SetOffsetAtZeroReset(offset, machineNO).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "SetOffsetAtZeroReset Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "SetOffsetAtZeroReset ---<<<");
        }

        private void GetStatus(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "GetStatus --->>>");

            Response response = null;

            Request request = e.Request;
            byte machineNO = (byte)request.Parameters["MachineNo"].GetValue();
            
            ICommandResult result = GetStatus(machineNO).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "GetStatus Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "GetStatus ---<<<");
        }
        private void SetStatus(object sender, RequestPostedEventArgs e)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "SetStatus --->>>");

            Response response = null;

            Request request = e.Request;
            byte machineNO = (byte)request.Parameters["MachineNo"].GetValue();
            // Same conversion as for the measuring object: an Int32 cast to Status with no range
            // check.
            TALTALOR.Common.Equipment.Status status = (TALTALOR.Common.Equipment.Status)((Int32)request.Parameters["Status"].GetValue());
            
            ICommandResult result = SetStatus(status, machineNO).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "SetStatus Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "SetStatus ---<<<");
        }
        private void GetSmoothingLevel(object sender, RequestPostedEventArgs e)
        {
            Log.Write(LogCategory.Trace, Name, "GetSmoothingLevel --->>>");

            Response response = null;

            Request request = e.Request;
            byte machineNO = (byte)request.Parameters["MachineNo"].GetValue();
            ICommandResult result = GetSmoothingLevel(machineNO).WaitForCompletion();

            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "GetSmoothingLevel Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "GetSmoothingLevel ---<<<");
        }
        private void SetSmoothingLevel(object sender, RequestPostedEventArgs e)
        {
            Log.Write(LogCategory.Trace, Name, "SetSmoothingLevel --->>>");

            Response response = null;

            Request request = e.Request;
            byte machineNO = (byte)request.Parameters["MachineNo"].GetValue();
            int smoothingLevel = (int)request.Parameters["SmoothingLevel"].GetValue();
            ICommandResult result = SetSmoothingLevel(smoothingLevel, machineNO).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "SetSmoothingLevel Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "SetSmoothingLevel ---<<<");
        }
        private void MeasurementResult(object sender, RequestPostedEventArgs e)
        {
            Log.Write(LogCategory.Trace, Name, "MeasurementResult --->>>");

            Response response = null;

            Request request = e.Request;
            byte machineNO=0;
            try
            {
                // Read through RequestHelper as a BiValue, unlike the plain byte cast used by the
                // other handlers. When reading it throws for any reason, the exception is logged
                // and channel 1 is used. PerformMeasurementResult then replaces the channel with
                // the active metro unit's in every case.
                machineNO = RequestHelper.GetParameter<BiValue>(e.Request.Parameters, "MachineNo").Value;
            }
            catch (Exception ex)
            {
                Log.WriteExceptionCatch(Name,ex);
                machineNO = 1;
            }

            ICommandResult result = MeasurementResult(machineNO).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "MeasurementResult Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "MeasurementResult ---<<<");
        }
        private void SetCommunicationStatus(object sender, RequestPostedEventArgs e)
        {
            Log.Write(LogCategory.Trace , Name, "SetCommunicationStatus --->>>");

            Response response = null;

            Request request = e.Request;
            // Starts at Off and becomes On only when the boolean "status" parameter is true. This
            // request can therefore express no other Status value.
            TALTALOR.Common.Equipment.Status communicationStatus = Common.Equipment.Status.Off;
            bool status = (bool)request.Parameters["status"].GetValue();
            if (status == true)
            {
                communicationStatus = Common.Equipment.Status.On;
            }
            ICommandResult result = SetCommunicationStatus(communicationStatus).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "SetCommunicationStatus Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "SetCommunicationStatus ---<<<");
        }
        private void OperateCommand(object sender, RequestPostedEventArgs e)
        {
            Log.Write(LogCategory.Trace, Name, "OperateCommand --->>>");

            Response response = null;

            Request request = e.Request;
            byte machineNO = (byte)request.Parameters["MachineNo"].GetValue();
            // The command arrives as an Int32 and is cast to OperateCommand without a range check.
            TALTALOR.Common.Equipment.OperateCommand command = (TALTALOR.Common.Equipment.OperateCommand)((Int32)request.Parameters["OperateCommand"].GetValue());
            
            ICommandResult result = OperateCommand(command, machineNO).WaitForCompletion();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "OperateCommand Failed,error code:{0}---<<<", result.ErrorCode);
                response = new Response(e.Request, ResponseCode.Nak, result.ErrorCode);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
                return;
            }
            else
            {
                response = new Response(e.Request, ResponseCode.Ack, string.Empty);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostResponse(response);
            }
            Log.Write(LogCategory.Trace, Name, "OperateCommand ---<<<");
        }
        #endregion

        #region 操作操作
        /// <summary>
        /// 连接到服务器。
        /// </summary>
        /// <returns></returns>
        protected ICommandResult PerformConnectServer()
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformConnectServer --->>>");
            try
            {
                // An existing connection is reused unless the module is in the Shutdown state, in
                // which case the driver is disconnected and connected again. Trace: connected and
                // in another state returns success at once, with no driver call and no event.
                // Connected and Shutdown disconnects, reconnects with mConnectstr, sets
                // mIsConnected and raises mOperateCompleted. Not connected goes straight to the
                // connect.
                if ((bool)mIsConnected.Value)
                {
                    if (mModuleState == CustomModuleState.Shutdown)
                        Driver.DisconnectServer();
                    else
                        return CommandResults.Succeeded;
                }
                // mIsConnected becomes true only after the driver call returns. If ConnectServer
                // throws, the flag keeps its old value and the module is marked FAILED.
                Driver.ConnectServer(mConnectstr);
                ServiceLocator<IDataClientService, DataClientService>.Service.SetVariable(mIsConnected, true);
                ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, null);
            }
            catch (DeviceException ex)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformConnectServer Failed,error code:{0}---<<<", ex.Message);
                SetModuleState(CustomModuleState.FAILED);
                return CommandResults.Failed(ex.mExceptionCode.ToString());
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformConnectServer Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                return CommandResults.Failed("14008");
            }
            
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformConnectServer ---<<<");
            return CommandResults.Succeeded;
        }

        /// <summary>
        /// 得到设备操作参数。
        /// </summary>
        /// <returns></returns>
        protected ICommandResult PerformGetMeasuringObject(byte machineNo = 1)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetMeasuringObject(MachineNo:{0}) --->>>", machineNo);
            try
            {
                // A failed state check is returned as is, before this method sets Busy.
                ICommandResult result = CheckState();
                if (result.Failed)
                {
                    return result;
                }

                using (LogEntryExit log = new LogEntryExit(Name, "PerformGetMeasuringObject"))
                {
                    // Busy is set inside the using block and Ready at its end. When the driver
                    // throws, Ready is skipped and the catch sets FAILED instead.
                    SetModuleState(CustomModuleState.Busy);
                    MeasuringObject value = Driver.GetMeasuringObject(machineNo);
                    // The value read is stored twice, as its integer and as its name, and both go
                    // out in one event.
                    mMeasuringObject.Value = (int)value;
                    mMEASURINGOBJECT.Value = value.ToString();
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mMeasuringObject, mMEASURINGOBJECT });
                    SetModuleState(CustomModuleState.Ready);
                }
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetMeasuringObject Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                return CommandResults.Failed(e.Message);
            }
            
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetMeasuringObject ---<<<");
            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 设置设备操作参数。
        /// </summary>
        /// <param name="measuringObject">测量对象。</param>
        /// <returns></returns>
        protected ICommandResult PerformSetMeasuringObject(MeasuringObject measuringObject, byte machineNo = 1)
        {
            try
            {
                ICommandResult result = CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetMeasuringObject Failed,error code:{0}---<<<", result.ErrorCode);
                    return result;
                }
                using (LogEntryExit log = new LogEntryExit(Name, "PerformSetMeasuringObject"))
                {
                    SetModuleState(CustomModuleState.Busy);
                    // The driver is told first, and the variables change only after it returns. A
                    // setting the driver rejects with an exception leaves them at their old
                    // values.
                    Driver.SetMeasuringObject(measuringObject, machineNo);
                    mMeasuringObject.Value = measuringObject;
                    mMEASURINGOBJECT.Value = measuringObject.ToString();
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mMeasuringObject, mMEASURINGOBJECT });
                    // The edge threshold and background level are then read back by calling their
                    // Perform methods directly on this thread, not queued. Their returned results
                    // do not change this command's outcome.
                    PerformGetEdgeThreshold(machineNo);
                    PerformGetBackgroundRemovingLevelBeforeAddition(machineNo);
                    SetModuleState(CustomModuleState.Ready);
                }
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetMeasuringObject Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                return CommandResults.Failed(e.Message);
            }
            
            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 操作自动聚焦传感器。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformOperateCommand(TALTALOR.Common.Equipment.OperateCommand command, byte machineNo = 1)
        {
            try
            {
                ICommandResult result = CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformOperateCommand Failed,error code:{0}---<<<", result.ErrorCode);
                    return result;
                }
                using (LogEntryExit log = new LogEntryExit(Name, "PerformOperateCommand"))
                {
                    SetModuleState(CustomModuleState.Busy);
                    // OperateCommand changes no variable and raises no event; only the module
                    // state shows that it ran.
                    Driver.OperateCommand(command, machineNo);
                    SetModuleState(CustomModuleState.Ready);
                }
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformOperateCommand Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                return CommandResults.Failed(e.Message);
            }
            
            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 获取自动聚焦传感器的测量操作结果。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformMeasurementResult(byte machineNo = 1)
        {
            try
            {
                // The channel always comes from the active metro unit through
                // GetMachinNoByMetroUnit, overriding whatever the caller passed. With neither unit
                // active, it is 1.
                machineNo = GetMachinNoByMetroUnit();
                ICommandResult result = CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformMeasurementResult Failed,error code:{0}---<<<", result.ErrorCode);
                    return result;
                }
                // While communication is on or a stress run is active, the command reports success
                // at once. It touches neither the driver nor the module state, so the unit result
                // variables keep their earlier values.
                if (mCommunicationOn || mStressThreadStarted)
                {
                    return CommandResults.Succeeded;
                }
                SetModuleState(CustomModuleState.Busy);
                using (LogEntryExit log = new LogEntryExit(Name, "PerformMeasurementResult"))
                {
                    double value = 0;
                    // For the one real driver class named here, the value comes from the wafer
                    // stage instead of the sensor. It is 0 in Simulator mode; otherwise it is the
                    // X axis actual position after a feedback read. Any other driver class is
                    // asked for MeasurementResult on the chosen channel.
                    if (mClassRealName == "TALTALOR.Peripheral.Settles.AutoFocus.FLS.FocusSensorDriver,TALTALOR.Peripheral.Settles")
                    {
                        if (mSimMode == SimModeEnum.Simulator)
                        {
                            value = 0;
                        }
                        else
                        {
                            // The feedback command is waited on before mXActualPosition is read,
                            // so the read follows it in order.
                            mWaferStage.AxisFeedBackPosition(Axis.X).WaitForCompletion();
                            value = (double)mWaferStage.mXActualPosition.Value;
                        }
                    }
                    else
                    {
                        value = Driver.MeasurementResult(machineNo);
                    }
                    // Goes through mCurrentUnitMeasureResult, so the value is stored for the
                    // active unit and the completion event fires with both unit variables.
                    mCurrentUnitMeasureResult = value;
                }
                SetModuleState(CustomModuleState.Ready);
            }
            catch (DeviceException e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformMeasurementResult Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                return CommandResults.Failed(e.mExceptionCode.ToString());
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformMeasurementResult Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                // Non-device exceptions report the fixed code "14009"; device exceptions keep
                // their own code, as in PerformConnectServer.
                return CommandResults.Failed("14009");
            }
            
            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 设置自动聚焦传感器通讯状态。
        /// </summary>
        /// <param name="status">通信状态。</param>
        /// <returns></returns>
        protected ICommandResult PerformSetCommunicationStatus(TALTALOR.Common.Equipment.Status status)
        {
            Log.WriteIfEnabled(LogCategory.DiagnosticSteps, Name, "PerformSetCommunicationStatus --->>>");
            try
            {
                ICommandResult result = CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetCommunicationStatus Failed,error code:{0}---<<<", result.ErrorCode);
                    return result;
                }

                SetModuleState(CustomModuleState.Busy);
                using (LogEntryExit log = new LogEntryExit(Name, "PerformSetCommunicationStatus"))
                {
                    // The driver is told first, and mCommunicationOn changes only if that call
                    // returns. Any status other than Off counts as on.
                    Driver.SetCommunicationStatus(status);
                    if (status == Common.Equipment.Status.Off)
                    {
                        mCommunicationOn = false;
                    }
                    else
                    {
                        mCommunicationOn = true;
                    }
                }
                SetModuleState(CustomModuleState.Ready);
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetCommunicationStatus Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                return CommandResults.Failed(e.Message);
            }
            
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformSetCommunicationStatus ---<<<");
            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 获取FocusSensor传感器自动聚焦状态。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformGetStatus(byte machineNo)
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetStatus --->>>");
            try
            {
                ICommandResult result = CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetStatus Failed,error code:{0}---<<<", result.ErrorCode);
                    return result;
                }

                using (LogEntryExit log = new LogEntryExit(Name, "PerformGetStatus"))
                {
                    SetModuleState(CustomModuleState.Busy);
                    // Same pattern as PerformGetMeasuringObject: the status read is stored as
                    // integer and name, and both are sent in one event.
                    TALTALOR.Common.Equipment.Status value = Driver.GetStatus(machineNo);
                    mStatus.Value = value;
                    mSTATUS.Value = value.ToString();
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mStatus, mSTATUS });
                    SetModuleState(CustomModuleState.Ready);
                }
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetStatus Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                return CommandResults.Failed(e.Message);
            }
            
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformGetStatus ---<<<");
            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 设置设备FocusSensorze传感器自动聚焦状态。
        /// </summary>
        /// <param name="state">自动聚焦状态。</param>
        /// <returns></returns>
        protected ICommandResult PerformSetStatus(TALTALOR.Common.Equipment.Status state , byte machineNo)
        {
            try
            {
                ICommandResult result = CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetStatus Failed,error code:{0}---<<<", result.ErrorCode);
                    return result;
                }

                using (LogEntryExit log = new LogEntryExit(Name, "PerformSetStatus"))
                {
                    SetModuleState(CustomModuleState.Busy);
                    // As in PerformSetMeasuringObject, the variables change only after the driver
                    // accepts the new status.
                    Driver.SetStatus(state, machineNo);
                    mStatus.Value = state;
                    mSTATUS.Value = state.ToString();
                    ServiceLocator<IDataClientService, DataClientService>.Service.TriggerEvent(mOperateCompleted, new Variable[] { mStatus, mSTATUS });
                    SetModuleState(CustomModuleState.Ready);
                }
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetStatus Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                return CommandResults.Failed(e.Message);
            }
            
            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 启动缓冲器运作。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformStartDataBuffer(byte machineNo)
        {
            try
            {
                ICommandResult result = CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformStartDataBuffer Failed,error code:{0}---<<<", result.ErrorCode);
                    return result;
                }

                using (LogEntryExit log = new LogEntryExit(Name, "PerformStartDataBuffer"))
                {
                    SetModuleState(CustomModuleState.Busy);
                    // Sends the two data-collection commands in this order, then timer operation 1
                    // for the channel; PerformStopDataBuffer sends timer operation 0 for the same
                    // channel. The two data-collection commands carry no channel number.
                    Driver.DataCollectionOperation("AQ");
                    Driver.DataCollectionOperation("AS");
                    Driver.TimerOperation(1, machineNo);
                    SetModuleState(CustomModuleState.Ready);
                }
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformStartDataBuffer Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                return CommandResults.Failed(e.Message);
            }
            
            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 取得存储于缓冲器的数据。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformGetDataBuffer(byte machineNo)
        {
            try
            {
                ICommandResult result = CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetDataBuffer Failed,error code:{0}---<<<", result.ErrorCode);
                    return result;
                }
                using (LogEntryExit log = new LogEntryExit(Name, "PerformGetDataBuffer"))
                {
                    SetModuleState(CustomModuleState.Busy);
                    // Busy only brackets the driver call here; no variable is written and no event
                    // is raised.
                    Driver.GetBufferedData(machineNo);
                    SetModuleState(CustomModuleState.Ready);
                }
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetDataBuffer Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                return CommandResults.Failed(e.Message);
            }

            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 准备新的测量操作。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <param name="filter">滤波器参数。</param>
        /// <param name="mode">模式码。</param>
        /// <returns></returns>
        protected ICommandResult PerformSetMeasureMode(byte machineNo, byte filter, byte mode)
        {
            try
            {
                ICommandResult result = CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformSetMeasureMode Failed,error code:{0}---<<<", result.ErrorCode);
                    return result;
                }
                using (LogEntryExit log = new LogEntryExit(Name, "PerformSetMeasureMode"))
                {
                    SetModuleState(CustomModuleState.Busy);
                    // Arguments go to the driver in machine, filter, mode order. The public
                    // SetMeasureMode takes them in the reverse order.
                    Driver.SetMeasureMode(machineNo, filter, mode);
                    SetModuleState(CustomModuleState.Ready);
                }
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetDataBuffer Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                return CommandResults.Failed(e.Message);
            }

            return CommandResults.Succeeded;
        }

        protected ICommandResult PerformSetMeasureFlag(bool Flag)
        {
            // Raising the flag only lets the next GetStressData run loop. Lowering it spins with
            // Sleep(0) until the running loop clears mStressThreadStarted, so this returns only
            // after the current batch has been handled. If the driver's GetStressData call blocks,
            // the wait lasts as long. With no run active, it returns at once.
            mStressModeFlag = Flag;
            if (!mStressModeFlag)
            {
                while (mStressThreadStarted)
                {
                    System.Threading.Thread.Sleep(0);
                }
            }
            return CommandResults.Succeeded;
        }
        protected ICommandResult PerformGetStressData()
        {
            try
            {
                ICommandResult result = CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetStressData Failed,error code:{0}---<<<", result.ErrorCode);
                    return result;
                }
                // A run that is still streaming is left to finish. A second thread would clear and
                // fill mStressData beside it and number its points again from 1.
                if (mStressThreadStarted)
                {
                    return CommandResults.Failed(Name + " is already getting stress data.");
                }
                using (LogEntryExit log = new LogEntryExit(Name, "PerformGetStressData"))
                {
                    SetModuleState(CustomModuleState.Busy);
                    // The list is cleared and the started flag raised before the loop begins. The
                    // check above then sees a run in progress at once, and values of the previous
                    // run are not mixed in.
                    mStressData.Clear();
                    mStressThreadStarted = true;
                    // The loop runs asynchronously, and this command marks Ready right after
                    // starting it. Success means the run began, not that any data arrived. If
                    // mStressModeFlag is still false, the loop exits on its first check and clears
                    // the started flag.
                    new Action(GetStressDataThread).BeginInvoke(null, null);
                    SetModuleState(CustomModuleState.Ready);
                }
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformGetStressData Failed,error code:{0}---<<<", e.Message);
                return CommandResults.Failed(e.Message);
            }
            return CommandResults.Succeeded;
        }
        /// <summary>
        /// Runs on the thread that PerformGetStressData starts and shares mStressData,
        /// mStressModeFlag and mStressThreadStarted with the command methods. Its only outputs are
        /// the list and the messages sent per point.
        /// </summary>
        private void GetStressDataThread()
        {
            // The per-run counters start over here, so each run that GetStressData starts numbers
            // its points from 1 again.
            mFirstSecondProcess = true;
            // pointIndex counts values in point mode and lineCount in line mode. The sequence
            // number sent is their sum, since only one of them grows while the mode stays the
            // same.
            int pointIndex = 0;
            int lineCount = 0;
            while (mStressModeFlag)
            {
                try
                {
                    // Each pass asks the driver for a batch and handles its values in order. The
                    // loop condition is checked only between batches, so a stop request takes
                    // effect after the current batch.
                    List<double> stressData = Driver.GetStressData();
                    foreach (var data in stressData)
                    {
                        // Values within 1e-05 of 2146 are dropped before they are stored or
                        // counted, so they neither enter mStressData nor use a sequence number.
                        if (Math.Abs(data - 2146) < 1e-05)
                        {
                            continue;
                        }
                        // Stored before the mode check, so in line mode the held-back first value
                        // is still in the list.
                        mStressData.Add(data);
                        // Line-mode trace: value 1 makes lineCount 1 and is not sent. Value 2
                        // makes it 2; the one-time correction brings it back to 1, and it is sent
                        // as sequence 1. Value 3 is sent as 2 and value 4 as 3. The list then
                        // always holds one more value than the sequence number.
                        if (mLineModeSecondProcess)
                        {
                            lineCount++;
                            if (lineCount == 1)
                            {
                                continue;
                            } 
                            else
                            {
                                if (mFirstSecondProcess)
                                {
                                    lineCount--;
                                    mFirstSecondProcess = false;
                                }
                            }
                        }
                        else
                        {
                            // Point mode: the n-th kept value is sent as sequence n while the list
                            // holds n values.
                            pointIndex++;
                        }                        
                        SendStressDataToUIAsync(pointIndex + lineCount);
                    }
                }
                catch (Exception e)
                {
                    // One driver failure ends the whole run: the loop is left and the started flag
                    // is cleared below, while mStressModeFlag keeps its value.
                    Log.WriteIfEnabled(LogCategory.Error, Name, "mStressModeFlag Failed,error code:{0}---<<<", e.Message);
                    break;
                }
            };
            // Cleared after the loop ends, normally or after an error.
            // PerformSetMeasureFlag(false) waits for this, and it lets a new GetStressData start.
            mStressThreadStarted = false;
        }
        private void SendStressDataToUIAsync(int pointCount)
        {
            // Sends the newest stored value under the given sequence number, as a data-collection
            // message plus a point-alignment message whose PointSeq is one less. Example: the
            // third kept point in point mode posts Sequence 3 with the last value and PointSeq 2.
            // The value sent is always the last one in the list, not the one at index pointCount.
            if (mStressData.Count >= pointCount)
            {
                Dictionary<string, string> FSData = new Dictionary<string, string>();
                FSData.Add("Sequence", pointCount.ToString());
                FSData.Add("FsResult", mStressData.Last().ToString());
                SingleStressPointResultMessage stressMessage = new SingleStressPointResultMessage() { ProcessType = MessageType.DataCollection, StressResult = FSData };
                MessageRespository.Instance.Add(stressMessage);
                SinglePointAlignmentCompleteMessage alignMessage = new SinglePointAlignmentCompleteMessage() { IsPatterned = false };
                alignMessage.ProcessType = MessageType.PointAlignmentComplete;
                alignMessage.PointSeq = (pointCount - 1).ToString();
                alignMessage.MeasureSuccess = true;
                MessageRespository.Instance.Add(alignMessage);
            }
            else if (!mLineModeSecondProcess)
            {
                Log.WriteIfEnabled(LogCategory.Diagnostic, Name, string.Format("Stress data over range. Count = {0}, pointIndex = {1}", mStressData.Count, pointCount));
            }else
            {
                // In line mode, the messages are sent even when the list is shorter than the
                // sequence number, again carrying the newest value.
                if (mStressData != null)
                {
                    Dictionary<string, string> FSData = new Dictionary<string, string>();
                    FSData.Add("Sequence", pointCount.ToString());
                    FSData.Add("FsResult", mStressData.Last().ToString());
                    SingleStressPointResultMessage stressMessage = new SingleStressPointResultMessage() { ProcessType = MessageType.DataCollection, StressResult = FSData };
                    MessageRespository.Instance.Add(stressMessage);
                    SinglePointAlignmentCompleteMessage alignMessage = new SinglePointAlignmentCompleteMessage() { IsPatterned = false };
                    alignMessage.ProcessType = MessageType.PointAlignmentComplete;
                    alignMessage.PointSeq = (pointCount - 1).ToString();
                    alignMessage.MeasureSuccess = true;
                    MessageRespository.Instance.Add(alignMessage);
                }
            }
        }
        /// <summary>
        /// 停止缓冲器运作。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        protected ICommandResult PerformStopDataBuffer(byte machineNo)
        {
            try
            {
                ICommandResult result = CheckState();
                if (result.Failed)
                {
                    Log.WriteIfEnabled(LogCategory.Error, Name, "PerformStopDataBuffer Failed,error code:{0}---<<<", result.ErrorCode);
                    return result;
                }

                using (LogEntryExit log = new LogEntryExit(Name, "PerformStopDataBuffer"))
                {
                    SetModuleState(CustomModuleState.Busy);
                    // Timer operation 0 for the channel, the counterpart of the 1 sent by
                    // PerformStartDataBuffer; the data-collection commands are not repeated here.
                    Driver.TimerOperation(0, machineNo);
                    SetModuleState(CustomModuleState.Ready);
                }
            }
            catch (Exception e)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformStopDataBuffer Failed,error code:{0}---<<<", e.Message);
                SetModuleState(CustomModuleState.FAILED);
                return CommandResults.Failed(e.Message);
            }

            return CommandResults.Succeeded;
        }
        /// <summary>
        /// Wraps one driver getter so that ComponentState reads Executing while it runs and Idle
        /// afterwards, publishing variables at each change. The getter's int result is returned
        /// unchanged. The module state used by the Perform methods is not touched.
        /// </summary>
        private int PerformSensorGetCommand(Func<byte, int> func, byte machineNo)
        {
            ComponentState = ComponentStates.Executing;
            PublishVariables();
            int value;
            using (LogEntryExit log = new LogEntryExit(Name, "PerformSensorGetCommand"))
            {
                value = func(machineNo);
            }
            ComponentState = ComponentStates.Idle;
            PublishVariables();
            return value;
        }
        /// <summary>
        /// Setter counterpart: the value and channel are passed to the delegate in that order, with
        /// the same Executing and Idle bracketing.
        /// </summary>
        private void PerformSensorSetCommand(Action<int, byte> act, int value, byte machineNo)
        {
            ComponentState = ComponentStates.Executing;
            PublishVariables();
            using (LogEntryExit log = new LogEntryExit(Name, "PerformSensorSetCommand"))
            {
                act(value, machineNo);
            }           
            ComponentState = ComponentStates.Idle;
            PublishVariables();
        }
        /// <summary>
        /// Maps the active metro unit to the FS channel number in the components configuration,
        /// cast to byte. With no unit active, channel 1 is returned.
        /// </summary>
        private byte GetMachinNoByMetroUnit()
        {
            byte machineNo = 1;
            if (Global.MetroUnitUseNow == MetroUnitType.MetroUnitA)
            {
                machineNo = (byte)Global.ComponentsConfig.MetroUnitA.FS.ChanelNo;
            }
            else if (Global.MetroUnitUseNow == MetroUnitType.MetroUnitB)
            {
                machineNo = (byte)Global.ComponentsConfig.MetroUnitB.FS.ChanelNo;
            }
            return machineNo;
        }
        #endregion

        #region 命令操作
        /// <summary>
        /// 操作传感器器。
        /// </summary>
        /// <returns></returns>
        public ICommandProxy OperateCommand(TALTALOR.Common.Equipment.OperateCommand command, byte machineNo = 1)
        {
            // The public commands only queue work: each hands a lambda over its arguments to
            // EnqueueCommand and returns the proxy. The request handlers get the outcome by
            // calling WaitForCompletion on that proxy.
            return EnqueueCommand(() => PerformOperateCommand(command, machineNo), "OperateCommand");
        }
        /// <summary>
        /// 获取自动聚焦传感器的测量操作结果。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        public ICommandProxy MeasurementResult(byte machineNo = 1)
        {
            // The machineNo passed here reaches PerformMeasurementResult, where it is replaced by
            // the active unit's channel.
            return EnqueueCommand(() => PerformMeasurementResult(machineNo), "MeasurementResult");
        }
        /// <summary>
        /// 设置自动聚焦传感器器通讯状态。
        /// </summary>
        /// <returns></returns>
        public ICommandProxy SetCommunicationStatus(TALTALOR.Common.Equipment.Status status)
        {
            return EnqueueCommand(() => PerformSetCommunicationStatus(status), "SetCommunicationStatus");
        }
        /// <summary>
        /// 断开服务器连接。
        /// </summary>
        /// <returns></returns>
        public ICommandProxy DisconnectServer()
        {
            return EnqueueCommand(() => PerformDisconnectServer(), "DisconnectServer");
        }
        /// <summary>
        /// 连接到服务器。
        /// </summary>
        /// <returns></returns>
        public ICommandProxy ConnectServer()
        {
            return EnqueueCommand(() => PerformConnectServer(), "ConnectServer");
        }
        /// <summary>
        /// 得到设备操作参数。
        /// </summary>
        /// <returns></returns>
        public ICommandProxy GetMeasuringObject(byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformGetMeasuringObject(machineNo), "GetMeasuringObject");
        }
        /// <summary>
        /// 设置设备操作参数。
        /// </summary>
        /// <param name="measuringObject">测量对象。</param>
        /// <returns></returns>
        public ICommandProxy SetMeasuringObject(MeasuringObject measuringObject, byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformSetMeasuringObject(measuringObject, machineNo), "SetMeasuringObject");
        }
        /// <summary>
        /// 获取FocusSensor传感器器自动聚焦状态。
        /// </summary>
        /// <returns></returns>
        public ICommandProxy GetStatus(byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformGetStatus(machineNo), "GetStatus");
        }
        /// <summary>
        /// 设置设备FocusSensorze传感器器自动聚焦状态。
        /// </summary>
        /// <returns></returns>
        public ICommandProxy SetStatus(TALTALOR.Common.Equipment.Status state, byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformSetStatus(state, machineNo), "SetStatus");
        }
        /// <summary>
        /// 获取背景去除等级。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        public ICommandProxy GetBackgroundRemovingLevelBeforeAddition(byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformGetBackgroundRemovingLevelBeforeAddition(machineNo), "GetBackgroundRemovingLevelBeforeAddition");
        }
        /// <summary>
        /// 设置背景去除等级。
        /// </summary>
        /// <param name="backgroundRemovingLevel">背景去除等级。</param>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        public ICommandProxy SetBackgroundRemovingLevelBeforeAddition(int backgroundRemovingLevel, byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformSetBackgroundRemovingLevelBeforeAddition(backgroundRemovingLevel, machineNo), "SetBackgroundRemovingLevelBeforeAddition");
        }
        /// <summary>
        /// 获取边缘检测侦限值。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        public ICommandProxy GetEdgeThreshold(byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformGetEdgeThreshold(machineNo), "GetEdgeThreshold");
        }
        /// <summary>
        /// 设置边缘检测侦限值。
        /// </summary>
        /// <param name="edgeThreshold">边缘检测侦限等级</param>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        public ICommandProxy SetEdgeThreshold(int edgeThreshold, byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformSetEdgeThreshold(edgeThreshold, machineNo), "SetEdgeThreshold");
        }
        /// <summary>
        /// 获取平滑化等级。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        public ICommandProxy GetSmoothingLevel(byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformGetSmoothingLevel(machineNo), "GetSmoothingLevel");
        }
        /// <summary>
        /// 设置平滑化。
        /// </summary>
        public ICommandProxy SetSmoothingLevel(int smoothingLevel, byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformSetSmoothingLevel(smoothingLevel, machineNo), "SetSmoothingLevel");
        }
        /// <summary>
        /// 获取零点偏移量。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        public ICommandProxy GetOffsetAtZeroReset(byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformGetOffsetAtZeroReset(machineNo), "GetOffsetAtZeroReset");
        }
        /// <summary>
        /// 设置零点偏移量。
        /// </summary>
        public ICommandProxy SetOffsetAtZeroReset(int offset, byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformSetOffsetAtZeroReset(offset, machineNo), "GetOffsetAtZeroReset");
        }
        /// <summary>
        /// 启动缓冲器运作。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        public ICommandProxy StartDataBuffer(byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformStartDataBuffer(machineNo), "StartDataBuffer");
        }
        /// <summary>
        /// 取得存储于缓冲器的数据。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        public ICommandProxy GetDataBuffer(byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformGetDataBuffer(machineNo), "GetDataBuffer");
        }
        /// <summary>
        /// 准备新的测量操作。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <param name="filter">滤波器参数。</param>
        /// <param name="mode">模式码。</param>
        /// <returns></returns>
        public ICommandProxy SetMeasureMode(byte mode = 0, byte filter = 0, byte machineNo = 1)
        {
            // The defaults let callers give only a mode, as in SetMeasureMode(2), which sends
            // filter 0 on channel 1. The lambda reorders the arguments for PerformSetMeasureMode.
            return EnqueueCommand(() => PerformSetMeasureMode(machineNo,filter , mode), "SetMeasureMode");
        }
        public ICommandProxy SetMeasureFlag(bool Flag)
        {
            // Runs PerformSetMeasureFlag as a queued command. With false, that command does not
            // complete until the stress loop has exited.
            return EnqueueCommand(() => PerformSetMeasureFlag(Flag), "SetMeasureFlage");
        }
        public ICommandProxy GetStressData()
        {
            // Completes once the background loop has started. The stress points arrive afterwards
            // as messages, so completion says nothing about how many points were collected.
            return EnqueueCommand(() => PerformGetStressData(), "GetStressData");
        }
        /// <summary>
        /// 停止缓冲器运作。
        /// </summary>
        /// <param name="machineNo">板卡号。</param>
        /// <returns></returns>
        public ICommandProxy StopDataBuffer(byte machineNo = 1)
        {
            return EnqueueCommand(() => PerformStopDataBuffer(machineNo), "StopDataBuffer");
        }
        #endregion

        #region 基础信息与方法
        /// <summary>
        /// 注册通知服务服务。
        /// </summary>
        protected override void RegisterNotificationServiceServices()
        {
            Log.Write(LogCategory.Trace, Name, "RegisterNotificationServiceServices --->>>");
            using (LogEntryExit log = new LogEntryExit(Name, "RegisterNotificationServiceServices"))
            {
                // Each registration ties a request name under this component's Name to the handler
                // of the same name. The handler passed is the private overload that takes
                // RequestPostedEventArgs, because only that overload matches the delegate the
                // registration expects; the public command of the same name is not chosen.
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "ConnectServer"
                    , "none"
                    , "ConnectServer"
                    , ConnectServer);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "DisconnectServer"
                    , "none"
                    , "DisconnectServer"
                    , DisconnectServer);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "Initialize"
                    , "none"
                    , "Initialize"
                    , Initialize);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "MeasurementResult"
                    , "none"
                    , "MeasurementResult"
                    , MeasurementResult);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "SetCommunicationStatus"
                    , "none"
                    , "SetCommunicationStatus"
                    , SetCommunicationStatus);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "GetStatus"
                    , "none"
                    , "GetStatus"
                    , GetStatus);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "SetStatus"
                    , "none"
                    , "SetStatus"
                    , SetStatus);

                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "GetBackgroundRemovingLevelBeforeAddition"
                    , "none"
                    , "GetBackgroundRemovingLevelBeforeAddition"
                    , GetBackgroundRemovingLevelBeforeAddition);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "SetBackgroundRemovingLevelBeforeAddition"
                    , "none"
                    , "SetBackgroundRemovingLevelBeforeAddition"
                    , SetBackgroundRemovingLevelBeforeAddition);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "GetEdgeThreshold"
                    , "none"
                    , "GetEdgeThreshold"
                    , GetEdgeThreshold);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "SetEdgeThreshold"
                    , "none"
                    , "SetEdgeThreshold"
                    , SetEdgeThreshold);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "GetMeasuringObject"
                    , "none"
                    , "GetMeasuringObject"
                    , GetMeasuringObject);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "SetMeasuringObject"
                    , "none"
                    , "SetMeasuringObject"
                    , SetMeasuringObject);

                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "GetOffsetAtZeroReset"
                    , "none"
                    , "GetOffsetAtZeroReset"
                    , GetOffsetAtZeroReset);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "SetOffsetAtZeroReset"
                    , "none"
                    , "SetOffsetAtZeroReset"
                    , SetOffsetAtZeroReset);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "OperateCommand"
                    , "none"
                    , "OperateCommand"
                    , OperateCommand);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "SetSmoothingLevel"
                    , "none"
                    , "SetSmoothingLevel"
                    , SetSmoothingLevel);
                ServiceLocator<INotificationClientService, NotificationClientService>.Service.RegisterService(Name
                    , "GetSmoothingLevel"
                    , "none"
                    , "GetSmoothingLevel"
                    , GetSmoothingLevel);

                // The base registrations run after this class's own, inside the same entry and
                // exit logging scope.
                base.RegisterNotificationServiceServices();
            }
                
            Log.Write(LogCategory.Trace, Name, "RegisterNotificationServiceServices ---<<<");
        }
        /// <summary>
        /// 创建变量。
        /// </summary>
        protected override void CreateVariables()
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "CreateVariables --->>>");

            // Before any measurement, each unit reads -1.0. This differs from the 0 that
            // PerformMeasurementResult stores in Simulator mode for the stage-position driver.
            mMetroUnitAMeasureResult = new DataVariable(Name, "MetroUnitAMeasureResult", DataType.Real64, "Measure result of metro unit A.");
            mMetroUnitAMeasureResult.Value = -1.0;
            mMetroUnitBMeasureResult = new DataVariable(Name, "MetroUnitBMeasureResult", DataType.Real64, "Measure result of metro unit B.");
            mMetroUnitBMeasureResult.Value = -1.0;

            mStressResultMultiPoint = new DataVariable(Name, "StressResultMultiPoint", DataType.List, "Stress measure result list.");
            // Starts as an empty list value.
            mStressResultMultiPoint.Value = new LValue(new List<AValue>());
            mBackgroundRemovingLevel = new DataVariable(Name, "BackgroundRemovingLevel", DataType.Integer, "background removing level.");
            mBackgroundRemovingLevel.Value = 0;
            mEdgeThreshold = new DataVariable(Name, "EdgeThreshold", DataType.Integer, "edge threshold.");
            mEdgeThreshold.Value = 0;
            mMeasuringObject = new DataVariable(Name, "MeasuringObject", DataType.Integer, "measuring object.");
            // The integer and name variables start from the same member, SurfaceOfOxidePolySi, and
            // likewise from Status.Off below, so each pair agrees before any command runs.
            mMeasuringObject.Value = MeasuringObject.SurfaceOfOxidePolySi;
            mMEASURINGOBJECT = new DataVariable(Name, "MEASURINGOBJECT", DataType.String, "name of measuring object.");
            mMEASURINGOBJECT.Value = MeasuringObject.SurfaceOfOxidePolySi.ToString();
            mOffset = new DataVariable(Name, "Offset", DataType.Integer, "off set.");
            mOffset.Value = 0;
            mStatus = new DataVariable(Name, "Status", DataType.Integer, "status.");
            mStatus.Value = TALTALOR.Common.Equipment.Status.Off;
            mSTATUS = new DataVariable(Name, "STATUS", DataType.String, "name of status.");
            mSTATUS.Value = TALTALOR.Common.Equipment.Status.Off.ToString();
            mSmoothingLevel = new DataVariable(Name, "SmoothingLevel", DataType.Integer, "smoothing level.");
            mSmoothingLevel.Value = 0;
            // The variables are registered before base.CreateVariables runs. mSimulateMode is set
            // to Real only after the base call, which creates it.
            ServiceLocator<IDataClientService, DataClientService>.Service.RegisterVariables(new Variable[]
            {
                mMetroUnitAMeasureResult,
                mMetroUnitBMeasureResult,
                mBackgroundRemovingLevel,
                mEdgeThreshold,
                mMeasuringObject,
                mMEASURINGOBJECT,
                mOffset,
                mStatus,
                mSTATUS,
                mSmoothingLevel,
                mStressResultMultiPoint
            });
            base.CreateVariables();
            ServiceLocator<IDataClientService, DataClientService>.Service.SetVariable(this.mSimulateMode, (int)SimModeEnum.Real);

            Log.WriteIfEnabled(LogCategory.Trace, Name, "CreateVariables ---<<<");
        }
        /// <summary>
        /// 执行初始化命令。
        /// </summary>
        /// <returns></returns>
        protected override ICommandResult PerformInitialize()
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformInitialize --->>>");
            // Connects first. A failed connection returns before base.PerformInitialize runs, and
            // PerformConnectServer has already marked the module FAILED. On success, the module
            // ends Ready.
            ICommandResult result = PerformConnectServer();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformInitialize Failed,error code:{0}---<<<", result.ErrorCode);
                return result;
            }

            base.PerformInitialize();
            SetModuleState(CustomModuleState.Ready);

            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformInitialize ---<<<");
            return CommandResults.Succeeded;
        }
        /// <summary>
        /// 执行关闭命令。
        /// </summary>
        /// <returns></returns>
        protected override ICommandResult PerformShutdown()
        {
            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformShutdown --->>>");
            // Disconnects first. A failure returns before base.PerformShutdown runs and before the
            // SHUTDOWN state is set.
            ICommandResult result = PerformDisconnectServer();
            if (result.Failed)
            {
                Log.WriteIfEnabled(LogCategory.Error, Name, "PerformInitialize Failed,error code:{0}---<<<", result.ErrorCode);
                return result;
            }

            base.PerformShutdown();
            SetModuleState(CustomModuleState.SHUTDOWN);

            Log.WriteIfEnabled(LogCategory.Trace, Name, "PerformShutdown ---<<<");
            return CommandResults.Succeeded;
        }
        #endregion
        
    }
}
