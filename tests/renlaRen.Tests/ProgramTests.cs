using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using FSConnectorEntities;
using FSConnectorEntities.IO;
using Xunit;

namespace renlaRen.Tests
{
    /// <summary>
    /// The built renlaRen.exe, started as the host starts it and driven through the command server.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// The host is named as the program's fallback looks for it, when the id it sent is gone.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ProgramServesTheHostAndStopsWhenTheHostExits(bool hostIdIsGone)
        {
            string folder = Path.Combine(Path.GetTempPath(), "renlaRen.Tests." + Guid.NewGuid().ToString("N"));
            string simulator = Path.Combine(folder, "simulator");
            Directory.CreateDirectory(simulator);
            string built = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in new[] { "renlaRen.exe", "FSConnectorEntities.dll", "Microsoft.FlightSimulator.SimConnect.dll" })
                File.Copy(Path.Combine(built, file), Path.Combine(folder, file));

            File.Copy("/bin/sleep", Path.Combine(folder, "obdeRex"));

            var callbacks = new List<InvokeCallbackCommand>();
            using (Process gone = Process.Start("true"))
            using (Process host = Process.Start(Path.Combine(folder, "obdeRex"), "60"))
            using (var server = new CommandServer(FSConnectorConstants.obdeRexCommandServerName, FSConnectorConstants.renlaRenCommandServerName))
            {
                server.CommandReceived += (sender, e) => { lock (callbacks) callbacks.Add((InvokeCallbackCommand)e.Command); };
                var start = new ProcessStartInfo("mono", Path.Combine(folder, "renlaRen.exe")) { UseShellExecute = false };
                start.EnvironmentVariables["SIMCONNECT_STANDIN_DIR"] = simulator;
                using (Process program = Process.Start(start))
                {
                    try
                    {
                        var initialization = (InitializationResponse)WaitForAnswer(server, new InvokeMethodCommand(MethodName.InitializeConnector, hostIdIsGone && gone.WaitForExit(10000) ? gone.Id : host.Id));
                        Assert.True(initialization.Succeeded);
                        Assert.False(initialization.SimConnectDLLIsMissing);

                        Assert.True(((SucceededResponse)server.SendCommand(new InvokeMethodCommand(MethodName.TestCallback))).Succeeded);
                        Assert.Equal("Test Callback Message", callbacks.Single(c => c.Name == CallbackName.LogMessage).Parameters[0]);

                        // A missing argument comes back as the program's error; it goes on serving.
                        Assert.Throws<IndexOutOfRangeException>(() => server.SendCommand(new InvokeMethodCommand(MethodName.EnqueueWaitCommand)));
                        var connection = (TryConnectResponse)server.SendCommand(new InvokeMethodCommand(MethodName.TryConnect));
                        Assert.True(connection.Succeeded);
                        Assert.Contains("After SimConnect Constructor!", connection.MessageLog);

                        // The watchdog looks for the host on a pool thread; the host ends once it is watched.
                        var watching = Stopwatch.StartNew();
                        while (!File.ReadAllText(Path.Combine(folder, "FSConnectorLog.log")).Contains("WatchDog looking for process") && watching.Elapsed.TotalSeconds < 30)
                            Thread.Sleep(100);
                        host.Kill();
                        // Under load Mono may hold the ended process up to a minute, while an idle
                        // thread-pool worker that missed the shutdown waits out its idle timeout.
                        Assert.True(program.WaitForExit(90000));
                    }
                    finally
                    {
                        if (!program.HasExited)
                            program.Kill();
                        if (!host.HasExited)
                            host.Kill();
                    }
                }
            }

            string log = File.ReadAllText(Path.Combine(folder, "FSConnectorLog.log"));
            Assert.InRange(log.IndexOf("WatchDog detected process has closed!"), 0, log.IndexOf("FSConnector End"));
            Directory.Delete(folder, true);
        }

        static BaseResponse WaitForAnswer(CommandServer server, BaseCommand command)
        {
            var waiting = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    return server.SendCommand(command);
                }
                catch (TimeoutException) when (waiting.Elapsed.TotalSeconds < 30)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
