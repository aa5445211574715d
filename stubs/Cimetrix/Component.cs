// Stand-in for the Cimetrix CIMControlFramework, the host framework that this component runs on.
// The framework is not available here; this is a plain replacement with only the members that the
// component calls, and the host side that starts a component and talks to it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Cimetrix.CimControlFramework.Common.Commands;
using Cimetrix.CimControlFramework.Equipment;

namespace Cimetrix.CimControlFramework.Common.Commands
{
    public interface ICommandResult
    {
        bool Failed { get; }
        string ErrorCode { get; }
    }

    public interface ICommandProxy
    {
        /// <summary>
        /// Blocks until the command has run and gives its result.
        /// </summary>
        ICommandResult WaitForCompletion();
    }

    public static class CommandResults
    {
        private class Result : ICommandResult
        {
            public bool Failed { get; set; }
            public string ErrorCode { get; set; }
        }

        public static ICommandResult Succeeded { get { return new Result { Failed = false, ErrorCode = string.Empty }; } }

        public static ICommandResult Failed(string errorCode) { return new Result { Failed = true, ErrorCode = errorCode }; }
    }
}

namespace Cimetrix.CimControlFramework.Equipment
{
    public enum ComponentStates { Idle, Executing }
}

namespace Cimetrix.CimControlFramework.Equipment.Components
{
    /// <summary>
    /// A component of the equipment. Each component has its own command queue, served by its own
    /// thread: commands run one at a time, in the order they were queued. An exception that escapes
    /// a command gives a failed result with the exception's message.
    /// </summary>
    public abstract class Component
    {
        private readonly BlockingCollection<CommandProxy> mCommands = new BlockingCollection<CommandProxy>();

        protected Component(string name)
        {
            Name = name;
            Thread thread = new Thread(() =>
            {
                foreach (CommandProxy command in mCommands.GetConsumingEnumerable())
                {
                    command.Run();
                }
            });
            thread.IsBackground = true;
            thread.Name = name;
            thread.Start();
        }

        public string Name { get; private set; }
        public TimeSpan NominalServicePeriod { get; set; }
        public ComponentStates ComponentState { get; protected set; }

        /// <summary>
        /// Host side: starts the component as the framework does, creating its variables and then
        /// registering its services.
        /// </summary>
        public void Start()
        {
            CreateVariables();
            RegisterNotificationServiceServices();
        }

        public ICommandProxy Initialize() { return EnqueueCommand(PerformInitialize, "Initialize"); }
        public ICommandProxy Shutdown() { return EnqueueCommand(PerformShutdown, "Shutdown"); }

        protected ICommandProxy EnqueueCommand(Func<ICommandResult> command, string name)
        {
            CommandProxy proxy = new CommandProxy(command);
            mCommands.Add(proxy);
            return proxy;
        }

        /// <summary>
        /// The stand-in keeps no subscribers: registered variables are read where they stand.
        /// </summary>
        protected void PublishVariables() { }

        protected virtual void CreateVariables() { }
        protected virtual void RegisterNotificationServiceServices() { }
        protected virtual ICommandResult PerformInitialize() { return CommandResults.Succeeded; }
        protected virtual ICommandResult PerformShutdown() { return CommandResults.Succeeded; }

        private class CommandProxy : ICommandProxy
        {
            private readonly Func<ICommandResult> mCommand;
            private readonly ManualResetEventSlim mCompleted = new ManualResetEventSlim();
            private ICommandResult mResult;

            public CommandProxy(Func<ICommandResult> command) { mCommand = command; }

            public void Run()
            {
                try
                {
                    mResult = mCommand();
                }
                catch (Exception e)
                {
                    mResult = CommandResults.Failed(e.Message);
                }
                mCompleted.Set();
            }

            public ICommandResult WaitForCompletion()
            {
                mCompleted.Wait();
                return mResult;
            }
        }
    }
}
