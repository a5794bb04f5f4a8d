/*
 * Transmits EventCode to the user aircraft with a fixed parameter of 0, at the highest group
 * priority, using the flag that treats that value as a priority instead of a group ID.
 */
using System;
using Microsoft.FlightSimulator.SimConnect;

namespace FSConnector {
    /// <summary>
    /// Holds all relevant information for a single TFDi 717 control event
    /// </summary>
    class SendCommandDataTFDi_717 : SendCommandData {
        internal override void Process(SimConnect communicator) {
            communicator.TransmitClientEvent(
                SimConnect.SIMCONNECT_OBJECT_ID_USER,
                this.EventCode,
                0,
                SimConnectPriority.SIMCONNECT_GROUP_PRIORITY_HIGHEST,
                SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
        }

        internal Enum EventCode { get; set; }
        internal uint Data { get; set; }
    }
}
