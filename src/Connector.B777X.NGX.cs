/*
 * Connects to two aircraft add-ons through SimConnect client data areas and turns what they
 * publish into the connector's CDU and state objects. Each Init method closes any earlier
 * connection and opens a new one. It then maps the named client data areas to IDs and registers
 * the struct each area is marshaled into. It asks for CDU screens at a visual-frame period and for
 * aircraft data once plus on every write, and it maps each control enum value to a numbered client
 * event. The matching SignalProcFunc method handles the messages those requests produce: it reads
 * indicator lights and power flags into per-CDU fields, copies screen cells into the same fields,
 * passes a state object on to listeners and then hands CDUData objects built from those fields to
 * the CDU callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using FSConnectorEntities;
using static FSConnector.InteropPMDG;
using Microsoft.FlightSimulator.SimConnect;

namespace FSConnector
{
    public partial class Connector
    {
        #region PMDG_B777X

        /// <summary>
        /// Sets up the connection for the three-CDU aircraft. It must run before
        /// SignalProcFunc_PMDG_B777X can receive anything, because every request ID that handler
        /// switches on is issued here. The request ID enums used below must match the ones the
        /// handler casts dwRequestID back to.
        /// </summary>
        void Init_PMDG_B777X()
        {
            // Sizes come from the marshaled layout of each struct, so each client data definition
            // below spans exactly the bytes the registered struct is read from.
            uint cduSize = (uint)Marshal.SizeOf(typeof(PMDG_B777X_CDU_Screen));
            uint controlSize = (UInt32)Marshal.SizeOf(typeof(PMDG_B777X_Control));
            uint dataSize = (UInt32)Marshal.SizeOf(typeof(PMDG_B777X_Data));

            // The old connection is cleaned up before the field is reassigned; assigning first
            // would drop the reference to the previous connection without closing it. Listeners
            // are reset before the new connection exists, so the reset always comes ahead of any
            // data from it.
            CleanupSimConnect(ref simConnectCommunicator);
            CallOnResetData();

            // A new connection is opened on every call, so all mappings, definitions and requests
            // below are made on it and none carry over from the previous one.
            simConnectCommunicator = new SimConnect("obdeRex Client Communicator", IntPtr.Zero, 0, null, 0);

            // General CDU/controls setup
            simConnectCommunicator.MapClientDataNameToID("PMDG_777X_CDU_0", PMDG_B777X_InitIDs.PMDG_B777X_CDU_L_ID);
            // One datum at offset 0 spanning the whole struct, so each screen arrives as a single
            // block.
            simConnectCommunicator.AddToClientDataDefinition(PMDG_B777X_InitDefinitions.PMDG_B777X_CDU_L_DEFINITION, 0, cduSize, 0, 0);
            // This registration is what lets the handler cast dwData[0] to PMDG_B777X_CDU_Screen;
            // without it the received block would not be marshaled into that type.
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, PMDG_B777X_CDU_Screen>(PMDG_B777X_InitDefinitions.PMDG_B777X_CDU_L_DEFINITION);
            // The left screen is requested at a visual-frame period. The trailing arguments are
            // origin 0, interval 6 and limit 0, so sends are spaced by the interval and their
            // number is not capped. This request ID lands in the CDUL branch of the handler.
            simConnectCommunicator.RequestClientData(PMDG_B777X_InitIDs.PMDG_B777X_CDU_L_ID,
                                                        PMDG_B777X_DataRequestIDs.CDULDataRequestRepetitive,
                                                        PMDG_B777X_InitDefinitions.PMDG_B777X_CDU_L_DEFINITION,
                                                        SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME,
                                                        SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                        0, 6, 0);

            // Same four steps for the second area, bound to the right-CDU IDs; reusing the left
            // IDs here would make both areas write into the same CDU object.
            simConnectCommunicator.MapClientDataNameToID("PMDG_777X_CDU_1", PMDG_B777X_InitIDs.PMDG_B777X_CDU_R_ID);
            simConnectCommunicator.AddToClientDataDefinition(PMDG_B777X_InitDefinitions.PMDG_B777X_CDU_R_DEFINITION, 0, cduSize, 0, 0);
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, PMDG_B777X_CDU_Screen>(PMDG_B777X_InitDefinitions.PMDG_B777X_CDU_R_DEFINITION);
            simConnectCommunicator.RequestClientData(PMDG_B777X_InitIDs.PMDG_B777X_CDU_R_ID,
                                                        PMDG_B777X_DataRequestIDs.CDURDataRequestRepetitive,
                                                        PMDG_B777X_InitDefinitions.PMDG_B777X_CDU_R_DEFINITION,
                                                        SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME,
                                                        SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                        0, 6, 0);

            // Third area, bound to the centre-CDU IDs that the CDUC branch of the handler routes
            // to pmdg_B777X_CDUC.
            simConnectCommunicator.MapClientDataNameToID("PMDG_777X_CDU_2", PMDG_B777X_InitIDs.PMDG_B777X_CDU_C_ID);
            simConnectCommunicator.AddToClientDataDefinition(PMDG_B777X_InitDefinitions.PMDG_B777X_CDU_C_DEFINITION, 0, cduSize, 0, 0);
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, PMDG_B777X_CDU_Screen>(PMDG_B777X_InitDefinitions.PMDG_B777X_CDU_C_DEFINITION);
            simConnectCommunicator.RequestClientData(PMDG_B777X_InitIDs.PMDG_B777X_CDU_C_ID,
                                                        PMDG_B777X_DataRequestIDs.CDUCDataRequestRepetitive,
                                                        PMDG_B777X_InitDefinitions.PMDG_B777X_CDU_C_DEFINITION,
                                                        SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME,
                                                        SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                        0, 6, 0);
            // General data
            simConnectCommunicator.MapClientDataNameToID("PMDG_777X_Data", PMDG_B777X_InitIDs.PMDG_B777X_DATA_ID);
            // The data area has its own definition sized to PMDG_B777X_Data, so it is marshaled
            // independently of the screen areas.
            simConnectCommunicator.AddToClientDataDefinition(PMDG_B777X_InitDefinitions.PMDG_B777X_DATA_DEFINITION, 0, dataSize, 0, 0);
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, PMDG_B777X_Data>(PMDG_B777X_InitDefinitions.PMDG_B777X_DATA_DEFINITION);
            // Two requests on the same area: ONCE delivers a first snapshot right away, and ON_SET
            // delivers a new copy each time the area is written. The handler treats both request
            // IDs alike, so lights and state are filled in even before the first write.
            simConnectCommunicator.RequestClientData(PMDG_B777X_InitIDs.PMDG_B777X_DATA_ID,
                                                        PMDG_B777X_DataRequestIDs.DataRequestOnce,
                                                        PMDG_B777X_InitDefinitions.PMDG_B777X_DATA_DEFINITION,
                                                        SIMCONNECT_CLIENT_DATA_PERIOD.ONCE,
                                                        SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                        0, 0, 0);
            simConnectCommunicator.RequestClientData(PMDG_B777X_InitIDs.PMDG_B777X_DATA_ID,
                                                        PMDG_B777X_DataRequestIDs.DataRequestUpdate,
                                                        PMDG_B777X_InitDefinitions.PMDG_B777X_DATA_DEFINITION,
                                                        SIMCONNECT_CLIENT_DATA_PERIOD.ON_SET,
                                                        SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                        0, 0, 0);

            // Control setup
            simConnectCommunicator.MapClientDataNameToID("PMDG_777X_Control", PMDG_B777X_InitIDs.PMDG_B777X_CONTROL_ID);
            // Definition sized to the marshaled PMDG_B777X_Control struct, at offset 0 like the
            // other areas.
            simConnectCommunicator.AddToClientDataDefinition(PMDG_B777X_InitDefinitions.PMDG_B777X_CONTROL_DEFINITION, 0, controlSize, 0, 0);
            List<PMDG_B777X_ControlEvents> controlList = new List<PMDG_B777X_ControlEvents>();
            // Enum.GetValues returns one entry per named member, so two names sharing a value
            // yield that value twice. The Contains check keeps the first and drops repeats, so
            // each numeric value is mapped only once.
            foreach (PMDG_B777X_ControlEvents control in Enum.GetValues(typeof(PMDG_B777X_ControlEvents)))
            {
                if (!controlList.Contains(control))
                    controlList.Add(control);
            }

            // Values in this list are skipped in the mapping loop, so no client event is created
            // for them on this connection.
            List<PMDG_B777X_ControlEvents> ignoreList = new List<PMDG_B777X_ControlEvents>();
            ignoreList.Add(PMDG_B777X_ControlEvents.PMDG_777X_ATC_COMM);
            ignoreList.Add(PMDG_B777X_ControlEvents.PMDG_777X_SERVICE_INTERPHONE_COMM);
            ignoreList.Add(PMDG_B777X_ControlEvents.PMDG_777X_SEATBELTS_SWITCH_TOGGLE);

            foreach (PMDG_B777X_ControlEvents control in controlList)
            {
                if (ignoreList.Contains(control))
                    continue;

                // SimConnect uses the "#" prefix to name a custom event by number. {0:0} prints
                // the integer with no separators, so a value of 100 becomes "#100". The enum value
                // serves as both the client event ID and the number in the name.
                string clientEventName = string.Format("#{0:0}", (int)control);
                simConnectCommunicator.MapClientEventToSimEvent(control, clientEventName);
            }
            
        }

        /// <summary>
        /// Handles one received SimConnect message for the three-CDU aircraft. Request IDs are cast
        /// back to PMDG_B777X_DataRequestIDs, so it only acts on requests made by Init_PMDG_B777X;
        /// any other ID passes through both switches untouched.
        /// </summary>
        void SignalProcFunc_PMDG_B777X(SIMCONNECT_RECV pData, uint cbData)
        {
            try
            {
                // Only exception and client-data messages are acted on; every other message type
                // goes straight to the CDU callback after the switch.
                switch ((SIMCONNECT_RECV_ID)pData.dwID)
                {
                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_EXCEPTION:
                        {
                            // SimConnect reports its exceptions as messages rather than thrown
                            // exceptions, so they are wrapped and pushed here and never reach the
                            // catch block.
                            SIMCONNECT_RECV_EXCEPTION ex = (SIMCONNECT_RECV_EXCEPTION)pData;
                            SimConnectExceptionDescription sec = new SimConnectExceptionDescription(ex);
                            PushSimConnectException("SimConnect SignalProcFunc_PMDG_B777X", sec);
                        }
                        break;
                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_CLIENT_DATA:
                        {
                            SIMCONNECT_RECV_CLIENT_DATA data = (SIMCONNECT_RECV_CLIENT_DATA)pData;

                            switch ((PMDG_B777X_DataRequestIDs)data.dwRequestID)
                            {
                                case PMDG_B777X_DataRequestIDs.DataRequestOnce:
                                case PMDG_B777X_DataRequestIDs.DataRequestUpdate:
                                    {
                                        // dwData[0] holds the struct registered for the data
                                        // definition in Init_PMDG_B777X, and both data request IDs
                                        // use that definition, which is why this cast matches.
                                        PMDG_B777X_Data data777 = (PMDG_B777X_Data)data.dwData[0];
                                        // Light and power fields go into the persistent CDU
                                        // objects: index 0 for left, 1 for right and 2 for centre,
                                        // in the same order as the areas in Init. Each boolean is
                                        // stored as 1 or 0.
                                        pmdg_B777X_CDUL.LightExecState = data777.IsExecLightOn(0) ? 1 : 0;
                                        pmdg_B777X_CDUL.LightFailState = data777.IsFailLightOn(0) ? 1 : 0;
                                        pmdg_B777X_CDUL.LightMsgState = data777.IsMsgLightOn(0) ? 1 : 0;
                                        pmdg_B777X_CDUL.LightOfstState = data777.IsOfstLightOn(0) ? 1 : 0;
                                        pmdg_B777X_CDUL.LightDspyState = data777.IsDspyLightOn(0) ? 1 : 0;
                                        // The test state is 1 when IndLightsTestSw is 0 and 0 for
                                        // any other value, and the same switch drives all three
                                        // CDUs.
                                        pmdg_B777X_CDUL.LightTestState = data777.IndLightsTestSw == 0 ? 1 : 0;
                                        pmdg_B777X_CDUL.AlternatePowerSource = data777.IsElecBatterySwitchOn();

                                        pmdg_B777X_CDUR.LightExecState = data777.IsExecLightOn(1) ? 1 : 0;
                                        pmdg_B777X_CDUR.LightFailState = data777.IsFailLightOn(1) ? 1 : 0;
                                        pmdg_B777X_CDUR.LightMsgState = data777.IsMsgLightOn(1) ? 1 : 0;
                                        pmdg_B777X_CDUR.LightOfstState = data777.IsOfstLightOn(1) ? 1 : 0;
                                        pmdg_B777X_CDUR.LightDspyState = data777.IsDspyLightOn(1) ? 1 : 0;
                                        pmdg_B777X_CDUR.LightTestState = data777.IndLightsTestSw == 0 ? 1 : 0;
                                        pmdg_B777X_CDUR.AlternatePowerSource = data777.IsElecBatterySwitchOn();

                                        pmdg_B777X_CDUC.LightExecState = data777.IsExecLightOn(2) ? 1 : 0;
                                        pmdg_B777X_CDUC.LightFailState = data777.IsFailLightOn(2) ? 1 : 0;
                                        pmdg_B777X_CDUC.LightMsgState = data777.IsMsgLightOn(2) ? 1 : 0;
                                        pmdg_B777X_CDUC.LightOfstState = data777.IsOfstLightOn(2) ? 1 : 0;
                                        pmdg_B777X_CDUC.LightDspyState = data777.IsDspyLightOn(2) ? 1 : 0;
                                        pmdg_B777X_CDUC.LightTestState = data777.IndLightsTestSw == 0 ? 1 : 0;
                                        pmdg_B777X_CDUC.AlternatePowerSource = data777.IsElecBatterySwitchOn();

                                        // The state object is filled from the converted value
                                        // before CallOnSetStateData_B777X runs, so listeners see
                                        // this message's data when they are called.
                                        PMDG_B777X_MSFS_Data data777MSFS = PMDG_B777X_MSFS_Data.Convert(data777);
                                        pmdg_B777X_StateData.SetSource(ref data777MSFS);
                                        CallOnSetStateData_B777X();
                                        break;
                                    }
                                case PMDG_B777X_DataRequestIDs.CDULDataRequestUpdate:
                                case PMDG_B777X_DataRequestIDs.CDULDataRequestRepetitive:
                                    {
                                        // Only color, flags and symbol are copied per cell. The
                                        // loop runs to the length of the incoming Cells array, so
                                        // the stored CDU's array must be at least as long;
                                        // otherwise indexing throws and the catch block takes
                                        // over.
                                        PMDG_B777X_CDU_Screen cdu = (PMDG_B777X_CDU_Screen)data.dwData[0];
                                        for (int i = 0; i < cdu.Cells.Length; i++)
                                        {
                                            pmdg_B777X_CDUL.Cells[i].Color = cdu.Cells[i].Color;
                                            pmdg_B777X_CDUL.Cells[i].Flags = cdu.Cells[i].Flags;
                                            pmdg_B777X_CDUL.Cells[i].Symbol = cdu.Cells[i].Symbol;
                                        }
                                        // Cells are copied whatever Powered says, so an unpowered
                                        // screen still carries the latest cell contents.
                                        pmdg_B777X_CDUL.IsPowered = cdu.Powered;
                                        break;
                                    }
                                // Right screen, copied the same way into the right CDU object.
                                case PMDG_B777X_DataRequestIDs.CDURDataRequestUpdate:
                                case PMDG_B777X_DataRequestIDs.CDURDataRequestRepetitive:
                                    {
                                        PMDG_B777X_CDU_Screen cdu = (PMDG_B777X_CDU_Screen)data.dwData[0];
                                        for (int i = 0; i < cdu.Cells.Length; i++)
                                        {
                                            pmdg_B777X_CDUR.Cells[i].Color = cdu.Cells[i].Color;
                                            pmdg_B777X_CDUR.Cells[i].Flags = cdu.Cells[i].Flags;
                                            pmdg_B777X_CDUR.Cells[i].Symbol = cdu.Cells[i].Symbol;
                                        }
                                        pmdg_B777X_CDUR.IsPowered = cdu.Powered;
                                        break;
                                    }
                                // Centre screen, copied the same way into the centre CDU object.
                                case PMDG_B777X_DataRequestIDs.CDUCDataRequestUpdate:
                                case PMDG_B777X_DataRequestIDs.CDUCDataRequestRepetitive:
                                    {
                                        PMDG_B777X_CDU_Screen cdu = (PMDG_B777X_CDU_Screen)data.dwData[0];
                                        for (int i = 0; i < cdu.Cells.Length; i++)
                                        {
                                            pmdg_B777X_CDUC.Cells[i].Color = cdu.Cells[i].Color;
                                            pmdg_B777X_CDUC.Cells[i].Flags = cdu.Cells[i].Flags;
                                            pmdg_B777X_CDUC.Cells[i].Symbol = cdu.Cells[i].Symbol;
                                        }
                                        pmdg_B777X_CDUC.IsPowered = cdu.Powered;
                                        break;
                                    }
                            }

                            break;
                        }
                }

                // Runs after every message that gets through the switch, including exceptions and
                // unmatched IDs, so listeners are called once per message. New CDUData objects are
                // built from the shared fields and handed over instead of the fields themselves,
                // so listeners hold different objects from the ones the next message writes to.
                CDUData pmdg_B777X_CDUL_DEEPCLONE = new CDUData(pmdg_B777X_CDUL);
                CDUData pmdg_B777X_CDUR_DEEPCLONE = new CDUData(pmdg_B777X_CDUR);
                CDUData pmdg_B777X_CDUC_DEEPCLONE = new CDUData(pmdg_B777X_CDUC);
                CallOnSetCDUData_B777X(pmdg_B777X_CDUL_DEEPCLONE, pmdg_B777X_CDUR_DEEPCLONE, pmdg_B777X_CDUC_DEEPCLONE);
            }
            catch (Exception ex)
            {
                // Only the first exception is logged. The flag stays set, so later failures in
                // this handler are swallowed without a message, and the CDU callback is skipped
                // for any message that throws.
                if (!exceptionSignalProcFunc_PMDG_B777X_Caught)
                {
                    exceptionSignalProcFunc_PMDG_B777X_Caught = true;
                    CallLogMessage($"Exception in SignalProcFunc_PMDG_B777X: {ex.ToString()}");
                }
            }
        }

        #endregion

        #region PMDG_NGX

        /// <summary>
        /// Sets up the two-CDU aircraft in the same order as Init_PMDG_B777X, with its own IDs and
        /// struct types and no centre CDU.
        /// </summary>
        void Init_PMDG_B737NGX()
        {
            uint cduSize = (uint)Marshal.SizeOf(typeof(PMDG_NGX_CDU_Screen));
            uint controlSize = (UInt32)Marshal.SizeOf(typeof(PMDG_NGX_Control));
            uint dataSize = (UInt32)Marshal.SizeOf(typeof(PMDG_NGX_Data));

            CleanupSimConnect(ref simConnectCommunicator);
            CallOnResetData();

            simConnectCommunicator = new SimConnect("obdeRex Client Communicator", IntPtr.Zero, 0, null, 0);

            // General CDU/controls setup
            simConnectCommunicator.MapClientDataNameToID("PMDG_NGX_CDU_0", PMDG_NGX_InitIDs.PMDG_NGX_CDU_0_ID);
            simConnectCommunicator.AddToClientDataDefinition(PMDG_NGX_InitDefinitions.PMDG_NGX_CDU_0_DEFINITION, 0, cduSize, 0, 0);
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, PMDG_NGX_CDU_Screen>(PMDG_NGX_InitDefinitions.PMDG_NGX_CDU_0_DEFINITION);
            // CDU_0 is bound to the left request and CDU_1 to the right; the handler relies on
            // this to route screens to the left and right objects.
            simConnectCommunicator.RequestClientData(PMDG_NGX_InitIDs.PMDG_NGX_CDU_0_ID,
                                                        PMDG_NGX_DataRequestIDs.CDULDataRequestRepetitive,
                                                        PMDG_NGX_InitDefinitions.PMDG_NGX_CDU_0_DEFINITION,
                                                        SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME,
                                                        SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                        0, 6, 0);

            simConnectCommunicator.MapClientDataNameToID("PMDG_NGX_CDU_1", PMDG_NGX_InitIDs.PMDG_NGX_CDU_1_ID);
            simConnectCommunicator.AddToClientDataDefinition(PMDG_NGX_InitDefinitions.PMDG_NGX_CDU_1_DEFINITION, 0, cduSize, 0, 0);
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, PMDG_NGX_CDU_Screen>(PMDG_NGX_InitDefinitions.PMDG_NGX_CDU_1_DEFINITION);
            simConnectCommunicator.RequestClientData(PMDG_NGX_InitIDs.PMDG_NGX_CDU_1_ID,
                                                        PMDG_NGX_DataRequestIDs.CDURDataRequestRepetitive,
                                                        PMDG_NGX_InitDefinitions.PMDG_NGX_CDU_1_DEFINITION,
                                                        SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME,
                                                        SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                        0, 6, 0);
            // General data
            simConnectCommunicator.MapClientDataNameToID("PMDG_NGX_Data", PMDG_NGX_InitIDs.PMDG_NGX_DATA_ID);
            simConnectCommunicator.AddToClientDataDefinition(PMDG_NGX_InitDefinitions.PMDG_NGX_DATA_DEFINITION, 0, dataSize, 0, 0);
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, PMDG_NGX_Data>(PMDG_NGX_InitDefinitions.PMDG_NGX_DATA_DEFINITION);
            // Same once-plus-on-set pair as for the other aircraft, with both IDs handled together
            // in the data branch.
            simConnectCommunicator.RequestClientData(PMDG_NGX_InitIDs.PMDG_NGX_DATA_ID,
                                                        PMDG_NGX_DataRequestIDs.DataRequestOnce,
                                                        PMDG_NGX_InitDefinitions.PMDG_NGX_DATA_DEFINITION,
                                                        SIMCONNECT_CLIENT_DATA_PERIOD.ONCE,
                                                        SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                        0, 0, 0);
            simConnectCommunicator.RequestClientData(PMDG_NGX_InitIDs.PMDG_NGX_DATA_ID,
                                                        PMDG_NGX_DataRequestIDs.DataRequestUpdate,
                                                        PMDG_NGX_InitDefinitions.PMDG_NGX_DATA_DEFINITION,
                                                        SIMCONNECT_CLIENT_DATA_PERIOD.ON_SET,
                                                        SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                                                        0, 0, 0);

            // Control setup
            simConnectCommunicator.MapClientDataNameToID("PMDG_NGX_Control", PMDG_NGX_InitIDs.PMDG_NGX_CONTROL_ID);
            simConnectCommunicator.AddToClientDataDefinition(PMDG_NGX_InitDefinitions.PMDG_NGX_CONTROL_DEFINITION, 0, controlSize, 0, 0);
            List<PMDG_NGX_ControlEvents> controlList = new List<PMDG_NGX_ControlEvents>();
            // Duplicate values are removed as before, but no values are excluded here: every
            // distinct value gets a client event.
            foreach (PMDG_NGX_ControlEvents control in Enum.GetValues(typeof(PMDG_NGX_ControlEvents)))
            {
                if (!controlList.Contains(control))
                    controlList.Add(control);
            }

            foreach (PMDG_NGX_ControlEvents control in controlList)
            {
                // Same "#" plus number naming as in Init_PMDG_B777X.
                string clientEventName = string.Format("#{0:0}", (int)control);
                simConnectCommunicator.MapClientEventToSimEvent(control, clientEventName);
            }

        }

        /// <summary>
        /// Handles messages for the two-CDU aircraft with the same structure as
        /// SignalProcFunc_PMDG_B777X, casting request IDs to PMDG_NGX_DataRequestIDs.
        /// </summary>
        void SignalProcFunc_PMDG_NGX(SIMCONNECT_RECV pData, uint cbData)
        {
            try
            {
                switch ((SIMCONNECT_RECV_ID)pData.dwID)
                {
                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_EXCEPTION:
                        {
                            SIMCONNECT_RECV_EXCEPTION ex = (SIMCONNECT_RECV_EXCEPTION)pData;
                            SimConnectExceptionDescription sec = new SimConnectExceptionDescription(ex);
                            PushSimConnectException("SimConnect SignalProcFunc_PMDG_NGX", sec);
                        }
                        break;
                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_CLIENT_DATA:
                        {
                            SIMCONNECT_RECV_CLIENT_DATA data = (SIMCONNECT_RECV_CLIENT_DATA)pData;

                            switch ((PMDG_NGX_DataRequestIDs)data.dwRequestID)
                            {
                                case PMDG_NGX_DataRequestIDs.DataRequestOnce:
                                case PMDG_NGX_DataRequestIDs.DataRequestUpdate:
                                    {
                                        PMDG_NGX_Data data737 = (PMDG_NGX_Data)data.dwData[0];
                                        // CorrectValues runs on the local struct before any field
                                        // is read, so every value read below is the one left after
                                        // that call.
                                        data737.CorrectValues();

                                        // Arrays are indexed 0 for left and 1 for right. This
                                        // aircraft also sets a call light, which the other handler
                                        // does not.
                                        pmdg_B737NGX_CDUL.LightCallState = data737.CDU_annunCALL[0] ? 1 : 0;
                                        pmdg_B737NGX_CDUL.LightExecState = data737.CDU_annunEXEC[0] ? 1 : 0;
                                        pmdg_B737NGX_CDUL.LightFailState = data737.CDU_annunFAIL[0] ? 1 : 0;
                                        pmdg_B737NGX_CDUL.LightMsgState = data737.CDU_annunMSG[0] ? 1 : 0;
                                        pmdg_B737NGX_CDUL.LightOfstState = data737.CDU_annunOFST[0] ? 1 : 0;
                                        pmdg_B737NGX_CDUL.LightTestState = data737.MAIN_LightsSelector == 0 ? 1 : 0;
                                        // The two CDUs take their power flag from different
                                        // sources: the left from a nonzero battery selector, the
                                        // right from the transfer-bus-off annunciator at index 1
                                        // being unlit.
                                        pmdg_B737NGX_CDUL.AlternatePowerSource = data737.ELEC_BatSelector != 0;

                                        pmdg_B737NGX_CDUR.LightCallState = data737.CDU_annunCALL[1] ? 1 : 0;
                                        pmdg_B737NGX_CDUR.LightExecState = data737.CDU_annunEXEC[1] ? 1 : 0;
                                        pmdg_B737NGX_CDUR.LightFailState = data737.CDU_annunFAIL[1] ? 1 : 0;
                                        pmdg_B737NGX_CDUR.LightMsgState = data737.CDU_annunMSG[1] ? 1 : 0;
                                        pmdg_B737NGX_CDUR.LightOfstState = data737.CDU_annunOFST[1] ? 1 : 0;
                                        pmdg_B737NGX_CDUR.LightTestState = data737.MAIN_LightsSelector == 0 ? 1 : 0;
                                        pmdg_B737NGX_CDUR.AlternatePowerSource = !data737.ELEC_annunTRANSFER_BUS_OFF[1];

                                        // The data is converted to the NG3 state type and stored
                                        // in the NG3 state object, so consumers of
                                        // CallOnSetStateData_B737NG3 receive this aircraft's data
                                        // through the same path.
                                        PMDG_NG3_MSFS_Data data737MSFS = PMDG_NG3_MSFS_Data.FromNGX(data737);
                                        pmdg_B737NG3_StateData.SetSource(ref data737MSFS);
                                        CallOnSetStateData_B737NG3();
                                        break;
                                    }
                                case PMDG_NGX_DataRequestIDs.CDULDataRequestUpdate:
                                case PMDG_NGX_DataRequestIDs.CDULDataRequestRepetitive:
                                    {
                                        // Same per-cell copy as above, bounded by the incoming
                                        // array length.
                                        PMDG_NGX_CDU_Screen cdu = (PMDG_NGX_CDU_Screen)data.dwData[0];
                                        for (int i = 0; i < cdu.Cells.Length; i++)
                                        {
                                            pmdg_B737NGX_CDUL.Cells[i].Color = cdu.Cells[i].Color;
                                            pmdg_B737NGX_CDUL.Cells[i].Flags = cdu.Cells[i].Flags;
                                            pmdg_B737NGX_CDUL.Cells[i].Symbol = cdu.Cells[i].Symbol;
                                        }
                                        pmdg_B737NGX_CDUL.IsPowered = cdu.Powered;
                                        break;
                                    }
                                case PMDG_NGX_DataRequestIDs.CDURDataRequestUpdate:
                                case PMDG_NGX_DataRequestIDs.CDURDataRequestRepetitive:
                                    {
                                        PMDG_NGX_CDU_Screen cdu = (PMDG_NGX_CDU_Screen)data.dwData[0];
                                        for (int i = 0; i < cdu.Cells.Length; i++)
                                        {
                                            pmdg_B737NGX_CDUR.Cells[i].Color = cdu.Cells[i].Color;
                                            pmdg_B737NGX_CDUR.Cells[i].Flags = cdu.Cells[i].Flags;
                                            pmdg_B737NGX_CDUR.Cells[i].Symbol = cdu.Cells[i].Symbol;
                                        }
                                        pmdg_B737NGX_CDUR.IsPowered = cdu.Powered;
                                        break;
                                    }
                            }

                            break;
                        }
                }

                // Only two CDUData objects are built and sent, matching the two-argument CDU
                // callback for this aircraft.
                CDUData pmdg_B737NGX_CDUL_DEEPCLONE = new CDUData(pmdg_B737NGX_CDUL);
                CDUData pmdg_B737NGX_CDUR_DEEPCLONE = new CDUData(pmdg_B737NGX_CDUR);
                CallOnSetCDUData_NGX(pmdg_B737NGX_CDUL_DEEPCLONE, pmdg_B737NGX_CDUR_DEEPCLONE);
            }
            catch (Exception ex)
            {
                // Uses its own flag, so a logged failure here does not silence the other handler,
                // and the reverse holds too.
                if (!exceptionSignalProcFunc_PMDG_NGX_Caught)
                {
                    exceptionSignalProcFunc_PMDG_NGX_Caught = true;
                    CallLogMessage("Exception in SignalProcFunc_PMDG_NGX: " + ex.ToString());
                }
            }
        }

        #endregion

        /// <summary>
        /// Auto-property with internal access, so code in the same assembly can set and read it.
        /// </summary>
        internal bool SimConnectDLLIsMissing { get; set; }
    }
}
