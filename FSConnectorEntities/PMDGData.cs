/*
 * Describes PMDG aircraft data blocks in two shapes. The blocks with sequential layout, Pack = 1
 * and MarshalAs attributes are laid out for marshalling from unmanaged memory. Their fields sit in
 * declaration order with no padding, each bool takes one byte and each array is inlined at its
 * fixed length. FromNG3, FromNGX and Convert fold the raw 737 and 777 blocks into the shapes that
 * DataRef holds. CorrectValues clamps selector bytes that lie past their last position.
 */
using System;
using System.Runtime.InteropServices;

namespace FSConnectorEntities
{
    // The PMDG data blocks, with the fields that the connector reads. Arrays hold one entry per
    // CDU: 0 left, 1 right, 2 centre.

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PMDG_NGX_Data
    {
        /// <summary>
        /// ByValArray with SizeConst 2 inlines two entries, and I1 makes each one byte instead of
        /// the four-byte BOOL that a bool marshals to by default; changing either moves the offset
        /// of every later field.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunCALL;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunEXEC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunFAIL;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunMSG;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunOFST;
        /// <summary>0: test, 1: bright, 2: dim</summary>
        public byte MAIN_LightsSelector;
        /// <summary>0: off, 1: on</summary>
        public byte ELEC_BatSelector;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)] public bool[] ELEC_annunTRANSFER_BUS_OFF;
        /// <summary>
        /// I1 keeps this a single byte, like the array entries above.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)] public bool FLTREC_SwNormal;

        /// <summary>
        /// Brings a selector value past its last position back to the last position.
        /// </summary>
        public void CorrectValues()
        {
            // Works on this struct itself, so calling it on a copy, such as one returned from a
            // property, changes only the copy. A byte cannot be negative, so only the upper bound
            // needs checking: 5 becomes 2, while 0 to 2 stay as they are.
            MAIN_LightsSelector = Math.Min(MAIN_LightsSelector, (byte)2);
            // A value of 3 becomes 1.
            ELEC_BatSelector = Math.Min(ELEC_BatSelector, (byte)1);
        }
    }

    /// <summary>
    /// Has the same shown fields and attributes as PMDG_NGX_Data; the two types share no code, so a
    /// change to one layout does not carry to the other.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PMDG_NG3_Data
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunCALL;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunEXEC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunFAIL;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunMSG;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunOFST;
        /// <summary>0: test, 1: bright, 2: dim</summary>
        public byte MAIN_LightsSelector;
        /// <summary>0: off, 1: on</summary>
        public byte ELEC_BatSelector;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)] public bool[] ELEC_annunTRANSFER_BUS_OFF;
        [MarshalAs(UnmanagedType.I1)] public bool FLTREC_SwNormal;

        /// <summary>
        /// Brings a selector value past its last position back to the last position.
        /// </summary>
        public void CorrectValues()
        {
            MAIN_LightsSelector = Math.Min(MAIN_LightsSelector, (byte)2);
            ELEC_BatSelector = Math.Min(ELEC_BatSelector, (byte)1);
        }
    }

    /// <summary>
    /// The 737 state that the host receives, from either the NGX or the NG3 block.
    /// </summary>
    [Serializable]
    public struct PMDG_NG3_MSFS_Data
    {
        /// <summary>
        /// Carries no layout or MarshalAs attributes, so its bools and arrays have the default
        /// managed shape and no fixed size; the arrays are whatever the source block held.
        /// </summary>
        public bool[] CDU_annunCALL;
        public bool[] CDU_annunEXEC;
        public bool[] CDU_annunFAIL;
        public bool[] CDU_annunMSG;
        public bool[] CDU_annunOFST;
        public byte MAIN_LightsSelector;
        public byte ELEC_BatSelector;
        public bool[] ELEC_annunTRANSFER_BUS_OFF;
        public bool FLTREC_SwNormal;

        /// <summary>
        /// Copies array references, not arrays, so the result shares the NG3 block's arrays until
        /// serialization gives the host its own copies. Values pass unchanged, so CorrectValues is
        /// not applied here.
        /// </summary>
        public static PMDG_NG3_MSFS_Data FromNG3(PMDG_NG3_Data data)
        {
            return new PMDG_NG3_MSFS_Data
            {
                CDU_annunCALL = data.CDU_annunCALL,
                CDU_annunEXEC = data.CDU_annunEXEC,
                CDU_annunFAIL = data.CDU_annunFAIL,
                CDU_annunMSG = data.CDU_annunMSG,
                CDU_annunOFST = data.CDU_annunOFST,
                MAIN_LightsSelector = data.MAIN_LightsSelector,
                ELEC_BatSelector = data.ELEC_BatSelector,
                ELEC_annunTRANSFER_BUS_OFF = data.ELEC_annunTRANSFER_BUS_OFF,
                FLTREC_SwNormal = data.FLTREC_SwNormal
            };
        }

        /// <summary>
        /// Maps field for field the same way as FromNG3, so a receiver cannot tell from the result
        /// which block it came from.
        /// </summary>
        public static PMDG_NG3_MSFS_Data FromNGX(PMDG_NGX_Data data)
        {
            return new PMDG_NG3_MSFS_Data
            {
                CDU_annunCALL = data.CDU_annunCALL,
                CDU_annunEXEC = data.CDU_annunEXEC,
                CDU_annunFAIL = data.CDU_annunFAIL,
                CDU_annunMSG = data.CDU_annunMSG,
                CDU_annunOFST = data.CDU_annunOFST,
                MAIN_LightsSelector = data.MAIN_LightsSelector,
                ELEC_BatSelector = data.ELEC_BatSelector,
                ELEC_annunTRANSFER_BUS_OFF = data.ELEC_annunTRANSFER_BUS_OFF,
                FLTREC_SwNormal = data.FLTREC_SwNormal
            };
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PMDG_B777X_Data
    {
        /// <summary>
        /// Three entries here, as index 2 is the centre CDU.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunEXEC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunDSPY;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunFAIL;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunMSG;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunOFST;
        /// <summary>
        /// A byte here, while the 747 block declares IndLightsTestSw as an I1 bool; both take one
        /// byte.
        /// </summary>
        public byte IndLightsTestSw;
        [MarshalAs(UnmanagedType.I1)] public bool ELEC_Battery_Sw_ON;

        /// <summary>
        /// Indexes directly: a cdu outside 0 to 2 throws IndexOutOfRangeException. On a default
        /// struct, whose arrays are null, any of these throws NullReferenceException.
        /// </summary>
        public bool IsExecLightOn(int cdu) { return CDU_annunEXEC[cdu]; }
        public bool IsDspyLightOn(int cdu) { return CDU_annunDSPY[cdu]; }
        public bool IsFailLightOn(int cdu) { return CDU_annunFAIL[cdu]; }
        public bool IsMsgLightOn(int cdu) { return CDU_annunMSG[cdu]; }
        public bool IsOfstLightOn(int cdu) { return CDU_annunOFST[cdu]; }
        public bool IsElecBatterySwitchOn() { return ELEC_Battery_Sw_ON; }
    }

    /// <summary>
    /// Has the same shown fields and attributes as PMDG_B777X_Data, so Convert maps them one to
    /// one.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PMDG_B777X_MSFS_Data
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunEXEC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunDSPY;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunFAIL;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunMSG;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunOFST;
        public byte IndLightsTestSw;
        [MarshalAs(UnmanagedType.I1)] public bool ELEC_Battery_Sw_ON;

        public bool IsExecLightOn(int cdu) { return CDU_annunEXEC[cdu]; }
        public bool IsDspyLightOn(int cdu) { return CDU_annunDSPY[cdu]; }
        public bool IsFailLightOn(int cdu) { return CDU_annunFAIL[cdu]; }
        public bool IsMsgLightOn(int cdu) { return CDU_annunMSG[cdu]; }
        public bool IsOfstLightOn(int cdu) { return CDU_annunOFST[cdu]; }
        public bool IsElecBatterySwitchOn() { return ELEC_Battery_Sw_ON; }

        /// <summary>
        /// Copies array references, so the result and the source share their CDU arrays.
        /// </summary>
        public static PMDG_B777X_MSFS_Data Convert(PMDG_B777X_Data data)
        {
            return new PMDG_B777X_MSFS_Data
            {
                CDU_annunEXEC = data.CDU_annunEXEC,
                CDU_annunDSPY = data.CDU_annunDSPY,
                CDU_annunFAIL = data.CDU_annunFAIL,
                CDU_annunMSG = data.CDU_annunMSG,
                CDU_annunOFST = data.CDU_annunOFST,
                IndLightsTestSw = data.IndLightsTestSw,
                ELEC_Battery_Sw_ON = data.ELEC_Battery_Sw_ON
            };
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PMDG_B747_Data
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunEXEC;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunDSPY;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunFAIL;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunMSG;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I1)] public bool[] CDU_annunOFST;
        /// <summary>
        /// I1 keeps this bool one byte, matching the byte-wide field in the 777 blocks.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)] public bool IndLightsTestSw;
        [MarshalAs(UnmanagedType.I1)] public bool ELEC_Battery_Sw_ON;

        /// <summary>
        /// Same index rules as the 777 accessors: cdu must be 0 to 2, and the arrays must be set.
        /// </summary>
        public bool IsExecLightOn(int cdu) { return CDU_annunEXEC[cdu]; }
        public bool IsDspyLightOn(int cdu) { return CDU_annunDSPY[cdu]; }
        public bool IsFailLightOn(int cdu) { return CDU_annunFAIL[cdu]; }
        public bool IsMsgLightOn(int cdu) { return CDU_annunMSG[cdu]; }
        public bool IsOfstLightOn(int cdu) { return CDU_annunOFST[cdu]; }
        public bool IsElecBatterySwitchOn() { return ELEC_Battery_Sw_ON; }
    }

    /// <summary>
    /// Holds the last block given to SetSource; it goes to the host with the state callbacks.
    /// </summary>
    [Serializable]
    public class DataRef<T> where T : struct
    {
        /// <summary>
        /// Reading Data returns a copy of the struct, but any arrays inside still point to the same
        /// objects.
        /// </summary>
        public T Data { get; private set; }

        /// <summary>
        /// The ref spares a copy on the call, yet the assignment copies the struct into Data. Later
        /// changes to the source's plain fields don't show here, while changes inside its arrays
        /// do.
        /// </summary>
        public void SetSource(ref T source)
        {
            this.Data = source;
        }
    }

    /// <summary>
    /// SerializableAttribute is not inherited, so each closed subclass carries its own to be sent
    /// by BinaryFormatter.
    /// </summary>
    [Serializable]
    public class PMDG_NG3_MSFS_DataRef : DataRef<PMDG_NG3_MSFS_Data> { }

    [Serializable]
    public class PMDG_B777X_MSFS_DataRef : DataRef<PMDG_B777X_MSFS_Data> { }

    [Serializable]
    public class PMDG_B747_DataRef : DataRef<PMDG_B747_Data> { }
}
