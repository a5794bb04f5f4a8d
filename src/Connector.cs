/*
 * Sets up SimConnect client-data channels for two aircraft add-ons and turns incoming data for the
 * first one into shared CDU and state data. Each Init method drops the current communicator and
 * resets published data. It then opens a new connection and binds each named client-data area to
 * an ID, defines it as one block sized from its interop struct, registers that struct for
 * unmarshalling and requests the data. Last, it maps each distinct control-event value to a
 * numbered simulator event. SignalProcFunc_PMDG_NG3 routes NG3 messages by request ID into the
 * left and right CDU fields and the state data, then republishes both CDUs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using FSConnectorEntities;
using FSConnectorEntities.FlightControls;
using FSConnectorEntities.IO;

using System.Runtime.InteropServices;


namespace FSConnector
{
    public partial class Connector
    {
        ///////////////////////////// PMDG /////////////////////////////////
        private bool exceptionSignalProcFunc_PMDG_NG3_Caught = false;
        /// <summary>
        /// Each of these flags makes the matching handler log only its first exception. They are
        /// never reset, so after that first one the handler's later faults go unlogged.
        /// </summary>
        private bool exceptionSignalProcFunc_PMDG_B777X_MSFS_Caught = false;
        private bool exceptionSignalProcFunc_TFDi_B717_Caught = false;
        private bool exceptionSignalProcFunc_TFDi_MD11_Caught = false;
        private bool exceptionSignalProcFunc_ASCRJ_Caught = false;
        private bool exceptionSignalProcFunc_MaddogX_Caught = false;
        /////////////////////////////////////////////////////////////

        private Microsoft.FlightSimulator.SimConnect.SimConnect simConnectCommunicator = null;
        private Microsoft.FlightSimulator.SimConnect.SimConnect simConnectInit = null;

        private AircraftType currentAircraft = AircraftType.None;
        private bool exceptionSignalProcFuncInit_Caught = false;

        private bool exceptionSignalProcFunc_PMDG_B747_Caught = false;

        private bool exceptionSignalProcFunc_PMDG_B777X_Caught = false;

        private bool isConnected = false;

        private bool watchdogRunning = false;

        /// <summary>
        /// The override mode starts Off, and the yoke and surface position pairs start as fresh
        /// instances, so reads of current or target positions do not meet null before the first
        /// assignment.
        /// </summary>
        private FlightControlOverrideModes currentFlightControlOverrides = FlightControlOverrideModes.Off;
        private FlightControlYokePosition currentFlightControlYokePosition = new FlightControlYokePosition();
        private FlightControlYokePosition targetFlightControlYokePosition = new FlightControlYokePosition();
        private FlightControlSurfacePosition currentFlightControlSurfacePosition = new FlightControlSurfacePosition();
        private FlightControlSurfacePosition targetFlightControlSurfacePosition = new FlightControlSurfacePosition();
        
        private CommandServer commandServer;

        private bool isAileronMasked = false;
        private bool isElevatorMasked = false;

        private bool exceptionSignalProcFunc_PMDG_NGX_Caught = false;
        
        ////////////////////////////// PMDG NG3 //////////////////////////
        private void Init_PMDG_B737NG3()
        {
            // These are the unmanaged sizes of the interop structs. Each client-data definition
            // below uses one of them as a single block, so a struct whose layout differs from the
            // data area would misalign every field the handler reads. The NG3 CDU areas reuse the
            // NGX screen struct.
            uint cduSize = (uint)Marshal.SizeOf(typeof(InteropPMDG.PMDG_NGX_CDU_Screen));
            uint controlsSize = (uint)Marshal.SizeOf(typeof(InteropPMDG.PMDG_NG3_Control));
            uint dataSize = (uint)Marshal.SizeOf(typeof(PMDG_NG3_Data));

            // This is pushed before any SimConnect call, so it is issued even if a later step in
            // this method throws.
            PushNotificationOnce("PMDG_NG3_DataRequest for P3D/FSX");

            // The communicator field is passed by reference so the cleanup acts on the field
            // itself before it is overwritten. CallOnResetData runs before the new connection
            // exists, so no message from that connection can arrive ahead of the reset.
            CleanupSimConnect(ref simConnectCommunicator);
            CallOnResetData();
            // The connection is opened with no window handle and no wait handle for notification.
            simConnectCommunicator = new Microsoft.FlightSimulator.SimConnect.SimConnect("obdeRex Client Communicator", IntPtr.Zero, 0, null, 0);

            //CDU 0
            simConnectCommunicator.MapClientDataNameToID("PMDG_NG3_CDU_0", InteropPMDG.PMDG_NG3_InitIDs.PMDG_NG3_CDU_0_ID);
            // A single datum at offset 0 spans the whole struct. RegisterStruct then tells the
            // managed layer to unmarshal this definition into that struct, which is what lets the
            // handler cast dwData[0] directly.
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_NG3_InitDefinitions.PMDG_NG3_CDU_0_DEFINITION, 0, cduSize, 0, 0);
            simConnectCommunicator.RegisterStruct<Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV_CLIENT_DATA, InteropPMDG.PMDG_NGX_CDU_Screen>(InteropPMDG.PMDG_NG3_InitDefinitions.PMDG_NG3_CDU_0_DEFINITION);
            // This is a repeating request on visual frames with an interval of 6, so the screen is
            // resent every few frames rather than only on change. Its request ID,
            // CDULDataRequestRepetitive, is what the handler switches on to route the data to the
            // left CDU.
            simConnectCommunicator.RequestClientData(InteropPMDG.PMDG_NG3_InitIDs.PMDG_NG3_CDU_0_ID,
                                                     InteropPMDG.PMDG_NG3_DataRequestIDs.CDULDataRequestRepetitive,
                                                     InteropPMDG.PMDG_NG3_InitDefinitions.PMDG_NG3_CDU_0_DEFINITION,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                     0, 6, 0);

            //CDU 1
            simConnectCommunicator.MapClientDataNameToID("PMDG_NG3_CDU_1", InteropPMDG.PMDG_NG3_InitIDs.PMDG_NG3_CDU_1_ID);
            // Same pattern as the first CDU area. Only the area and request IDs differ, and the
            // request ID is what steers this data into pmdg_B737NGX_CDUR.
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_NG3_InitDefinitions.PMDG_NG3_CDU_1_DEFINITION, 0, cduSize, 0, 0);
            simConnectCommunicator.RegisterStruct<Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV_CLIENT_DATA, InteropPMDG.PMDG_NGX_CDU_Screen>(InteropPMDG.PMDG_NG3_InitDefinitions.PMDG_NG3_CDU_1_DEFINITION);
            simConnectCommunicator.RequestClientData(InteropPMDG.PMDG_NG3_InitIDs.PMDG_NG3_CDU_1_ID,
                                                     InteropPMDG.PMDG_NG3_DataRequestIDs.CDURDataRequestRepetitive,
                                                     InteropPMDG.PMDG_NG3_InitDefinitions.PMDG_NG3_CDU_1_DEFINITION,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                     0, 6, 0);

            //DATA
            simConnectCommunicator.MapClientDataNameToID("PMDG_NG3_Data", InteropPMDG.PMDG_NG3_InitIDs.PMDG_NG3_DATA_ID);
            // The data area uses the same single-block definition, registered with the data struct
            // so the handler can cast it and call CorrectValues on it.
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_NG3_InitDefinitions.PMDG_NG3_DATA_DEFINITION, 0, dataSize, 0, 0);
            simConnectCommunicator.RegisterStruct<Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV_CLIENT_DATA, FSConnectorEntities.PMDG_NG3_Data>(InteropPMDG.PMDG_NG3_InitDefinitions.PMDG_NG3_DATA_DEFINITION);
            // Two requests share one definition. The ONCE request delivers a snapshot right away,
            // and the ON_SET request resends whenever the area is set. Their distinct request IDs
            // reach the same handler branch and differ only in which notification is pushed.
            simConnectCommunicator.RequestClientData(InteropPMDG.PMDG_NG3_InitIDs.PMDG_NG3_DATA_ID,
                                                     InteropPMDG.PMDG_NG3_DataRequestIDs.DataRequestOnce,
                                                     InteropPMDG.PMDG_NG3_InitDefinitions.PMDG_NG3_DATA_DEFINITION,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_PERIOD.ONCE,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                     0, 0, 0);
            simConnectCommunicator.RequestClientData(InteropPMDG.PMDG_NG3_InitIDs.PMDG_NG3_DATA_ID,
                                                     InteropPMDG.PMDG_NG3_DataRequestIDs.DataRequestUpdate,
                                                     InteropPMDG.PMDG_NG3_InitDefinitions.PMDG_NG3_DATA_DEFINITION,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_PERIOD.ON_SET,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                     0, 0, 0);

            //CONTROL
            simConnectCommunicator.MapClientDataNameToID("PMDG_NG3_Control", InteropPMDG.PMDG_NG3_InitIDs.PMDG_NG3_CONTROL_ID);
            // The control area gets a definition but no request and no registered struct, so no
            // control data is received through this connection.
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_NG3_InitDefinitions.PMDG_NG3_CONTROL_DEFINITION, 0, controlsSize, 0, 0);
            // Enum.GetValues returns every declared member, including aliases that share a value.
            // The Contains check keeps one entry per value, so each number is mapped once. For
            // example, members A = 5 and B = 5 yield a single entry.
            List<FSConnectorEntities.PMDG_NG3_ControlEvents> pmdg_NG3_ControlEvents = new List<FSConnectorEntities.PMDG_NG3_ControlEvents>();
            foreach (var @event in Enum.GetValues(typeof(FSConnectorEntities.PMDG_NG3_ControlEvents)))
            {
                if (!pmdg_NG3_ControlEvents.Contains((FSConnectorEntities.PMDG_NG3_ControlEvents)@event))
                {
                    pmdg_NG3_ControlEvents.Add((FSConnectorEntities.PMDG_NG3_ControlEvents)@event);
                }
            }
            foreach (var pmdg_NG3_Event in pmdg_NG3_ControlEvents)
            {
                // The event's numeric value is formatted after a leading '#', so a value of 70000
                // gives "#70000". The enum value itself also serves as the client event ID,
                // binding that ID to the simulator event with the same number.
                string clientEventName = string.Format("#{0:0}", (uint)pmdg_NG3_Event);
                simConnectCommunicator.MapClientEventToSimEvent(pmdg_NG3_Event, clientEventName);
            }
        }

        private void SignalProcFunc_PMDG_NG3(Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV pData, uint cbData)
        {
            try
            {
                // Only exception and client-data messages are handled here. Any other dwID matches
                // neither case but still reaches the CDU publish step after the switch.
                switch (pData.dwID)
                {
                    case (uint)FSConnectorEntities.SimConnectServerEntities.Enums.SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_EXCEPTION:
                        Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV_EXCEPTION exception = (Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV_EXCEPTION)pData;
                        // The raw exception record is wrapped in a SimConnectExceptionDescription
                        // and pushed with the handler's name as its source.
                        PushSimConnectException("SimConnect SignalProcFunc_PMDG_NG3", new SimConnectExceptionDescription(exception));
                        break;
                    case (uint)FSConnectorEntities.SimConnectServerEntities.Enums.SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_CLIENT_DATA:
                        var data = (Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV_CLIENT_DATA)pData;
                        // The request IDs chosen in Init_PMDG_B737NG3 select the branch. A request
                        // ID not listed here leaves every field untouched.
                        switch ((InteropPMDG.PMDG_NG3_DataRequestIDs)data.dwRequestID)
                        {
                            case InteropPMDG.PMDG_NG3_DataRequestIDs.DataRequestOnce:
                            case InteropPMDG.PMDG_NG3_DataRequestIDs.DataRequestUpdate:
                                // The cast works because this definition was registered with
                                // RegisterStruct. CorrectValues runs before any field is read, so
                                // every read below sees the corrected values.
                                var pmdg_NG3_Data = (FSConnectorEntities.PMDG_NG3_Data)data.dwData[0];
                                pmdg_NG3_Data.CorrectValues();
                                //Fill the LightFlags to the pmdg_B737NGX_CDUL struct.
                                pmdg_B737NGX_CDUL.LightCallState = pmdg_NG3_Data.CDU_annunCALL[0] ? 1 : 0;
                                pmdg_B737NGX_CDUL.LightExecState = pmdg_NG3_Data.CDU_annunEXEC[0] ? 1 : 0;
                                pmdg_B737NGX_CDUL.LightFailState = pmdg_NG3_Data.CDU_annunFAIL[0] ? 1 : 0;
                                pmdg_B737NGX_CDUL.LightMsgState = pmdg_NG3_Data.CDU_annunMSG[0] ? 1 : 0;
                                pmdg_B737NGX_CDUL.LightOfstState = pmdg_NG3_Data.CDU_annunOFST[0] ? 1 : 0;
                                pmdg_B737NGX_CDUL.LightTestState = pmdg_NG3_Data.MAIN_LightsSelector == 0 ? 1 : 0;
                                pmdg_B737NGX_CDUL.AlternatePowerSource = pmdg_NG3_Data.ELEC_BatSelector != 0;

                                //Fill the LightFlags to the pmdg_B737NGX_CDUR struct.
                                pmdg_B737NGX_CDUR.LightCallState = pmdg_NG3_Data.CDU_annunCALL[1] ? 1 : 0;
                                pmdg_B737NGX_CDUR.LightExecState = pmdg_NG3_Data.CDU_annunEXEC[1] ? 1 : 0;
                                pmdg_B737NGX_CDUR.LightFailState = pmdg_NG3_Data.CDU_annunFAIL[1] ? 1 : 0;
                                pmdg_B737NGX_CDUR.LightMsgState = pmdg_NG3_Data.CDU_annunMSG[1] ? 1 : 0;
                                pmdg_B737NGX_CDUR.LightOfstState = pmdg_NG3_Data.CDU_annunOFST[1] ? 1 : 0;
                                pmdg_B737NGX_CDUR.LightTestState = pmdg_NG3_Data.MAIN_LightsSelector == 0 ? 1 : 0;
                                // The right side takes its alternate-power flag from a different
                                // source: it is true when ELEC_annunTRANSFER_BUS_OFF[1] is false.
                                pmdg_B737NGX_CDUR.AlternatePowerSource = !pmdg_NG3_Data.ELEC_annunTRANSFER_BUS_OFF[1];
                                                                
                                //PMDG hack for NG3FL
                                pmdg_NG3_Data.FLTREC_SwNormal = !pmdg_NG3_Data.FLTREC_SwNormal;
                                //Translate pmdg_NG3_Data
                                var pmdg_NG3_MSFS_Data = PMDG_NG3_MSFS_Data.FromNG3(pmdg_NG3_Data);
                                //Set the translated pmdg_NG3_Data
                                pmdg_B737NG3_StateData.SetSource(ref pmdg_NG3_MSFS_Data);

                                // Subscribers are signalled after SetSource, so they see the new
                                // state. The notification that follows only records which of the
                                // two requests delivered it.
                                CallOnSetStateData_B737NG3();
                                if (data.dwRequestID == (uint)InteropPMDG.PMDG_NG3_DataRequestIDs.DataRequestOnce)
                                    PushNotificationOnce("PMDG_NG3_DataRequest_Once");
                                else if (data.dwRequestID == (uint)InteropPMDG.PMDG_NG3_DataRequestIDs.DataRequestUpdate)
                                    PushNotificationOnce("PMDG_NG3_DataRequest_Update");
                                break;
                            case InteropPMDG.PMDG_NG3_DataRequestIDs.CDULDataRequestRepetitive:
                            case InteropPMDG.PMDG_NG3_DataRequestIDs.CDULDataRequestUpdate:
                                // Cells are copied field by field into the existing left CDU
                                // cells, for as many cells as the received screen holds, so the
                                // destination array is kept rather than replaced.
                                var pmdg_NGX_CDU_Screen1 = (InteropPMDG.PMDG_NGX_CDU_Screen)data.dwData[0];
                                for (int i = 0; i < pmdg_NGX_CDU_Screen1.Cells.Length; i++)
                                {
                                    pmdg_B737NGX_CDUL.Cells[i].Color = pmdg_NGX_CDU_Screen1.Cells[i].Color;
                                    pmdg_B737NGX_CDUL.Cells[i].Flags = pmdg_NGX_CDU_Screen1.Cells[i].Flags;
                                    pmdg_B737NGX_CDUL.Cells[i].Symbol = pmdg_NGX_CDU_Screen1.Cells[i].Symbol;
                                }
                                // The powered flag is copied alongside the cells, so a later
                                // CDUData built from this struct reflects both together.
                                pmdg_B737NGX_CDUL.IsPowered = pmdg_NGX_CDU_Screen1.Powered;

                                if (data.dwRequestID == (uint)InteropPMDG.PMDG_NG3_DataRequestIDs.CDULDataRequestRepetitive)
                                    PushNotificationOnce("PMDG_NG3_CDULDataRequest_Repetitive");
                                else if (data.dwRequestID == (uint)InteropPMDG.PMDG_NG3_DataRequestIDs.CDULDataRequestUpdate)
                                    PushNotificationOnce("PMDG_NG3_CDULDataRequest_Update");
                                break;
                            case InteropPMDG.PMDG_NG3_DataRequestIDs.CDURDataRequestRepetitive:
                            case InteropPMDG.PMDG_NG3_DataRequestIDs.CDURDataRequestUpdate:
                                // This mirrors the left CDU branch but writes into
                                // pmdg_B737NGX_CDUR.
                                var pmdg_NGX_CDU_Screen2 = (InteropPMDG.PMDG_NGX_CDU_Screen)data.dwData[0];
                                for (int i = 0; i < pmdg_NGX_CDU_Screen2.Cells.Length; i++)
                                {
                                    pmdg_B737NGX_CDUR.Cells[i].Color = pmdg_NGX_CDU_Screen2.Cells[i].Color;
                                    pmdg_B737NGX_CDUR.Cells[i].Flags = pmdg_NGX_CDU_Screen2.Cells[i].Flags;
                                    pmdg_B737NGX_CDUR.Cells[i].Symbol = pmdg_NGX_CDU_Screen2.Cells[i].Symbol;
                                }
                                pmdg_B737NGX_CDUR.IsPowered = pmdg_NGX_CDU_Screen2.Powered;

                                if (data.dwRequestID == (uint)InteropPMDG.PMDG_NG3_DataRequestIDs.CDURDataRequestRepetitive)
                                    PushNotificationOnce("PMDG_NG3_CDURDataRequest_Repetitive");
                                else if (data.dwRequestID == (uint)InteropPMDG.PMDG_NG3_DataRequestIDs.CDURDataRequestUpdate)
                                    PushNotificationOnce("PMDG_NG3_CDURDataRequest_Update");
                                break;
                        }
                        break;
                }

                // This step runs after every message that gets this far, including exceptions and
                // unmatched IDs. Both CDUs are republished from whatever their fields currently
                // hold, so a CDU this message did not touch is resent unchanged.
                var pmdgB737NGXCDUL = new CDUData(pmdg_B737NGX_CDUL);
                var pmdgB737NGXCDUR = new CDUData(pmdg_B737NGX_CDUR);
                CallOnSetCDUData_NGX(pmdgB737NGXCDUL, pmdgB737NGXCDUR);
            }
            catch (Exception ex)
            {
                // A throw anywhere above skips the rest of the message, including the CDU publish
                // step. The flag lets only the first exception from this handler be logged.
                if (!exceptionSignalProcFunc_PMDG_NG3_Caught)
                {
                    exceptionSignalProcFunc_PMDG_NG3_Caught = true;
                    CallLogMessage("Exception in SignalProcFunc_PMDG_NG3: " + ex.ToString());
                }
            }
        }
        
        ////////////////////////////// PMDG 777X //////////////////////////
        private void Init_PMDG_B777X_MSFS()
        {
            // This follows the same setup order as the NG3 path but with three CDU areas and the
            // 777X structs. Unlike the NG3 path, it pushes no notification.
            uint cduSize = (uint)Marshal.SizeOf(typeof(InteropPMDG.PMDG_B777X_CDU_Screen));
            uint controlsSize = (uint)Marshal.SizeOf(typeof(InteropPMDG.PMDG_B777X_MSFS_Control));
            uint dataSize = (uint)Marshal.SizeOf(typeof(PMDG_B777X_MSFS_Data));

            // Cleanup runs first and the reset follows, so the old connection is dealt with and
            // published data is reset before the replacement connection is created.
            CleanupSimConnect(ref simConnectCommunicator);

            CallOnResetData();

            simConnectCommunicator = new Microsoft.FlightSimulator.SimConnect.SimConnect("obdeRex Client Communicator", IntPtr.Zero, 0, null, 0);

            //CDU_L
            simConnectCommunicator.MapClientDataNameToID("PMDG_777X_CDU_0", InteropPMDG.PMDG_B777X_MSFS_InitIDs.PMDG_B777X_MSFS_CDU_L_ID);
            // The left CDU is bound to the area whose name ends in _0. Like every CDU here, it is
            // sized by the 777X screen struct.
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_CDU_L_DEFINITION, 0, cduSize, 0, 0);
            simConnectCommunicator.RegisterStruct<Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV_CLIENT_DATA, InteropPMDG.PMDG_B777X_CDU_Screen>(InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_CDU_L_DEFINITION);
            simConnectCommunicator.RequestClientData(InteropPMDG.PMDG_B777X_MSFS_InitIDs.PMDG_B777X_MSFS_CDU_L_ID,
                                                     InteropPMDG.PMDG_B777X_MSFS_DataRequestIDs.CDULDataRequestRepetitive,
                                                     InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_CDU_L_DEFINITION,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                     0, 6, 0);

            //CDU_R
            simConnectCommunicator.MapClientDataNameToID("PMDG_777X_CDU_1", InteropPMDG.PMDG_B777X_MSFS_InitIDs.PMDG_B777X_MSFS_CDU_R_ID);
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_CDU_R_DEFINITION, 0, cduSize, 0, 0);
            simConnectCommunicator.RegisterStruct<Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV_CLIENT_DATA, InteropPMDG.PMDG_B777X_CDU_Screen>(InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_CDU_R_DEFINITION);
            simConnectCommunicator.RequestClientData(InteropPMDG.PMDG_B777X_MSFS_InitIDs.PMDG_B777X_MSFS_CDU_R_ID,
                                                     InteropPMDG.PMDG_B777X_MSFS_DataRequestIDs.CDURDataRequestRepetitive,
                                                     InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_CDU_R_DEFINITION,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                     0, 6, 0);

            //CDU_C
            simConnectCommunicator.MapClientDataNameToID("PMDG_777X_CDU_2", InteropPMDG.PMDG_B777X_MSFS_InitIDs.PMDG_B777X_MSFS_CDU_C_ID);
            // A third CDU area, ending in _2, has its own IDs and is requested on visual frames
            // exactly like the left and right ones.
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_CDU_C_DEFINITION, 0, cduSize, 0, 0);
            simConnectCommunicator.RegisterStruct<Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV_CLIENT_DATA, InteropPMDG.PMDG_B777X_CDU_Screen>(InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_CDU_C_DEFINITION);
            simConnectCommunicator.RequestClientData(InteropPMDG.PMDG_B777X_MSFS_InitIDs.PMDG_B777X_MSFS_CDU_C_ID,
                                                     InteropPMDG.PMDG_B777X_MSFS_DataRequestIDs.CDUCDataRequestRepetitive,
                                                     InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_CDU_C_DEFINITION,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                     0, 6, 0);

            //DATA
            simConnectCommunicator.MapClientDataNameToID("PMDG_777X_Data", InteropPMDG.PMDG_B777X_MSFS_InitIDs.PMDG_B777X_MSFS_DATA_ID);
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_DATA_DEFINITION, 0, dataSize, 0, 0);
            simConnectCommunicator.RegisterStruct<Microsoft.FlightSimulator.SimConnect.SIMCONNECT_RECV_CLIENT_DATA, PMDG_B777X_MSFS_Data>(InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_DATA_DEFINITION);
            // As on the NG3 path, a ONCE request gives an immediate snapshot and an ON_SET request
            // follows each later set of the area, each with its own request ID.
            simConnectCommunicator.RequestClientData(InteropPMDG.PMDG_B777X_MSFS_InitIDs.PMDG_B777X_MSFS_DATA_ID,
                                                     InteropPMDG.PMDG_B777X_MSFS_DataRequestIDs.DataRequestOnce,
                                                     InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_DATA_DEFINITION,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_PERIOD.ONCE,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                     0, 0, 0);
            simConnectCommunicator.RequestClientData(InteropPMDG.PMDG_B777X_MSFS_InitIDs.PMDG_B777X_MSFS_DATA_ID,
                                                     InteropPMDG.PMDG_B777X_MSFS_DataRequestIDs.DataRequestUpdate,
                                                     InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_DATA_DEFINITION,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_PERIOD.ON_SET,
                                                     Microsoft.FlightSimulator.SimConnect.SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                     0, 0, 0);

            //CONTROL
            simConnectCommunicator.MapClientDataNameToID("PMDG_777X_Control", InteropPMDG.PMDG_B777X_MSFS_InitIDs.PMDG_B777X_MSFS_CONTROL_ID);
            // The control area is only defined. It has no request and no registered struct, so
            // nothing is received for it.
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_B777X_MSFS_InitDefinitions.PMDG_B777X_MSFS_CONTROL_DEFINITION, 0, controlsSize, 0, 0);

            // Aliased enum members share a value, so this check keeps one entry per value and each
            // number is mapped at most once.
            List<PMDG_B777X_MSFS_ControlEvents> pmdg_B777X_MSFS_ControlEvents = new List<PMDG_B777X_MSFS_ControlEvents>();
            foreach (var @event in Enum.GetValues(typeof(PMDG_B777X_MSFS_ControlEvents)))
            {
                if (!pmdg_B777X_MSFS_ControlEvents.Contains((PMDG_B777X_MSFS_ControlEvents)@event))
                {
                    pmdg_B777X_MSFS_ControlEvents.Add((PMDG_B777X_MSFS_ControlEvents)@event);
                }
            }

            // These three events are excluded from the numeric mapping below, so none of them is
            // bound to a '#' name by this loop.
            List<PMDG_B777X_MSFS_ControlEvents> PMDG_B777X_MSFS_IrregularControlEvents = new List<PMDG_B777X_MSFS_ControlEvents>();
            PMDG_B777X_MSFS_IrregularControlEvents.Add(PMDG_B777X_MSFS_ControlEvents.EFIS_MINIMUMS_SELECTOR_TOGGLE);
            PMDG_B777X_MSFS_IrregularControlEvents.Add(PMDG_B777X_MSFS_ControlEvents.GEAR_HANDLE_POSITION_TOGGLE);
            PMDG_B777X_MSFS_IrregularControlEvents.Add(PMDG_B777X_MSFS_ControlEvents.THROTTLE_REVERSER);

            foreach (var pmdg_B777X_MSFS_Event in pmdg_B777X_MSFS_ControlEvents)
            {
                if (!PMDG_B777X_MSFS_IrregularControlEvents.Contains(pmdg_B777X_MSFS_Event))
                {
                    // Here the value is cast to int before formatting, so a value of 70000 gives
                    // "#70000", which is mapped with the enum value as the client event ID.
                    string clientEventName = string.Format("#{0:0}", (int)pmdg_B777X_MSFS_Event);
                    simConnectCommunicator.MapClientEventToSimEvent(pmdg_B777X_MSFS_Event, clientEventName);
                }
            }
        }
    }
}
