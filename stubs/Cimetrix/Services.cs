// Stand-in for the Cimetrix CIMControlFramework, the host framework that this component runs on.
// The framework is not available here; this is a plain replacement with only the members that the
// component calls, and the host side that starts a component and talks to it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using Cimetrix.CimControlFramework.FactoryAutomation;
using Cimetrix.Value;

namespace Cimetrix.CimControlFramework.Data
{
    public enum DataType { Boolean, Integer, Real64, String, List }

    public class Variable
    {
        public Variable(string source, string name, DataType dataType, string description)
        {
            Source = source;
            Name = name;
            DataType = dataType;
            Description = description;
        }

        public string Source { get; private set; }
        public string Name { get; private set; }
        public DataType DataType { get; private set; }
        public string Description { get; private set; }
        public object Value { get; set; }
    }

    public class DataVariable : Variable
    {
        public DataVariable(string source, string name, DataType dataType, string description)
            : base(source, name, dataType, description) { }
    }

    public class Event
    {
        public Event(string source, string name)
        {
            Source = source;
            Name = name;
        }

        public string Source { get; private set; }
        public string Name { get; private set; }
    }

    public interface IDataClientService
    {
        void RegisterVariables(Variable[] variables);
        void SetVariable(Variable variable, object value);
        void TriggerEvent(Event dataEvent, Variable[] variables);
        /// <summary>Host side: the variable registered under the source and name, or null.</summary>
        Variable GetVariable(string source, string name);
        /// <summary>Host side: raised for each triggered event, with its variables, as it is triggered.</summary>
        event Action<Event, Variable[]> EventTriggered;
    }

    public class DataClientService : IDataClientService
    {
        private readonly ConcurrentDictionary<string, Variable> mVariables = new ConcurrentDictionary<string, Variable>();

        public event Action<Event, Variable[]> EventTriggered;

        public void RegisterVariables(Variable[] variables)
        {
            foreach (Variable variable in variables)
            {
                mVariables[variable.Source + "." + variable.Name] = variable;
            }
        }

        public void SetVariable(Variable variable, object value) { variable.Value = value; }

        public void TriggerEvent(Event dataEvent, Variable[] variables)
        {
            Action<Event, Variable[]> handler = EventTriggered;
            if (handler != null)
            {
                handler(dataEvent, variables ?? new Variable[0]);
            }
        }

        public Variable GetVariable(string source, string name)
        {
            Variable variable;
            mVariables.TryGetValue(source + "." + name, out variable);
            return variable;
        }
    }
}

namespace Cimetrix.CimControlFramework.FactoryAutomation
{
    public enum ResponseCode { Ack, Nak }

    /// <summary>
    /// A remote request to a service of a component, with its named parameters.
    /// </summary>
    public class Request
    {
        public Request(string source, string service, Dictionary<string, AValue> parameters)
        {
            Source = source;
            Service = service;
            Parameters = parameters;
        }

        public string Source { get; private set; }
        public string Service { get; private set; }
        public Dictionary<string, AValue> Parameters { get; private set; }
    }

    public class Response
    {
        public Response(Request request, ResponseCode code, string errorCode)
        {
            Request = request;
            Code = code;
            ErrorCode = errorCode;
        }

        public Request Request { get; private set; }
        public ResponseCode Code { get; private set; }
        public string ErrorCode { get; private set; }
    }

    public class RequestPostedEventArgs : EventArgs
    {
        public RequestPostedEventArgs(Request request) { Request = request; }
        public Request Request { get; private set; }
    }
}

namespace Cimetrix.CimControlFramework.Notifications
{
    public interface INotificationClientService
    {
        void RegisterService(string source, string name, string parameters, string description, EventHandler<RequestPostedEventArgs> handler);
        void PostResponse(Response response);
        /// <summary>
        /// Host side: delivers the request to the handler of its service and gives the response
        /// that the handler posted, or null when none was posted.
        /// </summary>
        Response PostRequest(Request request);
    }

    public class NotificationClientService : INotificationClientService
    {
        private readonly ConcurrentDictionary<string, EventHandler<RequestPostedEventArgs>> mServices = new ConcurrentDictionary<string, EventHandler<RequestPostedEventArgs>>();
        private readonly ConcurrentDictionary<Request, Response> mResponses = new ConcurrentDictionary<Request, Response>();

        public void RegisterService(string source, string name, string parameters, string description, EventHandler<RequestPostedEventArgs> handler)
        {
            mServices[source + "." + name] = handler;
        }

        public void PostResponse(Response response) { mResponses[response.Request] = response; }

        public Response PostRequest(Request request)
        {
            EventHandler<RequestPostedEventArgs> handler;
            if (!mServices.TryGetValue(request.Source + "." + request.Service, out handler))
            {
                return null;
            }
            try
            {
                handler(this, new RequestPostedEventArgs(request));
            }
            catch (Exception e)
            {
                // A handler that throws posts no response; the requester sees none.
                Trace.WriteLine(request.Service + " handler failed: " + e.Message);
            }
            Response response;
            mResponses.TryRemove(request, out response);
            return response;
        }
    }
}
