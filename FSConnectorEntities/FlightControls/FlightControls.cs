using System;
using System.Runtime.InteropServices;

namespace FSConnectorEntities.FlightControls
{
    [Flags]
    public enum FlightControlOverrideModes
    {
        Off = 0,
        ForceAileronOverride = 1,
        ForceElevatorOverride = 2
    }

    /// <summary>
    /// The yoke's axis inputs.
    /// </summary>
    [Serializable]
    public struct FlightControlYokePosition
    {
        public int AileronPosition;
        public int ElevatorPosition;
    }

    /// <summary>
    /// AILERON POSITION, ELEVATOR POSITION and ELEVATOR TRIM POSITION, in that order.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct FlightControlSurfacePosition
    {
        public double AileronPosition;
        public double ElevatorPosition;
        public double ElevatorTrimPosition;
    }
}
