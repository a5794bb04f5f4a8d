// Stand-in for the host program that starts renlaRen beside the flight simulator. The real host
// is not rebuilt: this console program serves the connector's callbacks, sends one method command
// per line of its input and prints each response and callback (see README.md, "The stand-in
// host"). When its input ends it exits, and the connector's watchdog then stops the connector.
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using FSConnectorEntities;
using FSConnectorEntities.FlightControls;
using FSConnectorEntities.IO;

namespace Host
{
    static class Program
    {
        static int Main()
        {
            using (var server = new CommandServer(FSConnectorConstants.obdeRexCommandServerName, FSConnectorConstants.renlaRenCommandServerName))
            {
                server.CommandReceived += (sender, e) =>
                {
                    var callback = (InvokeCallbackCommand)e.Command;
                    Console.WriteLine("callback " + callback.Name + " " + Format(callback.Parameters));
                };

                // Waits until the program answers.
                var waiting = Stopwatch.StartNew();
                while (true)
                {
                    try
                    {
                        server.SendCommand(new InvokeMethodCommand(MethodName.KeepAlive));
                        break;
                    }
                    catch (Exception)
                    {
                        if (waiting.Elapsed.TotalSeconds > 30)
                        {
                            Console.WriteLine("error: renlaRen does not answer");
                            return 1;
                        }
                        Thread.Sleep(200);
                    }
                }
                Console.WriteLine("connected");

                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                        continue;
                    try
                    {
                        BaseResponse response = server.SendCommand(Parse(line.Trim()));
                        Console.WriteLine("response " + response.GetType().Name + " " + Format(response));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("error " + ex.GetType().Name + ": " + ex.Message);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// A method name and its arguments, separated by spaces; missing arguments are left out.
        /// </summary>
        static InvokeMethodCommand Parse(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var method = (MethodName)Enum.Parse(typeof(MethodName), words[0]);
            string[] args = words.Skip(1).ToArray();
            switch (method)
            {
                case MethodName.InitializeConnector:
                    return new InvokeMethodCommand(method, args.Length > 0 ? int.Parse(args[0]) : Process.GetCurrentProcess().Id);
                case MethodName.EnqueueWaitCommand:
                    return new InvokeMethodCommand(method, Arguments(args, a => int.Parse(a)));
                case MethodName.EnqueueMaddogXCommand:
                    return new InvokeMethodCommand(method, Arguments(args, a => ulong.Parse(a)));
                case MethodName.EnqueueASCRJCDUCommand:
                    return new InvokeMethodCommand(method, Arguments(args, a => int.Parse(a), a => bool.Parse(a)));
                case MethodName.EnqueueASCRJTabletCommand:
                    return new InvokeMethodCommand(method, Arguments(args, a => int.Parse(a), a => int.Parse(a)));
                case MethodName.EnqueuePMDGCommand:
                case MethodName.EnqueueTFDi_717_Command:
                case MethodName.EnqueueTFDi_MD11_Command:
                    // EnumType.Member data
                    return new InvokeMethodCommand(method, Arguments(args, a => new EnumWrapper
                    {
                        Enum = (Enum)Enum.Parse(typeof(EnumWrapper).Assembly.GetType("FSConnectorEntities." + a.Split('.')[0], true), a.Split('.')[1]),
                        Data = args.Length > 1 ? uint.Parse(args[1]) : 0
                    }));
                case MethodName.ShowText:
                    // ShowText <seconds> <text>
                    return args.Length < 2 ? new InvokeMethodCommand(method)
                        : new InvokeMethodCommand(method, string.Join(" ", args.Skip(1)), float.Parse(args[0], CultureInfo.InvariantCulture));
                case MethodName.SetTargetFlightControlPositions:
                    // <yoke aileron> <yoke elevator> <aileron> <elevator> <elevator trim> <modes>
                    return args.Length < 6 ? new InvokeMethodCommand(method) : new InvokeMethodCommand(method,
                        new FlightControlYokePosition { AileronPosition = int.Parse(args[0]), ElevatorPosition = int.Parse(args[1]) },
                        new FlightControlSurfacePosition
                        {
                            AileronPosition = double.Parse(args[2], CultureInfo.InvariantCulture),
                            ElevatorPosition = double.Parse(args[3], CultureInfo.InvariantCulture),
                            ElevatorTrimPosition = double.Parse(args[4], CultureInfo.InvariantCulture)
                        },
                        (FlightControlOverrideModes)Enum.Parse(typeof(FlightControlOverrideModes), args[5]));
                default:
                    return new InvokeMethodCommand(method);
            }
        }

        static object[] Arguments(string[] args, params Func<string, object>[] parsers)
        {
            return args.Zip(parsers, (arg, parse) => parse(arg)).ToArray();
        }

        /// <summary>
        /// A value with its members; a CDUData also with its rows of text.
        /// </summary>
        static string Format(object value)
        {
            if (value == null)
                return "null";
            Type type = value.GetType();
            if (value is string || value is Enum || type.IsPrimitive)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is IEnumerable)
                return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Format)) + "]";

            var members = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0 && p.Name != "Cells").Select(p => p.Name + "=" + Format(p.GetValue(value)))
                .Concat(type.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Format(f.GetValue(value))));
            string text = "{" + string.Join(", ", members) + "}";

            var cdu = value as CDUData;
            for (int row = 0; cdu != null && row < cdu.RowCount; row++)
            {
                var symbols = Enumerable.Range(0, cdu.ColumnCount).Select(column => cdu.Cells[column * cdu.RowCount + row].Symbol);
                text += Environment.NewLine + "    |" + new string(symbols.Select(s => s < 32 ? ' ' : (char)s).ToArray()) + "|";
            }
            return text;
        }
    }
}
