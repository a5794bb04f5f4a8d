/*
 * Transmits a queued PMDG event to the user aircraft with Data as its parameter, at the highest
 * group priority, using the flag that treats that value as a priority instead of a group ID.
 */
using System;
using FSConnectorEntities.FlightControls;
using Microsoft.FlightSimulator.SimConnect;

namespace FSConnector {
    /// <summary>
    /// Holds all relevant information for a single PMDG control event
    /// </summary>
    class SendCommandDataPMDG : SendCommandData {
        internal override void Process(SimConnect communicator) {
            communicator.TransmitClientEvent(
                SimConnect.SIMCONNECT_OBJECT_ID_USER, 
                this.EventCode, 
                this.Data, 
                SimConnectPriority.SIMCONNECT_GROUP_PRIORITY_HIGHEST,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
        }

        internal Enum EventCode { get; set; }
        internal uint Data { get; set; }
    }
}
