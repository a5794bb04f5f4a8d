/*
 * Connects to two aircraft add-ons through SimConnect named client data areas: a CRJ series and
 * the Maddog-X. Each Init method hands the shared simConnectCommunicator to CleanupSimConnect,
 * calls CallOnResetData, opens a new session, then for each area maps the name to an ID, registers
 * the managed struct, defines its size and requests it once plus every visual frame.
 * SignalProcFunc_ASCRJ receives CRJ messages and dispatches on the request ID. Tablet descriptors
 * become TabletData, and CDU screens are unpacked from a byte buffer into the shared asCRJ_CDUL or
 * asCRJ_CDUR cell grid before being forwarded as CDUData. Mapping and definition must precede each
 * request, because a request names both the client ID and the define ID.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.FlightSimulator.SimConnect;
using System.Linq;
using System.Runtime.InteropServices;
using FSConnectorEntities;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Security;
using System.Diagnostics;
using System.Collections.Concurrent;

namespace FSConnector
{
    public partial class Connector
    {
        #region CRJ SERIES

        /// <summary>
        /// Initialize communications with ASCRJ_FSX module.
        /// </summary>
        /// <param name="isCRJPro">Determines if the aircraft being used is a CRJPro model (true), or any other model (false).
        /// We need to know this so we don't go looking for things that don't exist, and break the Dave computer interface.</param>
        private void Init_ASCRJ(bool isCRJPro)
        {
            // The previous session is handed over by reference before the field is reassigned, so
            // the communicator from an earlier Init is not simply dropped when the next aircraft
            // is set up.
            CleanupSimConnect(ref simConnectCommunicator);
            CallOnResetData();
            // No window handle and no user event ID are passed, so SimConnect posts no window
            // message when data arrives.
            simConnectCommunicator = new SimConnect("obdeRex Client Communicator", IntPtr.Zero, 0, null, 0);

            // Initialize CDU sim data request/responses.
            // Subscribe to event signals.
            int size = Marshal.SizeOf(typeof(InteropASCRJ.ASCRJEvent));
            // The definition size is Marshal.SizeOf of the managed struct at offset 0, so the
            // struct's layout must match the add-on's bytes exactly or fields will be read from
            // wrong offsets.
            simConnectCommunicator.MapClientDataNameToID("ASCRJ Event Data", InteropASCRJ.ASCRJ_ClientIDs.EventClientId);
            // RegisterStruct tells the managed wrapper which type to build for this define ID.
            // That registration is what lets the handler cast dwData[0] straight to the struct.
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, InteropASCRJ.ASCRJEvent>(InteropASCRJ.ASCRJ_DefineIDs.EventData);
            simConnectCommunicator.AddToClientDataDefinition(InteropASCRJ.ASCRJ_DefineIDs.EventData, 0, (uint)size, 0, 0);

            // Define CDU Left
            size = Marshal.SizeOf(typeof(InteropASCRJ.ASCRJCDUData));
            simConnectCommunicator.MapClientDataNameToID("ASCRJ CDU1 Data", InteropASCRJ.ASCRJ_ClientIDs.CDULClientId);
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, InteropASCRJ.ASCRJCDUData>(InteropASCRJ.ASCRJ_DefineIDs.CDULData);
            simConnectCommunicator.AddToClientDataDefinition(InteropASCRJ.ASCRJ_DefineIDs.CDULData, 0, (uint)size, 0, 0);
            // The ONCE request delivers the current screen immediately. The VISUAL_FRAME request
            // with the DEFAULT flag (no CHANGED flag) then resends the whole area every frame,
            // whether or not it changed. Both request IDs land in the same handler case.
            simConnectCommunicator.RequestClientData(InteropASCRJ.ASCRJ_ClientIDs.CDULClientId, InteropASCRJ.ASCRJ_RequestIDs.CDULStateOnce, InteropASCRJ.ASCRJ_DefineIDs.CDULData, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            simConnectCommunicator.RequestClientData(InteropASCRJ.ASCRJ_ClientIDs.CDULClientId, InteropASCRJ.ASCRJ_RequestIDs.CDULStateChanged, InteropASCRJ.ASCRJ_DefineIDs.CDULData, SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

            // Define CDU Right
            simConnectCommunicator.MapClientDataNameToID("ASCRJ CDU2 Data", InteropASCRJ.ASCRJ_ClientIDs.CDURClientId);
            // The right CDU reuses the size of ASCRJCDUData but gets its own define, client and
            // request IDs, which is how the handler tells the two screens apart.
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, InteropASCRJ.ASCRJCDUData>(InteropASCRJ.ASCRJ_DefineIDs.CDURData);
            simConnectCommunicator.AddToClientDataDefinition(InteropASCRJ.ASCRJ_DefineIDs.CDURData, 0, (uint)size, 0, 0);
            simConnectCommunicator.RequestClientData(InteropASCRJ.ASCRJ_ClientIDs.CDURClientId, InteropASCRJ.ASCRJ_RequestIDs.CDURStateOnce, InteropASCRJ.ASCRJ_DefineIDs.CDURData, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            simConnectCommunicator.RequestClientData(InteropASCRJ.ASCRJ_ClientIDs.CDURClientId, InteropASCRJ.ASCRJ_RequestIDs.CDURStateChanged, InteropASCRJ.ASCRJ_DefineIDs.CDURData, SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

            // Define DAVE
            if (!isCRJPro)
            {
                // For the Pro model this block is skipped entirely, so neither Dave request is
                // issued and the Dave cases in the handler never run.
                size = Marshal.SizeOf(typeof(InteropASCRJ.ASCRJDaveVars));
                simConnectCommunicator.MapClientDataNameToID("ASCRJ DAVE Data", InteropASCRJ.ASCRJ_ClientIDs.DaveClientId);
                simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, InteropASCRJ.ASCRJDaveVars>(InteropASCRJ.ASCRJ_DefineIDs.DaveData);
                simConnectCommunicator.AddToClientDataDefinition(InteropASCRJ.ASCRJ_DefineIDs.DaveData, 0, (uint)size, 0, 0);
                simConnectCommunicator.RequestClientData(InteropASCRJ.ASCRJ_ClientIDs.DaveClientId, InteropASCRJ.ASCRJ_RequestIDs.DaveStateOnce, InteropASCRJ.ASCRJ_DefineIDs.DaveData, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
                simConnectCommunicator.RequestClientData(InteropASCRJ.ASCRJ_ClientIDs.DaveClientId, InteropASCRJ.ASCRJ_RequestIDs.DaveStateChanged, InteropASCRJ.ASCRJ_DefineIDs.DaveData, SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            }

        }

        /// <summary>
        /// Messages are typed by dwID and then cast to the matching receive class. Only EXCEPTION
        /// and CLIENT_DATA are handled, and every other message ID is ignored.
        /// </summary>
        private void SignalProcFunc_ASCRJ(SIMCONNECT_RECV pData, uint cbData)
        {
            try
            {
                SIMCONNECT_RECV_CLIENT_DATA data;
                switch ((SIMCONNECT_RECV_ID)pData.dwID)
                {
                    // A SimConnect exception is wrapped in a SimConnectExceptionDescription and
                    // passed to PushSimConnectException. Processing then continues and nothing is
                    // thrown.
                    case SIMCONNECT_RECV_ID.EXCEPTION:
                        SIMCONNECT_RECV_EXCEPTION exception = (SIMCONNECT_RECV_EXCEPTION)pData;
                        PushSimConnectException("SimConnect SignalProcFunc_ASCRJ", new SimConnectExceptionDescription(exception));
                        break;

                    case SIMCONNECT_RECV_ID.CLIENT_DATA:
                        //Hande all data retreived from SimConnect in a single function
                        data = (SIMCONNECT_RECV_CLIENT_DATA)pData;

                        // The request ID decides how dwData[0] is decoded. Any ID not listed falls
                        // out of the switch with no action.
                        switch ((InteropASCRJ.ASCRJ_RequestIDs)data.dwRequestID)
                        {
                            //DAVE
                            case InteropASCRJ.ASCRJ_RequestIDs.DaveStateChanged:
                            case InteropASCRJ.ASCRJ_RequestIDs.DaveStateOnce:
                                {
                                    // dwData[0] holds the object the wrapper built from the type
                                    // registered for this define ID in Init_ASCRJ.
                                    InteropASCRJ.ASCRJDaveVars dave = (InteropASCRJ.ASCRJDaveVars)data.dwData[0];
                                    // Only the bitmap dimensions and byte count are taken from the
                                    // add-on, and the pixel format is fixed at 16 bits (2 bytes)
                                    // per pixel. For example, a 320 by 240 bitmap in that format
                                    // needs 320 * 240 * 2 = 153,600 bytes of pixel data.
                                    TabletData daveState = new TabletData() { BitmapSize = new Size(dave.Width, dave.Height), BitmapMemoryFootprint = dave.Size, PixelFormat = PixelFormat.Format16bppArgb1555 };
                                    CallOnSetDaveData_ASCRJ(daveState);
                                }
                                break;

                            //CDU
                            case InteropASCRJ.ASCRJ_RequestIDs.CDULStateOnce:
                            case InteropASCRJ.ASCRJ_RequestIDs.CDULStateChanged:
                                {
                                    InteropASCRJ.ASCRJCDUData cdu = (InteropASCRJ.ASCRJCDUData)data.dwData[0];

                                    // Power is set on every packet regardless of content, because
                                    // nothing in the CRJ data is read as a power state.
                                    asCRJ_CDUL.IsPowered = true;
                                    asCRJ_CDUL.AlternatePowerSource = true;

                                    // index walks the source buffer sequentially at two bytes per
                                    // cell (symbol, then color) in row-by-row loop order. The cell
                                    // written, by contrast, is placed by row and column into the
                                    // column-major array.
                                    int index = 0;
                                    for (int row = 0; row < asCRJ_CDUL.RowCount; row++)
                                    {
                                        // As a worked example, if RowCount were 14 and ColumnCount
                                        // 24, the cell at row 2, column 3 reads source bytes (2 *
                                        // 24 + 3) * 2 = 102 and 103 and writes Cells[3 * 14 + 2] =
                                        // Cells[44].
                                        for (int column = 0; column < asCRJ_CDUL.ColumnCount; column++)
                                        {
                                            // C++ compatible data is stored in column major order
                                            int dataIndex = column * asCRJ_CDUL.RowCount + row;

                                            // The buffer must hold at least RowCount * ColumnCount
                                            // * 2 bytes. A shorter one throws an index exception,
                                            // which the catch below logs at most once.
                                            byte symbol = cdu.Data[index];
                                            byte color = cdu.Data[index + 1];
                                            byte flags = 0x00;
                                            // value for inverse color is offset if swapped/rotated
                                            // color index must be limited to original values
                                            if (color > 0x80)
                                            {
                                                // Colors above 0x80 carry an inverse marker. For
                                                // example, 0x83 becomes color 0x03 with flag 0x01. A
                                                // color of exactly 0x80 is not greater than 0x80, so
                                                // it stays 0x80 with flags 0.
                                                flags = 0x01;
                                                color -= 0x80;
                                            }

                                            // Cells of the shared asCRJ_CDUL object are
                                            // overwritten in place on every frame, so that object
                                            // always holds the most recent screen.
                                            asCRJ_CDUL.Cells[dataIndex].Symbol = symbol;
                                            asCRJ_CDUL.Cells[dataIndex].Flags = flags;
                                            asCRJ_CDUL.Cells[dataIndex].Color = color;

                                            index += 2;
                                        }
                                    }
                                    // The CDUData is built from the grid only after every cell has
                                    // been written, so the callback never sees a half-filled frame
                                    // from this loop.
                                    CDUData cduState = new CDUData(asCRJ_CDUL);
                                    CallOnSetCDULData_ASCRJ(cduState);
                                }
                                break;


                            // The right screen is decoded exactly like the left but into
                            // asCRJ_CDUR and sent through its own callback. A change to the
                            // decoding must be made in both cases.
                            case InteropASCRJ.ASCRJ_RequestIDs.CDURStateOnce:
                            case InteropASCRJ.ASCRJ_RequestIDs.CDURStateChanged:
                                {
                                    InteropASCRJ.ASCRJCDUData cdu = (InteropASCRJ.ASCRJCDUData)data.dwData[0];

                                    asCRJ_CDUR.IsPowered = true;
                                    asCRJ_CDUR.AlternatePowerSource = true;

                                    int index = 0;
                                    for (int row = 0; row < asCRJ_CDUR.RowCount; row++)
                                    {
                                        for (int column = 0; column < asCRJ_CDUR.ColumnCount; column++)
                                        {
                                            // C++ compatible data is stored in column major order
                                            int dataIndex = column * asCRJ_CDUR.RowCount + row;

                                            byte symbol = cdu.Data[index];
                                            byte color = cdu.Data[index + 1];
                                            byte flags = 0x00;
                                            // value for inverse color is offset if swapped/rotated
                                            // color index must be limited to original values
                                            if (color > 0x80)
                                            {
                                                flags = 0x01;
                                                color -= 0x80;
                                            }

                                            asCRJ_CDUR.Cells[dataIndex].Symbol = symbol;
                                            asCRJ_CDUR.Cells[dataIndex].Flags = flags;
                                            asCRJ_CDUR.Cells[dataIndex].Color = color;

                                            index += 2;
                                        }
                                    }
                                    CDUData cduState = new CDUData(asCRJ_CDUR);
                                    CallOnSetCDURData_ASCRJ(cduState);

                                }
                                break;
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                //Only send exception info once for messages
                if (!exceptionSignalProcFunc_ASCRJ_Caught)
                {
                    // The flag is set before logging, and nothing here clears it, so only the
                    // first exception is logged. All exceptions are otherwise swallowed, so one
                    // bad packet does not stop later messages from being handled.
                    exceptionSignalProcFunc_ASCRJ_Caught = true;
                    CallLogMessage("Exception in SignalProcFunc_ASCRJ: " + exc.ToString());
                }
            }
        }
        #endregion CRJ SERIES

        #region Maddog-X
        /// <summary>
        /// The same teardown, reset and reconnect sequence as Init_ASCRJ runs first, so switching
        /// between aircraft always starts from a fresh session.
        /// </summary>
        private void Init_MaddogX()
        {
            CleanupSimConnect(ref simConnectCommunicator);
            CallOnResetData();
            simConnectCommunicator = new SimConnect("obdeRex Client Communicator", IntPtr.Zero, 0, null, 0);

            // Setup initial data registration with FSX.
            simConnectCommunicator.MapClientDataNameToID("MaddogX Event Data", InteropMaddogX.MaddogX_ClientIDs.ClientId);
            // The event area is defined as a single 64-bit integer using the SDK's size constant.
            // No struct is registered for it, so it is not marshaled into a named type.
            simConnectCommunicator.AddToClientDataDefinition(InteropMaddogX.MaddogX_DefineIDs.EventId, 0, SimConnect.SIMCONNECT_CLIENTDATATYPE_INT64, 0, 0);
            simConnectCommunicator.RequestClientData(InteropMaddogX.MaddogX_ClientIDs.ClientId, InteropMaddogX.MaddogX_RequestIDs.RequestId, InteropMaddogX.MaddogX_DefineIDs.EventId, SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            // Both event requests share RequestId, so a receiver cannot tell the per-frame
            // delivery from the one-time one.
            simConnectCommunicator.RequestClientData(InteropMaddogX.MaddogX_ClientIDs.ClientId, InteropMaddogX.MaddogX_RequestIDs.RequestId, InteropMaddogX.MaddogX_DefineIDs.EventId, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);


            // One definition, CDUData, is registered once and then requested against both CDU
            // client IDs, because both screens share the same struct layout.
            int size = Marshal.SizeOf(typeof(InteropMaddogX.MaddogXCDUData));
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, InteropMaddogX.MaddogXCDUData>(InteropMaddogX.MaddogX_DefineIDs.CDUData);
            simConnectCommunicator.AddToClientDataDefinition(InteropMaddogX.MaddogX_DefineIDs.CDUData, 0, (uint)size, 0, 0);
            
            // CDU Left
            simConnectCommunicator.MapClientDataNameToID("MaddogX CDU1 Data", InteropMaddogX.MaddogX_ClientIDs.CDU1ClientId);
            simConnectCommunicator.RequestClientData(InteropMaddogX.MaddogX_ClientIDs.CDU1ClientId, InteropMaddogX.MaddogX_RequestIDs.CDU1_Data_StateOnce, InteropMaddogX.MaddogX_DefineIDs.CDUData, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            simConnectCommunicator.RequestClientData(InteropMaddogX.MaddogX_ClientIDs.CDU1ClientId, InteropMaddogX.MaddogX_RequestIDs.CDU1_Data_StateChanged, InteropMaddogX.MaddogX_DefineIDs.CDUData, SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

            // CDU Right
            simConnectCommunicator.MapClientDataNameToID("MaddogX CDU2 Data", InteropMaddogX.MaddogX_ClientIDs.CDU2ClientId);
            simConnectCommunicator.RequestClientData(InteropMaddogX.MaddogX_ClientIDs.CDU2ClientId, InteropMaddogX.MaddogX_RequestIDs.CDU2_Data_StateOnce, InteropMaddogX.MaddogX_DefineIDs.CDUData, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            simConnectCommunicator.RequestClientData(InteropMaddogX.MaddogX_ClientIDs.CDU2ClientId, InteropMaddogX.MaddogX_RequestIDs.CDU2_Data_StateChanged, InteropMaddogX.MaddogX_DefineIDs.CDUData, SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

            // MaddogXCDUData2 is shared the same way by the two "Atrb" areas. It has its own
            // define ID and request IDs, separate from the text areas.
            size = Marshal.SizeOf(typeof(InteropMaddogX.MaddogXCDUData2));
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, InteropMaddogX.MaddogXCDUData2>(InteropMaddogX.MaddogX_DefineIDs.CDUData2);
            simConnectCommunicator.AddToClientDataDefinition(InteropMaddogX.MaddogX_DefineIDs.CDUData2, 0, (uint)size, 0, 0);
            // CDU Left
            simConnectCommunicator.MapClientDataNameToID("MaddogX CDU1 Data Atrb", InteropMaddogX.MaddogX_ClientIDs.CDU1ClientId2);
            simConnectCommunicator.RequestClientData(InteropMaddogX.MaddogX_ClientIDs.CDU1ClientId2, InteropMaddogX.MaddogX_RequestIDs.CDU1_Data2_StateOnce, InteropMaddogX.MaddogX_DefineIDs.CDUData2, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            simConnectCommunicator.RequestClientData(InteropMaddogX.MaddogX_ClientIDs.CDU1ClientId2, InteropMaddogX.MaddogX_RequestIDs.CDU1_Data2_StateChanged, InteropMaddogX.MaddogX_DefineIDs.CDUData2, SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

            // CDU Right
            simConnectCommunicator.MapClientDataNameToID("MaddogX CDU2 Data Atrb", InteropMaddogX.MaddogX_ClientIDs.CDU2ClientId2);
            simConnectCommunicator.RequestClientData(InteropMaddogX.MaddogX_ClientIDs.CDU2ClientId2, InteropMaddogX.MaddogX_RequestIDs.CDU2_Data2_StateOnce, InteropMaddogX.MaddogX_DefineIDs.CDUData2, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            simConnectCommunicator.RequestClientData(InteropMaddogX.MaddogX_ClientIDs.CDU2ClientId2, InteropMaddogX.MaddogX_RequestIDs.CDU2_Data2_StateChanged, InteropMaddogX.MaddogX_DefineIDs.CDUData2, SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

            // The PMS area follows the same pattern with its own struct, define, client and
            // request IDs: first a request once, then every frame.
            size = Marshal.SizeOf(typeof(InteropMaddogX.MaddogPMSData));
            simConnectCommunicator.RegisterStruct<SIMCONNECT_RECV_CLIENT_DATA, InteropMaddogX.MaddogPMSData>(InteropMaddogX.MaddogX_DefineIDs.PMSData);
            simConnectCommunicator.AddToClientDataDefinition(InteropMaddogX.MaddogX_DefineIDs.PMSData, 0, (uint)size, 0, 0);
            simConnectCommunicator.MapClientDataNameToID("MaddogX PMS Data", InteropMaddogX.MaddogX_ClientIDs.PMSClientId);
            simConnectCommunicator.RequestClientData(InteropMaddogX.MaddogX_ClientIDs.PMSClientId, InteropMaddogX.MaddogX_RequestIDs.PMS_Data_StateOnce, InteropMaddogX.MaddogX_DefineIDs.PMSData, SIMCONNECT_CLIENT_DATA_PERIOD.ONCE, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            simConnectCommunicator.RequestClientData(InteropMaddogX.MaddogX_ClientIDs.PMSClientId, InteropMaddogX.MaddogX_RequestIDs.PMS_Data_StateChanged, InteropMaddogX.MaddogX_DefineIDs.PMSData, SIMCONNECT_CLIENT_DATA_PERIOD.VISUAL_FRAME, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);

            // Both Maddog CDU objects have IsAlternativeModel cleared on every init, so no value
            // from an earlier session carries over.
            maddogX_CDUL.IsAlternativeModel = maddogX_CDUR.IsAlternativeModel = false;

        }

        #endregion Maddog-X
    }
}
