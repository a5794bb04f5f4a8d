/*
 * Names SimConnect group priority levels as unsigned 32-bit values.
 */
using System;

namespace FSConnector
{
    /// <summary>
    /// UInt32 backing is required because LOWEST (4000000000) exceeds Int32.MaxValue.
    /// </summary>
    enum SimConnectPriority : UInt32
    {
        SIMCONNECT_GROUP_PRIORITY_DEFAULT = 2000000000,
        SIMCONNECT_GROUP_PRIORITY_HIGHEST = 1,
        SIMCONNECT_GROUP_PRIORITY_HIGHEST_MASKABLE = 10000000,
        SIMCONNECT_GROUP_PRIORITY_LOWEST = 4000000000,
        SIMCONNECT_GROUP_PRIORITY_STANDARD = 1900000000
    }
}
