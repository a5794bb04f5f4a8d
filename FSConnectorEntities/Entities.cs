using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace FSConnectorEntities
{
    public static class FSConnectorConstants
    {
        /// <summary>
        /// The pipe on which the connector serves the host's commands.
        /// </summary>
        public const string renlaRenCommandServerName = "renlaRen_CommandServer";
        /// <summary>
        /// The pipe on which the host serves the connector's callbacks.
        /// </summary>
        public const string obdeRexCommandServerName = "obdeRex_CommandServer";
    }

    [Serializable]
    public class ConnectionStatus
    {
        public bool Connected { get; set; }
        public bool AircraftSupported { get; set; }
        public string StatusText { get; set; }
    }

    /// <summary>
    /// A control event of any aircraft's enum, with its parameter.
    /// </summary>
    [Serializable]
    public class EnumWrapper
    {
        public Enum Enum { get; set; }
        public uint Data { get; set; }
    }

    [Serializable]
    public class TabletData
    {
        public Size BitmapSize { get; set; }
        public int BitmapMemoryFootprint { get; set; }
        public PixelFormat PixelFormat { get; set; }
    }

    /// <summary>
    /// PLANE LATITUDE, PLANE LONGITUDE, PLANE ALTITUDE and PLANE HEADING DEGREES TRUE, in that order.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct FSAircraftData
    {
        public double Latitude;
        public double Longitude;
        public double Altitude;
        public double Heading;
    }

    public static class StringExtensions
    {
        /// <summary>
        /// String.Contains with a comparison, which .NET Framework lacks.
        /// </summary>
        public static bool Contains(this string text, string value, StringComparison comparisonType)
        {
            return text.IndexOf(value, comparisonType) >= 0;
        }
    }
}
