using System;

namespace FSConnectorEntities
{
    /// <summary>
    /// One character cell of a CDU screen.
    /// </summary>
    [Serializable]
    public struct CDUCell
    {
        public ushort Symbol;
        public byte Color;
        public byte Flags;
    }

    /// <summary>
    /// A CDU screen with its power and light states. Cells are column-major: the cell of row r,
    /// column c is Cells[c * RowCount + r].
    /// </summary>
    [Serializable]
    public class CDUData
    {
        public CDUData(int rowCount, int columnCount)
        {
            this.RowCount = rowCount;
            this.ColumnCount = columnCount;
            this.Cells = new CDUCell[rowCount * columnCount];
        }

        /// <summary>
        /// Deep copy: the copy keeps its cells when the source goes on changing.
        /// </summary>
        public CDUData(CDUData source)
        {
            this.RowCount = source.RowCount;
            this.ColumnCount = source.ColumnCount;
            this.Cells = (CDUCell[])source.Cells.Clone();
            this.IsPowered = source.IsPowered;
            this.AlternatePowerSource = source.AlternatePowerSource;
            this.NeedsAlternatePowerSource = source.NeedsAlternatePowerSource;
            this.IsMonochrome = source.IsMonochrome;
            this.IsAlternativeModel = source.IsAlternativeModel;
            this.LightCallState = source.LightCallState;
            this.LightExecState = source.LightExecState;
            this.LightFailState = source.LightFailState;
            this.LightMsgState = source.LightMsgState;
            this.LightOfstState = source.LightOfstState;
            this.LightDspyState = source.LightDspyState;
            this.LightTestState = source.LightTestState;
            this.LightMenuState = source.LightMenuState;
            this.LightCLBState = source.LightCLBState;
            this.LightDESState = source.LightDESState;
            this.LightCRZState = source.LightCRZState;
            this.LightPMSState = source.LightPMSState;
            this.Light123States = source.Light123States;
        }

        /// <summary>
        /// A new 14 x 24 screen on each read.
        /// </summary>
        public static CDUData Default { get { return new CDUData(14, 24); } }

        public int RowCount { get; private set; }
        public int ColumnCount { get; private set; }
        public CDUCell[] Cells { get; private set; }

        public bool IsPowered { get; set; }
        public bool AlternatePowerSource { get; set; }
        public bool NeedsAlternatePowerSource { get; set; }
        public bool IsMonochrome { get; set; }
        public bool IsAlternativeModel { get; set; }

        public int LightCallState { get; set; }
        public int LightExecState { get; set; }
        public int LightFailState { get; set; }
        public int LightMsgState { get; set; }
        public int LightOfstState { get; set; }
        public int LightDspyState { get; set; }
        public int LightTestState { get; set; }
        public int LightMenuState { get; set; }
        public int LightCLBState { get; set; }
        public int LightDESState { get; set; }
        public int LightCRZState { get; set; }
        public int LightPMSState { get; set; }
        /// <summary>
        /// Bit mask of the selector lights 1, 2 and 3 (bits 0, 1 and 2).
        /// </summary>
        public int Light123States { get; set; }
    }
}
