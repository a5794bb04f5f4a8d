using Microsoft.FlightSimulator.SimConnect;
using System;

namespace FSConnector
{
    /// <summary>
    /// Class which wraps a SIMCONNECT_RECV_EXCEPTION's data for equality members
    /// </summary>
    internal class SimConnectExceptionDescription
    {
        /// <summary>
        /// Initializes a new instance of the SimConnectExceptionDescription class with the specified exception code, ID, Index, and SendID
        /// </summary>
        internal SimConnectExceptionDescription(uint exceptionCode, uint id, uint index, uint sendId)
        {
            this.ExceptionCode = exceptionCode;
            this.ID = id;
            this.Index = index;
            this.SendID = sendId;
        }

        /// <summary>
        /// Initializes a new instance of the SimConnectExceptionDescription class with the specified SIMCONNECT_RECV_EXCEPTION
        /// </summary>
        internal SimConnectExceptionDescription(SIMCONNECT_RECV_EXCEPTION exp)
        {
            // Copies the four fields Equals compares, so a description built from a received
            // exception equals one built from the same four numbers.
            this.ExceptionCode = exp.dwException;
            this.ID = exp.dwID;
            this.Index = exp.dwIndex;
            this.SendID = exp.dwSendID;
        }

        /// <summary>
        /// Gets or sets the exception code
        /// </summary>
        public uint ExceptionCode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ID
        /// </summary>
        public uint ID
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Index
        /// </summary>
        public uint Index
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Send ID
        /// </summary>
        public uint SendID
        {
            get;
            set;
        }

        /// <summary>
        /// Determines whether two exceptions have the same value
        /// </summary>
        public override bool Equals(Object obj)
        {
            SimConnectExceptionDescription d = obj as SimConnectExceptionDescription;
            if (d == null)
            {
                return false;
            }
            
            // Two descriptions are equal only when all four fields match, so the same exception
            // code raised for a different send ID or index counts as a distinct entry.
            return this.ExceptionCode == d.ExceptionCode && this.ID == d.ID && this.Index == d.Index && this.SendID == d.SendID;
        }

        /// <summary>
        /// Returns the hash code for this instance
        /// </summary>
        public override int GetHashCode()
        {
            // The four values are OR-ed together, so equal descriptions always hash alike, as
            // Equals requires; unequal ones often collide, e.g. codes 1 and 2 with other fields
            // zero both give 3.
            return this.ExceptionCode.GetHashCode() | this.ID.GetHashCode() | this.Index.GetHashCode() | this.SendID.GetHashCode();
        }

        public override String ToString()
        {
            return "SimConnect Exception. Code: " + this.ExceptionCode.ToString() + ", ID: " + this.ID.ToString() + ", Index: " + this.Index.ToString() + ", SendID: " + this.SendID.ToString();
        }
    }
}
