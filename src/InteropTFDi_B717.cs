/*
 * Describes the layout and IDs for reading two display blocks, each holding four one-byte light
 * flags followed by a 14 by 24 grid of character cells. TFDi_B717_CDUData is marshalled from the
 * raw block, and the enums number clients, definitions and requests from zero.
 */
using FSConnector;
using System;
using System.Runtime.InteropServices;

namespace FSConnector
{
    internal static class InteropTFDi_B717
    {
        public const int CDU_ROWS = 14;
        public const int CDU_COLUMNS = 24;

        public const string TFDi_B717_EVENT_DATA = "TD717.TRIGGEREVENT";
        public const string TFDi_B717_CDU_DATA = "TD717";

        /// <summary>
        /// With Pack = 4, the two-byte Char aligns the cell to 2, so each cell marshals as 4 bytes,
        /// one of them padding.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
        internal struct TFDi_B717_MCDUPixel
        {
            [MarshalAs(UnmanagedType.U2)]
            public ushort Char;
            [MarshalAs(UnmanagedType.U1)]
            public byte Large;
        }

        /// <summary>
        /// Marshalled size is 4 + 336 × 4 = 1348 bytes.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
        internal struct TFDi_B717_CDUData
        {
            [MarshalAs(UnmanagedType.U1)]
            public byte OffsetLight;
            [MarshalAs(UnmanagedType.U1)]
            public byte DisplayLight;
            [MarshalAs(UnmanagedType.U1)]
            public byte FailLight;
            [MarshalAs(UnmanagedType.U1)]
            public byte MessageLight;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CDU_ROWS * CDU_COLUMNS)]
            public TFDi_B717_MCDUPixel[] Cells;
        }

        public enum TFDi_B717_ClientIDs
        {
            EventClientId,
            CDULClientId,
            CDURClientId
        }

        public enum TFDi_B717_DefineIDs
        {
            CDULData,
            CDURData
        }

        public enum TFDi_B717_RequestIDs
        {
            CDULStateOnce,
            CDULStateChanged,
            CDURStateOnce,
            CDURStateChanged
        }
    }
}
