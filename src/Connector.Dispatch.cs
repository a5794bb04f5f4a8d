/*
 * Pumps two SimConnect connections and forwards what they report to a command server as callbacks.
 * ReceiveDispatch pumps the init connection on every call and asks which aircraft is loaded at
 * most once per 3000 ms. SignalProcFuncInit handles the replies: it picks an AircraftType from the
 * reported path, runs that type's Init once on a change and announces the new type. The current
 * type then chooses which aircraft-specific handler drains the communicator connection, the same
 * connection ProcessSingleCommand uses to send at most one queued command per call. A COM failure
 * while dispatching disposes both connections and resets the aircraft to None, while static
 * once-only lists keep repeated messages from flooding the client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using renlaRen;
using FSConnectorEntities;
using FSConnectorEntities.FlightControls;
using FSConnectorEntities.IO;
using Microsoft.FlightSimulator.SimConnect;

namespace FSConnector
{
    public partial class Connector {
        /// <summary>
        /// SignalProcFuncInit casts SIMOBJECT_DATA request IDs to this enum, so member positions
        /// are the request numbers: RequestAircraftData is 0 and RequestFlightControls is 1.
        /// </summary>
        private enum DATA_REQUESTS {
            RequestAircraftData,
            RequestFlightControls
        }

        private enum DEFINITIONS {
            FSAircraftData,
            FSFlightControls
        }

        // new requests go here:
        private enum DataRequestId {
            /// <summary>
            /// Member order sets the numeric IDs that SignalProcFuncInit compares against.
            /// </summary>
            DATA_REQUEST,
            CONTROL_REQUEST,
            AIR_PATH_REQUEST,
            TIME_OF_DAY
        }

        private enum EVENT_ID {
            EventText
        }

        private enum GroupPriority : uint {
            SIMCONNECT_GROUP_PRIORITY_STANDARD = 1900000000
        } // pulled from C:\Program Files (x86)\Microsoft Flight Simulator X SDK\SDK\Core Utilities Kit\SimConnect SDK\include\SimConnect.h

        private enum Input_Group {
            Aileron,
            Elevator,
            Rudder
        }

        /// <summary>
        /// SignalProcFuncInit reads uEventID as this enum by position, e.g. 1 is EVENT_PAUSED and 2
        /// is CONTROL_Aileron, so inserting a member shifts every later event number.
        /// </summary>
        private enum MainEvents {
            EVENT_SIM_START,
            EVENT_PAUSED,
            CONTROL_Aileron,
            CONTROL_Elevator,
            CONTROL_Rudder
        }

        /// <summary>
        /// Static, so shared by all Connector instances; PushSimConnectException reports each
        /// distinct description once, and SignalProcFuncInit clears the list whenever the detected
        /// aircraft changes so the new aircraft's errors show again.
        /// </summary>
        private static List<SimConnectExceptionDescription> handledExceptionCodes = new List<SimConnectExceptionDescription>();

        /// <summary>
        /// Uppercased, trimmed keys of the notifications PushNotificationOnce has already sent;
        /// static, so shared by all Connector instances.
        /// </summary>
        private static List<string> handledNotifications = new List<string>();

        /// <summary>
        /// Sends at most one queued command per call. Returns true after a command was processed,
        /// telling the caller more may be waiting, and false when the queue is empty or there is no
        /// communicator, in which case nothing is dequeued. Exceptions from Process are logged and
        /// rethrown to the caller.
        /// </summary>
        public bool ProcessSingleCommand() {
            // Logs the time elapsed since creation on the first call only.
            if (this.processSingleCommandOnce) {
                this.processSingleCommandOnce = false;
                renlaRenProgram.LogMessage("In ProcessSingleCommand: Time since startup [ms]: " + (DateTime.Now - this.creationTime).TotalMilliseconds.ToString());
            }

            try {
                // process only 1 per iteration of the main loop:
                var simConnectLocal = this.simConnectCommunicator;
                if (null != simConnectLocal) {
                    SendCommandData localCommandData;
                    if (this.commandQueue.TryDequeue(out localCommandData)) {
                        if (null != this.simConnectCommunicator) {
                            localCommandData.Process(this.simConnectCommunicator);
                            return true; // need more processing
                        }
                    }
                }
                else {
                    this.CallLogMessage("simConnectCommunicator is null!");
                }
            }
            catch (Exception exp) {
                renlaRenProgram.LogMessage("Exception: " + exp.ToString());
                throw exp;
            }

            return false;
        }

        /// <summary>
        /// Pumps the init connection, then the aircraft-specific handler, once per call. Returns
        /// false after any exception; encounteredCOMException tells the caller whether it was a COM
        /// error, after which both connection fields are null.
        /// </summary>
        public bool ReceiveDispatch(out bool encounteredCOMException) {
            encounteredCOMException = false;
            bool bReturn = true;
            try {
                {
                    var now = DateTime.Now;

                    // As sometimes there are Init problems (try RXP after a minute or two; we ask at regular intervalls what the airplaine is:
                    if ((now - this.lastRequestAirPath).TotalMilliseconds > 3000) {
                        this.lastRequestAirPath = now;
                        this.simConnectInit.RequestSystemState(DataRequestId.AIR_PATH_REQUEST, "AircraftLoaded");
                    }

                    this.lastInitProcTime = now;
                    // A type change that SignalProcFuncInit makes during this pump already selects
                    // the handler in the switch below within the same call.
                    this.simConnectInit.ReceiveDispatch(this.SignalProcFuncInit);
                }

                // Each known aircraft has its own handler on the communicator connection, and both
                // CRJ variants share one. Types without a case, such as None or the QualityWings,
                // Aerosoft, FSLabs, Majestic and iFly types, do not pump the communicator here.
                switch (this.currentAircraft) {
                    case AircraftType.PMDG_737_NGX:
                        if (null != this.simConnectCommunicator) {
                            this.simConnectCommunicator.ReceiveDispatch(this.SignalProcFunc_PMDG_NGX);
                        }
                        else {
                            this.CallLogMessage("simConnectCommunicator is null!");
                        }

                        break;

                    case AircraftType.PMDG_737_NG3:
                        if (null != this.simConnectCommunicator) {
                            this.simConnectCommunicator.ReceiveDispatch(this.SignalProcFunc_PMDG_NG3);
                        }
                        else {
                            this.CallLogMessage("simConnectCommunicator is null!");
                        }

                        break;

                    case AircraftType.PMDG_777X:
                        if (null != this.simConnectCommunicator) {
                            this.simConnectCommunicator.ReceiveDispatch(this.SignalProcFunc_PMDG_B777X);
                        }
                        else {
                            this.CallLogMessage("simConnectCommunicator is null!");
                        }

                        break;

                    case AircraftType.PMDG_777X_MSFS:
                        if (null != this.simConnectCommunicator) {
                            this.simConnectCommunicator.ReceiveDispatch(this.SignalProcFunc_PMDG_B777X_MSFS);
                        }
                        else {
                            this.CallLogMessage("simConnectCommunicator is null!");
                        }

                        break;

                    case AircraftType.PMDG_747_400:
                        if (null != this.simConnectCommunicator) {
                            this.simConnectCommunicator.ReceiveDispatch(this.SignalProcFunc_PMDG_B747);
                        }
                        else {
                            this.CallLogMessage("simConnectCommunicator is null!");
                        }

                        break;

                    case AircraftType.MaddogX:
                        if (null != this.simConnectCommunicator) {
                            this.simConnectCommunicator.ReceiveDispatch(this.SignalProcFunc_MaddogX);
                        }
                        else {
                            this.CallLogMessage("simConnectCommunicator is null!");
                        }

                        break;

                    case AircraftType.ASCRJ:
                    case AircraftType.ASCRJPRO:
                        if (null != this.simConnectCommunicator) {
                            this.simConnectCommunicator.ReceiveDispatch(this.SignalProcFunc_ASCRJ);
                        }
                        else {
                            this.CallLogMessage("simConnectCommunicator is null!");
                        }

                        break;

                    case AircraftType.TFDi_B717:
                        if (this.simConnectCommunicator != null) {
                            this.simConnectCommunicator.ReceiveDispatch(this.SignalProcFunc_TFDi_B717);
                        }
                        else {
                            this.CallLogMessage("simConnectCommunicator is null!");
                        }

                        break;

                    case AircraftType.TFDi_MD11:
                        if (this.simConnectCommunicator != null) {
                            this.simConnectCommunicator.ReceiveDispatch(this.SignalProcFunc_TFDi_MD11);
                        }
                        else {
                            this.CallLogMessage("simConnectCommunicator is null!");
                        }

                        break;
                }
            }
            catch (COMException comExp) {
                // Both connections are disposed and nulled and the client is told to reset its
                // data. Setting the aircraft to None makes the next AircraftLoaded reply count as
                // a change, so that aircraft's Init runs again.
                encounteredCOMException = true;
                renlaRenProgram.LogMessage("COM Exception in ReceiveDispatch: " + comExp.ToString());
                this.isConnected = false;
                this.CleanupSimConnect(ref this.simConnectInit);
                this.CleanupSimConnect(ref this.simConnectCommunicator);
                this.CallOnResetData();
                this.currentAircraft = AircraftType.None;
                bReturn = false;
            }
            catch (Exception exp) {
                // Other exceptions only mark the connector as disconnected; the connections and
                // the detected aircraft are kept.
                this.isConnected = false;
                renlaRenProgram.LogMessage("Exception: " + exp.ToString());
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// Returns normally for the two listed HRESULTs and throws an ApplicationException carrying
        /// the COM exception's text for any other code.
        /// </summary>
        private void ThrowCOMErrorIfNeeded(COMException comExp) {
            // ErrorCode is a signed int, and the cast keeps its bits so it can be compared with
            // the hex literals, e.g. -1 becomes 0xFFFFFFFF.
            uint hr = (uint) comExp.ErrorCode;

            var exceptionCodesToSwallow = new uint[2] {0xC00000B0, 0x80004005};
            if (!exceptionCodesToSwallow.Contains(hr)) {
                // only few errors are known and can be ignored - but unknown errors are rethrown:
                throw new System.ApplicationException(comExp.ToString());
            }
        }

        public bool TestCallback() {
            renlaRenProgram.LogMessage("TestCallback Start");

            CallLogMessage("Test Callback Message");
            renlaRenProgram.LogMessage("TestCallback End");
            return true;
        }

        public bool KeepAlive() {
            return true;
        }

        /// <summary>
        /// Handles messages from the init connection: object data requested under DATA_REQUESTS,
        /// the pause and control-axis events, and the AircraftLoaded system state that decides
        /// currentAircraft. Exceptions are caught here instead of being passed back into the
        /// dispatch call.
        /// </summary>
        private void SignalProcFuncInit(SIMCONNECT_RECV pData, uint cbData) {
            try {
                switch (pData.dwID) {
                    case (uint) SIMCONNECT_RECV_ID.SIMOBJECT_DATA: {
                        // ---------------------------------------------------------------
                        SIMCONNECT_RECV_SIMOBJECT_DATA data = (SIMCONNECT_RECV_SIMOBJECT_DATA) pData;

                        switch ((DATA_REQUESTS) data.dwRequestID) {
                            case DATA_REQUESTS.RequestAircraftData:
                                // dwData[0] is the boxed structure returned for this request, so
                                // the cast type must match that structure's layout or it throws.
                                FSAircraftData fsAircraftData = (FSAircraftData) data.dwData[0];

                                this.CallOnReceiveAircraftData(fsAircraftData);

                                this.PushNotificationOnce(DATA_REQUESTS.RequestAircraftData.ToString());
                                break;

                            case DATA_REQUESTS.RequestFlightControls:
                                var returnedData = (FlightControlSurfacePosition) data.dwData[0];

                                // Fields are copied one by one into the stored
                                // currentFlightControlSurfacePosition, which is not replaced.
                                this.currentFlightControlSurfacePosition.AileronPosition = returnedData.AileronPosition;
                                this.currentFlightControlSurfacePosition.ElevatorPosition = returnedData.ElevatorPosition;
                                this.currentFlightControlSurfacePosition.ElevatorTrimPosition =
                                    returnedData.ElevatorTrimPosition;

                                this.PushNotificationOnce(DATA_REQUESTS.RequestFlightControls.ToString());
                                break;
                        }
                    } break;

                    case (uint) SIMCONNECT_RECV_ID.EVENT: {
                        var evt = (SIMCONNECT_RECV_EVENT) pData;

                        // ---------------------------------------------------------------

                        switch ((MainEvents) evt.uEventID) {
                            case MainEvents.EVENT_PAUSED: {
                                this.CallLogMessage("EVENT_SIM_PAUSED");

                                // A dwData of 1 means paused; any other value, including 0, is
                                // reported as not paused.
                                this.CallOnPauseChanged(evt.dwData == 1);
                            } break;

                            case MainEvents.CONTROL_Aileron: {
                                // In an unchecked context the cast reinterprets the unsigned
                                // value, so 4294967040 is stored as -256 and small values stay
                                // unchanged.
                                var controlInput = (int) evt.dwData;

                                currentFlightControlYokePosition.AileronPosition = controlInput;

                                this.PushNotificationOnce("Control_Aileron");
                            } break;

                            case MainEvents.CONTROL_Elevator: {
                                var controlInput = (int) evt.dwData;

                                currentFlightControlYokePosition.ElevatorPosition = controlInput;

                                this.PushNotificationOnce("Control_Elevator");
                            } break;

                            case MainEvents.CONTROL_Rudder: {
                                // Rudder input is only noted once in the log; no position is
                                // stored.
                                this.PushNotificationOnce("Control_Rudder");
                            } break;
                        }
                    } break;

                    case (uint)SIMCONNECT_RECV_ID.SYSTEM_STATE:
                    {
                        var state = (SIMCONNECT_RECV_SYSTEM_STATE)pData;

                        // Empty paths are ignored, so the last detected aircraft stays.
                        if ((uint)DataRequestId.AIR_PATH_REQUEST == state.dwRequestID && !string.IsNullOrEmpty(state.szString)) { // "AircraftLoaded"
                            // Checks run in order and the first match wins, so more specific names
                            // must stay ahead of broader ones: PMDG 747 and 777 come before any
                            // PMDG 737 test, the BBJ/NGXu test before the plain 737 test, and
                            // Aerosoft CRJ Pro before Aerosoft CRJ, which would also match a CRJ
                            // Pro path.
                            AircraftType newAircraftType = AircraftType.None;

                            // state.szString: for PMDG: C:\MSFS SDK\PMDG NG3 SDK\SimObjects\Airplanes\PMDG 737-600\PMDG_600_Empty.air
                            if (state.szString.Contains("PMDG 747", StringComparison.InvariantCultureIgnoreCase)) {
                                newAircraftType = AircraftType.PMDG_747_400;
                                // Init runs only when the type differs and before currentAircraft
                                // is updated below, so the repeated replies for the same aircraft
                                // do not reinitialize it.
                                if (newAircraftType != this.currentAircraft)
                                    this.Init_PMDG_B747();
                            }
                            else if (state.szString.Contains("PMDG 777", StringComparison.InvariantCultureIgnoreCase)) {
                                // MSFS reports the loaded aircraft's aircraft.cfg, FSX and P3D its .air file.
                                bool isMSFS = state.szString.Contains("aircraft.cfg", StringComparison.InvariantCultureIgnoreCase);
                                // An MSFS path and an FSX or P3D path for the same model give
                                // different types, so switching between them runs the other Init.
                                newAircraftType = isMSFS ? AircraftType.PMDG_777X_MSFS : AircraftType.PMDG_777X;
                                if (newAircraftType != this.currentAircraft) {
                                    if (isMSFS)
                                        this.Init_PMDG_B777X_MSFS();
                                    else
                                        this.Init_PMDG_B777X();
                                }
                            }
                            else if (state.szString.Contains("PMDG", StringComparison.InvariantCultureIgnoreCase) && state.szString.Contains("737", StringComparison.InvariantCultureIgnoreCase) && (state.szString.Contains("PMDG 737-BBJ", StringComparison.InvariantCulture) || state.szString.Contains("NGXu", StringComparison.InvariantCultureIgnoreCase))) {
                                // Matches paths that contain PMDG and 737 plus either the exact
                                // text PMDG 737-BBJ or NGXu in any case; all other PMDG 737 paths
                                // fall through to NGX.
                                newAircraftType = AircraftType.PMDG_737_NG3;
                                if (newAircraftType != this.currentAircraft)
                                    this.Init_PMDG_B737NG3();
                            }
                            else if (state.szString.Contains("PMDG", StringComparison.InvariantCultureIgnoreCase) && state.szString.Contains("737", StringComparison.InvariantCultureIgnoreCase)) {
                                newAircraftType = AircraftType.PMDG_737_NGX;
                                if (newAircraftType != this.currentAircraft)
                                    this.Init_PMDG_B737NGX();
                            }
                            else if (state.szString.Contains("MaddogX", StringComparison.InvariantCultureIgnoreCase)) {
                                newAircraftType = AircraftType.MaddogX;
                                if (newAircraftType != this.currentAircraft)
                                    this.Init_MaddogX();
                            }
                            else if (state.szString.Contains("Aerosoft CRJ Pro", StringComparison.InvariantCultureIgnoreCase)) {
                                newAircraftType = AircraftType.ASCRJPRO;
                                if (newAircraftType != this.currentAircraft)
                                    this.Init_ASCRJ(true);
                            }
                            else if (state.szString.Contains("Aerosoft CRJ", StringComparison.InvariantCultureIgnoreCase)) {
                                newAircraftType = AircraftType.ASCRJ;
                                if (newAircraftType != this.currentAircraft)
                                    this.Init_ASCRJ(false);
                            }
                            else if (state.szString.Contains("TFDi_Design_717", StringComparison.InvariantCultureIgnoreCase)) {
                                newAircraftType = AircraftType.TFDi_B717;
                                if (newAircraftType != this.currentAircraft)
                                    this.Init_TFDi_B717();
                            }
                            else if (state.szString.Contains("QualityWings 787", StringComparison.InvariantCultureIgnoreCase)) {
                                // check if it is HIRES (tablet):
                                var fiSZString = new FileInfo(state.szString);
                                // Aircraft.cfg is looked for in the folder of the reported path,
                                // and the type is HiRes when its text contains hires in any case.
                                // If the file is missing, the plain type is used and the path is
                                // logged.
                                var cfgPath = System.IO.Path.Combine(fiSZString.DirectoryName, "Aircraft.cfg");

                                var isHiRes = false;
                                if (System.IO.File.Exists(cfgPath)) {
                                    isHiRes = System.IO.File.ReadAllText(cfgPath).ToLower().Contains("hires");
                                }
                                else {
                                    CallLogMessage("QualityWings 787 - cfgPath does not exist: " + cfgPath); // should never happen
                                }
                                
                                newAircraftType = isHiRes ? AircraftType.QualityWings_787_HiRes : AircraftType.QualityWings_787;
                            }
                            else if (state.szString.Contains("Aerosoft", StringComparison.InvariantCultureIgnoreCase) && state.szString.Contains("Professional", StringComparison.InvariantCultureIgnoreCase) && ( state.szString.Contains("A318-A319", StringComparison.InvariantCultureIgnoreCase) || state.szString.Contains("A320-A321", StringComparison.InvariantCultureIgnoreCase) ) ) {
                                // Aerosoft, Majestic, FSLabs, QualityWings and iFly types are only
                                // recorded; no Init runs for them.
                                newAircraftType = AircraftType.Aerosoft_A320;
                            }
                            else if (state.szString.Contains("Aerosoft", StringComparison.InvariantCultureIgnoreCase) && state.szString.Contains("Professional", StringComparison.InvariantCultureIgnoreCase) && state.szString.Contains("A330", StringComparison.InvariantCultureIgnoreCase)) {
                                newAircraftType = AircraftType.Aerosoft_A330;
                            }
                            else if (state.szString.Contains("mjc8q400", StringComparison.InvariantCultureIgnoreCase)) {
                                newAircraftType = AircraftType.Majestic_Q400;
                            }
                            else if (state.szString.Contains("FSLabs A320", StringComparison.InvariantCultureIgnoreCase) || state.szString.Contains("FSLabs A319", StringComparison.InvariantCultureIgnoreCase) || state.szString.Contains("FSLabs A321", StringComparison.InvariantCultureIgnoreCase)) {
                                newAircraftType = AircraftType.FSLabs_A32X;
                            }
                            else if (state.szString.Contains("TFDi_Design_MD-11", StringComparison.InvariantCultureIgnoreCase)) {
                                newAircraftType = AircraftType.TFDi_MD11;
                                if (newAircraftType != this.currentAircraft)
                                    this.Init_TFDi_MD11();
                            }
                            else if (state.szString.Contains("iFly 737-MAX", StringComparison.InvariantCultureIgnoreCase)) {
                                newAircraftType = AircraftType.iFly_B737MAX;
                            }
                            else { // None of the above; return None:
                                // An unrecognized non-empty path gives None, which counts as a
                                // change and is announced like any other type.
                                newAircraftType = AircraftType.None;
                            }

                            // On a change the exception list is cleared so errors already reported
                            // for the previous aircraft can be reported again, then the client
                            // receives the new type together with the raw path.
                            if (this.currentAircraft != newAircraftType) {
                                handledExceptionCodes.Clear();
                                this.currentAircraft = newAircraftType;
                                this.CallLogMessage("CurrentAircraft: " + this.currentAircraft.ToString());

                                // notify FE of aircraft change:
                                this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetAircraftTypeData, this.currentAircraft, state.szString));
                            }
                        }
                    } break;
                }
            }
            catch (Exception exp) {
                renlaRenProgram.LogMessage("Exception: " + exp.ToString());

                // Only the first exception is forwarded to the client while the flag stays set;
                // every exception is still written to the local log.
                if (!exceptionSignalProcFuncInit_Caught) {
                    exceptionSignalProcFuncInit_Caught = true;
                    CallLogMessage("Exception in SignalProcFuncInit: " + exp.ToString());
                }
            }
        }

        /// <summary>
        /// Contains uses the description type's equality, so a description equal to one already
        /// stored is dropped until the list is cleared on the next aircraft change. New
        /// descriptions go to the trace output and to the client, prefixed by sender.
        /// </summary>
        private void PushSimConnectException(string sender, SimConnectExceptionDescription exception) {
            if (!handledExceptionCodes.Contains(exception)) {
                handledExceptionCodes.Add(exception);

                string excMessage = exception.ToString();

                Trace.WriteLine(excMessage);
                this.CallLogMessage(sender + " " + excMessage); // send to client
            }
        }

        /// <summary>
        /// Sends the text the first time its uppercased, trimmed form is seen, so Control_Aileron
        /// and CONTROL_AILERON count as one; the text is sent as given.
        /// </summary>
        private void PushNotificationOnce(string text) {
            var textKey = text.ToUpper().Trim();

            if (!handledNotifications.Contains(textKey)) {
                handledNotifications.Add(textKey);
                this.CallLogMessage(text);
            }
        }

        private void CallOnPauseChanged(bool isPaused) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnPauseChanged, isPaused));
        }

        /// <summary>
        /// Takes the field by ref so the caller's field itself becomes null. Errors from Dispose
        /// are swallowed so ReceiveDispatch still cleans up the second connection, and a null
        /// connection is left as it is.
        /// </summary>
        private void CleanupSimConnect(ref SimConnect sc) {
            if (sc != null) {
                try {
                    sc.Dispose();
                }
                catch (Exception) { }

                sc = null;
            }
        }

        /// <summary>
        /// Like the other CallOn and CallLogMessage helpers, this wraps its arguments in an
        /// InvokeCallbackCommand for the command server and does nothing when no server is set.
        /// </summary>
        private void CallOnReceiveAircraftData(FSAircraftData data) {
            if (this.commandServer == null)
                return;

            this.commandServer.SendCommand(new InvokeCallbackCommand(CallbackName.OnReceiveData, data));
        }

        private void CallOnResetData() {
            if (this.commandServer == null)
                return;

            this.commandServer.SendCommand(new InvokeCallbackCommand(CallbackName.OnResetData));
        }

        private void CallLogMessage(string message) {
            if (this.commandServer == null)
                return;

            this.commandServer.SendCommand(new InvokeCallbackCommand(CallbackName.LogMessage, message));
        }

        /// <summary>
        /// Passes the stored 737 NG3 state along with currentAircraft.
        /// </summary>
        private void CallOnSetStateData_B737NG3() {
            this.commandServer?.SendCommand(
                new InvokeCallbackCommand(CallbackName.OnSetStateData_B737NG3, this.pmdg_B737NG3_StateData, this.currentAircraft));
        }

        private void CallOnSetCDUData_NGX(CDUData cdu1, CDUData cdu2) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetStateData_B737_CDU, cdu1, cdu2));
        }

        private void CallOnSetStateData_B777X() {
            this.commandServer?.SendCommand(
                new InvokeCallbackCommand(CallbackName.OnSetStateData_B777X, this.pmdg_B777X_StateData, this.currentAircraft));
        }

        private void CallOnSetCDUData_B777X(CDUData cdu1, CDUData cdu2, CDUData cdu3) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetStateData_B777_CDU, cdu1, cdu2, cdu3));
        }

        /// <summary>
        /// Uses the same OnSetStateData_B777_CDU callback as CallOnSetCDUData_B777X, so MSFS and
        /// non-MSFS 777 CDU data reach the client in the same way.
        /// </summary>
        private void CallOnSetCDUData_B777X_MSFS(CDUData cdu1, CDUData cdu2, CDUData cdu3) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetStateData_B777_CDU, cdu1, cdu2, cdu3));
        }

        private void CallOnSetCDUData_B747(CDUData cdu1, CDUData cdu2, CDUData cdu3) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetStateData_B744_CDU, cdu1, cdu2, cdu3));
        }

        private void CallOnSetStateData_B747() {
            this.commandServer?.SendCommand(
                new InvokeCallbackCommand(CallbackName.OnSetStateData_B744, this.pmdg_B747_StateData, this.currentAircraft));
        }

        private void CallOnSetCDULData_MaddogX(CDUData cdu) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetCDUData_MaddogX_CDUL, cdu));
        }

        private void CallOnSetCDURData_MaddogX(CDUData cdu) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetCDUData_MaddogX_CDUR, cdu));
        }

        private void CallOnSetPMSData_MaddogX(CDUData cdu) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetCDUData_MaddogX_PMS, cdu));
        }

        private void CallOnSetCDULData_ASCRJ(CDUData cdu) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetCDUData_ASCRJ_CDUL, cdu));
        }

        private void CallOnSetCDURData_ASCRJ(CDUData cdu) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetCDUData_ASCRJ_CDUR, cdu));
        }

        /// <summary>
        /// Sends tablet data, not CDU data, under the ASCRJ tablet callback.
        /// </summary>
        private void CallOnSetDaveData_ASCRJ(TabletData tablet) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetTabletData_ASCRJ_TAB, tablet));
        }

        private void CallOnSetCDULData_TFDi_B717(CDUData cdu) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetCDUData_TFDi_B717_CDUL, cdu));
        }

        private void CallOnSetCDURData_TFDi_B717(CDUData cdu) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetCDUData_TFDi_B717_CDUR, cdu));
        }

        /// <summary>
        /// Each TFDi MD-11 CDU is sent under its own callback name; these three methods differ only
        /// in that name.
        /// </summary>
        private void CallOnSetCDULData_TFDi_MD11(CDUData cdu) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetCDUData_TFDi_MD11_CDUL, cdu));
        }

        private void CallOnSetCDUCData_TFDi_MD11(CDUData cdu) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetCDUData_TFDi_MD11_CDUC, cdu));
        }

        private void CallOnSetCDURData_TFDi_MD11(CDUData cdu) {
            this.commandServer?.SendCommand(new InvokeCallbackCommand(CallbackName.OnSetCDUData_TFDi_MD11_CDUR, cdu));
        }
    }
}
