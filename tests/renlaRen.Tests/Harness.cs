using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FSConnector;
using FSConnectorEntities;
using FSConnectorEntities.IO;
using Xunit;

// The tests share the fixed pipe names and SIMCONNECT_STANDIN_DIR.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace renlaRen.Tests
{
    /// <summary>
    /// A Connector joined to a CommandServer as the program joins it, the host's side of the pipes
    /// served by the test (which collects the callbacks), and the stand-in simulator's folder.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "renlaRen.Tests." + Guid.NewGuid().ToString("N"));
        public readonly Connector Connector;
        private readonly CommandServer hostServer;
        private readonly CommandServer programServer;
        private readonly List<InvokeCallbackCommand> callbacks = new List<InvokeCallbackCommand>();

        public Harness()
        {
            Directory.CreateDirectory(this.Folder);
            Environment.SetEnvironmentVariable("SIMCONNECT_STANDIN_DIR", this.Folder);
            this.hostServer = new CommandServer(FSConnectorConstants.obdeRexCommandServerName, FSConnectorConstants.renlaRenCommandServerName);
            this.hostServer.CommandReceived += (sender, e) => { lock (this.callbacks) this.callbacks.Add((InvokeCallbackCommand)e.Command); };
            this.programServer = new CommandServer(FSConnectorConstants.renlaRenCommandServerName, FSConnectorConstants.obdeRexCommandServerName);
            this.Connector = new Connector(this.programServer);
        }

        /// <summary>
        /// Connects, subscribes the init connection and dispatches once with the given aircraft
        /// loaded: the aircraft is detected and its first data delivered.
        /// </summary>
        public void Load(string aircraftPath)
        {
            this.WriteText("AircraftLoaded", aircraftPath);
            bool encounteredCOMException;
            Assert.True(this.Connector.TryConnect(new List<string>(), out encounteredCOMException));
            this.Connector.SimConnectInit();
            this.Dispatch();
        }

        public void Dispatch()
        {
            bool encounteredCOMException;
            Assert.True(this.Connector.ReceiveDispatch(out encounteredCOMException));
        }

        /// <summary>
        /// Enqueues through the given call, then processes the queue as the host does.
        /// </summary>
        public string[] Command(Action<Connector> enqueue)
        {
            int before = this.Sent.Length;
            enqueue(this.Connector);
            while (this.Connector.CanProcessCommandQueue())
                this.Connector.ProcessSingleCommand();
            return this.Sent.Skip(before).ToArray();
        }

        public void WriteText(string name, string text)
        {
            File.WriteAllText(Path.Combine(this.Folder, name), text);
        }

        /// <summary>
        /// A client data area's file: the blocks' marshalled bytes, back to back.
        /// </summary>
        public void WriteData(string name, params object[] blocks)
        {
            File.WriteAllBytes(Path.Combine(this.Folder, name), blocks.SelectMany(Bytes).ToArray());
        }

        public static byte[] Bytes(object block)
        {
            var bytes = new byte[Marshal.SizeOf(block)];
            IntPtr buffer = Marshal.AllocHGlobal(bytes.Length);
            Marshal.StructureToPtr(block, buffer, false);
            Marshal.Copy(buffer, bytes, 0, bytes.Length);
            Marshal.FreeHGlobal(buffer);
            return bytes;
        }

        public string[] Sent
        {
            get
            {
                string path = Path.Combine(this.Folder, "Sent.log");
                return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            }
        }

        public List<object[]> Callbacks(CallbackName name)
        {
            lock (this.callbacks)
                return this.callbacks.Where(c => c.Name == name).Select(c => c.Parameters).ToList();
        }

        /// <summary>
        /// A parameter of the last callback of that name.
        /// </summary>
        public T Last<T>(CallbackName name, int parameter = 0)
        {
            return (T)this.Callbacks(name).Last()[parameter];
        }

        /// <summary>
        /// The text of a CDU row, blanks for empty cells; cells are column-major.
        /// </summary>
        public static string Row(CDUData cdu, int row)
        {
            return new string(Enumerable.Range(0, cdu.ColumnCount).Select(column => cdu.Cells[column * cdu.RowCount + row].Symbol).Select(symbol => symbol == 0 ? ' ' : (char)symbol).ToArray()).TrimEnd();
        }

        public void Dispose()
        {
            this.programServer.Dispose();
            this.hostServer.Dispose();
            Environment.SetEnvironmentVariable("SIMCONNECT_STANDIN_DIR", null);
            if (Directory.Exists(this.Folder))
                Directory.Delete(this.Folder, true);
        }
    }
}
