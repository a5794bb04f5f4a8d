/*
 * Receives SimConnect messages for three aircraft CDU feeds and turns them into CDU objects for
 * the rest of the Connector. For the PMDG 777X, one handler sorts client data by request ID into a
 * shared state block and three screens, then republishes all three CDUs after every message. For
 * the TFDi 717 and MD11, an Init method opens a new connection, maps CDU key events by numeric ID,
 * and lays one client data definition per CDU over a single named area. It then asks for each CDU
 * once and again on every change. The matching handler decodes each reply into one CDU object and
 * publishes it through that CDU's own callback. In every handler, SimConnect exceptions are pushed
 * as descriptions, and .NET exceptions are caught and logged only the first time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.FlightSimulator.SimConnect;
using System.Windows.Forms;
using System.Diagnostics;

using FSConnectorEntities;
using static FSConnector.InteropPMDG;
using static FSConnector.InteropTFDi_MD11;
using static FSConnector.InteropTFDi_B717;

namespace FSConnector
{
    public partial class Connector
    {
        /// <summary>
        /// Handles every message the 777X connection delivers. Exceptions are queued through
        /// PushSimConnectException. Client data is sorted by request ID into the shared state block
        /// or into one of the three screens. Whatever the message, the code after the switch then
        /// publishes all three CDU objects again, so a state message also resends the screens and a
        /// screen message also resends the lights.
        /// </summary>
        private void SignalProcFunc_PMDG_B777X_MSFS(SIMCONNECT_RECV pData, uint cbData)
        {
            // Any failure in the casts, the copying or the callbacks below is caught at the end of
            // this method, so it never propagates out of it.
            try
            {
                // dwID tells which concrete receive type pData is; each cast below is only valid
                // inside its matching case.
                switch ((SIMCONNECT_RECV_ID)pData.dwID)
                {
                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_EXCEPTION:
                        SIMCONNECT_RECV_EXCEPTION exc = (SIMCONNECT_RECV_EXCEPTION)pData;

                        // The exception is wrapped and queued instead of thrown, so control still
                        // reaches the CDU republish after the switch.
                        PushSimConnectException("SimConnect SignalProcFunc_PMDG_B777X_MSFS", new SimConnectExceptionDescription(exc));
                        break;
                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_CLIENT_DATA:
                        {
                            SIMCONNECT_RECV_CLIENT_DATA clientData = (SIMCONNECT_RECV_CLIENT_DATA)pData;

                            // dwRequestID repeats the request ID used when the data was requested;
                            // it is the only thing that tells the state block apart from the three
                            // screen feeds.
                            switch ((PMDG_B777X_MSFS_DataRequestIDs)clientData.dwRequestID)
                            {
                                case PMDG_B777X_MSFS_DataRequestIDs.DataRequestOnce:   // Both: LStateOnce and LStateChanged had the same pCount and StateOnce only has to be disabled once it is on for StateChanged!
                                case PMDG_B777X_MSFS_DataRequestIDs.DataRequestUpdate:
                                    // dwData[0] holds an object of whatever struct type the
                                    // managed wrapper was told to build for this definition; if
                                    // that registration names a different type, this cast throws
                                    // and the catch below handles it.
                                    PMDG_B777X_MSFS_Data stateData = (PMDG_B777X_MSFS_Data)clientData.dwData[0];


                                    // Index 0 feeds the left CDU, 1 the right and 2 the centre, as
                                    // the three blocks show. Each bool is stored as 1 or 0 in the
                                    // Light*State fields.
                                    pmdg_B777X_CDUL.LightExecState = stateData.IsExecLightOn(0) ? 1 : 0;
                                    pmdg_B777X_CDUL.LightFailState = stateData.IsFailLightOn(0) ? 1 : 0;
                                    pmdg_B777X_CDUL.LightMsgState = stateData.IsMsgLightOn(0) ? 1 : 0;
                                    pmdg_B777X_CDUL.LightOfstState = stateData.IsOfstLightOn(0) ? 1 : 0;
                                    pmdg_B777X_CDUL.LightDspyState = stateData.IsDspyLightOn(0) ? 1 : 0;
                                    pmdg_B777X_CDUL.LightTestState = stateData.IndLightsTestSw == 0 ? 1 : 0; // Sometimes the simvars returns 1 for "test switch off" so we have to look at it this way
                                    // The battery switch state becomes AlternatePowerSource, and
                                    // the same value is given to all three CDUs, just like the
                                    // shared test switch.
                                    pmdg_B777X_CDUL.AlternatePowerSource = stateData.IsElecBatterySwitchOn();

                                    pmdg_B777X_CDUR.LightExecState = stateData.IsExecLightOn(1) ? 1 : 0;
                                    pmdg_B777X_CDUR.LightFailState = stateData.IsFailLightOn(1) ? 1 : 0;
                                    pmdg_B777X_CDUR.LightMsgState = stateData.IsMsgLightOn(1) ? 1 : 0;
                                    pmdg_B777X_CDUR.LightOfstState = stateData.IsOfstLightOn(1) ? 1 : 0;
                                    pmdg_B777X_CDUR.LightDspyState = stateData.IsDspyLightOn(1) ? 1 : 0;
                                    pmdg_B777X_CDUR.LightTestState = stateData.IndLightsTestSw == 0 ? 1 : 0; // Sometimes the simvars returns 1 for "test switch off" so we have to look at it this way
                                    pmdg_B777X_CDUR.AlternatePowerSource = stateData.IsElecBatterySwitchOn();

                                    pmdg_B777X_CDUC.LightExecState = stateData.IsExecLightOn(2) ? 1 : 0;
                                    pmdg_B777X_CDUC.LightFailState = stateData.IsFailLightOn(2) ? 1 : 0;
                                    pmdg_B777X_CDUC.LightMsgState = stateData.IsMsgLightOn(2) ? 1 : 0;
                                    pmdg_B777X_CDUC.LightOfstState = stateData.IsOfstLightOn(2) ? 1 : 0;
                                    pmdg_B777X_CDUC.LightDspyState = stateData.IsDspyLightOn(2) ? 1 : 0;
                                    pmdg_B777X_CDUC.LightTestState = stateData.IndLightsTestSw == 0 ? 1 : 0; // Sometimes the simvars returns 1 for "test switch off" so we have to look at it this way
                                    pmdg_B777X_CDUC.AlternatePowerSource = stateData.IsElecBatterySwitchOn();


                                    // The struct goes to the shared state holder before
                                    // CallOnSetStateData_B777X runs, so anything raised by that
                                    // call finds the new values already in place; keep this order.
                                    pmdg_B777X_StateData.SetSource(ref stateData);
                                    CallOnSetStateData_B777X();
                                    break;

                                case PMDG_B777X_MSFS_DataRequestIDs.CDULDataRequestRepetitive:   // Both: LScreenOnce and LScreenChanged had the same pCount and ScreenOnce only has to be disabled once it is on for ScreenChanged!
                                case PMDG_B777X_MSFS_DataRequestIDs.CDULDataRequestUpdate:
                                    // The screen struct is cast the same way as the state block,
                                    // and it depends on the same type registration.
                                    PMDG_B777X_CDU_Screen screenCDUL = (PMDG_B777X_CDU_Screen)clientData.dwData[0];

                                    // Cells are copied index for index, so the local Cells array
                                    // must be at least as long as the incoming one.
                                    for (int i = 0; i < screenCDUL.Cells.Length; i++)
                                    {
                                        // Only Color, Flags and Symbol are taken from each
                                        // incoming cell. The screen-wide Powered value is read
                                        // once after the loop.
                                        pmdg_B777X_CDUL.Cells[i].Color = screenCDUL.Cells[i].Color;
                                        pmdg_B777X_CDUL.Cells[i].Flags = screenCDUL.Cells[i].Flags;
                                        pmdg_B777X_CDUL.Cells[i].Symbol = screenCDUL.Cells[i].Symbol;
                                    }

                                    // Here IsPowered follows the screen's own Powered field. The
                                    // TFDi handlers instead set it to true on every message.
                                    pmdg_B777X_CDUL.IsPowered = screenCDUL.Powered;
                                    break;

                                case PMDG_B777X_MSFS_DataRequestIDs.CDURDataRequestRepetitive:   // Both: RScreenOnce and RScreenChanged had the same pCount and ScreenOnce only has to be disabled once it is on for ScreenChanged!
                                case PMDG_B777X_MSFS_DataRequestIDs.CDURDataRequestUpdate:
                                    PMDG_B777X_CDU_Screen screenCDUR = (PMDG_B777X_CDU_Screen)clientData.dwData[0];

                                    // The right screen is copied exactly like the left one. If the
                                    // incoming array is longer than the local one, the indexer
                                    // throws and the message ends in the catch.
                                    for (int i = 0; i < screenCDUR.Cells.Length; i++)
                                    {
                                        pmdg_B777X_CDUR.Cells[i].Color = screenCDUR.Cells[i].Color;
                                        pmdg_B777X_CDUR.Cells[i].Flags = screenCDUR.Cells[i].Flags;
                                        pmdg_B777X_CDUR.Cells[i].Symbol = screenCDUR.Cells[i].Symbol;
                                    }

                                    pmdg_B777X_CDUR.IsPowered = screenCDUR.Powered;
                                    break;

                                case PMDG_B777X_MSFS_DataRequestIDs.CDUCDataRequestRepetitive:   // Both: CScreenOnce and CScreenChanged had the same pCount and ScreenOnce only has to be disabled once it is on for ScreenChanged!
                                case PMDG_B777X_MSFS_DataRequestIDs.CDUCDataRequestUpdate:
                                    // The centre screen uses the same copy as the left and right
                                    // ones, into pmdg_B777X_CDUC.
                                    PMDG_B777X_CDU_Screen screenCDUC = (PMDG_B777X_CDU_Screen)clientData.dwData[0];

                                    for (int i = 0; i < screenCDUC.Cells.Length; i++)
                                    {
                                        pmdg_B777X_CDUC.Cells[i].Color = screenCDUC.Cells[i].Color;
                                        pmdg_B777X_CDUC.Cells[i].Flags = screenCDUC.Cells[i].Flags;
                                        pmdg_B777X_CDUC.Cells[i].Symbol = screenCDUC.Cells[i].Symbol;
                                    }

                                    pmdg_B777X_CDUC.IsPowered = screenCDUC.Powered;
                                    // Request IDs that match no case fall out of the switch
                                    // without changing anything, but they still reach the
                                    // republish below.
                                    break;
                            }
                        }

                        break;
                }


                // This runs after every message type, including exceptions and unmatched request
                // IDs, so all three CDUs go out again even when none of them changed. New CDUData
                // objects are built from the live fields, and those new objects are what gets
                // passed on.
                CDUData copyPMDG_B777X_CDUL = new CDUData(pmdg_B777X_CDUL);
                CDUData copyPMDG_B777X_CDUR = new CDUData(pmdg_B777X_CDUR);
                CDUData copyPMDG_B777X_CDUC = new CDUData(pmdg_B777X_CDUC);

                // All three CDUs are handed over in one call, in the order L, R, C.
                CallOnSetCDUData_B777X_MSFS(copyPMDG_B777X_CDUL, copyPMDG_B777X_CDUR, copyPMDG_B777X_CDUC);
            }
            catch (Exception exc)
            {
                // The flag lets only the first exception of this handler be logged. Later ones are
                // swallowed without a message, and nothing in this file clears the flag.
                if (!this.exceptionSignalProcFunc_PMDG_B777X_MSFS_Caught) {
                    this.exceptionSignalProcFunc_PMDG_B777X_MSFS_Caught = true;

                    CallLogMessage("Exception in SignalProcFunc_PMDG_B777X_MSFS: " + exc.ToString());
                }
            }
        }


        /// <summary>
        /// Starts a new TFDi 717 session. The old connection is released, the displayed data is
        /// reset, and a new SimConnect connection is opened. Every value of the 717 control enum is
        /// mapped as a client event, and two definitions are laid over the "TD717" area, then each
        /// is requested once and on change. Replies reach SignalProcFunc_TFDi_B717, whose casts
        /// rely on the RegisterStruct calls made here.
        /// </summary>
        private void Init_TFDi_B717()
        {
            // The earlier connection is handed to CleanupSimConnect by ref before a new one is
            // assigned to the same field. Only after that is the new connection created.
            CleanupSimConnect(ref simConnectCommunicator);

            // The reset happens before the new connection exists, so no reply from it can arrive
            // ahead of the reset.
            CallOnResetData();


            // No window handle, user event ID or wait handle is passed. Incoming messages
            // therefore arrive only when message processing is driven from elsewhere.
            simConnectCommunicator = new SimConnect("obdeRex Client Communicator", IntPtr.Zero, 0, null, 0);


            // 
            // Map keyboard commands:
            //
            List<TFDi_B717_ControlEvents> tfdi_B717_Controls = new List<TFDi_B717_ControlEvents>();
            // Enum.GetValues returns one entry per member name, so members that share a numeric
            // value appear more than once. The Contains check keeps each value once, so every
            // event ID is mapped a single time.
            foreach (TFDi_B717_ControlEvents control in Enum.GetValues(typeof(TFDi_B717_ControlEvents)))
            {
                if (tfdi_B717_Controls.Contains(control) == false)
                    tfdi_B717_Controls.Add(control);
            }

            foreach (TFDi_B717_ControlEvents control in tfdi_B717_Controls)
            {
                // Add control to request preparation:
                //
                string clientEventName = string.Format("#{0:0}", (int)control);

                // The event name is "#" followed by the enum's integer value with no decimals; for
                // example, a member with value 70000 gives "#70000". SimConnect treats a
                // "#"-prefixed number as an event addressed by ID, not by name.
                simConnectCommunicator.MapClientEventToSimEvent(control, clientEventName);
            }


            // Marshal.SizeOf gives the unmanaged byte size of the struct. It serves both as the
            // length of each CDU definition and as the distance between them inside the shared
            // area.
            int cduDataSize = Marshal.SizeOf(typeof(TFDi_B717_CDUData));

            // 
            // CDU L:
            //
            simConnectCommunicator.MapClientDataNameToID("TD717", TFDi_B717_ClientIDs.CDULClientId);

            // RegisterStruct tells the managed wrapper to unpack data for this define ID into
            // TFDi_B717_CDUData; this is what makes the handler's cast of dwData[0] valid.
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, TFDi_B717_CDUData>(TFDi_B717_DefineIDs.CDULData);

            // The left CDU's definition starts at offset 0 of the area and spans exactly one
            // struct.
            simConnectCommunicator.AddToClientDataDefinition(TFDi_B717_DefineIDs.CDULData, 0, (uint)cduDataSize, 0, 0);


            // Init state requests:
            simConnectCommunicator.RequestClientData(TFDi_B717_ClientIDs.CDULClientId, TFDi_B717_RequestIDs.CDULStateOnce, TFDi_B717_DefineIDs.CDULData, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            // ONCE delivers the current contents right away, and ON_SET delivers again each time
            // the area is written. The handler treats both request IDs as the same case.
            simConnectCommunicator.RequestClientData(TFDi_B717_ClientIDs.CDULClientId, TFDi_B717_RequestIDs.CDULStateChanged, TFDi_B717_DefineIDs.CDULData, SIMCONNECT_CLIENT_DATA_PERIOD.ON_SET, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);



            // 
            // CDU R:
            //
            simConnectCommunicator.MapClientDataNameToID("TD717", TFDi_B717_ClientIDs.CDURClientId);

            // The right CDU uses its own define ID but the same struct type, so the handler can
            // decode it with the same cast.
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, TFDi_B717_CDUData>(TFDi_B717_DefineIDs.CDURData);

            // The right CDU starts one struct further into the same "TD717" area, so the two
            // definitions cover back-to-back copies of the struct. For example, a 2000-byte struct
            // gives offsets 0 and 2000.
            simConnectCommunicator.AddToClientDataDefinition(TFDi_B717_DefineIDs.CDURData, (uint)cduDataSize, (uint)cduDataSize, 0, 0);


            // Init state requests:
            simConnectCommunicator.RequestClientData(TFDi_B717_ClientIDs.CDURClientId, TFDi_B717_RequestIDs.CDURStateOnce, TFDi_B717_DefineIDs.CDURData, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            // This is the right-CDU pair of the left requests above, with its own request IDs so
            // the handler can route the replies.
            simConnectCommunicator.RequestClientData(TFDi_B717_ClientIDs.CDURClientId, TFDi_B717_RequestIDs.CDURStateChanged, TFDi_B717_DefineIDs.CDURData, SIMCONNECT_CLIENT_DATA_PERIOD.ON_SET, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
        }

        /// <summary>
        /// Handles messages for the 717 connection. Each client data reply is decoded into either
        /// the left or the right CDU object and published at once through that CDU's callback.
        /// Unlike the 777X handler, nothing is republished for exceptions or unmatched request IDs.
        /// </summary>
        private void SignalProcFunc_TFDi_B717(SIMCONNECT_RECV pData, uint cbData)
        {
            try
            {
                switch ((SIMCONNECT_RECV_ID)pData.dwID)
                {
                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_EXCEPTION:
                        SIMCONNECT_RECV_EXCEPTION exc = (SIMCONNECT_RECV_EXCEPTION)pData;

                        // The exception is queued instead of thrown, so processing of later
                        // messages is not disturbed.
                        PushSimConnectException("SimConnect SignalProcFunc_TFDi_B717", new SimConnectExceptionDescription(exc));
                        break;
                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_CLIENT_DATA:
                        {
                            SIMCONNECT_RECV_CLIENT_DATA clientData = (SIMCONNECT_RECV_CLIENT_DATA)pData;

                            // The request ID alone decides whether the data goes to the left or
                            // the right CDU; IDs that match neither case are ignored.
                            switch ((TFDi_B717_RequestIDs)clientData.dwRequestID)
                            {
                                case TFDi_B717_RequestIDs.CDULStateOnce:   // Both: CDULStateOnce and CDULStateChanged had the same pCount and StateOnce only has to be disabled once it is on for StateChanged
                                case TFDi_B717_RequestIDs.CDULStateChanged:
                                    {
                                        // The cast relies on the TFDi_B717_CDUData registration
                                        // made in Init_TFDi_B717.
                                        TFDi_B717_CDUData stateData = (TFDi_B717_CDUData)clientData.dwData[0];

                                        // Power and alternate source are set to true on every
                                        // message instead of being read from the data.
                                        tfdi_B717_CDUL.IsPowered = true;
                                        tfdi_B717_CDUL.AlternatePowerSource = true;


                                        // The four lights are copied unchanged from the struct.
                                        // This handler sets no exec or test light, so those keep
                                        // whatever value the CDU object already held.
                                        tfdi_B717_CDUL.LightFailState = stateData.FailLight;
                                        tfdi_B717_CDUL.LightDspyState = stateData.DisplayLight;
                                        tfdi_B717_CDUL.LightMsgState = stateData.MessageLight;
                                        tfdi_B717_CDUL.LightOfstState = stateData.OffsetLight;

                                        // screenIndex walks the incoming cells in order, one step
                                        // per inner iteration, so the source array is read row by
                                        // row.
                                        int screenIndex = 0;
                                        for (int i = 0; i < tfdi_B717_CDUL.RowCount; i++)
                                        {
                                            for (int j = 0; j < tfdi_B717_CDUL.ColumnCount; j++)
                                            {
                                                // The target layout is column-major: cell = column *
                                                // RowCount + row. With RowCount 3 and ColumnCount 4,
                                                // row 1 column 2 reads source index 1*4+2 = 6 and
                                                // writes cell 2*3+1 = 7.
                                                int cell = j * tfdi_B717_CDUL.RowCount + i;

                                                ushort symbol = stateData.Cells[screenIndex].Char;
                                                byte big = stateData.Cells[screenIndex].Large;

                                                tfdi_B717_CDUL.Cells[cell].Symbol = symbol;
                                                // Flags becomes 1 only when Large is exactly 0; any
                                                // other value, not only 1, gives 0.
                                                tfdi_B717_CDUL.Cells[cell].Flags = (byte)(big == 0 ? 1 : 0);                     // big = 0: big letter, big = 1: small letter

                                                screenIndex++;
                                            }
                                        }

                                        // A new CDUData is built from the live CDU object, and
                                        // that new object, not the field itself, is handed to the
                                        // callback.
                                        CDUData copy_CDUL = new CDUData(tfdi_B717_CDUL);

                                        // Only the left CDU is published here; the right one has
                                        // its own callback below.
                                        CallOnSetCDULData_TFDi_B717(copy_CDUL);
                                    }
                                    break;

                                case TFDi_B717_RequestIDs.CDURStateOnce:   // Both: CDURStateOnce and CDURStateChanged had the same pCount and StateOnce only has to be disabled once it is on for StateChanged
                                case TFDi_B717_RequestIDs.CDURStateChanged:
                                    {
                                        // The right CDU's data is cast to the same struct type as
                                        // the left's, as registered for CDURData.
                                        TFDi_B717_CDUData stateData = (TFDi_B717_CDUData)clientData.dwData[0];

                                        // As for the left CDU, power is forced on with every
                                        // message.
                                        tfdi_B717_CDUR.IsPowered = true;
                                        tfdi_B717_CDUR.AlternatePowerSource = true;


                                        tfdi_B717_CDUR.LightFailState = stateData.FailLight;
                                        tfdi_B717_CDUR.LightDspyState = stateData.DisplayLight;
                                        tfdi_B717_CDUR.LightMsgState = stateData.MessageLight;
                                        tfdi_B717_CDUR.LightOfstState = stateData.OffsetLight;

                                        int screenIndex = 0;
                                        for (int i = 0; i < tfdi_B717_CDUR.RowCount; i++)
                                        {
                                            for (int j = 0; j < tfdi_B717_CDUR.ColumnCount; j++)
                                            {
                                                // This is the same row-to-column-major mapping as
                                                // for the left CDU, written into tfdi_B717_CDUR.
                                                int cell = j * tfdi_B717_CDUR.RowCount + i;

                                                ushort symbol = stateData.Cells[screenIndex].Char;
                                                byte big = stateData.Cells[screenIndex].Large;

                                                tfdi_B717_CDUR.Cells[cell].Symbol = symbol;
                                                // Flags is again 1 only for Large equal to 0.
                                                tfdi_B717_CDUR.Cells[cell].Flags = (byte)(big == 0 ? 1 : 0);                     // big = 0: big letter, big = 1: small letter

                                                screenIndex++;
                                            }
                                        }

                                        CDUData copy_CDUR = new CDUData(tfdi_B717_CDUR);

                                        // The right CDU is published on its own, without touching
                                        // the left.
                                        CallOnSetCDURData_TFDi_B717(copy_CDUR);
                                    }
                                    break;
                            }
                        }

                        break;
                }
            }
            catch (Exception exc)
            {
                // Only the first exception of this handler is logged; later ones are dropped
                // silently, and nothing in this file resets the flag.
                if (!this.exceptionSignalProcFunc_TFDi_B717_Caught) {
                    this.exceptionSignalProcFunc_TFDi_B717_Caught = true;

                    CallLogMessage("Exception in SignalProcFunc_TFDi_B717: " + exc.ToString());
                }
            }
        }


        /// <summary>
        /// Starts a new TFDi MD11 session the same way Init_TFDi_B717 does. The differences are
        /// that only MCDU key events are mapped and three CDU definitions are laid side by side
        /// over the "MD11MCDU" area. Replies are handled by SignalProcFunc_TFDi_MD11.
        /// </summary>
        private void Init_TFDi_MD11()
        {
            CleanupSimConnect(ref this.simConnectCommunicator);

            CallOnResetData();


            // The connection is opened without a window handle or wait handle, as for the 717.
            this.simConnectCommunicator = new SimConnect("obdeRex Client Communicator", IntPtr.Zero, 0, null, 0);


            //
            // Map keyboard commands:
            //
            List<TFDi_MD11_ControlEvents> tfdi_MD11_Controls = new List<TFDi_MD11_ControlEvents>();
            // Only members whose names start with one of the three MCDU prefixes are kept; every
            // other member of the enum is skipped and never mapped.
            foreach (TFDi_MD11_ControlEvents control in Enum.GetValues(typeof(TFDi_MD11_ControlEvents)))
            {
                // ToString returns a single name for a value, so when several members share a
                // value, the prefix test sees only that one name.
                string controlName = control.ToString();

                if (controlName.StartsWith("LMCDU_") || controlName.StartsWith("CMCDU_") || controlName.StartsWith("RMCDU_"))
                {
                    if (tfdi_MD11_Controls.Contains(control) == false)
                        tfdi_MD11_Controls.Add(control);
                }
            }

            foreach (TFDi_MD11_ControlEvents control in tfdi_MD11_Controls)
            {
                // Add control to request preparation:
                //
                string clientEventName = string.Format("#{0:0}", (int)control);

                // Each kept value is mapped under the "#"-prefixed numeric name, in the same way
                // as for the 717.
                this.simConnectCommunicator.MapClientEventToSimEvent(control, clientEventName);
            }

            // 
            // CDU L,C,R:
            //
            int cduDataSize = Marshal.SizeOf(typeof(TFDi_MD11_CDUData));

            // All three define IDs decode into the same struct type, so the handler uses one cast
            // for every CDU.
            this.simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, TFDi_MD11_CDUData>(TFDi_MD11_DefineIDs.LCDUData);
            this.simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, TFDi_MD11_CDUData>(TFDi_MD11_DefineIDs.CCDUData);
            this.simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, TFDi_MD11_CDUData>(TFDi_MD11_DefineIDs.RCDUData);


            // All three client IDs are mapped to the same named area; the definitions below split
            // it by offset.
            this.simConnectCommunicator.MapClientDataNameToID("MD11MCDU", TFDi_MD11_ClientIDs.L_CDUClientId);
            this.simConnectCommunicator.AddToClientDataDefinition(TFDi_MD11_DefineIDs.LCDUData, 0, (uint)cduDataSize, 0, 0);

            this.simConnectCommunicator.MapClientDataNameToID("MD11MCDU", TFDi_MD11_ClientIDs.C_CDUClientId);
            // The centre CDU starts one struct in, so with a 1000-byte struct the offsets are 0
            // for L, 1000 for C and 2000 for R.
            this.simConnectCommunicator.AddToClientDataDefinition(TFDi_MD11_DefineIDs.CCDUData, (uint)cduDataSize, (uint)cduDataSize, 0, 0);

            this.simConnectCommunicator.MapClientDataNameToID("MD11MCDU", TFDi_MD11_ClientIDs.R_CDUClientId);
            // The offset is two struct sizes, computed as uint, which places R right after C.
            this.simConnectCommunicator.AddToClientDataDefinition(TFDi_MD11_DefineIDs.RCDUData, 2 * (uint)cduDataSize, (uint)cduDataSize, 0, 0);

            // Init state requests:
            //
            simConnectCommunicator.RequestClientData(TFDi_MD11_ClientIDs.L_CDUClientId, TFDi_MD11_RequestIDs.L_CDUStateOnce, TFDi_MD11_DefineIDs.LCDUData, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            // As for the 717, ONCE gives the current contents and ON_SET gives every later write,
            // and both land in the same handler case.
            simConnectCommunicator.RequestClientData(TFDi_MD11_ClientIDs.L_CDUClientId, TFDi_MD11_RequestIDs.L_CDUStateChanged, TFDi_MD11_DefineIDs.LCDUData, SIMCONNECT_CLIENT_DATA_PERIOD.ON_SET, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

            // Every request here names L_CDUClientId. The define ID passed with each one
            // (LCDUData, CCDUData or RCDUData) carries the offset that picks the slice, and the
            // request ID routes the reply in the handler.
            simConnectCommunicator.RequestClientData(TFDi_MD11_ClientIDs.L_CDUClientId, TFDi_MD11_RequestIDs.C_CDUStateOnce, TFDi_MD11_DefineIDs.CCDUData, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            simConnectCommunicator.RequestClientData(TFDi_MD11_ClientIDs.L_CDUClientId, TFDi_MD11_RequestIDs.C_CDUStateChanged, TFDi_MD11_DefineIDs.CCDUData, SIMCONNECT_CLIENT_DATA_PERIOD.ON_SET, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

            simConnectCommunicator.RequestClientData(TFDi_MD11_ClientIDs.L_CDUClientId, TFDi_MD11_RequestIDs.R_CDUStateOnce, TFDi_MD11_DefineIDs.RCDUData, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            // The R pair completes the set of six requests, two for each CDU.
            simConnectCommunicator.RequestClientData(TFDi_MD11_ClientIDs.L_CDUClientId, TFDi_MD11_RequestIDs.R_CDUStateChanged, TFDi_MD11_DefineIDs.RCDUData, SIMCONNECT_CLIENT_DATA_PERIOD.ON_SET, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
        }

        /// <summary>
        /// Handles messages for the MD11 connection. Each client data reply is decoded into the
        /// left, centre or right CDU object, chosen by request ID, and published through that CDU's
        /// own callback.
        /// </summary>
        private void SignalProcFunc_TFDi_MD11(SIMCONNECT_RECV pData, uint cbData)
        {
            try
            {
                switch ((SIMCONNECT_RECV_ID)pData.dwID)
                {
                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_EXCEPTION:
                        SIMCONNECT_RECV_EXCEPTION exc = (SIMCONNECT_RECV_EXCEPTION)pData;

                        // SimConnect exceptions are queued rather than thrown, like in the other
                        // handlers.
                        PushSimConnectException("SimConnect SignalProcFunc_TFDi_MD11", new SimConnectExceptionDescription(exc));
                        break;
                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_CLIENT_DATA:
                        {
                            SIMCONNECT_RECV_CLIENT_DATA clientData = (SIMCONNECT_RECV_CLIENT_DATA)pData;

                            // Each of the three case groups joins a once ID and a changed ID, so
                            // the first delivery and later updates go through the same decoding.
                            switch ((TFDi_MD11_RequestIDs)clientData.dwRequestID)
                            {
                                case TFDi_MD11_RequestIDs.L_CDUStateOnce:   // Both: LCDUStateOnce and LCDUStateChanged had the same pCount and StateOnce only has to be disabled once it is on for StateChanged
                                case TFDi_MD11_RequestIDs.L_CDUStateChanged:
                                    {
                                        // The cast relies on TFDi_MD11_CDUData being registered
                                        // for LCDUData in Init_TFDi_MD11.
                                        TFDi_MD11_CDUData stateData = (TFDi_MD11_CDUData)clientData.dwData[0];

                                        // Power and alternate source are set to true on each
                                        // message, not read from the struct.
                                        tfdi_MD11_CDUL.IsPowered = true;
                                        tfdi_MD11_CDUL.AlternatePowerSource = true;


                                        tfdi_MD11_CDUL.LightFailState = stateData.FailLight;
                                        tfdi_MD11_CDUL.LightDspyState = stateData.DisplayLight;
                                        tfdi_MD11_CDUL.LightMsgState = stateData.MessageLight;
                                        tfdi_MD11_CDUL.LightOfstState = stateData.OffsetLight;

                                        // The source cells are read in order, row by row, through
                                        // screenIndex.
                                        int screenIndex = 0;
                                        for (int i = 0; i < tfdi_MD11_CDUL.RowCount; i++)
                                        {
                                            for (int j = 0; j < tfdi_MD11_CDUL.ColumnCount; j++)
                                            {
                                                // This writes in column-major order, cell = column *
                                                // RowCount + row, with the same arithmetic as the
                                                // 717 handler.
                                                int cell = j * tfdi_MD11_CDUL.RowCount + i;

                                                ushort symbol = stateData.Cells[screenIndex].Char;
                                                byte big = stateData.Cells[screenIndex].Large;

                                                tfdi_MD11_CDUL.Cells[cell].Symbol = symbol;
                                                // Flags is 1 only when Large is 0.
                                                tfdi_MD11_CDUL.Cells[cell].Flags = (byte)(big == 0 ? 1 : 0);                     // big = 0: big letter, big = 1: small letter

                                                screenIndex++;
                                            }
                                        }

                                        // The callback receives a new CDUData built from the live
                                        // left CDU.
                                        CDUData copy_CDUL = new CDUData(tfdi_MD11_CDUL);

                                        CallOnSetCDULData_TFDi_MD11(copy_CDUL);
                                    }
                                    break;

                                case TFDi_MD11_RequestIDs.C_CDUStateOnce:   // Both: CCDUStateOnce and CCDUStateChanged had the same pCount and StateOnce only has to be disabled once it is on for StateChanged
                                case TFDi_MD11_RequestIDs.C_CDUStateChanged:
                                    {
                                        // The centre CDU is decoded exactly like the left one,
                                        // into tfdi_MD11_CDUC.
                                        TFDi_MD11_CDUData stateData = (TFDi_MD11_CDUData)clientData.dwData[0];

                                        tfdi_MD11_CDUC.IsPowered = true;
                                        tfdi_MD11_CDUC.AlternatePowerSource = true;


                                        tfdi_MD11_CDUC.LightFailState = stateData.FailLight;
                                        tfdi_MD11_CDUC.LightDspyState = stateData.DisplayLight;
                                        tfdi_MD11_CDUC.LightMsgState = stateData.MessageLight;
                                        tfdi_MD11_CDUC.LightOfstState = stateData.OffsetLight;

                                        int screenIndex = 0;
                                        for (int i = 0; i < tfdi_MD11_CDUC.RowCount; i++)
                                        {
                                            for (int j = 0; j < tfdi_MD11_CDUC.ColumnCount; j++)
                                            {
                                                // Column-major target index for the centre CDU.
                                                int cell = j * tfdi_MD11_CDUC.RowCount + i;

                                                ushort symbol = stateData.Cells[screenIndex].Char;
                                                byte big = stateData.Cells[screenIndex].Large;

                                                tfdi_MD11_CDUC.Cells[cell].Symbol = symbol;
                                                tfdi_MD11_CDUC.Cells[cell].Flags = (byte)(big == 0 ? 1 : 0);                     // big = 0: big letter, big = 1: small letter

                                                screenIndex++;
                                            }
                                        }

                                        CDUData copy_CDUC = new CDUData(tfdi_MD11_CDUC);

                                        // Only the centre CDU is published by this case.
                                        CallOnSetCDUCData_TFDi_MD11(copy_CDUC);
                                    }
                                    break;

                                case TFDi_MD11_RequestIDs.R_CDUStateOnce:   // Both: RCDUStateOnce and RCDUStateChanged had the same pCount and StateOnce only has to be disabled once it is on for StateChanged
                                case TFDi_MD11_RequestIDs.R_CDUStateChanged:
                                    {
                                        // The right CDU is decoded exactly like the left one, into
                                        // tfdi_MD11_CDUR.
                                        TFDi_MD11_CDUData stateData = (TFDi_MD11_CDUData)clientData.dwData[0];

                                        tfdi_MD11_CDUR.IsPowered = true;
                                        tfdi_MD11_CDUR.AlternatePowerSource = true;


                                        tfdi_MD11_CDUR.LightFailState = stateData.FailLight;
                                        tfdi_MD11_CDUR.LightDspyState = stateData.DisplayLight;
                                        tfdi_MD11_CDUR.LightMsgState = stateData.MessageLight;
                                        tfdi_MD11_CDUR.LightOfstState = stateData.OffsetLight;

                                        int screenIndex = 0;
                                        for (int i = 0; i < tfdi_MD11_CDUR.RowCount; i++)
                                        {
                                            for (int j = 0; j < tfdi_MD11_CDUR.ColumnCount; j++)
                                            {
                                                // Column-major target index for the right CDU.
                                                int cell = j * tfdi_MD11_CDUR.RowCount + i;

                                                ushort symbol = stateData.Cells[screenIndex].Char;
                                                byte big = stateData.Cells[screenIndex].Large;

                                                tfdi_MD11_CDUR.Cells[cell].Symbol = symbol;
                                                tfdi_MD11_CDUR.Cells[cell].Flags = (byte)(big == 0 ? 1 : 0);                     // big = 0: big letter, big = 1: small letter

                                                screenIndex++;
                                            }
                                        }

                                        CDUData copy_CDUR = new CDUData(tfdi_MD11_CDUR);

                                        // Only the right CDU is published by this case.
                                        CallOnSetCDURData_TFDi_MD11(copy_CDUR);
                                    }
                                    break;
                            }
                        }

                        break;
                }
            }
            catch (Exception exc)
            {
                // The flag limits logging to the first exception caught in this handler; later
                // ones are swallowed without a message.
                if (!this.exceptionSignalProcFunc_TFDi_MD11_Caught)
                {
                    this.exceptionSignalProcFunc_TFDi_MD11_Caught = true;

                    CallLogMessage("Exception in SignalProcFunc_TFDi_MD11: " + exc.ToString());
                }
            }
        }
    }
}
