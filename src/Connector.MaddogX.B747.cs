/*
 * Turns SimConnect client-data messages from two aircraft into CDU and PMS display state kept in
 * Connector fields, then hands new CDUData objects built from that state to the CallOnSet
 * callbacks. SignalProcFunc_MaddogX decodes whole-screen structs for two CDUs and one PMS panel
 * and remaps each source byte grid into column-major Cells arrays. Init_PMDG_B747 sets up what
 * SignalProcFunc_PMDG_B747 receives: it replaces the SimConnect connection, maps the named areas
 * for three CDU screens, a shared data block and a control block, starts the requests and maps the
 * control events. SignalProcFunc_PMDG_B747 then routes each reply by request ID, refreshing lights
 * from the data block or cells through the two SetCDUData overloads, and publishes all three CDUs
 * after each message. Both handlers catch every exception and log only the first one.
 */
using Microsoft.FlightSimulator.SimConnect;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace FSConnector
{
    public partial class Connector
    {
        // Aircraft brand: MaddogX
        void SignalProcFunc_MaddogX(SIMCONNECT_RECV pData, uint cbData)
        {
            // Handles one SimConnect message. Exceptions go to PushSimConnectException, client
            // data is routed by dwRequestID to the matching screen, and any other message ID is
            // ignored. The StateOnce and StateChanged IDs of each screen share one case, so the
            // first snapshot and later changes are decoded the same way. Each screen case rewrites
            // the persistent maddogX_CDUL, maddogX_CDUR or maddogX_PMS field and then passes a new
            // CDUData built from it to that screen's callback.
            try
            {
                switch ((SIMCONNECT_RECV_ID)pData.dwID)
                {
                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_EXCEPTION:
                        SIMCONNECT_RECV_EXCEPTION pException = (SIMCONNECT_RECV_EXCEPTION)pData;
                        // The tag names this handler, so its exceptions can be told apart from
                        // those pushed by SignalProcFunc_PMDG_B747, which uses its own tag.
                        PushSimConnectException("SimConnect SignalProcFunc_MaddogX", new SimConnectExceptionDescription(pException));
                        break;

                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_CLIENT_DATA:
                        SIMCONNECT_RECV_CLIENT_DATA pObjData = (SIMCONNECT_RECV_CLIENT_DATA)pData;
                        // The request ID is cast to MaddogX_RequestIDs. An ID with no case here
                        // falls through the inner switch, and nothing is published.
                        switch ((InteropMaddogX.MaddogX_RequestIDs)pObjData.dwRequestID)
                        {
                            case InteropMaddogX.MaddogX_RequestIDs.RequestId:
                                {
                                    renlaRen.renlaRenProgram.LogMessage("FSConnector.InteropMaddogX.MaddogX_RequestIDs.RequestId!");
                                    // Keeps only the upper 32 bits of the first value. Masking
                                    // with 0xFFFFFFFF00000000 and dividing by 2^32 shifts them
                                    // down, so 0x0000000500000007 yields 5.
                                    UInt64 unixTimestamp = (UInt64)((Convert.ToInt64(pObjData.dwData[0])) & unchecked((long)0xFFFFFFFF00000000L)) / (UInt64)0x100000000L;
                                    break;
                                }
                            case InteropMaddogX.MaddogX_RequestIDs.CDU1_Data_StateOnce:
                            case InteropMaddogX.MaddogX_RequestIDs.CDU1_Data_StateChanged:
                                {
                                    renlaRen.renlaRenProgram.LogMessage("FSConnector.InteropMaddogX.MaddogX_RequestIDs.CDU1_Data_StateOnce!");

                                    // The wrapper has already marshalled the area into
                                    // MaddogXCDUData, so dwData[0] is cast, not parsed. If another
                                    // struct type arrives, the cast throws and the catch at the
                                    // end handles it.
                                    InteropMaddogX.MaddogXCDUData maddogScreenData = (InteropMaddogX.MaddogXCDUData)pObjData.dwData[0];

                                    // Each boolean annunciator becomes 1 for lit and 0 for dark,
                                    // which is the integer form the CDUData light fields hold.
                                    maddogX_CDUL.LightDspyState = maddogScreenData.DisplayLightOn ? 1 : 0;
                                    maddogX_CDUL.LightExecState = maddogScreenData.ExecLightOn ? 1 : 0;
                                    maddogX_CDUL.LightMsgState = maddogScreenData.MsgLightOn ? 1 : 0;
                                    maddogX_CDUL.LightOfstState = maddogScreenData.OffsetLightOn ? 1 : 0;
                                    maddogX_CDUL.LightMenuState = maddogScreenData.MenuLightOn ? 1 : 0;

                                    // No field of the received struct is consulted for power.
                                    // Every message for this CDU marks it as powered and as using
                                    // the alternate power source.
                                    maddogX_CDUL.IsPowered = true;
                                    maddogX_CDUL.AlternatePowerSource = true;

                                    // idx walks Data in order, so the source holds 14 lines of 24
                                    // bytes, and cellIndex stores them column-major with a stride
                                    // of 14. For example, x = 1, y = 0 reads Data[24] into cell 1,
                                    // and x = 0, y = 1 reads Data[1] into cell 14. All 336 cells
                                    // are written, so Data and Cells must each hold at least 336
                                    // entries.
                                    int idx = 0;
                                    for (int x = 0; x < 14; x++)
                                    {
                                        for (int y = 0; y < 24; y++)
                                        {
                                            int cellIndex = y * 14 + x;
                                            byte symbol = maddogScreenData.Data[idx++];
                                            byte isLarge = 0;
                                            // Values above 128 are treated as large characters.
                                            // They lose 128 and set Flags to 1, so 193 becomes
                                            // symbol 65 with Flags 1. Values up to and including
                                            // 128 are stored unchanged with Flags 0.
                                            if (symbol > 128)
                                            {
                                                symbol -= 128;
                                                isLarge = 1;
                                            }
                                            // Color is not written in this case, so a Color left
                                            // by an earlier Data2 message for the same CDU stays
                                            // in place while Flags is overwritten.
                                            maddogX_CDUL.Cells[cellIndex].Symbol = symbol;
                                            maddogX_CDUL.Cells[cellIndex].Flags = isLarge;
                                        }
                                    }

                                    // The callback receives a new CDUData constructed from
                                    // maddogX_CDUL, not the field itself, while the handler keeps
                                    // reusing the field for later messages.
                                    FSConnectorEntities.CDUData displayData = new FSConnectorEntities.CDUData(maddogX_CDUL);
                                    CallOnSetCDULData_MaddogX(displayData);
                                    break;
                                }

                            // ============================================================================
                            case InteropMaddogX.MaddogX_RequestIDs.CDU2_Data_StateOnce:
                            // Same decoding as the CDU1 case, but it writes maddogX_CDUR and
                            // publishes through CallOnSetCDURData_MaddogX. Any change to the
                            // layout or to the 128 rule has to be made in both blocks.
                            case InteropMaddogX.MaddogX_RequestIDs.CDU2_Data_StateChanged:
                                {
                                    renlaRen.renlaRenProgram.LogMessage("FSConnector.InteropMaddogX.MaddogX_RequestIDs.CDU2_Data_StateOnce!");

                                    InteropMaddogX.MaddogXCDUData maddogScreenData = (InteropMaddogX.MaddogXCDUData)pObjData.dwData[0];

                                    maddogX_CDUR.LightDspyState = maddogScreenData.DisplayLightOn ? 1 : 0;
                                    maddogX_CDUR.LightExecState = maddogScreenData.ExecLightOn ? 1 : 0;
                                    maddogX_CDUR.LightMsgState = maddogScreenData.MsgLightOn ? 1 : 0;
                                    maddogX_CDUR.LightOfstState = maddogScreenData.OffsetLightOn ? 1 : 0;
                                    maddogX_CDUR.LightMenuState = maddogScreenData.MenuLightOn ? 1 : 0;
                                    maddogX_CDUR.IsPowered = true;
                                    maddogX_CDUR.AlternatePowerSource = true;

                                    // Same 14-by-24 transpose as for CDU1: source position x * 24
                                    // + y lands in cell y * 14 + x.
                                    int idx = 0;
                                    for (int x = 0; x < 14; x++)
                                    {
                                        for (int y = 0; y < 24; y++)
                                        {
                                            int cellIndex = y * 14 + x;
                                            byte symbol = maddogScreenData.Data[idx++];
                                            byte isLarge = 0;
                                            if (symbol > 128)
                                            {
                                                symbol -= 128;
                                                isLarge = 1;
                                            }
                                            maddogX_CDUR.Cells[cellIndex].Symbol = symbol;
                                            maddogX_CDUR.Cells[cellIndex].Flags = isLarge;
                                        }
                                    }

                                    FSConnectorEntities.CDUData displayData = new FSConnectorEntities.CDUData(maddogX_CDUR);
                                    CallOnSetCDURData_MaddogX(displayData);
                                    break;
                                }

                            // ============================================================================
                            case InteropMaddogX.MaddogX_RequestIDs.CDU1_Data2_StateOnce:
                            // The Data2 variant carries a separate Attributes array and a CDUType.
                            // No byte is split at 128 here, and the model flag is refreshed on
                            // each message.
                            case InteropMaddogX.MaddogX_RequestIDs.CDU1_Data2_StateChanged:
                                {
                                    renlaRen.renlaRenProgram.LogMessage("FSConnector.InteropMaddogX.MaddogX_RequestIDs.CDU1_Data2_StateOnce!");

                                    InteropMaddogX.MaddogXCDUData2 maddogScreenData = (InteropMaddogX.MaddogXCDUData2)pObjData.dwData[0];

                                    // IsAlternativeModel is true only when CDUType is exactly 1.
                                    // Any other value, including 0, clears it.
                                    maddogX_CDUL.IsAlternativeModel = maddogScreenData.CDUType == 1;
                                    maddogX_CDUL.LightDspyState = maddogScreenData.DisplayLightOn ? 1 : 0;
                                    maddogX_CDUL.LightExecState = maddogScreenData.ExecLightOn ? 1 : 0;
                                    maddogX_CDUL.LightMsgState = maddogScreenData.MsgLightOn ? 1 : 0;
                                    maddogX_CDUL.LightOfstState = maddogScreenData.OffsetLightOn ? 1 : 0;
                                    maddogX_CDUL.LightMenuState = maddogScreenData.MenuLightOn ? 1 : 0;
                                    maddogX_CDUL.IsPowered = true;
                                    maddogX_CDUL.AlternatePowerSource = true;

                                    // Data and Attributes are read at the same idx before it
                                    // advances, so each symbol stays paired with its attribute.
                                    // The cell mapping is the same transpose as in the Data cases.
                                    int idx = 0;
                                    for (int x = 0; x < 14; x++)
                                    {
                                        for (int y = 0; y < 24; y++)
                                        {
                                            int cellIndex = y * 14 + x;
                                            byte symbol = maddogScreenData.Data[idx];
                                            byte attr = maddogScreenData.Attributes[idx];

                                            maddogX_CDUL.Cells[cellIndex].Symbol = symbol;
                                            // The attribute byte goes unchanged into both Flags
                                            // and Color, so after a Data2 message both fields hold
                                            // the same value.
                                            maddogX_CDUL.Cells[cellIndex].Flags = attr;
                                            maddogX_CDUL.Cells[cellIndex].Color = attr;
                                            idx++;
                                        }
                                    }

                                    FSConnectorEntities.CDUData displayData = new FSConnectorEntities.CDUData(maddogX_CDUL);
                                    CallOnSetCDULData_MaddogX(displayData);
                                    break;
                                }


                            // ============================================================================
                            case InteropMaddogX.MaddogX_RequestIDs.CDU2_Data2_StateOnce:
                            // Mirror of the CDU1 Data2 case for maddogX_CDUR, published through
                            // CallOnSetCDURData_MaddogX.
                            case InteropMaddogX.MaddogX_RequestIDs.CDU2_Data2_StateChanged:
                                {
                                    renlaRen.renlaRenProgram.LogMessage("FSConnector.InteropMaddogX.MaddogX_RequestIDs.CDU2_Data2_StateOnce!");

                                    InteropMaddogX.MaddogXCDUData2 maddogScreenData = (InteropMaddogX.MaddogXCDUData2)pObjData.dwData[0];

                                    // As on the left CDU, only CDUType 1 sets the alternative
                                    // model flag.
                                    maddogX_CDUR.IsAlternativeModel = maddogScreenData.CDUType == 1;

                                    maddogX_CDUR.LightDspyState = maddogScreenData.DisplayLightOn ? 1 : 0;
                                    maddogX_CDUR.LightExecState = maddogScreenData.ExecLightOn ? 1 : 0;
                                    maddogX_CDUR.LightMsgState = maddogScreenData.MsgLightOn ? 1 : 0;
                                    maddogX_CDUR.LightOfstState = maddogScreenData.OffsetLightOn ? 1 : 0;
                                    maddogX_CDUR.LightMenuState = maddogScreenData.MenuLightOn ? 1 : 0;
                                    maddogX_CDUR.IsPowered = true;
                                    maddogX_CDUR.AlternatePowerSource = true;

                                    int idx = 0;
                                    // Same paired read of Data and Attributes at one idx, stored
                                    // with a stride of 14.
                                    for (int x = 0; x < 14; x++)
                                    {
                                        for (int y = 0; y < 24; y++)
                                        {
                                            int cellIndex = y * 14 + x;
                                            byte symbol = maddogScreenData.Data[idx];
                                            byte attr = maddogScreenData.Attributes[idx];

                                            maddogX_CDUR.Cells[cellIndex].Symbol = symbol;
                                            maddogX_CDUR.Cells[cellIndex].Flags = attr;
                                            maddogX_CDUR.Cells[cellIndex].Color = attr;
                                            idx++;
                                        }
                                    }

                                    FSConnectorEntities.CDUData displayData = new FSConnectorEntities.CDUData(maddogX_CDUR);
                                    CallOnSetCDURData_MaddogX(displayData);
                                    break;
                                }


                            // ============================================================================
                            case InteropMaddogX.MaddogX_RequestIDs.PMS_Data_StateOnce:
                            // PMS messages fill maddogX_PMS with four lamp states, a three-lamp
                            // selector mask and four text rows.
                            case InteropMaddogX.MaddogX_RequestIDs.PMS_Data_StateChanged:
                                {
                                    renlaRen.renlaRenProgram.LogMessage("FSConnector.InteropMaddogX.MaddogX_RequestIDs.PMS_Data_StateOnce!");

                                    InteropMaddogX.MaddogPMSData maddogScreenData = (InteropMaddogX.MaddogPMSData)pObjData.dwData[0];
                                    // IsPowered is set on every PMS message, and any nonzero lamp
                                    // byte counts as lit.
                                    maddogX_PMS.IsPowered = true;
                                    maddogX_PMS.LightCLBState = (maddogScreenData.clb != 0) ? 1 : 0;
                                    maddogX_PMS.LightDESState = (maddogScreenData.des != 0) ? 1 : 0;
                                    maddogX_PMS.LightCRZState = (maddogScreenData.crz != 0) ? 1 : 0;
                                    maddogX_PMS.LightPMSState = (maddogScreenData.pms != 0) ? 1 : 0;

                                    // The three selector lamps are packed as bits: sel1 sets 1,
                                    // sel2 sets 2 and sel3 sets 4. With sel1 and sel3 lit and sel2
                                    // dark, the value is 1 | 4 = 5. The first line assigns instead
                                    // of ORing, which clears the bits from the previous message.
                                    maddogX_PMS.Light123States = (maddogScreenData.sel1 != 0) ? 1 : 0;
                                    maddogX_PMS.Light123States |= (maddogScreenData.sel2 != 0) ? 2 : 0;
                                    maddogX_PMS.Light123States |= (maddogScreenData.sel3 != 0) ? 4 : 0;

                                    // The four row arrays are gathered so one loop can walk them
                                    // by index. The row count comes from this array's length of 4,
                                    // while cellIndex uses RowCount as its stride, so the mapping
                                    // lines up only when RowCount is 4.
                                    byte[][] dataChars = new byte[4][];
                                    dataChars[0] = maddogScreenData.row0;
                                    dataChars[1] = maddogScreenData.row1;
                                    dataChars[2] = maddogScreenData.row2;
                                    dataChars[3] = maddogScreenData.row3;

                                    for (int currentRow = 0; currentRow < dataChars.Length; currentRow++)
                                    {
                                        // Each row array must hold at least ColumnCount bytes. A
                                        // shorter one throws inside the loop, and the panel is not
                                        // published for that message. Only Symbol is written, so
                                        // PMS cells keep whatever Flags and Color they already
                                        // had.
                                        for (int currentColumn = 0; currentColumn < maddogX_PMS.ColumnCount; currentColumn++)
                                        {
                                            // Column-major layout, as in every CDUData: the cell for
                                            // row r and column c is c * RowCount + r. For example,
                                            // with 4 rows, row 2 column 3 is cell 14.
                                            int cellIndex = currentColumn * maddogX_PMS.RowCount + currentRow;
                                            maddogX_PMS.Cells[cellIndex].Symbol = dataChars[currentRow][currentColumn];
                                        }
                                    }

                                    FSConnectorEntities.CDUData displayData = new FSConnectorEntities.CDUData(maddogX_PMS);
                                    CallOnSetPMSData_MaddogX(displayData);
                                    break;
                                }
                        }
                        // This break ends the client-data case. Message IDs other than exception
                        // and client data skip the switch and do nothing.
                        break;
                }
            }
            catch (Exception e)
            {
                // Nothing here clears the flag, so only the first exception of this handler is
                // logged. Later ones are swallowed without a log line, and the message that caused
                // them is dropped.
                if (!exceptionSignalProcFunc_MaddogX_Caught)
                {
                    exceptionSignalProcFunc_MaddogX_Caught = true;
                    CallLogMessage("Exception in SignalProcFunc_MaddogX: " + e.ToString());
                }
            }
        } // void SignalProcFunc_MaddogX(SIMCONNECT_RECV pData, UInt32 cbData)

        // ================================================================================
        // Aircraft "brand": PMDG B747
        internal void Init_PMDG_B747()
        {
            // Struct sizes come from Marshal.SizeOf, so each client data definition spans exactly
            // one marshalled struct starting at offset 0. A change to a struct's layout changes
            // the size requested here. Each area then goes through the same sequence: map its name
            // to an ID, add the definition, register the managed struct and request the data.
            uint sizeOfCduScreenData = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(InteropPMDG.PMDG_B747_CDU_Screen));
            uint sizeOfPmdgControl = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(InteropPMDG.PMDG_B747_Control));
            uint sizeOfDataRef = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(FSConnectorEntities.PMDG_B747_Data));

            // Order matters: the connection held in simConnectCommunicator is cleaned up and
            // published data is reset before a new SimConnect replaces the field, so a repeated
            // call starts from a fresh connection.
            CleanupSimConnect(ref simConnectCommunicator);
            CallOnResetData();
            simConnectCommunicator = new SimConnect("obdeRex Client Communicator", IntPtr.Zero, 0, null, 0);

            // ====== CDU 1
            simConnectCommunicator.MapClientDataNameToID("PMDG_747QOTSII_CDU_0", InteropPMDG.PMDG_B747_InitIDs.PMDG_B747_CDU_L_ID);
            // Offset 0 with the struct's marshalled size makes the definition cover the screen as
            // one block. RegisterStruct tells the managed wrapper which type to build into
            // dwData[0] for replies using this definition.
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_CDU_L_DEFINITION, 0, sizeOfCduScreenData, 0, 0);
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, InteropPMDG.PMDG_B747_CDU_Screen>(
                InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_CDU_L_DEFINITION);

            // VISUAL_FRAME with the DEFAULT flag sends the screen on a frame schedule whether or
            // not it changed. The trailing arguments are origin 0, interval 6 and limit 0, so
            // sends are spaced by frames and never stop. Replies carry CDULDataRequestRepetitive,
            // which the handler routes to pmdg_B747_CDUL.
            simConnectCommunicator.RequestClientData(
                InteropPMDG.PMDG_B747_InitIDs.PMDG_B747_CDU_L_ID,
                InteropPMDG.PMDG_B747_DataRequestIDs.CDULDataRequestRepetitive,
                InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_CDU_L_DEFINITION,
                SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME,
                SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                0, 6, 0);

            // ====== CDU 2
            simConnectCommunicator.MapClientDataNameToID("PMDG_747QOTSII_CDU_1", InteropPMDG.PMDG_B747_InitIDs.PMDG_B747_CDU_R_ID);
            // The area with suffix _1 is bound to the R IDs, and its replies are routed to
            // pmdg_B747_CDUR.
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_CDU_R_DEFINITION, 0, sizeOfCduScreenData, 0, 0);
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, InteropPMDG.PMDG_B747_CDU_Screen>(
                InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_CDU_R_DEFINITION);

            // Same frame-based repeating request as the left screen, tagged
            // CDURDataRequestRepetitive.
            simConnectCommunicator.RequestClientData(
                InteropPMDG.PMDG_B747_InitIDs.PMDG_B747_CDU_R_ID,
                InteropPMDG.PMDG_B747_DataRequestIDs.CDURDataRequestRepetitive,
                InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_CDU_R_DEFINITION,
                SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME,
                SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                0, 6, 0);

            // ====== CDU 3
            simConnectCommunicator.MapClientDataNameToID("PMDG_747QOTSII_CDU_2", InteropPMDG.PMDG_B747_InitIDs.PMDG_B747_CDU_C_ID);
            // The area with suffix _2 is bound to the C IDs. The order L, R, C follows suffixes 0,
            // 1, 2, which matches the light indices used in the handler.
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_CDU_C_DEFINITION, 0, sizeOfCduScreenData, 0, 0);
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, InteropPMDG.PMDG_B747_CDU_Screen>(
                InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_CDU_C_DEFINITION);

            // Same repeating request, tagged CDUCDataRequestRepetitive and routed to
            // pmdg_B747_CDUC.
            simConnectCommunicator.RequestClientData(
                InteropPMDG.PMDG_B747_InitIDs.PMDG_B747_CDU_C_ID,
                InteropPMDG.PMDG_B747_DataRequestIDs.CDUCDataRequestRepetitive,
                InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_CDU_C_DEFINITION,
                SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME,
                SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                0, 6, 0);

            // ====== DataRef and controls
            simConnectCommunicator.MapClientDataNameToID("PMDG_747QOTSII_Data", InteropPMDG.PMDG_B747_InitIDs.PMDG_B747_DATA_ID);
            // The shared data block is registered as FSConnectorEntities.PMDG_B747_Data, the type
            // the handler casts dwData[0] to for both data request IDs.
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_DATA_DEFINITION, 0, sizeOfDataRef, 0, 0);
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, FSConnectorEntities.PMDG_B747_Data>(
                InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_DATA_DEFINITION);

            // The data block is requested twice. The ONCE request gives the handler a full initial
            // state right away. The second request uses ON_SET with CHANGED, so later replies
            // arrive only when the area is written and its content differs. Both request IDs land
            // in the same case of the handler.
            simConnectCommunicator.RequestClientData(
                InteropPMDG.PMDG_B747_InitIDs.PMDG_B747_DATA_ID,
                InteropPMDG.PMDG_B747_DataRequestIDs.DataRequestOnce,
                InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_DATA_DEFINITION,
                SIMCONNECT_CLIENT_DATA_PERIOD.ONCE,
                SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT,
                0, 0, 0);

            simConnectCommunicator.RequestClientData(
                InteropPMDG.PMDG_B747_InitIDs.PMDG_B747_DATA_ID,
                InteropPMDG.PMDG_B747_DataRequestIDs.DataRequestUpdate,
                InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_DATA_DEFINITION,
                SIMCONNECT_CLIENT_DATA_PERIOD.ON_SET,
                SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.CHANGED,
                0, 0, 0);

            // The control area gets an ID and a definition the size of one control struct. It has
            // no struct registration or request, so nothing is received from it here.
            simConnectCommunicator.MapClientDataNameToID("PMDG_747QOTSII_Control", InteropPMDG.PMDG_B747_InitIDs.PMDG_B747_CONTROL_ID);
            simConnectCommunicator.AddToClientDataDefinition(InteropPMDG.PMDG_B747_InitDefinitions.PMDG_B747_CONTROL_DEFINITION, 0, sizeOfPmdgControl, 0, 0);

            List<FSConnectorEntities.PMDG_B747_ControlEvents> controlEvents = new List<FSConnectorEntities.PMDG_B747_ControlEvents>();
            // Enum.GetValues returns one entry per named member, so members sharing a numeric
            // value appear more than once. The Contains check keeps one entry per value, so no
            // client event ID is mapped twice.
            foreach (var controlEvent in Enum.GetValues(typeof(FSConnectorEntities.PMDG_B747_ControlEvents)))
            {
                if (!controlEvents.Contains((FSConnectorEntities.PMDG_B747_ControlEvents)controlEvent))
                {
                    controlEvents.Add((FSConnectorEntities.PMDG_B747_ControlEvents)controlEvent);
                }
            }

            // These two values are skipped when mapping. Every other distinct value of the enum is
            // mapped.
            List<FSConnectorEntities.PMDG_B747_ControlEvents> excludedControlEvents = new List<FSConnectorEntities.PMDG_B747_ControlEvents>();
            excludedControlEvents.Add(FSConnectorEntities.PMDG_B747_ControlEvents.FUEL_INNER_RECIRC_pos_2);
            excludedControlEvents.Add(FSConnectorEntities.PMDG_B747_ControlEvents.COURSE_1_DEC);

            foreach (var controlEvent in controlEvents)
            {
                if (!excludedControlEvents.Contains(controlEvent))
                {
                    // The name is '#' followed by the event's integer value, so value 69632
                    // becomes '#69632'. The enum value itself serves as the client event ID.
                    string clientEventName = string.Format(@"#{0:0}", (int)controlEvent); // Це офіційна нотація для івентів в SimConnector-і! Інакше помилка!
                    simConnectCommunicator.MapClientEventToSimEvent(controlEvent, clientEventName);
                }
            }

        }

        /// <summary>
        /// Dispatches one message from the connection set up by Init_PMDG_B747. Exceptions are
        /// pushed with this handler's tag, data block replies refresh the lights and state of all
        /// three CDUs, and screen replies refresh the cells of the matching CDU. After the switch,
        /// all three screens are published together whatever the message was, unless an exception
        /// was thrown first.
        /// </summary>
        internal void SignalProcFunc_PMDG_B747(SIMCONNECT_RECV pData, uint cbData)
        {
            try
            {
                switch ((SIMCONNECT_RECV_ID)pData.dwID)
                {
                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_EXCEPTION:
                        SIMCONNECT_RECV_EXCEPTION pException = (SIMCONNECT_RECV_EXCEPTION)pData;

                        // Exception code 31 only adds a log line before the usual push. The
                        // exception is still recorded, and no other request is issued from here.
                        if(pException.dwException == 31)
                        {
                            CallLogMessage("B747: New data structures not supported, going for legacy");
                        }

                        PushSimConnectException("SimConnect SignalProcFunc_PMDG_B747", new SimConnectExceptionDescription(pException));
                        break;

                    case SIMCONNECT_RECV_ID.SIMCONNECT_RECV_ID_CLIENT_DATA:
                        SIMCONNECT_RECV_CLIENT_DATA pObjData = (SIMCONNECT_RECV_CLIENT_DATA)pData;
                        switch ((InteropPMDG.PMDG_B747_DataRequestIDs)pObjData.dwRequestID)
                        {
                            case InteropPMDG.PMDG_B747_DataRequestIDs.DataRequestOnce:
                            case InteropPMDG.PMDG_B747_DataRequestIDs.DataRequestUpdate:
                                // One data block serves all three CDUs. The index passed to each
                                // Is...LightOn call is 0 for the left, 1 for the right and 2 for
                                // the center screen.
                                FSConnectorEntities.PMDG_B747_Data dataRef = (FSConnectorEntities.PMDG_B747_Data)pObjData.dwData[0];
                                pmdg_B747_CDUL.LightExecState = dataRef.IsExecLightOn(0) ? 1 : 0;
                                pmdg_B747_CDUL.LightFailState = dataRef.IsFailLightOn(0) ? 1 : 0;
                                pmdg_B747_CDUL.LightMsgState = dataRef.IsMsgLightOn(0) ? 1 : 0;
                                pmdg_B747_CDUL.LightOfstState = dataRef.IsOfstLightOn(0) ? 1 : 0;
                                pmdg_B747_CDUL.LightDspyState = dataRef.IsDspyLightOn(0) ? 1 : 0;
                                // The light test switch and battery switch are read without an
                                // index, so the same value is written to all three CDUs.
                                pmdg_B747_CDUL.LightTestState = dataRef.IndLightsTestSw ? 1 : 0;
                                pmdg_B747_CDUL.AlternatePowerSource = dataRef.IsElecBatterySwitchOn();

                                pmdg_B747_CDUR.LightExecState = dataRef.IsExecLightOn(1) ? 1 : 0;
                                pmdg_B747_CDUR.LightFailState = dataRef.IsFailLightOn(1) ? 1 : 0;
                                pmdg_B747_CDUR.LightMsgState = dataRef.IsMsgLightOn(1) ? 1 : 0;
                                pmdg_B747_CDUR.LightOfstState = dataRef.IsOfstLightOn(1) ? 1 : 0;
                                pmdg_B747_CDUR.LightDspyState = dataRef.IsDspyLightOn(1) ? 1 : 0;
                                pmdg_B747_CDUR.LightTestState = dataRef.IndLightsTestSw ? 1 : 0;
                                pmdg_B747_CDUR.AlternatePowerSource = dataRef.IsElecBatterySwitchOn();

                                pmdg_B747_CDUC.LightExecState = dataRef.IsExecLightOn(2) ? 1 : 0;
                                pmdg_B747_CDUC.LightFailState = dataRef.IsFailLightOn(2) ? 1 : 0;
                                pmdg_B747_CDUC.LightMsgState = dataRef.IsMsgLightOn(2) ? 1 : 0;
                                pmdg_B747_CDUC.LightOfstState = dataRef.IsOfstLightOn(2) ? 1 : 0;
                                pmdg_B747_CDUC.LightDspyState = dataRef.IsDspyLightOn(2) ? 1 : 0;
                                pmdg_B747_CDUC.LightTestState = dataRef.IndLightsTestSw ? 1 : 0;
                                pmdg_B747_CDUC.AlternatePowerSource = dataRef.IsElecBatterySwitchOn();

                                // SetSource receives the block by ref, and CallOnSetStateData_B747
                                // then publishes the state. The CDU snapshots follow after the
                                // switch, so a data message publishes both.
                                pmdg_B747_StateData.SetSource(ref dataRef);
                                CallOnSetStateData_B747();
                                break;

                            case InteropPMDG.PMDG_B747_DataRequestIDs.CDULDataRequestRepetitive:
                            case InteropPMDG.PMDG_B747_DataRequestIDs.CDULDataRequestUpdate:
                                // The reply is read as object and tested with is, so the handler
                                // accepts whichever of the two screen structs the wrapper produced
                                // and calls the matching SetCDUData overload. A value of neither
                                // type fails the cast in the else branch and is caught below.
                                object o1 = pObjData.dwData[0];
                                if (o1 is InteropPMDG.PMDG_B747_CDU_Screen_Legacy)
                                {
                                    InteropPMDG.PMDG_B747_CDU_Screen_Legacy screenData = (InteropPMDG.PMDG_B747_CDU_Screen_Legacy)o1;
                                    SetCDUData(pmdg_B747_CDUL, screenData);
                                }
                                else
                                {
                                    InteropPMDG.PMDG_B747_CDU_Screen screenData = (InteropPMDG.PMDG_B747_CDU_Screen)o1;
                                    SetCDUData(pmdg_B747_CDUL, screenData);
                                }
                                break;

                            case InteropPMDG.PMDG_B747_DataRequestIDs.CDURDataRequestRepetitive:
                            case InteropPMDG.PMDG_B747_DataRequestIDs.CDURDataRequestUpdate:
                                // Same type test for the right screen, writing into
                                // pmdg_B747_CDUR.
                                object o2 = pObjData.dwData[0];
                                if (o2 is InteropPMDG.PMDG_B747_CDU_Screen_Legacy)
                                {
                                    InteropPMDG.PMDG_B747_CDU_Screen_Legacy screenData = (InteropPMDG.PMDG_B747_CDU_Screen_Legacy)o2;
                                    SetCDUData(pmdg_B747_CDUR, screenData);
                                }
                                else
                                {
                                    InteropPMDG.PMDG_B747_CDU_Screen screenData = (InteropPMDG.PMDG_B747_CDU_Screen)o2;
                                    SetCDUData(pmdg_B747_CDUR, screenData);
                                }
                                break;

                            case InteropPMDG.PMDG_B747_DataRequestIDs.CDUCDataRequestRepetitive:
                            case InteropPMDG.PMDG_B747_DataRequestIDs.CDUCDataRequestUpdate:
                                // Same type test for the center screen, writing into
                                // pmdg_B747_CDUC.
                                object o3 = pObjData.dwData[0];
                                if (o3 is InteropPMDG.PMDG_B747_CDU_Screen_Legacy)
                                {
                                    InteropPMDG.PMDG_B747_CDU_Screen_Legacy screenData = (InteropPMDG.PMDG_B747_CDU_Screen_Legacy)o3;
                                    SetCDUData(pmdg_B747_CDUC, screenData);
                                }
                                else
                                {
                                    InteropPMDG.PMDG_B747_CDU_Screen screenData = (InteropPMDG.PMDG_B747_CDU_Screen)o3;
                                    SetCDUData(pmdg_B747_CDUC, screenData);
                                }
                                break;
                        }
                        break;
                }
                // Runs after every message that gets this far, including exceptions and request
                // IDs without a case. All three CDUs are republished even if only one changed, or
                // none did.
                FSConnectorEntities.CDUData displayDataL = new FSConnectorEntities.CDUData(pmdg_B747_CDUL);
                FSConnectorEntities.CDUData displayDataR = new FSConnectorEntities.CDUData(pmdg_B747_CDUR);
                FSConnectorEntities.CDUData displayDataC = new FSConnectorEntities.CDUData(pmdg_B747_CDUC);
                CallOnSetCDUData_B747(displayDataL, displayDataR, displayDataC);
            }
            catch (Exception e)
            {
                // As in the other handler, only the first exception is logged, and later ones are
                // dropped without a log line.
                if (!exceptionSignalProcFunc_PMDG_B747_Caught)
                {
                    exceptionSignalProcFunc_PMDG_B747_Caught = true;
                    CallLogMessage("Exception in SignalProcFunc_PMDG_B747: " + e.ToString());
                }
            }
        } // void SignalProcFunc_PMDG_B747(SIMCONNECT_RECV pData, UInt32 cbData)

        /// <summary>
        /// Copies every cell of a legacy screen into cdu, counting by the source's cell array, so
        /// cdu.Cells must be at least as long. A legacy screen is always marked monochrome and as
        /// needing an alternate power source, and IsPowered comes only from its Powered flag.
        /// </summary>
        void SetCDUData(FSConnectorEntities.CDUData cdu, InteropPMDG.PMDG_B747_CDU_Screen_Legacy screenData)
        {
            for (int n = 0; n < screenData.Cells.Length; n++)
            {
                cdu.Cells[n].Color = screenData.Cells[n].Color;
                cdu.Cells[n].Flags = screenData.Cells[n].Flags;
                cdu.Cells[n].Symbol = screenData.Cells[n].Symbol;
            }

            cdu.IsPowered = screenData.Powered;
            cdu.IsMonochrome = true;
            cdu.NeedsAlternatePowerSource = true;
        }

        /// <summary>
        /// Same cell copy for the newer screen struct. Here the screen counts as powered if either
        /// Powered or MenuVirtualPower is set, monochrome follows the struct's own flag, and no
        /// alternate power source is required.
        /// </summary>
        void SetCDUData(FSConnectorEntities.CDUData cdu, InteropPMDG.PMDG_B747_CDU_Screen screenData)
        {
            for (int n = 0; n < screenData.Cells.Length; n++)
            {
                cdu.Cells[n].Color = screenData.Cells[n].Color;
                cdu.Cells[n].Flags = screenData.Cells[n].Flags;
                cdu.Cells[n].Symbol = screenData.Cells[n].Symbol;
            }

            cdu.IsPowered = screenData.Powered || screenData.MenuVirtualPower;
            cdu.IsMonochrome = screenData.isMonochrome;
            cdu.NeedsAlternatePowerSource = false;
        }

    } // public class Connector
} // namespace FSConnector
