/*
 * Drives a Connector joined to the command servers through Harness. Each test writes files into
 * the harness folder that set what the simulator reports (aircraft path, SimVars, Pause, axis
 * values), then connects or dispatches. It then checks the callbacks the host collected, the
 * Connector's getters and the lines appended to Sent.log. Deleting the folder is how a test makes
 * the simulator unreachable.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FSConnectorEntities;
using FSConnectorEntities.FlightControls;
using Xunit;

namespace renlaRen.Tests
{
    /// <summary>
    /// Connecting, aircraft detection, the simulator's state and the error paths, through the
    /// Connector and the stand-in simulator.
    /// </summary>
    public class ConnectionTests
    {
        [Fact]
        public void TryConnectSucceedsOnlyWhileTheSimulatorRuns()
        {
            // No AircraftLoaded file is written here, so the connection succeeds without any
            // aircraft having been reported.
            using (var harness = new Harness())
            {
                bool encounteredCOMException;
                Assert.True(harness.Connector.TryConnect(new List<string>(), out encounteredCOMException));
                Assert.False(encounteredCOMException);
                // Before a dispatch delivers an aircraft, the type is Invalid, not None; None only
                // comes from a dispatch that matched nothing.
                Assert.Equal(AircraftType.Invalid, harness.Connector.GetAircraftType());
                Assert.Equal("Connected to FSX/P3D", harness.Connector.GetStatus().StatusText);

                // The non-recursive Delete expects the folder to still be empty. With the folder
                // gone, TryConnect fails and reports the failure as a COM exception instead of
                // throwing.
                Directory.Delete(harness.Folder);
                Assert.False(harness.Connector.TryConnect(new List<string>(), out encounteredCOMException));
                Assert.True(encounteredCOMException);
                Assert.False(harness.Connector.GetStatus().Connected);
                // ShowText reports false rather than throwing when there is no connection.
                Assert.False(harness.Connector.ShowText("no simulator", 1));
            }
        }

        /// <summary>
        /// The rows are .air paths relative to the harness folder, the Aircraft.cfg text to write
        /// beside them (null writes no file), and the expected type and status. The empty cfg keeps
        /// the plain 787; "title=QW789 HiRes" picks the HiRes variant. The Cessna matches nothing,
        /// so it is None with the generic status text.
        /// </summary>
        [Theory]
        [InlineData(@"QualityWings 787\QW788.air", "", AircraftType.QualityWings_787, "Connected to QualityWings 787")]
        [InlineData(@"QualityWings 787\QW789.air", "title=QW789 HiRes", AircraftType.QualityWings_787_HiRes, "Connected to QualityWings 787 (HD)")]
        [InlineData(@"Aerosoft A320-A321 Professional\A321.air", null, AircraftType.Aerosoft_A320, "Connected to Aerosoft A318-A321 Pro")]
        [InlineData(@"Aerosoft A330 Professional\A330.air", null, AircraftType.Aerosoft_A330, "Connected to Aerosoft A330 Pro")]
        [InlineData(@"mjc8q400\Dash8Q400.air", null, AircraftType.Majestic_Q400, "Connected to Majestic MJC Q400")]
        [InlineData(@"FSLabs A320\A320.air", null, AircraftType.FSLabs_A32X, "Connected to FlightSimLabs A319-A321")]
        [InlineData(@"iFly 737-MAX8\B38M.air", null, AircraftType.iFly_B737MAX, "Connected to iFly 737-MAX")]
        [InlineData(@"Cessna 172\c172.air", null, AircraftType.None, "Connected to FSX/P3D")]
        public void AircraftWithoutDataPumpAreDetected(string path, string aircraftCfg, AircraftType expected, string statusText)
        {
            using (var harness = new Harness())
            {
                // The QualityWings 787 is HiRes when the Aircraft.cfg beside its .air file says so.
                string fullPath = Path.Combine(harness.Folder, path.Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                if (aircraftCfg != null)
                    File.WriteAllText(Path.Combine(Path.GetDirectoryName(fullPath), "Aircraft.cfg"), aircraftCfg);
                // Load writes the path, connects, runs SimConnectInit and dispatches once, which
                // is when detection happens.
                harness.Load(fullPath);

                Assert.Equal(expected, harness.Connector.GetAircraftType());
                ConnectionStatus status = harness.Connector.GetStatus();
                Assert.Equal(statusText, status.StatusText);
                // Only None counts as unsupported, so the Cessna row expects AircraftSupported
                // false and every other row true.
                Assert.Equal(expected != AircraftType.None, status.AircraftSupported);
                // The host is told both the detected type and the exact path that was loaded.
                Assert.Contains(harness.Callbacks(CallbackName.OnSetAircraftTypeData), p => (AircraftType)p[0] == expected && (string)p[1] == fullPath);
            }
        }

        [Fact]
        public void SimulatorStateReachesTheHost()
        {
            using (var harness = new Harness())
            {
                // SimVars is key=value per line. No heading is given, so Heading is expected to
                // come back as 0.
                harness.WriteText("SimVars", "PLANE LATITUDE=47.5\nPLANE LONGITUDE=8.25\nPLANE ALTITUDE=3500\nAILERON POSITION=0.25\nELEVATOR POSITION=-0.5\nELEVATOR TRIM POSITION=0.125\n");
                harness.WriteText("Pause", "1");
                // The axis files hold raw integers, and the yoke position comes back as those same
                // numbers, -1200 and 300, not scaled.
                harness.WriteText("AXIS_AILERONS_SET", "-1200");
                harness.WriteText("AXIS_ELEVATOR_SET", "300");
                harness.Load("");

                // SimConnectInit leaves each yoke axis to the simulator.
                Assert.Equal(new[] { "Aileron", "Elevator", "Rudder" }.Select(group => "SetNotificationGroupPriority " + group + " 2000000000"), harness.Sent);
                var aircraft = harness.Last<FSAircraftData>(CallbackName.OnReceiveData);
                Assert.Equal(new[] { 47.5, 8.25, 3500, 0 }, new[] { aircraft.Latitude, aircraft.Longitude, aircraft.Altitude, aircraft.Heading });
                Assert.True(harness.Last<bool>(CallbackName.OnPauseChanged));
                Assert.Equal(new FlightControlYokePosition { AileronPosition = -1200, ElevatorPosition = 300 }, harness.Connector.GetCurrentFlightControlYokePosition());
                Assert.Equal(new FlightControlSurfacePosition { AileronPosition = 0.25, ElevatorPosition = -0.5, ElevatorTrimPosition = 0.125 }, harness.Connector.GetCurrentFlightControlSurfacePosition());

                harness.WriteText("Pause", "0");
                harness.Dispatch();
                Assert.False(harness.Last<bool>(CallbackName.OnPauseChanged));

                // The float duration appears as 2.5 in the logged text command, after the
                // PRINT_RED colour.
                Assert.True(harness.Connector.ShowText("Hello from renlaRen", 2.5f));
                Assert.Equal("Text PRINT_RED 2.5 Hello from renlaRen", harness.Sent.Last());
            }
        }

        [Fact]
        public void ForcedAxesAreMaskedOnlyWhenTheModeFlips()
        {
            using (var harness = new Harness())
            {
                harness.Load("");
                var yoke = new FlightControlYokePosition();
                var surfaces = new FlightControlSurfacePosition { AileronPosition = 0.5, ElevatorPosition = -0.25, ElevatorTrimPosition = 0.125 };
                var written = "SetDataOnSimObject AILERON POSITION=0.5 ELEVATOR POSITION=-0.25 ELEVATOR TRIM POSITION=0.125";
                // Only lines written after Load count, so the init-time priority lines are
                // skipped.
                int before = harness.Sent.Length;

                // Forcing the aileron first lowers the Aileron group priority to 10000000 and then
                // writes the surfaces. Adding the elevator changes only the Elevator priority,
                // because the aileron was already forced. Off restores both to 2000000000 and
                // writes no surfaces.
                harness.Connector.SetTargetFlightControlPositions(yoke, surfaces, FlightControlOverrideModes.ForceAileronOverride);
                harness.Connector.SetTargetFlightControlPositions(yoke, surfaces, FlightControlOverrideModes.ForceAileronOverride | FlightControlOverrideModes.ForceElevatorOverride);
                harness.Connector.SetTargetFlightControlPositions(yoke, surfaces, FlightControlOverrideModes.Off);
                Assert.Equal(new[]
                {
                    "SetNotificationGroupPriority Aileron 10000000", written,
                    "SetNotificationGroupPriority Elevator 10000000", written,
                    "SetNotificationGroupPriority Aileron 2000000000", "SetNotificationGroupPriority Elevator 2000000000"
                }, harness.Sent.Skip(before));

                // The written surfaces come back as the simulator's.
                harness.Dispatch();
                // A dispatch after the write reads the surfaces back, and they equal what was
                // written.
                Assert.Equal(surfaces, harness.Connector.GetCurrentFlightControlSurfacePosition());
            }
        }

        [Fact]
        public void SimulatorQuittingResetsTheConnection()
        {
            using (var harness = new Harness())
            {
                // The full Windows-style path is matched as given; the MD-11 is detected from it
                // with no extra files.
                harness.Load(@"C:\SimObjects\Airplanes\TFDi_Design_MD-11\MD11.air");
                Assert.Equal(AircraftType.TFDi_MD11, harness.Connector.GetAircraftType());
                // The count is taken after Load, so the assertion below sees exactly one reset
                // caused by the simulator going away.
                int resets = harness.Callbacks(CallbackName.OnResetData).Count;

                Directory.Delete(harness.Folder, true);
                bool encounteredCOMException;
                // A dispatch against the deleted folder fails with a COM exception. The Connector
                // then sets the type back to None, sends one OnResetData and counts as
                // disconnected.
                Assert.False(harness.Connector.ReceiveDispatch(out encounteredCOMException));
                Assert.True(encounteredCOMException);
                Assert.Equal(AircraftType.None, harness.Connector.GetAircraftType());
                Assert.Equal(resets + 1, harness.Callbacks(CallbackName.OnResetData).Count);
                Assert.False(harness.Connector.GetStatus().Connected);
                // A command can still be enqueued, but the queue is not processable while
                // disconnected.
                harness.Connector.EnqueueWaitCommand(0);
                Assert.False(harness.Connector.CanProcessCommandQueue());
            }
        }
    }
}
