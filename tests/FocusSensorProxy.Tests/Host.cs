using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Cimetrix.CimControlFramework.Data;
using Cimetrix.CimControlFramework.FactoryAutomation;
using Cimetrix.CimControlFramework.Notifications;
using Cimetrix.Library;
using Cimetrix.Value;
using TALTALOR.Common.Base;
using TALTALOR.Common.Base.Messages;
using TALTALOR.Common.Equipment;
using TALTALOR.Peripheral.Settles;
using TALTALOR.PeripheralProxy;
using Xunit;

// The framework services, Global and MessageRespository are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FocusSensorProxy.Tests
{
    /// <summary>
    /// Does the host's part: starts the component as the framework does, posts requests to it,
    /// reads and sets its variables and records the events it triggers.
    /// </summary>
    internal static class Host
    {
        public const string Name = "FocusSensor";
        public const string SimClass = "TALTALOR.PeripheralProxy.FocusSensorDriverSim,TALTALOR.PeripheralProxy";
        public const string FlsClass = "TALTALOR.Peripheral.Settles.AutoFocus.FLS.FocusSensorDriver,TALTALOR.Peripheral.Settles";

        public static readonly ConcurrentQueue<KeyValuePair<string, Variable[]>> Events = new ConcurrentQueue<KeyValuePair<string, Variable[]>>();
        public static WaferStage Stage;

        private static IDataClientService Data { get { return ServiceLocator<IDataClientService, DataClientService>.Service; } }

        static Host()
        {
            Data.EventTriggered += (e, variables) => Events.Enqueue(new KeyValuePair<string, Variable[]>(e.Name, variables));
        }

        public static TALTALOR.PeripheralProxy.FocusSensorProxy Start(string classRealName = SimClass, bool startStage = true)
        {
            Global.MetroUnitUseNow = 0;
            BaseMessage message;
            while (MessageRespository.Instance.TryTake(out message, 0)) { }
            Stage = new WaferStage("WaferStage");
            if (startStage)
            {
                Stage.Start();
            }
            var proxy = new TALTALOR.PeripheralProxy.FocusSensorProxy(Name, Stage, classRealName, SimClass);
            proxy.Start();
            while (Events.TryDequeue(out _)) { }
            return proxy;
        }

        /// <summary>
        /// A started component, initialized by an "Initialize" request.
        /// </summary>
        public static TALTALOR.PeripheralProxy.FocusSensorProxy StartInitialized(string classRealName = SimClass)
        {
            var proxy = Start(classRealName);
            Assert.Equal(ResponseCode.Ack, Post("Initialize").Code);
            return proxy;
        }

        public static FocusSensorDriverSim Sensor(TALTALOR.PeripheralProxy.FocusSensorProxy proxy)
        {
            return (FocusSensorDriverSim)proxy.Driver;
        }

        /// <summary>
        /// Posts a request with its parameters as name, value pairs: a byte goes as BiValue, an int
        /// as I4Value, a bool as BoValue. Gives the response, or null when none came.
        /// </summary>
        public static Response Post(string service, params object[] parameters)
        {
            var values = new Dictionary<string, AValue>();
            for (int i = 0; i < parameters.Length; i += 2)
            {
                object value = parameters[i + 1];
                values[(string)parameters[i]] = value is byte ? new BiValue((byte)value) : value is bool ? (AValue)new BoValue((bool)value) : new I4Value((int)value);
            }
            return ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostRequest(new Request(Name, service, values));
        }

        public static object Value(string name)
        {
            return Data.GetVariable(Name, name).Value;
        }

        public static void Set(string name, object value)
        {
            Data.SetVariable(Data.GetVariable(Name, name), value);
        }

        /// <summary>
        /// The names of the variables that the events taken so far carried.
        /// </summary>
        public static List<string> TakeEventVariables()
        {
            var names = new List<string>();
            KeyValuePair<string, Variable[]> e;
            while (Events.TryDequeue(out e))
            {
                Assert.Equal("OperateCompleted", e.Key);
                names.AddRange(e.Value.Select(v => v.Name));
            }
            return names;
        }

        public static List<BaseMessage> TakeMessages()
        {
            var messages = new List<BaseMessage>();
            BaseMessage message;
            while (MessageRespository.Instance.TryTake(out message, 0))
            {
                messages.Add(message);
            }
            return messages;
        }
    }
}
