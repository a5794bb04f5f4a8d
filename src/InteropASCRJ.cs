/*
 * Declares the names, numeric IDs and fixed memory layouts for exchanging an event block, two CDU
 * buffers and a DAVE block with unmanaged code. The enums hold the definition, client and request
 * numbers. The three structs are laid out sequentially so the marshaller copies them to and from
 * raw memory field by field.
 */
using System;
using System.Runtime.InteropServices;

namespace FSConnector
{
    static class InteropASCRJ
    {
        #region ascrj

        public const string ASCRJ_EVENT_DATA = "ASCRJ Event Data";
        public const string ASCRJ_LCDU_DATA = "ASCRJ CDU1 Data";
        public const string ASCRJ_RCDU_DATA = "ASCRJ CDU2 Data";
        public const string ASCRJ_DAVE_DATA = "ASCRJ DAVE Data";

        public enum ASCRJ_DefineIDs
        {
            CDULData = 300,
            CDURData = 301,
            EventData = 302,
            DaveMouseX = 304,
            DaveMouseY = 305,
            DaveData = 306,
        }

        public enum ASCRJ_ClientIDs
        {
            EventClientId = 0,
            CDULClientId = 1,
            CDURClientId = 2,
            DaveClientId = 3,
        };

        public enum ASCRJ_RequestIDs
        {
            CDULStateOnce = 0,
            CDULStateChanged = 1,
            CDURStateOnce = 2,
            CDURStateChanged = 3,
            DaveStateOnce = 4,
            DaveStateChanged = 5,
        };


        /// <summary>
        /// Four 4-byte integers at Pack 4 give a 16-byte unmanaged block with no padding.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ASCRJEvent
        {
            [MarshalAs(UnmanagedType.I4)]
            public int Event1;

            [MarshalAs(UnmanagedType.I4)]
            public int Event2;

            [MarshalAs(UnmanagedType.I4)]
            public int MouseX;

            [MarshalAs(UnmanagedType.I4)]
            public int MouseY;
        };

        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ASCRJCDUData
        {
            /// <summary>
            /// SizeConst fixes the marshalled array at 720 bytes, and with Pack 1 the whole struct
            /// is exactly 720 bytes on the unmanaged side.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 720)]
            public Byte[] Data;
        };

        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ASCRJDaveVars
        {
            [MarshalAs(UnmanagedType.I4)]
            public int Size;

            [MarshalAs(UnmanagedType.I4)]
            public int Width;

            [MarshalAs(UnmanagedType.I4)]
            public int Height;
        };

        #endregion
    }
}
