/*
 * Runs a single-instance helper process that answers commands from another process through a
 * CommandServer and forwards them to one static Connector. Main deletes the old log, takes a named
 * mutex, creates the server and connector, probes whether SimConnect loads, and hooks the command
 * handler. It then sets the named ready event and blocks until the named stop event is signalled,
 * after which everything is disposed. Each command passes through commandServer_CommandReceived to
 * a HandleCommand overload, which casts the positional parameters, calls the matching Connector
 * method and wraps the result in a response.
 */
using FSConnector;
using FSConnectorEntities;
using FSConnectorEntities.FlightControls;
using FSConnectorEntities.IO;
using Microsoft.FlightSimulator.SimConnect;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace renlaRen
{
    static class renlaRenProgram
    {
        /// <summary>
        /// Named auto-reset events that another process can open by name: eventStop wakes the
        /// single WaitOne in Main, and eventReady is set once the command handler is attached.
        /// </summary>
        internal static EventWaitHandle eventStop = new EventWaitHandle(false, EventResetMode.AutoReset, @"obdeRex_FSConnector_Stop");
        internal static EventWaitHandle eventReady = new EventWaitHandle(false, EventResetMode.AutoReset, @"obdeRex_FSConnector_Ready");
        /// <summary>
        /// Sits beside the executable; Main deletes it at start, so each run's log normally begins
        /// empty.
        /// </summary>
        static string logFilePath = Path.Combine(Application.StartupPath, "FSConnectorLog.log");
        /// <summary>
        /// Prevent multiple instances of this client.
        /// </summary>
        static string mutexName = @"A&/TDGFLSDFSDJKFT/343sdjflef";
        /// <summary>
        /// Serializes appends from LogMessage so that lines from different threads in this process
        /// don't interleave.
        /// </summary>
        static object lockObject = new object();

        /// <summary>
        /// Assigned in Main before the handler is subscribed, so HandleCommand sees a non-null
        /// connector.
        /// </summary>
        static Connector connector = null;

        internal static void LogMessage(String message)
        {
            try
            {
                lock (lockObject)
                {
                    // Each line reads like "14:05:09, Connector Created" followed by CRLF; only
                    // the time of day is logged, and any write failure is swallowed.
                    File.AppendAllText(logFilePath, DateTime.Now.ToString("HH:mm:ss") + ", " + message + "\r\n");
                }
            }
            catch { }
        }

        /// <summary>
        /// This method will fail if SimConnect.dll is missing. 
        /// Note: Will not fail if SimConnect actually isn't running, as it can still construct the object.
        /// </summary>
        static void Test()
        {
            // Constructs and immediately disposes a SimConnect object, so its only lasting effect
            // is to show whether the library can be loaded; Main catches whatever this throws.
            SimConnect c = new SimConnect("obdeRex Client", IntPtr.Zero, 0, null, 0);
            c.Dispose();
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        public static void Main()
        {
            // try to remove the existing log file
            try
            {
                if (File.Exists(logFilePath))
                    File.Delete(logFilePath);
            }
            catch { }

            // try to perform the operation
            Mutex instanceMutex = null;
            try
            {
                // prevent duplicate processes of this kind
                try
                {
                    // Requests initial ownership of the named mutex; if another process holds it,
                    // WaitOne with a zero timeout returns false at once and Main returns. That
                    // return still runs the finally block below but skips the closing "FSConnector
                    // End" line.
                    instanceMutex = new Mutex(true, mutexName);
                    if (!instanceMutex.WaitOne(0, true))
                    {
                        Trace.WriteLine("renlaRen is already running!");
                        return;
                    }
                }
                catch (Exception ex) { LogMessage("Mutex Exception: " + ex.ToString()); }

                // Reached even when creating the mutex threw, since that failure is only logged;
                // the null-conditional logs a missing version as an empty string.
                Version v = Assembly.GetExecutingAssembly().GetName().Version;
                LogMessage("Starting FSConnectorProgram, version: " + v?.ToString());
                LogMessage("Running P3D/FSX Variant");

                // Leaving the using block disposes the command server, whether the stop event
                // fired or an exception escaped.
                using (CommandServer commandServer = new CommandServer(FSConnectorConstants.renlaRenCommandServerName, FSConnectorConstants.obdeRexCommandServerName))
                {
                    LogMessage("CommandServer Created");

                    connector = new Connector(commandServer);
                    LogMessage("Connector Created");

                    // Test but ignore exceptions other than loading the simconnect.dll
                    try
                    {
                        // Cleared first so that only a FileNotFoundException naming the SimConnect
                        // assembly sets it; any other failure in Test is logged and startup goes
                        // on.
                        connector.SimConnectDLLIsMissing = false;
                        Test();
                        LogMessage("Running test succeeded");
                    }
                    catch (FileNotFoundException e)
                    {
                        if (e.FileName.Contains("Microsoft.FlightSimulator.SimConnect", StringComparison.InvariantCultureIgnoreCase))
                            connector.SimConnectDLLIsMissing = true;
                        else
                            LogMessage("Error running test: " + e.ToString());
                    }
                    catch (Exception ex)
                    {
                        LogMessage("Error running test: " + ex.ToString());
                    }

                    // Subscribed before eventReady is set, so a caller that waits for the ready
                    // signal finds its commands handled.
                    commandServer.CommandReceived += commandServer_CommandReceived;

                    eventReady.Set();
                    LogMessage("FSConnector Ready Signal Set");

                    // wait for external kill signal
                    eventStop.WaitOne();
                    LogMessage("FSConnector Stopping");
                }
            }
            catch (Exception ex)
            {
                // Any exception from setup or the wait is logged and then shown in a message box,
                // which blocks here until it is dismissed.
                LogMessage("Exception: " + ex.ToString());
                MessageBox.Show("FSConnectorProgram: " + ex.ToString());
            }
            finally
            {
                // clean up stuff
                try
                {
                    // Each cleanup step has its own try so one failure doesn't skip the rest, and
                    // the inner finally disposes each event even when Reset throws.
                    eventStop.Reset();
                }
                catch (Exception) { }
                finally
                { eventStop.Dispose(); }

                try
                {
                    eventReady.Reset();
                }
                catch (Exception) { }
                finally
                { eventReady.Dispose(); }

                try
                {
                    if (instanceMutex != null)
                        instanceMutex.Dispose();
                }
                catch (Exception) { }

                try
                {
                    if (connector != null)
                        GC.KeepAlive(connector);
                }
                catch (Exception) { }
            }
            LogMessage("FSConnector End");
        }

        private static void commandServer_CommandReceived(object sender, BaseCommandEventArgs e)
        {
            switch (e.Command.CommandType)
            {
                case CommandType.InvokeMethod:
                    e.Response = HandleCommand((InvokeMethodCommand)e.Command);
                    break;
                case CommandType.InvokeCallback:
                    // e.Command is a BaseCommand, so overload resolution picks the handler that
                    // rejects callbacks.
                    e.Response = HandleCommand(e.Command);
                    break;
                // Throwing here sends the exception out of the event handler instead of setting a
                // response.
                default:
                    throw new ApplicationException("Unsupported CommandType: " + e.Command.CommandType.ToString());
            }
        }

        private static BaseResponse HandleCommand(BaseCommand command)
        {
            // Always throws, so a callback command never gets a response from this process.
            throw new ApplicationException("Unsupported CommandType: " + command.CommandType.ToString());
        }

        private static BaseResponse HandleCommand(InvokeMethodCommand command)
        {
            // Kept as the reply for every case that doesn't assign response, such as the Enqueue
            // calls and SimConnectInit.
            BaseResponse response = new StandardResponse();

            // Parameters are positional and boxed, so each cast must match the boxed type exactly:
            // a boxed long at index 0 for EnqueueWaitCommand throws InvalidCastException instead
            // of being converted.
            var parameters = command.Parameters;
            switch (command.Method)
            {
                case MethodName.InitializeConnector:
                    bool simConnectDLLIsMissing;
                    // The out value is sent along with the result, so the caller learns whether
                    // the SimConnect library could be loaded.
                    response = new InitializationResponse(connector.InitializeConnector((int)parameters[0], out simConnectDLLIsMissing), simConnectDLLIsMissing);
                    break;
                case MethodName.KeepAlive:
                    response = new SucceededResponse(connector.KeepAlive());
                    break;
                case MethodName.TestCallback:
                    response = new SucceededResponse(connector.TestCallback());
                    break;
                case MethodName.EnqueueWaitCommand:
                    connector.EnqueueWaitCommand((int)parameters[0]);
                    break;
                case MethodName.EnqueuePMDGCommand:
                    connector.EnqueuePMDGCommand((EnumWrapper)parameters[0]);
                    break;
                case MethodName.EnqueueMaddogXCommand:
                    connector.EnqueueMaddogXCommand((ulong)parameters[0]);
                    break;
                case MethodName.EnqueueASCRJCDUCommand:
                    connector.EnqueueASCRJCDUCommand((int)parameters[0], (bool)parameters[1]);
                    break;
                case MethodName.EnqueueASCRJTabletCommand:
                    connector.EnqueueASCRJTabletCommand((int)parameters[0], (int)parameters[1]);
                    break;
                case MethodName.EnqueueTFDi_717_Command:
                    connector.EnqueueTFDi_717_Command((EnumWrapper)parameters[0]);
                    break;
                case MethodName.EnqueueTFDi_MD11_Command:
                    connector.EnqueueTFDi_MD11_Command((EnumWrapper)parameters[0]);
                    break;
                case MethodName.CanProcessCommandQueue:
                    response = new CanProcessQueueResponse(connector.CanProcessCommandQueue());
                    break;
                case MethodName.TryConnect:
                    // The empty list goes to TryConnect, and the same list is placed in the
                    // response, so whatever TryConnect adds travels back to the caller.
                    List<String> status = new List<String>();
                    bool connectEncounteredCOMException;
                    response = new TryConnectResponse(connector.TryConnect(status, out connectEncounteredCOMException), connectEncounteredCOMException, status);
                    break;
                case MethodName.GetStatus:
                    response = new GetStatusResponse(connector.GetStatus());
                    break;
                case MethodName.GetAircraftType:
                    response = new GetAircraftTypeResponse(connector.GetAircraftType());
                    break;
                case MethodName.ShowText:
                    // Needs a String and a boxed Single; a boxed double as the second parameter
                    // fails the cast.
                    response = new SucceededResponse(connector.ShowText((String)parameters[0], (Single)parameters[1]));
                    break;
                case MethodName.SimConnectInit:
                    // No response
                    connector.SimConnectInit();
                    break;
                case MethodName.ProcessSingleCommand:
                    response = new SucceededResponse(connector.ProcessSingleCommand());
                    break;
                case MethodName.ReceiveDispatch:
                    bool dispatchEncounteredCOMException;
                    response = new ReceiveDispatchResponse(connector.ReceiveDispatch(out dispatchEncounteredCOMException), dispatchEncounteredCOMException);
                    break;
                case MethodName.GetFlightControls:
                    // Yoke and surface positions come from two separate calls, one after the
                    // other, and are returned together.
                    FlightControlYokePosition yokePosition = connector.GetCurrentFlightControlYokePosition();
                    FlightControlSurfacePosition surfacePosition = connector.GetCurrentFlightControlSurfacePosition();
                    response = new GetFlightControlsResponse(yokePosition, surfacePosition);
                    break;
                case MethodName.SetTargetFlightControlPositions:
                    // Three positional parameters, the yoke targets, surface targets and override
                    // modes, each cast to its exact type.
                    connector.SetTargetFlightControlPositions((FlightControlYokePosition)parameters[0], (FlightControlSurfacePosition)parameters[1], (FlightControlOverrideModes)parameters[2]);
                    break;
                // An unlisted method makes no Connector call and still gets the default reply
                // rather than an error.
                default:
                    break;
            }

            return response;
        }
    }
}
