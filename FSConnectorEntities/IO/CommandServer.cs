using System;
using System.IO.Pipes;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace FSConnectorEntities.IO
{
    /// <summary>
    /// Serves commands on one named pipe and sends its own commands to another. Each command takes
    /// one connection: the command goes one way, the response (or the handler's exception) the
    /// other.
    /// </summary>
    public class CommandServer : IDisposable
    {
        private const int ConnectTimeout = 2000;

        private readonly string serverName;
        private readonly string remoteName;
        private readonly Thread serverThread;
        private volatile bool disposed = false;

        public event EventHandler<BaseCommandEventArgs> CommandReceived;

        public CommandServer(string serverName, string remoteName)
        {
            this.serverName = serverName;
            this.remoteName = remoteName;
            this.serverThread = new Thread(this.Serve) { IsBackground = true, Name = "CommandServer " + serverName };
            this.serverThread.Start();
        }

        /// <summary>
        /// Sends the command to the remote server and returns its response; throws where nothing
        /// serves the remote name, and rethrows the exception that the remote handler threw.
        /// </summary>
        public BaseResponse SendCommand(BaseCommand command)
        {
            using (var pipe = new NamedPipeClientStream(".", this.remoteName, PipeDirection.InOut))
            {
                pipe.Connect(ConnectTimeout);
                var formatter = new BinaryFormatter();
                formatter.Serialize(pipe, command);
                pipe.Flush();

                object answer = formatter.Deserialize(pipe);
                if (answer is Exception exception)
                    throw exception;
                return (BaseResponse)answer;
            }
        }

        private void Serve()
        {
            var formatter = new BinaryFormatter();
            NamedPipeServerStream pipe = this.NewPipe();
            while (!this.disposed)
            {
                NamedPipeServerStream connected = pipe;
                try
                {
                    connected.WaitForConnection();
                    // The next instance keeps the name served while this one answers: a caller
                    // that connects meanwhile waits for it instead of being reset.
                    pipe = this.NewPipe();
                    if (this.disposed)
                        break;

                    object answer;
                    try
                    {
                        var args = new BaseCommandEventArgs((BaseCommand)formatter.Deserialize(connected));
                        this.CommandReceived?.Invoke(this, args);
                        answer = args.Response ?? new StandardResponse();
                    }
                    catch (Exception ex)
                    {
                        answer = ex;
                    }
                    formatter.Serialize(connected, answer);
                    connected.Flush();
                }
                catch (Exception)
                {
                    // A caller that went away before its answer costs only its own connection.
                }
                finally
                {
                    connected.Dispose();
                    if (pipe == connected)
                        pipe = this.NewPipe();
                }
            }
            pipe.Dispose();
        }

        private NamedPipeServerStream NewPipe()
        {
            return new NamedPipeServerStream(this.serverName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
        }

        public void Dispose()
        {
            if (this.disposed)
                return;
            this.disposed = true;

            // Wakes the server thread, which waits for a connection.
            try
            {
                using (var pipe = new NamedPipeClientStream(".", this.serverName, PipeDirection.InOut))
                    pipe.Connect(ConnectTimeout);
            }
            catch (Exception) { }
            this.serverThread.Join(ConnectTimeout);
        }
    }
}
