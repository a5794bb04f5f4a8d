/*
 * Defines the queued-command contract, in which Process performs one command on the SimConnect
 * connection when it is dequeued. SendWaitCommand instead blocks the processing thread for
 * WaitTime milliseconds and skips zero or negative values.
 */
using System.Threading;
using FSConnectorEntities.FlightControls;
using FSConnectorEntities.IO;
using Microsoft.FlightSimulator.SimConnect;

namespace FSConnector {
    /// <summary>
    /// Holds all relevant information for a single queued command
    /// </summary>
    abstract class SendCommandData {
        internal abstract void Process(SimConnect communicator);
    }

    class SendWaitCommand : SendCommandData {

        internal override void Process(SimConnect communicator) {
            if (this.WaitTime > 0)
                Thread.Sleep(this.WaitTime);
        }

        internal int WaitTime { get; set; }
    }
}
