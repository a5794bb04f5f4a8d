/*
 * Each test writes an aircraft's client data areas through Harness before Load, then reads the
 * status, the last callback of each kind and the lines that one command produces. Small helpers
 * build the screens row-major, the way the areas hold them. The asserts index the resulting cells
 * column-major, as column times row count plus row, so every screen check also covers that
 * transposition. Expected command lines have the form SetClientData, area name and hex bytes in
 * memory order, or TransmitClientEvent, event name and data.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using FSConnector;
using FSConnectorEntities;
using Xunit;

namespace renlaRen.Tests
{
    /// <summary>
    /// Maddog X, Aerosoft CRJ and the TFDi aircraft: detection, CDU screens and lights from the
    /// client data areas, and commands, through the Connector and the stand-in simulator.
    /// </summary>
    public class AircraftTests
    {
        /// <summary>
        /// 14 x 24 bytes, row-major, with the given text in row 0.
        /// </summary>
        static byte[] MaddogXScreen(params byte[] row0)
        {
            // With three bytes given, only row 0, columns 0 to 2 are set and the other 333 bytes
            // stay 0.
            var data = new byte[14 * 24];
            row0.CopyTo(data, 0);
            return data;
        }

        static byte[] PMSRow(string text)
        {
            // Shorter text is padded with zero bytes, an empty string gives 24 zeros, and text
            // longer than 24 characters makes CopyTo throw.
            var row = new byte[24];
            text.Select(c => (byte)c).ToArray().CopyTo(row, 0);
            return row;
        }

        [Fact]
        public void MaddogXScreensAttributesPMSPanelAndCommands()
        {
            using (var harness = new Harness())
            {
                // Byte 200 is 72 + 128, an 'H' with the large-font marker: the asserts expect
                // symbol 'H' with flag 1, then 'I' with flag 0, and 128 kept as 128 with flag 0.
                harness.WriteData("MaddogX CDU1 Data", new InteropMaddogX.MaddogXCDUData { ExecLightOn = true, MenuLightOn = true, Data = MaddogXScreen(72 + 128, (byte)'I', 128) });
                // With sel1 and sel3 set and sel2 clear, Light123States is expected to be 5; clb
                // and pms set give the CLB and PMS lights 1 while CRZ and DES stay 0.
                harness.WriteData("MaddogX PMS Data", new InteropMaddogX.MaddogPMSData
                {
                    sel1 = 1, sel3 = 1, clb = 1, pms = 1,
                    row0 = PMSRow("PMS"), row1 = PMSRow("CRZ"), row2 = PMSRow(""), row3 = PMSRow("")
                });
                harness.Load(@"C:\SimObjects\Airplanes\Leonardo MaddogX\MD82.air");

                Assert.Equal("Connected to Maddog X", harness.Connector.GetStatus().StatusText);
                // Cells are column-major with 14 rows, so column * 14 picks row 0 of each column.
                var left = harness.Last<CDUData>(CallbackName.OnSetCDUData_MaddogX_CDUL);
                // Past 128 a symbol carries the large-font marker; 128 itself does not.
                Assert.Equal(new[] { 'H', 'I', (char)128 }, Enumerable.Range(0, 3).Select(column => (char)left.Cells[column * 14].Symbol));
                Assert.Equal(new byte[] { 1, 0, 0 }, Enumerable.Range(0, 3).Select(column => left.Cells[column * 14].Flags));
                Assert.Equal(new[] { 1, 1, 0 }, new[] { left.LightExecState, left.LightMenuState, left.LightMsgState });
                Assert.False(left.IsAlternativeModel);

                var pms = harness.Last<CDUData>(CallbackName.OnSetCDUData_MaddogX_PMS);
                Assert.Equal(new[] { "PMS", "CRZ" }, new[] { Harness.Row(pms, 0), Harness.Row(pms, 1) });
                Assert.Equal(5, pms.Light123States);
                Assert.Equal(new[] { 1, 0, 0, 1 }, new[] { pms.LightCLBState, pms.LightCRZState, pms.LightDESState, pms.LightPMSState });

                // Attribute byte 0 set to 3 is expected back as both Color 3 and Flags 3 of the
                // first cell, and CDUType 1 as IsAlternativeModel.
                var attributes = new byte[14 * 24];
                attributes[0] = 3;
                harness.WriteData("MaddogX CDU2 Data Atrb", new InteropMaddogX.MaddogXCDUData2 { CDUType = 1, MsgLightOn = true, Data = MaddogXScreen((byte)'A'), Attributes = attributes });
                // This area is written after Load, and the test dispatches once more before
                // reading the right CDU's last callback.
                harness.Dispatch();
                var right = harness.Last<CDUData>(CallbackName.OnSetCDUData_MaddogX_CDUR);
                Assert.True(right.IsAlternativeModel);
                Assert.Equal(1, right.LightMsgState);
                Assert.Equal(new CDUCell { Symbol = 'A', Color = 3, Flags = 3 }, right.Cells[0]);

                // 0x0000000500000007 appears as its eight bytes in little-endian order: 07 00 00
                // 00, then 05 00 00 00.
                Assert.Equal(new[] { "SetClientData MaddogX Event Data 0700000005000000" }, harness.Command(c => c.EnqueueMaddogXCommand(0x0000000500000007)));
            }
        }

        /// <summary>
        /// 15 x 24 cells, row-major, each a symbol and a colour byte.
        /// </summary>
        static InteropASCRJ.ASCRJCDUData CRJScreen(string row0, params byte[] colors)
        {
            // Cell (row 0, column c) takes bytes 2c and 2c + 1, so colors needs at least as many
            // entries as row0 has characters, or the index throws.
            var data = new byte[720];
            for (int column = 0; column < row0.Length; column++)
            {
                data[column * 2] = (byte)row0[column];
                data[column * 2 + 1] = colors[column];
            }
            return new InteropASCRJ.ASCRJCDUData { Data = data };
        }

        [Fact]
        public void CRJScreensTabletAndCommands()
        {
            using (var harness = new Harness())
            {
                // 0x83 is 0x80 + 3, expected back as colour 3 with flag 1; 0x80 stays 0x80 with
                // flag 0, and 2 stays 2 with flag 0.
                harness.WriteData("ASCRJ CDU1 Data", CRJScreen("CRJ", 0x83, 0x80, 2));
                harness.WriteData("ASCRJ CDU2 Data", CRJScreen("R", 1));
                // 1024 * 768 * 2 is 1,572,864 bytes, two per pixel, which the asserts expect back
                // as the footprint with a 16-bit-per-pixel format.
                harness.WriteData("ASCRJ DAVE Data", new InteropASCRJ.ASCRJDaveVars { Size = 1024 * 768 * 2, Width = 1024, Height = 768 });
                harness.Load(@"C:\SimObjects\Airplanes\Aerosoft CRJ 700\CRJ700.air");

                Assert.Equal(AircraftType.ASCRJ, harness.Connector.GetAircraftType());
                var left = harness.Last<CDUData>(CallbackName.OnSetCDUData_ASCRJ_CDUL);
                Assert.Equal(15, left.RowCount);
                Assert.Equal("CRJ", Harness.Row(left, 0));
                Assert.True(left.IsPowered);
                // Past 0x80 the colour carries the inverse flag; 0x80 itself does not.
                Assert.Equal(new byte[] { 3, 0x80, 2 }, Enumerable.Range(0, 3).Select(column => left.Cells[column * 15].Color));
                Assert.Equal(new byte[] { 1, 0, 0 }, Enumerable.Range(0, 3).Select(column => left.Cells[column * 15].Flags));
                Assert.Equal("R", Harness.Row(harness.Last<CDUData>(CallbackName.OnSetCDUData_ASCRJ_CDUR), 0));

                var tablet = harness.Last<TabletData>(CallbackName.OnSetTabletData_ASCRJ_TAB);
                Assert.Equal(new Size(1024, 768), tablet.BitmapSize);
                Assert.Equal(1024 * 768 * 2, tablet.BitmapMemoryFootprint);
                Assert.Equal(PixelFormat.Format16bppArgb1555, tablet.PixelFormat);

                // A CDU key is written as 255 first, then as its code, in the right CDU's slot.
                Assert.Equal(new[]
                {
                    "SetClientData ASCRJ Event Data 00000000FF0000000000000000000000",
                    "SetClientData ASCRJ Event Data 000000002A0000000000000000000000"
                }, harness.Command(c => c.EnqueueASCRJCDUCommand(42, false)));
                // The CDU key above went to bytes 4 to 7 (FF, then 2A for 42); here 10 and 20 go
                // little-endian to bytes 8 to 11 and 12 to 15, as 0A and 14.
                Assert.Equal(new[] { "SetClientData ASCRJ Event Data 00000000000000000A00000014000000" }, harness.Command(c => c.EnqueueASCRJTabletCommand(10, 20)));
            }
        }

        [Fact]
        public void CRJProRequestsNoTablet()
        {
            using (var harness = new Harness())
            {
                // The DAVE area is written here as well, so no tablet callback is asserted while
                // tablet data exists.
                harness.WriteData("ASCRJ CDU1 Data", CRJScreen("PRO", 1, 1, 1));
                harness.WriteData("ASCRJ DAVE Data", new InteropASCRJ.ASCRJDaveVars { Size = 2, Width = 1, Height = 1 });
                harness.Load(@"C:\SimObjects\Airplanes\Aerosoft CRJ Pro\CRJ900.air");

                Assert.Equal("Connected to Aerosoft CRJ Professional", harness.Connector.GetStatus().StatusText);
                Assert.Equal("PRO", Harness.Row(harness.Last<CDUData>(CallbackName.OnSetCDUData_ASCRJ_CDUL), 0));
                Assert.Empty(harness.Callbacks(CallbackName.OnSetTabletData_ASCRJ_TAB));
            }
        }

        static InteropTFDi_B717.TFDi_B717_CDUData B717Screen(string row1)
        {
            // The 336 cells are 14 rows of 24, so row 1 begins at index 24; Large alternates 0, 1,
            // 0, 1 along the text.
            var screen = new InteropTFDi_B717.TFDi_B717_CDUData { FailLight = 2, MessageLight = 1, Cells = new InteropTFDi_B717.TFDi_B717_MCDUPixel[336] };
            for (int column = 0; column < row1.Length; column++)
                screen.Cells[24 + column] = new InteropTFDi_B717.TFDi_B717_MCDUPixel { Char = row1[column], Large = (byte)(column % 2) };
            return screen;
        }

        [Fact]
        public void TFDi717ScreensTransposedWithInvertedLargeFlag()
        {
            using (var harness = new Harness())
            {
                // The left and right screens are passed in that order for the one area.
                harness.WriteData("TD717", B717Screen("LEFT"), B717Screen("RIGHT"));
                harness.Load(@"C:\SimObjects\Airplanes\TFDi_Design_717\B717.air");

                Assert.Equal("Connected to TFDi 717", harness.Connector.GetStatus().StatusText);
                var left = harness.Last<CDUData>(CallbackName.OnSetCDUData_TFDi_B717_CDUL);
                var right = harness.Last<CDUData>(CallbackName.OnSetCDUData_TFDi_B717_CDUR);
                // Row 1 was written from index 24 onward in the struct and is read back at column
                // * 14 + 1 in the cells.
                Assert.Equal("LEFT", Harness.Row(left, 1));
                Assert.Equal("RIGHT", Harness.Row(right, 1));
                // Large 0 is the large font: flag 1.
                Assert.Equal(new byte[] { 1, 0, 1, 0 }, Enumerable.Range(0, 4).Select(column => left.Cells[column * 14 + 1].Flags));
                Assert.Equal(new[] { 2, 1, 0 }, new[] { left.LightFailState, left.LightMsgState, left.LightDspyState });
                Assert.True(left.IsPowered);

                // The wrapper's Data of 5 does not appear in the expected line, which ends in 0.
                Assert.Equal(new[] { "TransmitClientEvent #70012 0" },
                    harness.Command(c => c.EnqueueTFDi_717_Command(new EnumWrapper { Enum = TFDi_B717_ControlEvents.CDU_L_EXEC, Data = 5 })));
            }
        }

        static InteropTFDi_MD11.TFDi_MD11_CDUData MD11Screen(string row0, byte displayLight)
        {
            var screen = new InteropTFDi_MD11.TFDi_MD11_CDUData { DisplayLight = displayLight, Cells = new InteropTFDi_MD11.TFDi_MD11_MCDUPixel[336] };
            for (int column = 0; column < row0.Length; column++)
                screen.Cells[column] = new InteropTFDi_MD11.TFDi_MD11_MCDUPixel { Char = row0[column], Large = 1 };
            return screen;
        }

        [Fact]
        public void TFDiMD11ThreeScreensAndCommands()
        {
            using (var harness = new Harness())
            {
                // Only the centre screen has DisplayLight 1, so LightDspyState is expected as 0,
                // 1, 0 for left, centre and right.
                harness.WriteData("MD11MCDU", MD11Screen("LEFT", 0), MD11Screen("CENTRE", 1), MD11Screen("RIGHT", 0));
                harness.Load(@"C:\SimObjects\Airplanes\TFDi_Design_MD-11\MD11.air");

                Assert.Equal("Connected to TFDi MD-11", harness.Connector.GetStatus().StatusText);
                var cdus = new[] { CallbackName.OnSetCDUData_TFDi_MD11_CDUL, CallbackName.OnSetCDUData_TFDi_MD11_CDUC, CallbackName.OnSetCDUData_TFDi_MD11_CDUR }
                    .Select(name => harness.Last<CDUData>(name)).ToArray();
                Assert.Equal(new[] { "LEFT", "CENTRE", "RIGHT" }, cdus.Select(cdu => Harness.Row(cdu, 0)));
                Assert.Equal(new[] { 0, 1, 0 }, cdus.Select(cdu => cdu.LightDspyState));
                // Every written cell has Large 1, expected as Flags 0, the same inversion as Large
                // 0 giving flag 1 in the previous test.
                Assert.Equal(0, cdus[1].Cells[0].Flags);

                // No Data is set here, and the expected line also ends in 0.
                Assert.Equal(new[] { "TransmitClientEvent #70025 0" },
                    harness.Command(c => c.EnqueueTFDi_MD11_Command(new EnumWrapper { Enum = TFDi_MD11_ControlEvents.CMCDU_EXEC })));
            }
        }
    }
}
