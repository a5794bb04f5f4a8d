/*
 * Describes the layout and IDs for reading three display blocks, each holding four one-byte light
 * flags followed by a 14 by 24 grid of character cells. Unlike the B717 layout, Pack = 1 removes
 * padding, and the light fields come in a different order.
 */
using FSConnector;
using System;
using System.Runtime.InteropServices;

namespace FSConnector
{
    internal static class InteropTFDi_MD11
    {
        public const int CDU_ROWS = 14;
        public const int CDU_COLUMNS = 24;

        public const string TFDi_MD11_CDU_DATA = "MD11MCDU";

        /// <summary>
        /// Pack = 1 makes each cell exactly 3 bytes, so TFDi_MD11_CDUData marshals to 4 + 336 × 3 =
        /// 1012 bytes.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        internal struct TFDi_MD11_MCDUPixel
        {
            [MarshalAs(UnmanagedType.U2)]
            public ushort Char;
            [MarshalAs(UnmanagedType.U1)]
            public byte Large;
        }

        [Serializable]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        internal struct TFDi_MD11_CDUData
        {
            /// <summary>
            /// Field order sets the byte offsets. DisplayLight is byte 0 here, while the B717
            /// struct puts OffsetLight there, so reordering changes which byte each flag reads.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public byte DisplayLight;
            [MarshalAs(UnmanagedType.U1)]
            public byte FailLight;
            [MarshalAs(UnmanagedType.U1)]
            public byte MessageLight;
            [MarshalAs(UnmanagedType.U1)]
            public byte OffsetLight;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CDU_ROWS * CDU_COLUMNS)]
            public TFDi_MD11_MCDUPixel[] Cells;
        }

        public enum TFDi_MD11_ClientIDs
        {
            L_CDUClientId,
            C_CDUClientId,
            R_CDUClientId
        }

        /// <summary>
        /// Each enum here numbers from 0, so LCDUData, CCDUData and RCDUData are 0, 1 and 2.
        /// </summary>
        public enum TFDi_MD11_DefineIDs
        {
            LCDUData,
            CCDUData,
            RCDUData
        }

        public enum TFDi_MD11_RequestIDs
        {
            L_CDUStateOnce,
            L_CDUStateChanged,
            C_CDUStateOnce,
            C_CDUStateChanged,
            R_CDUStateOnce,
            R_CDUStateChanged
        }
    }
}
