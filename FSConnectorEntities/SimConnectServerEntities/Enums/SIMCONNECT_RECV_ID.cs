namespace FSConnectorEntities.SimConnectServerEntities.Enums
{
    /// <summary>
    /// The simulator's message ids that the connector compares against.
    /// </summary>
    public enum SIMCONNECT_RECV_ID
    {
        SIMCONNECT_RECV_ID_EXCEPTION = 1,
        SIMCONNECT_RECV_ID_CLIENT_DATA = 16
    }
}
