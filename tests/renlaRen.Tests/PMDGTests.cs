/*
 * Exercises PMDG aircraft handling through Harness. Each test writes marshalled screen and data
 * structs into files named after the client data areas, then loads an aircraft path. It then
 * checks the CDU callbacks (text via Harness.Row, power, lights), the state-data callback and how
 * harness.Command turns a PMDG event into TransmitClientEvent lines. Annunciator arrays are
 * indexed per CDU unit, so element i of each array becomes that unit's light. The legacy 747
 * screen has no client data area here and is reached by reflection on the private SetCDUData
 * overload.
 */
using System.Linq;
using System.Reflection;
using FSConnector;
using FSConnectorEntities;
using Xunit;
using static FSConnector.InteropPMDG;

namespace renlaRen.Tests
{
    /// <summary>
    /// The PMDG aircraft: detection, CDU screens and lights from the client data areas, state
    /// data, and commands, through the Connector and the stand-in simulator.
    /// </summary>
    public class PMDGTests
    {
        /// <summary>
        /// Cells are column-major, and Harness.Row reads row r of column c at c * RowCount + r.
        /// Writing each character at column * 14 therefore fills row 0 of a 14-row grid, and 336
        /// cells make 24 columns. Unwritten cells stay 0, which Row shows as blanks.
        /// </summary>
        static PMDG_NGX_CDU_Screen NGXScreen(string row0, bool powered)
        {
            var screen = new PMDG_NGX_CDU_Screen { Cells = new PMDG_NGX_CDU_Cell[336], Powered = powered };
            for (int column = 0; column < row0.Length; column++)
                screen.Cells[column * 14].Symbol = (byte)row0[column];
            return screen;
        }

        static PMDG_B777X_CDU_Screen B777XScreen(string row0)
        {
            var screen = new PMDG_B777X_CDU_Screen { Cells = new PMDG_B777X_CDU_Cell[336], Powered = true };
            for (int column = 0; column < row0.Length; column++)
                screen.Cells[column * 14].Symbol = (byte)row0[column];
            return screen;
        }

        /// <summary>
        /// Lets each annunciator array be written inline; element 0 is the left unit, 1 the right
        /// and, for three-unit aircraft, 2 the centre.
        /// </summary>
        static bool[] Bools(params bool[] values)
        {
            return values;
        }

        [Fact]
        public void NGXScreensLightsStateAndCommands()
        {
            using (var harness = new Harness())
            {
                harness.WriteData("PMDG_NGX_CDU_0", NGXScreen("LEFT", true));
                harness.WriteData("PMDG_NGX_CDU_1", NGXScreen("RIGHT", false));
                // Fields left unset marshal as zeros. MAIN_LightsSelector 0 and ELEC_BatSelector 1
                // drive the test light and left power asserted below.
                harness.WriteData("PMDG_NGX_Data", new PMDG_NGX_Data
                {
                    CDU_annunCALL = Bools(true, false),
                    CDU_annunEXEC = Bools(false, true),
                    CDU_annunFAIL = Bools(false, false),
                    CDU_annunMSG = Bools(true, true),
                    CDU_annunOFST = Bools(false, true),
                    MAIN_LightsSelector = 0,
                    ELEC_BatSelector = 1,
                    ELEC_annunTRANSFER_BUS_OFF = Bools(false, true),
                    FLTREC_SwNormal = true
                });
                harness.Load(@"C:\SimObjects\Airplanes\PMDG 737-800NGX\B738.air");

                Assert.Equal(AircraftType.PMDG_737_NGX, harness.Last<AircraftType>(CallbackName.OnSetAircraftTypeData));
                Assert.Equal("Connected to PMDG 737 NGX", harness.Connector.GetStatus().StatusText);
                var left = harness.Last<CDUData>(CallbackName.OnSetStateData_B737_CDU, 0);
                var right = harness.Last<CDUData>(CallbackName.OnSetStateData_B737_CDU, 1);
                Assert.Equal("LEFT", Harness.Row(left, 0));
                Assert.Equal("RIGHT", Harness.Row(right, 0));
                Assert.True(left.IsPowered);
                Assert.False(right.IsPowered);
                // The left unit takes element 0 of each annunciator array: CALL true, EXEC false,
                // FAIL false, MSG true, OFST false, giving 1,0,0,1,0. The right unit takes element
                // 1, giving 0,1,0,1,1.
                Assert.Equal(new[] { 1, 0, 0, 1, 0 }, new[] { left.LightCallState, left.LightExecState, left.LightFailState, left.LightMsgState, left.LightOfstState });
                Assert.Equal(new[] { 0, 1, 0, 1, 1 }, new[] { right.LightCallState, right.LightExecState, right.LightFailState, right.LightMsgState, right.LightOfstState });
                // Lights selector at test: the test light on both units; left power from the
                // battery selector, right from transfer bus 2 being dark.
                Assert.Equal(1, left.LightTestState);
                Assert.Equal(1, right.LightTestState);
                Assert.True(left.AlternatePowerSource);
                Assert.False(right.AlternatePowerSource);
                // The NGX state arrives in the NG3 MSFS data shape, and the callback's second
                // parameter names the aircraft it came from.
                var state = harness.Last<PMDG_NG3_MSFS_DataRef>(CallbackName.OnSetStateData_B737NG3);
                Assert.True(state.Data.FLTREC_SwNormal);
                Assert.Equal(AircraftType.PMDG_737_NGX, harness.Last<AircraftType>(CallbackName.OnSetStateData_B737NG3, 1));

                // Command returns only the Sent.log lines this enqueue produced. The event's Data
                // of 1 ends the line.
                Assert.Equal(new[] { "TransmitClientEvent #69644 1" },
                    harness.Command(c => c.EnqueuePMDGCommand(new EnumWrapper { Enum = PMDG_NGX_ControlEvents.EVT_CDU_L_EXEC, Data = 1 })));
                // Command processes until the queue is empty, so nothing is left behind.
                Assert.False(harness.Connector.CanProcessCommandQueue());
            }
        }

        [Fact]
        public void NG3CorrectsSelectorsAndInvertsTheFlightRecorderSwitch()
        {
            using (var harness = new Harness())
            {
                // Only the left NG3 screen file is written; the right unit is not checked.
                harness.WriteData("PMDG_NG3_CDU_0", NGXScreen("NG3", true));
                harness.WriteData("PMDG_NG3_Data", new PMDG_NG3_Data
                {
                    CDU_annunCALL = Bools(false, false),
                    CDU_annunEXEC = Bools(true, false),
                    CDU_annunFAIL = Bools(false, false),
                    CDU_annunMSG = Bools(false, false),
                    CDU_annunOFST = Bools(false, false),
                    MAIN_LightsSelector = 7,
                    ELEC_BatSelector = 9,
                    ELEC_annunTRANSFER_BUS_OFF = Bools(false, false),
                    FLTREC_SwNormal = true
                });
                // NGXu paths name a 737 too: the NG3 is detected before the NGX.
                harness.Load(@"C:\SimObjects\Airplanes\PMDG 737-800NGXu\B738.air");

                Assert.Equal(AircraftType.PMDG_737_NG3, harness.Connector.GetAircraftType());
                var left = harness.Last<CDUData>(CallbackName.OnSetStateData_B737_CDU, 0);
                Assert.Equal("NG3", Harness.Row(left, 0));
                Assert.Equal(1, left.LightExecState);
                Assert.Equal(0, left.LightTestState);
                var state = harness.Last<PMDG_NG3_MSFS_DataRef>(CallbackName.OnSetStateData_B737NG3).Data;
                Assert.Equal(2, state.MAIN_LightsSelector);
                Assert.Equal(1, state.ELEC_BatSelector);
                // The file says true and the host gets false, the inversion named in the test.
                Assert.False(state.FLTREC_SwNormal);

                // No Data is set, so the event goes out with 0.
                Assert.Equal(new[] { "TransmitClientEvent #69645 0" },
                    harness.Command(c => c.EnqueuePMDGCommand(new EnumWrapper { Enum = PMDG_NG3_ControlEvents.EVT_CDU_R_L1 })));
            }
        }

        /// <summary>
        /// Three-element arrays for left, right and centre, laid out so each unit's lights differ
        /// (see Assert777XLights). Only the test switch varies between callers.
        /// </summary>
        static PMDG_B777X_Data B777XData(byte testSwitch)
        {
            return new PMDG_B777X_Data
            {
                CDU_annunEXEC = Bools(true, false, false),
                CDU_annunDSPY = Bools(false, true, false),
                CDU_annunFAIL = Bools(false, false, true),
                CDU_annunMSG = Bools(false, true, true),
                CDU_annunOFST = Bools(true, false, true),
                IndLightsTestSw = testSwitch,
                ELEC_Battery_Sw_ON = true
            };
        }

        /// <summary>
        /// From B777XData: EXEC (t,f,f), DSPY (f,t,f), FAIL (f,f,t), MSG (f,t,t), OFST (t,f,t),
        /// read down each unit. B777XData always turns the battery switch on, and every unit is
        /// expected to report alternate power.
        /// </summary>
        static void Assert777XLights(CDUData left, CDUData right, CDUData centre, int testLight)
        {
            Assert.Equal(new[] { 1, 0, 0, 0, 1 }, new[] { left.LightExecState, left.LightDspyState, left.LightFailState, left.LightMsgState, left.LightOfstState });
            Assert.Equal(new[] { 0, 1, 0, 1, 0 }, new[] { right.LightExecState, right.LightDspyState, right.LightFailState, right.LightMsgState, right.LightOfstState });
            Assert.Equal(new[] { 0, 0, 1, 1, 1 }, new[] { centre.LightExecState, centre.LightDspyState, centre.LightFailState, centre.LightMsgState, centre.LightOfstState });
            Assert.All(new[] { left, right, centre }, cdu => Assert.Equal(testLight, cdu.LightTestState));
            Assert.All(new[] { left, right, centre }, cdu => Assert.True(cdu.AlternatePowerSource));
        }

        [Fact]
        public void B777XFromAnAirFileWithUnmappedEventReportedOnce()
        {
            using (var harness = new Harness())
            {
                harness.WriteData("PMDG_777X_CDU_0", B777XScreen("L777"));
                harness.WriteData("PMDG_777X_CDU_1", B777XScreen("R777"));
                harness.WriteData("PMDG_777X_CDU_2", B777XScreen("C777"));
                harness.WriteData("PMDG_777X_Data", B777XData(0));
                harness.Load(@"C:\SimObjects\Airplanes\PMDG 777-200LR\B772LR.air");

                Assert.Equal(AircraftType.PMDG_777X, harness.Connector.GetAircraftType());
                Assert.Equal("Connected to PMDG 777X", harness.Connector.GetStatus().StatusText);
                // The last B777 CDU callback carries all three units as its parameters, in left,
                // right, centre order.
                var cdus = harness.Callbacks(CallbackName.OnSetStateData_B777_CDU).Last().Cast<CDUData>().ToArray();
                Assert.Equal(new[] { "L777", "R777", "C777" }, cdus.Select(cdu => Harness.Row(cdu, 0)));
                // The raw test switch is 0 here, yet every test light is expected on. The MSFS
                // path below writes 1 and expects them off.
                Assert777XLights(cdus[0], cdus[1], cdus[2], 1);
                // The state callback keeps the raw switch value rather than the derived light.
                Assert.Equal(0, harness.Last<PMDG_B777X_MSFS_DataRef>(CallbackName.OnSetStateData_B777X).Data.IndLightsTestSw);

                // The ATC key is left unmapped: the simulator answers with an exception, which
                // the host gets once, however often the connection is pumped.
                Assert.Empty(harness.Command(c => c.EnqueuePMDGCommand(new EnumWrapper { Enum = PMDG_B777X_ControlEvents.PMDG_777X_ATC_COMM })));
                harness.Dispatch();
                harness.Dispatch();
                var reported = harness.Callbacks(CallbackName.LogMessage).Select(p => (string)p[0]).Where(m => m.Contains("SimConnect Exception"));
                // Assert.Single checks that two extra dispatches did not repeat the report; the
                // log line names the PMDG_B777X signal procedure.
                Assert.StartsWith("SimConnect SignalProcFunc_PMDG_B777X SimConnect Exception. Code: 3, ID: 1, Index: 2", Assert.Single(reported));

                Assert.Equal(new[] { "TransmitClientEvent #69670 0" },
                    harness.Command(c => c.EnqueuePMDGCommand(new EnumWrapper { Enum = PMDG_B777X_ControlEvents.EVT_CDU_C_EXEC })));
            }
        }

        [Fact]
        public void B777XFromAnAircraftCfgTakesTheMSFSPath()
        {
            using (var harness = new Harness())
            {
                harness.WriteData("PMDG_777X_CDU_0", B777XScreen("MSFS"));
                // The data file is written in the MSFS layout, converted from the same values with
                // the test switch at 1.
                harness.WriteData("PMDG_777X_Data", PMDG_B777X_MSFS_Data.Convert(B777XData(1)));
                // The path ends in aircraft.cfg under a Community folder, which is expected to
                // select the MSFS 777 type rather than PMDG_777X.
                harness.Load(@"C:\Community\pmdg-aircraft-77w\SimObjects\Airplanes\PMDG 777-300ER\aircraft.cfg");

                Assert.Equal(AircraftType.PMDG_777X_MSFS, harness.Last<AircraftType>(CallbackName.OnSetAircraftTypeData));
                Assert.True(harness.Connector.GetStatus().AircraftSupported);
                var cdus = harness.Callbacks(CallbackName.OnSetStateData_B777_CDU).Last().Cast<CDUData>().ToArray();
                Assert.Equal("MSFS", Harness.Row(cdus[0], 0));
                // Only the first screen file exists, yet all three units show lights, since those
                // come from the data block rather than the screens.
                Assert777XLights(cdus[0], cdus[1], cdus[2], 0);
                Assert.True(harness.Last<PMDG_B777X_MSFS_DataRef>(CallbackName.OnSetStateData_B777X).Data.ELEC_Battery_Sw_ON);

                Assert.Equal(new[] { "TransmitClientEvent #69632 0" },
                    harness.Command(c => c.EnqueuePMDGCommand(new EnumWrapper { Enum = PMDG_B777X_MSFS_ControlEvents.EVT_CDU_L_L1 })));
            }
        }

        [Fact]
        public void B747CurrentScreensLightsAndCommands()
        {
            using (var harness = new Harness())
            {
                // Powered is false but MenuVirtualPower is true, and the unit is expected to count
                // as powered. Only screen 2 is written.
                var screen = new PMDG_B747_CDU_Screen { Cells = new PMDG_B747_CDU_Cell[336], Powered = false, MenuVirtualPower = true, isMonochrome = true };
                // Cell 14 is column 1 of row 0, so Row gives " 7" with a blank for the empty first
                // column.
                screen.Cells[14].Symbol = (byte)'7';
                harness.WriteData("PMDG_747QOTSII_CDU_2", screen);
                harness.WriteData("PMDG_747QOTSII_Data", new PMDG_B747_Data
                {
                    CDU_annunEXEC = Bools(false, false, true),
                    CDU_annunDSPY = Bools(false, false, false),
                    CDU_annunFAIL = Bools(true, false, false),
                    CDU_annunMSG = Bools(false, true, false),
                    CDU_annunOFST = Bools(false, false, false),
                    IndLightsTestSw = true,
                    ELEC_Battery_Sw_ON = false
                });
                harness.Load(@"C:\SimObjects\Airplanes\PMDG 747-400\B744.air");

                Assert.Equal("Connected to PMDG 747 v3", harness.Connector.GetStatus().StatusText);
                var cdus = harness.Callbacks(CallbackName.OnSetStateData_B744_CDU).Last().Cast<CDUData>().ToArray();
                // The current screen: powered by the menu's virtual power, monochrome as given.
                Assert.Equal(" 7", Harness.Row(cdus[2], 0));
                Assert.True(cdus[2].IsPowered);
                Assert.True(cdus[2].IsMonochrome);
                Assert.False(cdus[2].NeedsAlternatePowerSource);
                // Each light array is read down the three units: FAIL on the first, MSG on the
                // second, EXEC on the third.
                Assert.Equal(new[] { 1, 0, 0 }, cdus.Select(cdu => cdu.LightFailState));
                Assert.Equal(new[] { 0, 1, 0 }, cdus.Select(cdu => cdu.LightMsgState));
                Assert.Equal(new[] { 0, 0, 1 }, cdus.Select(cdu => cdu.LightExecState));
                Assert.All(cdus, cdu => Assert.Equal(1, cdu.LightTestState));
                Assert.True(harness.Last<PMDG_B747_DataRef>(CallbackName.OnSetStateData_B744).Data.IndLightsTestSw);

                // COURSE_1_DEC produces no TransmitClientEvent line; the CDU event after it goes
                // out with its Data of 3.
                Assert.Empty(harness.Command(c => c.EnqueuePMDGCommand(new EnumWrapper { Enum = PMDG_B747_ControlEvents.COURSE_1_DEC })));
                Assert.Equal(new[] { "TransmitClientEvent #69657 3" },
                    harness.Command(c => c.EnqueuePMDGCommand(new EnumWrapper { Enum = PMDG_B747_ControlEvents.EVT_CDU_R_EXEC, Data = 3 })));
            }
        }

        [Fact]
        public void B747LegacyScreenIsMonochromeAndNeedsAlternatePower()
        {
            using (var harness = new Harness())
            {
                var legacy = new PMDG_B747_CDU_Screen_Legacy { Cells = new PMDG_B747_CDU_Cell[336], Powered = true };
                legacy.Cells[0].Symbol = (byte)'L';
                var cdu = CDUData.Default;
                // The overload is chosen by its parameter types, CDUData and the legacy screen,
                // and it fills the passed CDUData in place.
                typeof(Connector).GetMethod("SetCDUData", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(CDUData), typeof(PMDG_B747_CDU_Screen_Legacy) }, null)
                    .Invoke(harness.Connector, new object[] { cdu, legacy });

                // The legacy screen sets no monochrome flag, yet the unit is expected to report
                // monochrome and to need alternate power.
                Assert.Equal("L", Harness.Row(cdu, 0));
                Assert.True(cdu.IsPowered);
                Assert.True(cdu.IsMonochrome);
                Assert.True(cdu.NeedsAlternatePowerSource);
            }
        }
    }
}
