/*
 * Collects, for each aircraft variant, the name strings, request numbers and two sets of
 * hexadecimal init numbers (IDs and definitions) for its data, control and CDU areas, plus the
 * structs that carry those areas in memory. Each CDU screen struct marshals a fixed grid of
 * CDU_COLUMNS by CDU_ROWS three-byte cells followed by status flags. The two B747 screen structs
 * can also write themselves to a stream and read themselves back. Serialize writes a version
 * number, the cell count, each cell and the flags, and Deserialize reads the same sequence and
 * rejects any other version. The control structs pair an event value with a 32-bit parameter.
 */
using FSConnectorEntities;
using System;

namespace FSConnector
{
    static class InteropPMDG
    {
        #region PMDG 747QOTSII

        public const string PMDG_B747_DATA_NAME = "PMDG_747QOTSII_Data";
        public const string PMDG_B747_CONTROL_NAME = "PMDG_747QOTSII_Control";
        public const string PMDG_B747_CDU_0_NAME = "PMDG_747QOTSII_CDU_0";
        public const string PMDG_B747_CDU_1_NAME = "PMDG_747QOTSII_CDU_1";
        public const string PMDG_B747_CDU_2_NAME = "PMDG_747QOTSII_CDU_2";

        /// <summary>
        /// Members have no explicit values, so they number 0 to 7 in declaration order; inserting
        /// or reordering a member changes the numbers used as request IDs.
        /// </summary>
        public enum PMDG_B747_DataRequestIDs
        {
            DataRequestOnce,
            DataRequestUpdate,
            CDULDataRequestRepetitive,
            CDULDataRequestUpdate,
            CDUCDataRequestRepetitive,
            CDUCDataRequestUpdate,
            CDURDataRequestRepetitive,
            CDURDataRequestUpdate
        };

        public enum PMDG_B747_InitIDs
        {
            /// <summary>
            /// These are fixed 32-bit numbers that are not unique across variants: 0x4E477835 is
            /// also PMDG_NGX_CDU_0_ID and PMDG_B777X_CDU_L_ID, so a number alone doesn't tell which
            /// variant it belongs to.
            /// </summary>
            PMDG_B747_DATA_ID = 0x504D444B,//'PMDK',
            PMDG_B747_CONTROL_ID = 0x504D444D,//'PMDM',
            PMDG_B747_CDU_L_ID = 0x4E477835,//'NGx5',
            PMDG_B747_CDU_R_ID = 0x4E477836,//'NGx6',
            PMDG_B747_CDU_C_ID = 0x4E477837,//'NGx7',
        };
        public enum PMDG_B747_InitDefinitions
        {
            PMDG_B747_DATA_DEFINITION = 0x504D444C,//'PMDL',
            PMDG_B747_CONTROL_DEFINITION = 0x504D444E,//'PMDN',
            PMDG_B747_CDU_L_DEFINITION = 0x4E477838,//'NGx8',
            PMDG_B747_CDU_R_DEFINITION = 0x4E477839,//'NGx9',
            PMDG_B747_CDU_C_DEFINITION = 0x4E47783A,//'NGx:',
        };
        #endregion

        #region PMDG 737 NGX

        public const string PMDG_NGX_DATA_NAME = "PMDG_NGX_Data";
        public const string PMDG_NGX_CONTROL_NAME = "PMDG_NGX_Control";
        public const string PMDG_NGX_CDU_0_NAME = "PMDG_NGX_CDU_0";
        public const string PMDG_NGX_CDU_1_NAME = "PMDG_NGX_CDU_1";

        /// <summary>
        /// Numbered 0 to 5 implicitly, so the same number can mean different requests per variant:
        /// 4 is CDURDataRequestRepetitive here but CDUCDataRequestRepetitive in
        /// PMDG_B747_DataRequestIDs, and a value must be read back through its own variant's enum.
        /// </summary>
        public enum PMDG_NGX_DataRequestIDs
        {
            DataRequestOnce,
            DataRequestUpdate,
            CDULDataRequestRepetitive,
            CDULDataRequestUpdate,
            CDURDataRequestRepetitive,
            CDURDataRequestUpdate
        };

        public enum PMDG_NGX_InitIDs
        {
            PMDG_NGX_DATA_ID = 0x4E477831,//'NGx1',
            PMDG_NGX_CONTROL_ID = 0x4E477833,//'NGx3',
            PMDG_NGX_CDU_0_ID = 0x4E477835,//'NGx5',
            PMDG_NGX_CDU_1_ID = 0x4E477836,//'NGx6',
        };
        public enum PMDG_NGX_InitDefinitions
        {
            PMDG_NGX_DATA_DEFINITION = 0x4E477832,//'NGx2',
            PMDG_NGX_CONTROL_DEFINITION = 0x4E477834,//'NGx4',
            PMDG_NGX_CDU_0_DEFINITION = 0x4E477838,//'NGx8',
            PMDG_NGX_CDU_1_DEFINITION = 0x4E477839//'NGx9',
        };
        #endregion

        #region PMDG 737 NG3

        public const string PMDG_NG3_DATA_NAME = "PMDG_NG3_Data";
        public const string PMDG_NG3_CONTROL_NAME = "PMDG_NG3_Control";
        public const string PMDG_NG3_CDU_0_NAME = "PMDG_NG3_CDU_0";
        public const string PMDG_NG3_CDU_1_NAME = "PMDG_NG3_CDU_1";

        public enum PMDG_NG3_DataRequestIDs
        {
            DataRequestOnce,
            DataRequestUpdate,
            CDULDataRequestRepetitive,
            CDULDataRequestUpdate,
            CDURDataRequestRepetitive,
            CDURDataRequestUpdate
        };

        /// <summary>
        /// These differ from the matching NGX numbers in a single byte, for example 0x4E473331 here
        /// against 0x4E477831 for PMDG_NGX_DATA_ID.
        /// </summary>
        public enum PMDG_NG3_InitIDs
        {
            PMDG_NG3_DATA_ID = 0x4E473331,//'NG31',
            PMDG_NG3_CONTROL_ID = 0x4E473333,//'NG33',
            PMDG_NG3_CDU_0_ID = 0x4E473335,//'NG35',
            PMDG_NG3_CDU_1_ID = 0x4E473336,//'NG36',
        };
        public enum PMDG_NG3_InitDefinitions
        {
            PMDG_NG3_DATA_DEFINITION = 0x4E473332,//'NG32',
            PMDG_NG3_CONTROL_DEFINITION = 0x4E473334,//'NG34',
            PMDG_NG3_CDU_0_DEFINITION = 0x4E473338,//'NG38',
            PMDG_NG3_CDU_1_DEFINITION = 0x4E473339//'NG39',
        };
        #endregion

        #region PMDG 777X

        public const string PMDG_B777X_DATA_NAME = "PMDG_777X_Data";
        public const string PMDG_B777X_CONTROL_NAME = "PMDG_777X_Control";
        public const string PMDG_B777X_CDU_0_NAME = "PMDG_777X_CDU_0";
        public const string PMDG_B777X_CDU_1_NAME = "PMDG_777X_CDU_1";
        public const string PMDG_B777X_CDU_2_NAME = "PMDG_777X_CDU_2";

        // MSFS
        public const string PMDG_B777X_MSFS_DATA_NAME = "PMDG_777X_Data";
        /// <summary>
        /// Each MSFS name holds the same text as its counterpart above, so either constant resolves
        /// to the same named area.
        /// </summary>
        public const string PMDG_B777X_MSFS_CONTROL_NAME = "PMDG_777X_Control";
        public const string PMDG_B777X_MSFS_CDU_0_NAME = "PMDG_777X_CDU_0";
        public const string PMDG_B777X_MSFS_CDU_1_NAME = "PMDG_777X_CDU_1";
        public const string PMDG_B777X_MSFS_CDU_2_NAME = "PMDG_777X_CDU_2";

        public enum PMDG_B777X_DataRequestIDs
        {
            DataRequestOnce,
            DataRequestUpdate,
            CDULDataRequestRepetitive,
            CDULDataRequestUpdate,
            CDUCDataRequestRepetitive,
            CDUCDataRequestUpdate,
            CDURDataRequestRepetitive,
            CDURDataRequestUpdate
        };

        /// <summary>
        /// The four members shared with PMDG_NGX_InitIDs carry identical values, and only
        /// PMDG_B777X_CDU_C_ID is added, so a lookup keyed on the number can't tell these two
        /// variants apart.
        /// </summary>
        public enum PMDG_B777X_InitIDs
        {
            PMDG_B777X_DATA_ID = 0x4E477831,//'NGx1',
            PMDG_B777X_CONTROL_ID = 0x4E477833,//'NGx3',
            PMDG_B777X_CDU_L_ID = 0x4E477835,//'NGx5',
            PMDG_B777X_CDU_R_ID = 0x4E477836,//'NGx6',
            PMDG_B777X_CDU_C_ID = 0x4E477837,//'NGx7',
        };
        public enum PMDG_B777X_InitDefinitions
        {
            PMDG_B777X_DATA_DEFINITION = 0x4E477832,//'NGx2',
            PMDG_B777X_CONTROL_DEFINITION = 0x4E477834,//'NGx4',
            PMDG_B777X_CDU_L_DEFINITION = 0x4E477838,//'NGx8',
            PMDG_B777X_CDU_R_DEFINITION = 0x4E477839,//'NGx9',
            PMDG_B777X_CDU_C_DEFINITION = 0x4E477840,//'NGx@',
        };


        // MSFS
        public enum PMDG_B777X_MSFS_DataRequestIDs
        {
            /// <summary>
            /// Numbered 0 to 7 exactly like PMDG_B777X_DataRequestIDs, member for member.
            /// </summary>
            DataRequestOnce,
            DataRequestUpdate,
            CDULDataRequestRepetitive,
            CDULDataRequestUpdate,
            CDUCDataRequestRepetitive,
            CDUCDataRequestUpdate,
            CDURDataRequestRepetitive,
            CDURDataRequestUpdate
        };

        /// <summary>
        /// Every member equals its PMDG_B777X_InitIDs counterpart, and the definitions below equal
        /// PMDG_B777X_InitDefinitions, so the two sets are interchangeable as numbers.
        /// </summary>
        public enum PMDG_B777X_MSFS_InitIDs
        {
            PMDG_B777X_MSFS_DATA_ID = 0x4E477831,//'NGx1',
            PMDG_B777X_MSFS_CONTROL_ID = 0x4E477833,//'NGx3',
            PMDG_B777X_MSFS_CDU_L_ID = 0x4E477835,//'NGx5',
            PMDG_B777X_MSFS_CDU_R_ID = 0x4E477836,//'NGx6',
            PMDG_B777X_MSFS_CDU_C_ID = 0x4E477837,//'NGx7',
        };
        public enum PMDG_B777X_MSFS_InitDefinitions
        {
            PMDG_B777X_MSFS_DATA_DEFINITION = 0x4E477832,//'NGx2',
            PMDG_B777X_MSFS_CONTROL_DEFINITION = 0x4E477834,//'NGx4',
            PMDG_B777X_MSFS_CDU_L_DEFINITION = 0x4E477838,//'NGx8',
            PMDG_B777X_MSFS_CDU_R_DEFINITION = 0x4E477839,//'NGx9',
            PMDG_B777X_MSFS_CDU_C_DEFINITION = 0x4E477840,//'NGx@',
        };


        #endregion

        /// <summary>
        /// Version-0 screen layout: 336 cells of 3 bytes at Pack 1 make 1008 bytes, plus one byte
        /// for Powered, for a 1009-byte marshalled block.
        /// </summary>
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct PMDG_B747_CDU_Screen_Legacy
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = CDU_COLUMNS * CDU_ROWS)]
            public PMDG_B747_CDU_Cell[] Cells;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool Powered;

            /// <summary>
            /// Writes, through a BinaryWriter in little-endian order, a 4-byte version 0, a 4-byte
            /// cell count, three bytes per cell and one byte for Powered; a full screen takes 4 + 4
            /// + 1008 + 1 = 1017 bytes. Cells must not be null. Disposing the writer also closes
            /// the stream, so nothing more can be written to it afterwards.
            /// </summary>
            public void Serialize(System.IO.Stream stream)
            {
                using (var writer = new System.IO.BinaryWriter(stream))
                {
                    int version = 0;
                    writer.Write(version);

                    writer.Write(Cells.Length);
                    for (int i = 0; i < Cells.Length; ++i)
                    {
                        PMDG_B747_CDU_Cell cell = Cells[i];
                        // Each cell is written as Color, Flags, Symbol, which is not the field
                        // order of PMDG_B747_CDU_Cell; Deserialize reads in this same order, so
                        // the two must change together.
                        writer.Write(cell.Color);
                        writer.Write(cell.Flags);
                        writer.Write(cell.Symbol);
                    }
                    writer.Write(Powered);
                }
            }

            /// <summary>
            /// Reads back exactly what Serialize wrote. The cell count comes from the stream, not
            /// from CDU_COLUMNS * CDU_ROWS, so the result has as many cells as were written. A
            /// stream that ends early makes BinaryReader throw EndOfStreamException, and a negative
            /// count makes the array allocation throw. Disposing the reader closes the stream.
            /// </summary>
            public static PMDG_B747_CDU_Screen_Legacy Deserialize(System.IO.Stream stream)
            {
                PMDG_B747_CDU_Screen_Legacy screen = new PMDG_B747_CDU_Screen_Legacy();
                using (var reader = new System.IO.BinaryReader(stream))
                {
                    Int32 version = reader.ReadInt32();
                    // Only version 0 passes; a stream from PMDG_B747_CDU_Screen.Serialize starts
                    // with 1 and throws here.
                    if (version != 0)
                        throw new ApplicationException("Invalid Version! Expected 0, read: " + version);

                    int length = reader.ReadInt32();
                    screen.Cells = new PMDG_B747_CDU_Cell[length];
                    for (int i = 0; i < length; ++i)
                    {
                        screen.Cells[i] = new PMDG_B747_CDU_Cell
                        {
                            Color = reader.ReadByte(),
                            Flags = reader.ReadByte(),
                            Symbol = reader.ReadByte()
                        };
                    }
                    screen.Powered = reader.ReadBoolean();
                }

                return screen;
            }
        };

        /// <summary>
        /// Version-1 layout: the same 1008 bytes of cells followed by four one-byte flags, 1012
        /// bytes marshalled at Pack 1.
        /// </summary>
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct PMDG_B747_CDU_Screen
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = CDU_COLUMNS * CDU_ROWS)]
            public PMDG_B747_CDU_Cell[] Cells;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool Powered;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool MenuVirtualPower;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool Disabled;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool isMonochrome;

            /// <summary>
            /// Same format as the legacy Serialize, but with version 1 and four flag bytes after
            /// the cells, so a full screen takes 4 + 4 + 1008 + 4 = 1020 bytes.
            /// </summary>
            public void Serialize(System.IO.Stream stream)
            {
                using (var writer = new System.IO.BinaryWriter(stream))
                {
                    int version = 1;
                    writer.Write(version);

                    writer.Write(Cells.Length);
                    for (int i = 0; i < Cells.Length; ++i)
                    {
                        PMDG_B747_CDU_Cell cell = Cells[i];
                        writer.Write(cell.Color);
                        writer.Write(cell.Flags);
                        writer.Write(cell.Symbol);
                    }
                    // The flags go out in field order and Deserialize reads them in that order, so
                    // inserting a flag shifts every later one in the stream.
                    writer.Write(Powered);
                    writer.Write(MenuVirtualPower);
                    writer.Write(Disabled);
                    writer.Write(isMonochrome);
                }
            }

            /// <summary>
            /// Mirror of Serialize for version 1; a version-0 stream written by the legacy struct
            /// fails the check below and throws.
            /// </summary>
            public static PMDG_B747_CDU_Screen Deserialize(System.IO.Stream stream)
            {
                PMDG_B747_CDU_Screen screen = new PMDG_B747_CDU_Screen();
                using (var reader = new System.IO.BinaryReader(stream))
                {
                    Int32 version = reader.ReadInt32();
                    if (version != 1)
                        throw new ApplicationException("Invalid Version! Expected 1, read: " + version);

                    int length = reader.ReadInt32();
                    screen.Cells = new PMDG_B747_CDU_Cell[length];
                    for (int i = 0; i < length; ++i)
                    {
                        screen.Cells[i] = new PMDG_B747_CDU_Cell
                        {
                            Color = reader.ReadByte(),
                            Flags = reader.ReadByte(),
                            Symbol = reader.ReadByte()
                        };
                    }
                    screen.Powered = reader.ReadBoolean();
                    screen.MenuVirtualPower = reader.ReadBoolean();
                    screen.Disabled = reader.ReadBoolean();
                    screen.isMonochrome = reader.ReadBoolean();
                }

                return screen;
            }
        };

        /// <summary>
        /// These screens carry no Serialize or Deserialize; they only define the marshalled
        /// 336-cell grid and the Powered byte.
        /// </summary>
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct PMDG_NGX_CDU_Screen
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = CDU_COLUMNS * CDU_ROWS)]
            public PMDG_NGX_CDU_Cell[] Cells;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool Powered;
        };

        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct PMDG_B777X_CDU_Screen
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = CDU_COLUMNS * CDU_ROWS)]
            public PMDG_B777X_CDU_Cell[] Cells;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool Powered;
        };


        /// <summary>
        /// Marshalled as Symbol, Color, Flags in three bytes at Pack 1, while the B747 screens
        /// serialize each cell as Color, Flags, Symbol.
        /// </summary>
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct PMDG_B747_CDU_Cell
        {
            public Byte Symbol;     // the character displayed
            public Byte Color;      // the color of the character
            public Byte Flags;
        };


        /// <summary>
        /// Without a StructLayout attribute the C# default of sequential layout applies, and the
        /// three byte fields give a 3-byte element in the Cells array.
        /// </summary>
        [Serializable]
        public struct PMDG_NGX_CDU_Cell
        {
            public Byte Symbol;     // the character displayed
            public Byte Color;      // the color of the character
            public Byte Flags;
        };


        [Serializable]
        public struct PMDG_B777X_CDU_Cell
        {
            public Byte Symbol;     // the character displayed
            public Byte Color;      // the color of the character
            public Byte Flags;
        };
        /// <summary>
        /// Event and Parameter are laid out sequentially by default; the marshalled size depends on
        /// the underlying type of PMDG_B747_ControlEvents.
        /// </summary>
        public struct PMDG_B747_Control
        {
            public PMDG_B747_ControlEvents Event;
            public UInt32 Parameter;				// Optional parameter (used e.g. when sending the control to toggle an overhead switch)
        };


        public struct PMDG_NGX_Control
        {
            public PMDG_NGX_ControlEvents Event;
            public UInt32 Parameter;				// Optional parameter (used e.g. when sending the control to toggle an overhead switch)
        };


        public struct PMDG_NG3_Control
        {
            public PMDG_NG3_ControlEvents Event;
            public UInt32 Parameter;				// Optional parameter (used e.g. when sending the control to toggle an overhead switch)
        };

        public struct PMDG_B777X_Control
        {
            public PMDG_B777X_ControlEvents Event;
            public UInt32 Parameter;				// Optional parameter (used e.g. when sending the control to toggle an overhead switch)
        };


        // MSFS
        public struct PMDG_B777X_MSFS_Control
        {
            public PMDG_B777X_MSFS_ControlEvents Event;
            public UInt32 Parameter;				// Optional parameter (used e.g. when sending the control to toggle an overhead switch)
        };


        #region Constants

        // The number of CDU Columns and Rows - do not change
        public const int CDU_COLUMNS = 24;
        /// <summary>
        /// 24 * 14 = 336 cells. All four screen structs size their Cells arrays as CDU_COLUMNS *
        /// CDU_ROWS, so changing either constant changes every marshalled screen size and the count
        /// Serialize writes for a full screen.
        /// </summary>
        public const int CDU_ROWS = 14;

        #endregion
    }
}
