using FSConnectorEntities;
using Microsoft.FlightSimulator.SimConnect;

namespace FSConnector {
    /// <summary>
    /// Holds all relevant information for a single Maddog X Control event
    /// </summary>
    class SendCommandDataMaddogX : SendCommandData {

        /// <summary>
        /// Writes ControlCode into the MaddogX client data area; the aircraft reads it from there
        /// rather than via a client event.
        /// </summary>
        internal override void Process(SimConnect communicator) {

            communicator.SetClientData(
                InteropMaddogX.MaddogX_ClientIDs.ClientId,
                InteropMaddogX.MaddogX_DefineIDs.EventId,
                SIMCONNECT_CLIENT_DATA_SET_FLAG.DEFAULT,
                0, /* dwReserved, must be 0 */
                this.ControlCode);
        }

        internal ulong ControlCode { get; set; }
    }
}
