// The example host: it does the framework's part for the focus sensor component and no more.
// It starts the wafer stage stand-in and the component, then reads lines from standard input:
//   <Service> [Name=value ...]   posts a request (MachineNo as byte, true/false as bool, numbers as Int32)
//   call <Method> [args]         calls a public command of the component
//   sim <0|1>, unit <A|B|none>, stage <x>, line <true|false>, wait <ms>
// Each triggered event and each message that reaches MessageRespository is printed as it comes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Cimetrix.CimControlFramework.Common.Commands;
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

namespace FocusSensorHost
{
    internal static class Program
    {
        /// <summary>
        /// The first and second command-line arguments, when given, replace the two default driver
        /// type names in that order; the loop runs until standard input ends, and the method then
        /// returns 0.
        /// </summary>
        private static int Main(string[] args)
        {
            IDataClientService data = ServiceLocator<IDataClientService, DataClientService>.Service;
            // Subscribed before either component starts, so every event triggered from then on is
            // printed with its variables as Name=value pairs.
            data.EventTriggered += (e, variables) => Console.WriteLine("event {0}: {1}", e.Name, string.Join(" ", variables.Select(v => v.Name + "=" + v.Value)));
            // A background thread, so its endless wait on the message repository does not keep the
            // process alive after input ends.
            new Thread(PrintMessages) { IsBackground = true }.Start();

            WaferStage stage = new WaferStage("WaferStage");
            FocusSensorProxy proxy = new FocusSensorProxy("FocusSensor", stage,
                args.Length > 0 ? args[0] : "TALTALOR.Peripheral.Settles.AutoFocus.FLS.FocusSensorDriver,TALTALOR.Peripheral.Settles",
                args.Length > 1 ? args[1] : "TALTALOR.PeripheralProxy.FocusSensorDriverSim,TALTALOR.PeripheralProxy");
            // Start runs CreateVariables and then RegisterNotificationServiceServices; the stage
            // is started before the proxy that was given it.
            stage.Start();
            proxy.Start();
            Console.WriteLine("machine number: {0}", proxy.mMachineNoMC);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries makes runs of spaces act as one, and a blank line yields no
                // words and is skipped.
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                // Any exception from one line, such as a missing word, a bad number or no matching
                // method, is printed and the next line is read.
                try
                {
                    switch (words[0])
                    {
                        case "call":
                            // Takes the first public method with that name that returns
                            // ICommandProxy and has at least as many parameters as arguments
                            // given; if none matches, First throws.
                            MethodInfo method = typeof(FocusSensorProxy).GetMethods().First(m => m.Name == words[1] && m.ReturnType == typeof(ICommandProxy) && m.GetParameters().Length >= words.Length - 2);
                            // Each parameter gets its word parsed to the parameter's type or, past
                            // the given words, its declared default; for a method taking (int
                            // value, byte machineNo = 1), "call Name 5" passes 5 and 1.
                            object[] arguments = method.GetParameters().Select((p, i) => i + 2 < words.Length ? Parse(words[i + 2], p.ParameterType) : p.DefaultValue).ToArray();
                            // WaitForCompletion blocks until the component's queue thread has run
                            // the command, so each line finishes before the next is read.
                            ICommandResult result = ((ICommandProxy)method.Invoke(proxy, arguments)).WaitForCompletion();
                            Console.WriteLine(result.Failed ? "failed " + result.ErrorCode : "succeeded");
                            break;
                        case "sim":
                            data.SetVariable(proxy.mSimulateMode, int.Parse(words[1]));
                            break;
                        case "unit":
                            // Any word other than A or B sets 0, which selects no unit.
                            Global.MetroUnitUseNow = words[1] == "A" ? MetroUnitType.MetroUnitA : words[1] == "B" ? MetroUnitType.MetroUnitB : 0;
                            break;
                        case "stage":
                            // The invariant culture makes "1.5" read the same whatever the
                            // machine's locale.
                            stage.XPosition = double.Parse(words[1], CultureInfo.InvariantCulture);
                            break;
                        case "line":
                            proxy.mLineModeSecondProcess = bool.Parse(words[1]);
                            break;
                        case "wait":
                            Thread.Sleep(int.Parse(words[1]));
                            break;
                        default:
                            // The first word names the service and the rest are Name=value pairs:
                            // "MachineNo=2 Level=30" gives a byte 2 and an Int32 30. A word
                            // without "=" or a repeated name throws.
                            Dictionary<string, AValue> parameters = words.Skip(1).Select(w => w.Split('=')).ToDictionary(p => p[0], p =>
                                p[0] == "MachineNo" ? new BiValue(byte.Parse(p[1])) : p[1] == "true" || p[1] == "false" ? new BoValue(bool.Parse(p[1])) : (AValue)new I4Value(int.Parse(p[1])));
                            Response response = ServiceLocator<INotificationClientService, NotificationClientService>.Service.PostRequest(new Request(proxy.Name, words[0], parameters));
                            // A null response is reported instead of being dereferenced.
                            Console.WriteLine(response == null ? words[0] + ": no response" : words[0] + ": " + response.Code + " " + response.ErrorCode);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
            return 0;
        }

        private static object Parse(string word, Type type)
        {
            // Enum names go through Enum.Parse, which is case-sensitive; other types go through
            // Convert.ChangeType, so "2" for a byte parameter gives 2.
            return type.IsEnum ? Enum.Parse(type, word) : Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        private static void PrintMessages()
        {
            BaseMessage message;
            // Timeout.Infinite makes TryTake wait until a message is added, so the loop ends only
            // if TryTake returns false.
            while (MessageRespository.Instance.TryTake(out message, Timeout.Infinite))
            {
                SingleStressPointResultMessage result = message as SingleStressPointResultMessage;
                SinglePointAlignmentCompleteMessage align = message as SinglePointAlignmentCompleteMessage;
                // A stress result prints its result pairs; every other message is printed as an
                // alignment completion with its PointSeq.
                Console.WriteLine("message {0}: {1}", message.ProcessType, result != null
                    ? string.Join(" ", result.StressResult.Select(p => p.Key + "=" + p.Value))
                    : "PointSeq=" + align.PointSeq);
            }
        }
    }
}
