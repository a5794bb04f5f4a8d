/*
 * Declares the names, byte layouts and integer IDs used to read a set of named data blocks. The
 * six string constants name the blocks. The three structs mirror their raw layouts so that a
 * buffer can be marshalled into managed fields. The three enums hand out consecutive integer IDs
 * from fixed starting values. Field order, field width and array size together fix each struct's
 * byte size, so any change moves every later offset.
 */
using FSConnector;
using System;
using System.Runtime.InteropServices;

namespace FSConnector
{
    internal static class InteropMaddogX
    {
        public const string MADDOGX_EVENT_DATA = "MaddogX Event Data";
        public const string MADDOGX_CDU1_DATA = "MaddogX CDU1 Data";
        public const string MADDOGX_CDU2_DATA = "MaddogX CDU2 Data";
        public const string MADDOGX_CDU1_DATA2 = "MaddogX CDU1 Data Atrb";
        public const string MADDOGX_CDU2_DATA2 = "MaddogX CDU2 Data Atrb";
        public const string MADDOGX_PMS_DATA = "MaddogX PMS Data";

        /// <summary>
        /// Marshalled size is 104 bytes: eight one-byte header fields, then four 24-byte rows.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
        public struct MaddogPMSData
        {
            [MarshalAs(UnmanagedType.I1)]
            public byte sel1;
            [MarshalAs(UnmanagedType.I1)]
            public byte sel2;
            [MarshalAs(UnmanagedType.I1)]
            public byte sel3;
            [MarshalAs(UnmanagedType.I1)]
            public byte clb;
            [MarshalAs(UnmanagedType.I1)]
            public byte crz;
            [MarshalAs(UnmanagedType.I1)]
            public byte des;
            [MarshalAs(UnmanagedType.I1)]
            public byte pms;
            /// <summary>
            /// Keeps the header at eight bytes so that row0 begins at offset 8.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public byte spare1;
            /// <summary>
            /// Each row is an inline 24-byte block, not a pointer, so after marshalling from
            /// unmanaged memory the array always holds 24 elements.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public byte[] row0;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public byte[] row1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public byte[] row2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public byte[] row3;
        }

        /// <summary>
        /// Every field is one byte wide, so Pack adds no padding and the marshalled size is 6 + 336
        /// = 342 bytes.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
        public struct MaddogXCDUData
        {
            /// <summary>
            /// I1 makes each bool a single byte, and any nonzero byte reads as true.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool Updated;
            [MarshalAs(UnmanagedType.I1)]
            public bool ExecLightOn;
            [MarshalAs(UnmanagedType.I1)]
            public bool MenuLightOn;
            [MarshalAs(UnmanagedType.I1)]
            public bool MsgLightOn;
            [MarshalAs(UnmanagedType.I1)]
            public bool OffsetLightOn;
            [MarshalAs(UnmanagedType.I1)]
            public bool DisplayLightOn;
            /// <summary>
            /// 336 inline bytes, one for each cell of a 14 by 24 grid.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14 * 24)]
            public byte[] Data;
        }

        /// <summary>
        /// Size is 8 header bytes + 336 + 336 = 680, so Attributes starts at offset 344.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
        public struct MaddogXCDUData2
        {
            [MarshalAs(UnmanagedType.I1)]
            public byte CDUType;
            [MarshalAs(UnmanagedType.I1)]
            public bool ExecLightOn;
            [MarshalAs(UnmanagedType.I1)]
            public bool MenuLightOn;
            [MarshalAs(UnmanagedType.I1)]
            public bool MsgLightOn;
            [MarshalAs(UnmanagedType.I1)]
            public bool OffsetLightOn;
            [MarshalAs(UnmanagedType.I1)]
            public bool DisplayLightOn;
            /// <summary>
            /// The two spare bools pad the header to eight bytes so that Data begins at offset 8.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool Spare1;
            [MarshalAs(UnmanagedType.I1)]
            public bool Spare2;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14 * 24)]
            public byte[] Data;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14 * 24)]
            public byte[] Attributes;
        }

        /// <summary>
        /// Values count up by one from 82, so CDU1ClientId is 83 and PMSClientId is 87.
        /// </summary>
        public enum MaddogX_ClientIDs
        {
            ClientId = 82,
            CDU1ClientId,
            CDU2ClientId,
            CDU1ClientId2,
            CDU2ClientId2,
            PMSClientId
        }

        /// <summary>
        /// EventId is 800, so CDUData, CDUData2 and PMSData are 801, 802 and 803.
        /// </summary>
        public enum MaddogX_DefineIDs
        {
            EventId = 800,
            CDUData,
            CDUData2,
            PMSData
        }

        /// <summary>
        /// Eleven values run from RequestId (0) to PMS_Data_StateChanged (10). Inserting a member
        /// shifts every later value.
        /// </summary>
        public enum MaddogX_RequestIDs
        {
            RequestId,
            CDU1_Data_StateOnce,
            CDU1_Data_StateChanged,
            CDU2_Data_StateOnce,
            CDU2_Data_StateChanged,
            CDU1_Data2_StateOnce,
            CDU1_Data2_StateChanged,
            CDU2_Data2_StateOnce,
            CDU2_Data2_StateChanged,
            PMS_Data_StateOnce,
            PMS_Data_StateChanged
        }
    }
}
