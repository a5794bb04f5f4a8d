/*
 * Keeps per-aircraft display buffers and state records, a thread-safe queue of outgoing commands,
 * and the SimConnect init connection used for subscriptions, flight control overrides and
 * on-screen text. InitializeConnector starts a watchdog that raises
 * renlaRen.renlaRenProgram.eventStop once the parent process exits. TryConnect must run first,
 * because it creates the connection that SimConnectInit, SetTargetFlightControlPositions and
 * ShowText call through. The Enqueue methods only add commands to the queue.
 * CanProcessCommandQueue reports whether there is work and whether simConnectCommunicator is set
 * to carry it out. GetStatus turns the connection flag and currentAircraft into the status record
 * for clients.
 */
using System;
using System.Collections.Generic;
using Microsoft.FlightSimulator.SimConnect;
using System.Runtime.InteropServices;
using System.Diagnostics;
using FSConnectorEntities.FlightControls;
using System.Threading;
using FSConnectorEntities.IO;
using System.Collections.Concurrent;
using FSConnectorEntities;

namespace FSConnector
{
    public partial class Connector
    {
        // Improve Data gathering speed with last received data structs
        FSConnectorEntities.CDUData pmdg_B737NGX_CDUL = CDUData.Default;
        FSConnectorEntities.CDUData pmdg_B737NGX_CDUR = CDUData.Default;
        /// <summary>
        /// One state record per aircraft family is created here and reused, so each data update can
        /// overwrite an existing object rather than allocate a new one.
        /// </summary>
        PMDG_B777X_MSFS_DataRef pmdg_B777X_StateData = new PMDG_B777X_MSFS_DataRef();

        PMDG_NG3_MSFS_DataRef pmdg_B737NG3_StateData = new PMDG_NG3_MSFS_DataRef();
        PMDG_B747_DataRef pmdg_B747_StateData = new PMDG_B747_DataRef();

        // Improve Data gathering speed with last received data structs
        FSConnectorEntities.CDUData pmdg_B777X_CDUL = CDUData.Default;
        FSConnectorEntities.CDUData pmdg_B777X_CDUC = CDUData.Default;
        FSConnectorEntities.CDUData pmdg_B777X_CDUR = CDUData.Default;

        // Improve Data gathering speed with last received data structs
        FSConnectorEntities.CDUData pmdg_B747_CDUL = CDUData.Default;
        FSConnectorEntities.CDUData pmdg_B747_CDUC = CDUData.Default;
        FSConnectorEntities.CDUData pmdg_B747_CDUR = CDUData.Default;

        // Buffering data gathering speed with last received data structs
        FSConnectorEntities.CDUData maddogX_CDUL = CDUData.Default;
        FSConnectorEntities.CDUData maddogX_CDUR = CDUData.Default;
        /// <summary>
        /// Unlike the Default-sized buffers, this one is built with explicit dimensions (4, 24), so
        /// its size differs from the left and right buffers above.
        /// </summary>
        FSConnectorEntities.CDUData maddogX_PMS = new CDUData(4, 24);

        /// <summary>
        /// Both CRJ buffers use explicit dimensions (15, 24) rather than CDUData.Default.
        /// </summary>
        FSConnectorEntities.CDUData asCRJ_CDUL = new CDUData(15, 24);
        FSConnectorEntities.CDUData asCRJ_CDUR = new CDUData(15, 24);

        FSConnectorEntities.CDUData tfdi_B717_CDUL = CDUData.Default;
        FSConnectorEntities.CDUData tfdi_B717_CDUR = CDUData.Default;

        FSConnectorEntities.CDUData tfdi_MD11_CDUL = CDUData.Default;
        FSConnectorEntities.CDUData tfdi_MD11_CDUC = CDUData.Default;
        FSConnectorEntities.CDUData tfdi_MD11_CDUR = CDUData.Default;

        // Improved command performance
        ConcurrentQueue<SendCommandData> commandQueue = new ConcurrentQueue<SendCommandData>();

        /// <summary>
        /// Both start at DateTime.MinValue, so any interval measured from them is very large until
        /// they are first assigned.
        /// </summary>
        DateTime lastInitProcTime = DateTime.MinValue;
        DateTime lastRequestAirPath = DateTime.MinValue;

        #region Init

        /// <summary>
        /// Captured at construction; the startup-time log lines in InitializeConnector and
        /// TryConnect subtract it from DateTime.Now.
        /// </summary>
        private readonly DateTime creationTime = DateTime.Now;
        private bool processSingleCommandOnce = true;

        /// <summary>
        /// Only stores the command server; no SimConnect connection is opened here, that happens in
        /// TryConnect.
        /// </summary>
        public Connector(CommandServer commandServer)
        {
            this.commandServer = commandServer;
        }

        /// <summary>
        /// Reports SimConnectDLLIsMissing through the out parameter, starts the watchdog if none is
        /// running, logs the elapsed startup time and returns true in every case.
        /// </summary>
        public bool InitializeConnector(int parentProcessId, out bool simConnectDLLIsMissing)
        {
            simConnectDLLIsMissing = this.SimConnectDLLIsMissing;

            // Initiate Watchdog
            if (!this.watchdogRunning)
            {
                // The watchdog runs on a thread-pool thread and polls the parent process for as
                // long as it lives, so it holds that pool thread for the whole session.
                // watchdogRunning is set only once the work item starts, so calls made before then
                // can each queue their own watchdog.
                ThreadPool.QueueUserWorkItem((x) =>
                {
                    // This flag is set on the pool thread, not before QueueUserWorkItem, which is
                    // why the earlier comment warns that several watchdogs can be queued.
                    this.watchdogRunning = true;

                    //Get Process
                    List<Process> processes = new List<Process>(); // Use list types in case of multiple entries, which we should cover since the process names may change in the future without adjacent adjustments in the clients
                    Process parentProcess = null;
                    try
                    {
                        // Process.GetProcessById throws ArgumentException when no process with
                        // that id is running. That exception is swallowed so the name lookup below
                        // can take over.
                        parentProcess = Process.GetProcessById(parentProcessId);
                    }
                    catch (ArgumentException) { }
                    if (parentProcess != null)
                    {
                        processes.Add(parentProcess);
                    }

                    // Fallback when the given parent id is gone or invalid: look for processes by
                    // the name given here.
                    if (processes.Count == 0)
                    {
                        processes.AddRange(Process.GetProcessesByName("obdeRex") );
                    }

                    // Only an unambiguous single match is watched. With zero matches, or with two
                    // or more, the work item ends at once and this watchdog never sets eventStop.
                    if (processes.Count == 1)
                    {
                        renlaRen.renlaRenProgram.LogMessage("WatchDog looking for process: " + processes[0].ProcessName);
                        // Polled: under Mono, WaitForExit returns at once for a process that
                        // this one did not start.
                        while (!processes[0].HasExited)
                            Thread.Sleep(250);
                        renlaRen.renlaRenProgram.LogMessage("WatchDog detected process has closed!");
                        try
                        {
                            // Setting eventStop is the shutdown signal for the program. Exceptions
                            // are logged and not rethrown because an unhandled exception on a
                            // thread-pool thread would terminate the whole process.
                            renlaRen.renlaRenProgram.eventStop.Set();
                        }
                        catch (Exception ex)
                        {
                            renlaRen.renlaRenProgram.LogMessage($"Watchdog Exception: { ex.ToString()}");
                        }
                    }
                });
            }

            // Log current Startup time difference -> Profiling for further performance improvements of MSFS startup.
            renlaRen.renlaRenProgram.LogMessage($"Time since startup [ms]: { (DateTime.Now - creationTime).TotalMilliseconds.ToString() }");

            // We should have been initialized with the parentProcessId parameter
            return true;
        }
        #endregion

        #region Destructor

        /// <summary>
        /// Runs only when the garbage collector finalizes the instance. GC.KeepAlive keeps
        /// commandServer reachable at least until this point.
        /// </summary>
        ~Connector()
        {
            renlaRen.renlaRenProgram.LogMessage("Connector Finalizer");
            GC.KeepAlive(this.commandServer);
        }
        #endregion

        #region Flight Controls

        /// <summary>
        /// Stores the requested overrides and targets, then raises or restores input-group priority
        /// per axis and writes the surface positions to the user aircraft. It requires
        /// simConnectInit from TryConnect.
        /// </summary>
        public void SetTargetFlightControlPositions(
            FlightControlYokePosition yokePosition, 
            FlightControlSurfacePosition surfacePosition, 
            FlightControlOverrideModes overrideModes
            )
        {
            this.currentFlightControlOverrides = overrideModes;
            this.targetFlightControlYokePosition = yokePosition;

            // Only the elevator, aileron and elevator-trim values are copied into the existing
            // target record field by field, rather than replacing the record.
            this.targetFlightControlSurfacePosition.ElevatorPosition = surfacePosition.ElevatorPosition;
            this.targetFlightControlSurfacePosition.AileronPosition = surfacePosition.AileronPosition;
            this.targetFlightControlSurfacePosition.ElevatorTrimPosition = surfacePosition.ElevatorTrimPosition;

            // Priority is changed only when an axis's override flag differs from its cached mask
            // state, so repeated calls with the same flags send nothing. Example: with
            // isAileronMasked false, passing ForceAileronOverride alone raises only the aileron
            // group, and the elevator group stays at default.
            bool newOverrideMode = (overrideModes & FlightControlOverrideModes.ForceAileronOverride) != 0;

            if (newOverrideMode != this.isAileronMasked)
            {
                // HIGHEST_MASKABLE puts this client's group first in line and lets it mask the
                // axis events, which SimConnectInit added as maskable. This keeps the user's
                // aileron input from reaching the sim while the override is active; default
                // priority passes it through again.
                this.simConnectInit.SetNotificationGroupPriority(Input_Group.Aileron, (newOverrideMode) ? SimConnect.SIMCONNECT_GROUP_PRIORITY_HIGHEST_MASKABLE : SimConnect.SIMCONNECT_GROUP_PRIORITY_DEFAULT);
                this.isAileronMasked = newOverrideMode;
            }

            newOverrideMode = (overrideModes & FlightControlOverrideModes.ForceElevatorOverride) != 0;

            if (newOverrideMode != this.isElevatorMasked)
            {
                this.simConnectInit.SetNotificationGroupPriority(Input_Group.Elevator, (newOverrideMode) ? SimConnect.SIMCONNECT_GROUP_PRIORITY_HIGHEST_MASKABLE : SimConnect.SIMCONNECT_GROUP_PRIORITY_DEFAULT);
                this.isElevatorMasked = newOverrideMode;
            }

            // Surface positions are written only while at least one of the two overrides is set.
            // With no override, the targets are stored but nothing is sent to the sim.
            if ((overrideModes & (FlightControlOverrideModes.ForceAileronOverride | FlightControlOverrideModes.ForceElevatorOverride)) != 0)
            {
                this.simConnectInit.SetDataOnSimObject(DATA_REQUESTS.RequestFlightControls, SimConnect.SIMCONNECT_OBJECT_ID_USER, 0, this.targetFlightControlSurfacePosition);
            }
        }

        /// <summary>
        /// Both getters return the last stored values without querying the sim.
        /// </summary>
        public FlightControlYokePosition GetCurrentFlightControlYokePosition() { return currentFlightControlYokePosition; }
        public FlightControlSurfacePosition GetCurrentFlightControlSurfacePosition() { return currentFlightControlSurfacePosition; }
        #endregion

        #region Process Queue

        /// <summary>
        /// Each Enqueue method wraps its arguments in a SendCommandData subtype. None checks the
        /// connection, so commands can pile up while disconnected and are only sent once processing
        /// runs.
        /// </summary>
        public void EnqueueWaitCommand(int sleepTime)
        {
            try
            {
                this.commandQueue.Enqueue(new SendWaitCommand
                {
                    WaitTime = sleepTime
                });
            }
            catch (Exception ex)
            {
                renlaRen.renlaRenProgram.LogMessage($"Exception: { ex.ToString()}");
                throw ex;
            }
        }

        /// <summary>
        /// The event code and its data argument are copied unchanged from the wrapper.
        /// </summary>
        public void EnqueuePMDGCommand(EnumWrapper eventData)
        {
            try
            {
                this.commandQueue.Enqueue(new SendCommandDataPMDG
                {
                    EventCode = eventData.Enum,
                    Data = eventData.Data
                });
            }
            catch (Exception ex)
            {
                renlaRen.renlaRenProgram.LogMessage($"Exception: { ex.ToString()}");
                throw ex;
            }
        }

        public void EnqueueMaddogXCommand(ulong controlCode)
        {
            try
            {
                this.commandQueue.Enqueue(new SendCommandDataMaddogX
                {
                    ControlCode = controlCode
                });
            }
            catch (Exception ex)
            {
                renlaRen.renlaRenProgram.LogMessage($"Exception: { ex.ToString()}");
                throw ex;
            }
        }

        /// <summary>
        /// CDU presses and tablet clicks share one command type. IsCDUCommand tells the consumer
        /// which set of fields is meaningful.
        /// </summary>
        public void EnqueueASCRJCDUCommand(int controlCode, bool isLeftCDU)
        {
            try
            {
                this.commandQueue.Enqueue(new SendCommandDataASCRJ
                {
                    IsCDUCommand = true,
                    CDUControlCode = controlCode,
                    IsLeftCDU = isLeftCDU
                });
            }
            catch (Exception ex)
            {
                renlaRen.renlaRenProgram.LogMessage($"Exception: { ex.ToString()}");
                throw ex;
            }
        }

        public void EnqueueASCRJTabletCommand(int mouseX, int mouseY)
        {
            try
            {
                // Tablet commands leave the CDU fields at their defaults and carry only the mouse
                // coordinates.
                this.commandQueue.Enqueue(new SendCommandDataASCRJ
                {
                    IsCDUCommand = false,
                    TabletMouseX = mouseX,
                    TabletMouseY = mouseY
                });
            }
            catch (Exception ex)
            {
                renlaRen.renlaRenProgram.LogMessage($"Exception: { ex.ToString()}");
                throw ex;
            }
        }

        public void EnqueueTFDi_717_Command(EnumWrapper eventData)
        {
            try
            {
                this.commandQueue.Enqueue(new SendCommandDataTFDi_717
                {
                    EventCode = eventData.Enum,
                    Data = eventData.Data
                });
            }
            catch (Exception ex)
            {
                renlaRen.renlaRenProgram.LogMessage($"Exception: { ex.ToString()}");
                throw ex;
            }
        }

        public void EnqueueTFDi_MD11_Command(EnumWrapper eventData)
        {
            try
            {
                this.commandQueue.Enqueue(new SendCommandDataTFDi_MD11
                {
                    EventCode = eventData.Enum,
                    Data = eventData.Data
                });
            }
            catch (Exception ex)
            {
                renlaRen.renlaRenProgram.LogMessage($"Exception: { ex.ToString()}");
                throw ex;
            }
        }

        /// <summary>
        /// Returns true only when the communicator connection exists and at least one command is
        /// waiting. A queue filled while that connection is null reports false until the connection
        /// is set.
        /// </summary>
        public bool CanProcessCommandQueue()
        {
            try
            {
                return (this.simConnectCommunicator != null) && !this.commandQueue.IsEmpty;
            }
            catch (Exception ex)
            {
                renlaRen.renlaRenProgram.LogMessage($"Exception: { ex.ToString()}");
                throw ex;
            }
        }
        #endregion

        #region Connect

        /// <summary>
        /// Opens the SimConnect connection and stores it in simConnectInit. It returns true on
        /// success and false on any exception. The out flag tells the caller whether the failure
        /// was a COMException.
        /// </summary>
        public bool TryConnect(
            List<string> messageLog,
            out bool encounteredCOMException
            )
        {
            renlaRen.renlaRenProgram.LogMessage($"In TryConnect: Time since startup [ms]: { (DateTime.Now - creationTime).TotalMilliseconds.ToString() }");
            encounteredCOMException = false;
            try
            {
                messageLog.Add("Inside TryConnect!");

                // The aircraft type is reset to Invalid before each attempt, so GetStatus reports
                // an unsupported aircraft until a type is identified again.
                currentAircraft = AircraftType.Invalid;
                SimConnect simconnect = null;

                #region Connect to SimConnect

                // Connect to SimConnect and initialize event receivers
                messageLog.Add("Before SimConnect Constructor!");
                // The managed SimConnect constructor throws a COMException when no simulator is
                // reachable. That exception is handled in the catch below.
                simconnect = new SimConnect("obdeRex Client", IntPtr.Zero, 0, null, 0);
                messageLog.Add("After SimConnect Constructor!");

                #endregion Connect to SimConnect

                // ok, we're successfully connected to FSX!
                if (simconnect != null)
                {
                    // later used by whole code
                    simConnectInit = simconnect; // only for faster access
                    isConnected = true; // Pay attention, that this is only for the connection establishment, and not if the super type has been discovered
                    return true;
                }

                messageLog.Add("In TryConnect: SimConnect is null!");
                isConnected = false;
            }
            #region COM Exception
            catch (COMException COMEx)
            {
                // On a COM failure both connections are released, CallOnResetData is invoked and
                // the aircraft type is reset. This leaves the connector in a clean disconnected
                // state for the next attempt.
                encounteredCOMException = true;
                renlaRen.renlaRenProgram.LogMessage($"COM Exception in TryConnect: { COMEx.ToString()}");

                isConnected = false;
                CleanupSimConnect(ref simConnectInit);
                CleanupSimConnect(ref simConnectCommunicator);
                CallOnResetData();
                currentAircraft = AircraftType.Invalid;
                return false;
            }
            #endregion COM Exception
            #region Exception
            catch (Exception ex)
            {
                // Unlike the COM path, a generic exception leaves isConnected and the existing
                // connections as they were. It only logs to both the program log and the caller's
                // messageLog.
                renlaRen.renlaRenProgram.LogMessage($"Exception: { ex.ToString()}");
                messageLog.Add("In TryConnect: Caught generic exception: " + ex.ToString());
                return false;
            }
            #endregion Exception

            messageLog.Add("In TryConnect: Returning false!"); // should never reach this statement..
            return false;
        }

        /// <summary>
        /// Subscribes the init connection to what SignalProcFuncInit and
        /// SetTargetFlightControlPositions read: the sim start and pause events, the yoke axes (each
        /// in its own input group at default priority) and the aircraft and flight control data.
        /// </summary>
        public void SimConnectInit()
        {
            try
            {
                // Needs simConnectInit from a successful TryConnect. If it is null, the first call
                // throws, and that exception is logged and rethrown.
                this.simConnectInit.SubscribeToSystemEvent(MainEvents.EVENT_SIM_START, "SimStart");
                this.simConnectInit.SubscribeToSystemEvent(MainEvents.EVENT_PAUSED, "Pause");

                this.simConnectInit.MapClientEventToSimEvent(MainEvents.CONTROL_Aileron, "AXIS_AILERONS_SET");
                this.simConnectInit.MapClientEventToSimEvent(MainEvents.CONTROL_Elevator, "AXIS_ELEVATOR_SET");
                this.simConnectInit.MapClientEventToSimEvent(MainEvents.CONTROL_Rudder, "AXIS_RUDDER_SET");
                // The final true makes these events maskable. Without it, raising a group to
                // HIGHEST_MASKABLE in SetTargetFlightControlPositions could not hold back the
                // user's axis input.
                this.simConnectInit.AddClientEventToNotificationGroup(Input_Group.Aileron, MainEvents.CONTROL_Aileron, true);
                this.simConnectInit.AddClientEventToNotificationGroup(Input_Group.Elevator, MainEvents.CONTROL_Elevator, true);
                this.simConnectInit.AddClientEventToNotificationGroup(Input_Group.Rudder, MainEvents.CONTROL_Rudder, true);
                this.simConnectInit.SetNotificationGroupPriority(Input_Group.Aileron, SimConnect.SIMCONNECT_GROUP_PRIORITY_DEFAULT);
                this.simConnectInit.SetNotificationGroupPriority(Input_Group.Elevator, SimConnect.SIMCONNECT_GROUP_PRIORITY_DEFAULT);
                this.simConnectInit.SetNotificationGroupPriority(Input_Group.Rudder, SimConnect.SIMCONNECT_GROUP_PRIORITY_DEFAULT);

                // SimConnect fills the registered struct in definition order. These four FLOAT64
                // fields must therefore match the field order and types of FSAircraftData.
                this.simConnectInit.AddToDataDefinition(DEFINITIONS.FSAircraftData, "PLANE LATITUDE", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, 0);
                this.simConnectInit.AddToDataDefinition(DEFINITIONS.FSAircraftData, "PLANE LONGITUDE", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, 0);
                this.simConnectInit.AddToDataDefinition(DEFINITIONS.FSAircraftData, "PLANE ALTITUDE", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0, 0);
                this.simConnectInit.AddToDataDefinition(DEFINITIONS.FSAircraftData, "PLANE HEADING DEGREES TRUE", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, 0);
                this.simConnectInit.RegisterDataDefineStruct<FSAircraftData>(DEFINITIONS.FSAircraftData);
                // SIM_FRAME with the CHANGED flag checks every sim frame but sends data only when
                // a value actually changed.
                this.simConnectInit.RequestDataOnSimObject(DATA_REQUESTS.RequestAircraftData, DEFINITIONS.FSAircraftData, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.CHANGED, 0, 0, 0);

                // Aileron, elevator, then trim must match the field order of
                // FlightControlSurfacePosition. The same struct is sent back in
                // SetTargetFlightControlPositions. Trim is in radians, while the two surfaces use
                // position units.
                this.simConnectInit.AddToDataDefinition(DEFINITIONS.FSFlightControls, "AILERON POSITION", "position", SIMCONNECT_DATATYPE.FLOAT64, 0, 0);
                this.simConnectInit.AddToDataDefinition(DEFINITIONS.FSFlightControls, "ELEVATOR POSITION", "position", SIMCONNECT_DATATYPE.FLOAT64, 0, 0);
                this.simConnectInit.AddToDataDefinition(DEFINITIONS.FSFlightControls, "ELEVATOR TRIM POSITION", "radians", SIMCONNECT_DATATYPE.FLOAT64, 0, 0);
                this.simConnectInit.RegisterDataDefineStruct<FlightControlSurfacePosition>(DEFINITIONS.FSFlightControls);
                this.simConnectInit.RequestDataOnSimObject(DATA_REQUESTS.RequestFlightControls, DEFINITIONS.FSFlightControls, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.CHANGED, 0, 0, 0);
            }
            catch (Exception ex)
            {
                renlaRen.renlaRenProgram.LogMessage($"Exception: { ex.ToString()}");
                throw ex;
            }
        }
        #endregion

        #region Get Status

        public ConnectionStatus GetStatus()
        {
            try
            {
                // When disconnected, AircraftSupported stays false whatever the type. When
                // connected, each listed type gets its own text and counts as supported.
                bool connected = isConnected;
                AircraftType type = GetAircraftType();
                bool connectionSupported = false;
                string statusText = "";
                string aircraftName = "FSX/P3D";

                if (!connected)
                {
                    statusText = "Waiting to connect...";
                }
                else
                {
                    connectionSupported = true;
                    switch (type)
                    {
                        case AircraftType.PMDG_737_NGX:
                            statusText = "Connected to PMDG 737 NGX";
                            break;
                        case AircraftType.PMDG_737_NG3:
                            statusText = "Connected to PMDG 737 NGXu";
                            break;
                        // Both 777X variants report the same text.
                        case AircraftType.PMDG_777X:
                        case AircraftType.PMDG_777X_MSFS:
                            statusText = "Connected to PMDG 777X";
                            break;
                        case AircraftType.PMDG_747_400:
                            statusText = "Connected to PMDG 747 v3";
                            break;
                        case AircraftType.MaddogX:
                            statusText = "Connected to Maddog X";
                            break;
                        case AircraftType.ASCRJ:
                            statusText = "Connected to Aerosoft CRJ";
                            break;
                        case AircraftType.ASCRJPRO:
                            statusText = "Connected to Aerosoft CRJ Professional";
                            break;
                        case AircraftType.TFDi_B717:
                            statusText = "Connected to TFDi 717";
                            break;
                        case AircraftType.QualityWings_787:
                            statusText = "Connected to QualityWings 787";
                            break;
                        case AircraftType.QualityWings_787_HiRes:
                            statusText = "Connected to QualityWings 787 (HD)";
                            break;
                        case AircraftType.Aerosoft_A320:
                            statusText = "Connected to Aerosoft A318-A321 Pro";
                            break;
                        case AircraftType.FSLabs_A32X:
                            statusText = "Connected to FlightSimLabs A319-A321";
                            break;
                        case AircraftType.Aerosoft_A330:
                            statusText = "Connected to Aerosoft A330 Pro";
                            break;
                        case AircraftType.Majestic_Q400:
                            statusText = "Connected to Majestic MJC Q400";
                            break;
                        case AircraftType.TFDi_MD11:
                            statusText = "Connected to TFDi MD-11";
                            break;
                        case AircraftType.iFly_B737MAX:
                            statusText = "Connected to iFly 737-MAX";
                            break;
                        // Invalid and any type without its own case fall here. Example: connected
                        // with currentAircraft Invalid gives "Connected to FSX/P3D" with
                        // AircraftSupported false.
                        case AircraftType.Invalid:
                        default:
                            statusText = "Connected to " + aircraftName;
                            connectionSupported = false;
                            break;
                    }
                }

                return new ConnectionStatus()
                {
                    Connected = connected,
                    AircraftSupported = connectionSupported,
                    StatusText = statusText
                };
            }
            catch (Exception ex)
            {
                renlaRen.renlaRenProgram.LogMessage($"Exception: { ex.ToString()}");
                throw ex;
            }
        }
        #endregion

        #region Get Aircraft Type

        public AircraftType GetAircraftType()
        {
            // Returns the cached value with no query to the sim; TryConnect resets it to Invalid.
            return this.currentAircraft;
        }
        #endregion

        #region Show Text

        /// <summary>
        /// Shows the text specified for a specified lenght of time.
        /// </summary>
        /// <param name="text">The text to show.</param>
        /// <param name="delay">The amount of time to show the text for [s].</param>
        /// <returns>True, if the text has been set up properly, false otherwise.</returns>
        public bool ShowText(string text, float delay)
        {
            try
            {
                // Returns false before any connection exists, rather than throwing.
                if (this.simConnectInit == null)
                {
                    return false;
                }

                // Exceptions from this call are logged and rethrown rather than turned into false,
                // so a false result means only that there was no connection.
                this.simConnectInit.Text(SIMCONNECT_TEXT_TYPE.PRINT_RED, delay, EVENT_ID.EventText, text);

                return true;
            }
            catch (Exception ex)
            {
                renlaRen.renlaRenProgram.LogMessage($"Exception: { ex.ToString()}");
                throw ex;
            }
        }
        #endregion
    }
}
