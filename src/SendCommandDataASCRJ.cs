/*
 * Writes one queued CRJ input to the EventData client data area. A CDU key is sent as two writes
 * in a row, and a tablet click as one write that holds mouse coordinates, with the other fields
 * left at their defaults.
 */
using Microsoft.FlightSimulator.SimConnect;

namespace FSConnector {
    class SendCommandDataASCRJ : SendCommandData {

        internal override void Process(SimConnect communicator) {

            if (this.IsCDUCommand) {

                var eventStructLeft = new InteropASCRJ.ASCRJEvent();
                var eventStructRight = new InteropASCRJ.ASCRJEvent();

                // The left CDU uses Event1 and the right uses Event2. The first write puts 255 in
                // that field and the second puts CDUControlCode there, so both writes go out in
                // this order on every CDU command.
                if (this.IsLeftCDU) {
                    eventStructLeft.Event1 = 255;
                    eventStructRight.Event1 = this.CDUControlCode;
                }
                else {
                    eventStructLeft.Event2 = 255;
                    eventStructRight.Event2 = this.CDUControlCode;
                }

                communicator.SetClientData(
                    InteropASCRJ.ASCRJ_ClientIDs.EventClientId,
                    InteropASCRJ.ASCRJ_DefineIDs.EventData,
                    SIMCONNECT_CLIENT_DATA_SET_FLAG.DEFAULT,
                    0, /* dwReserved, must be 0 */
                    eventStructLeft);

                communicator.SetClientData(
                    InteropASCRJ.ASCRJ_ClientIDs.EventClientId,
                    InteropASCRJ.ASCRJ_DefineIDs.EventData,
                    SIMCONNECT_CLIENT_DATA_SET_FLAG.DEFAULT,
                    0, /* dwReserved, must be 0 */
                    eventStructRight);
            }
            else {

                // Tablet clicks set only MouseX and MouseY; the event fields stay at their
                // defaults.
                var eventStruct = new InteropASCRJ.ASCRJEvent();

                eventStruct.MouseX = this.TabletMouseX;
                eventStruct.MouseY = this.TabletMouseY;

                communicator.SetClientData(
                    InteropASCRJ.ASCRJ_ClientIDs.EventClientId,
                    InteropASCRJ.ASCRJ_DefineIDs.EventData,
                    SIMCONNECT_CLIENT_DATA_SET_FLAG.DEFAULT,
                    0, /* dwReserved, must be 0 */
                    eventStruct);
            }
        }

        internal int CDUControlCode { get; set; }
        internal bool IsLeftCDU { get; set; }
        internal bool IsCDUCommand { get; set; }
        internal int TabletMouseX { get; set; }
        internal int TabletMouseY { get; set; }
    }
}
