// Stand-in for the flight simulator's SimConnect library (Microsoft.FlightSimulator.SimConnect).
// The simulator is a host program and is not rebuilt: this library plays it from the folder named
// by the environment variable SIMCONNECT_STANDIN_DIR, so that a run or a test feeds it with files
// and reads what the connector sent (see README.md, "The stand-in simulator"). Only the members
// that the connector calls exist; ids are compared by their numbers, as the simulator does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Microsoft.FlightSimulator.SimConnect
{
    public delegate void SignalProcDelegate(SIMCONNECT_RECV pData, uint cbData);

    public enum SIMCONNECT_RECV_ID
    {
        EXCEPTION = 1,
        SIMCONNECT_RECV_ID_EXCEPTION = 1,
        EVENT = 4,
        SIMOBJECT_DATA = 8,
        SYSTEM_STATE = 15,
        CLIENT_DATA = 16,
        SIMCONNECT_RECV_ID_CLIENT_DATA = 16
    }

    public enum SIMCONNECT_CLIENT_DATA_PERIOD { ONCE, VISUAL_FRAME, ON_SET }
    public enum SIMCONNECT_CLIENT_DATA_REQUEST_FLAG { DEFAULT, CHANGED }
    public enum SIMCONNECT_CLIENT_DATA_SET_FLAG { DEFAULT }
    public enum SIMCONNECT_EVENT_FLAG { GROUPID_IS_PRIORITY }
    public enum SIMCONNECT_TEXT_TYPE { PRINT_RED }
    public enum SIMCONNECT_DATATYPE { FLOAT64 }
    public enum SIMCONNECT_PERIOD { SIM_FRAME }
    public enum SIMCONNECT_DATA_REQUEST_FLAG { CHANGED }
    public enum SIMCONNECT_DATA_SET_FLAG { DEFAULT }

    public class SIMCONNECT_RECV
    {
        public uint dwID;
    }

    public class SIMCONNECT_RECV_EXCEPTION : SIMCONNECT_RECV
    {
        public uint dwException;
        public uint dwSendID;
        public uint dwIndex;
    }

    public class SIMCONNECT_RECV_SIMOBJECT_DATA : SIMCONNECT_RECV
    {
        public uint dwRequestID;
        public object[] dwData;
    }

    public class SIMCONNECT_RECV_CLIENT_DATA : SIMCONNECT_RECV_SIMOBJECT_DATA
    {
    }

    public class SIMCONNECT_RECV_EVENT : SIMCONNECT_RECV
    {
        public uint uEventID;
        public uint dwData;
    }

    public class SIMCONNECT_RECV_SYSTEM_STATE : SIMCONNECT_RECV
    {
        public uint dwRequestID;
        public string szString;
    }

    public class SimConnect : IDisposable
    {
        public const uint SIMCONNECT_OBJECT_ID_USER = 0;
        public const uint SIMCONNECT_GROUP_PRIORITY_HIGHEST_MASKABLE = 10000000;
        public const uint SIMCONNECT_GROUP_PRIORITY_DEFAULT = 2000000000;
        /// <summary>
        /// Given as the size of a client data definition: the definition holds one 64-bit integer.
        /// </summary>
        public const uint SIMCONNECT_CLIENTDATATYPE_INT64 = uint.MaxValue;

        private const uint ExceptionUnrecognizedId = 3;

        private class Request
        {
            public uint RequestId;
            public uint DefineId;
            /// <summary>The client data area; null for simulation variables.</summary>
            public string Area;
            public bool Once;
            public byte[] Last;
        }

        private readonly string folder;
        private readonly Dictionary<uint, string> clientDataNames = new Dictionary<uint, string>();
        private readonly Dictionary<uint, uint[]> clientDefinitions = new Dictionary<uint, uint[]>();
        private readonly Dictionary<uint, Type> clientStructs = new Dictionary<uint, Type>();
        private readonly Dictionary<uint, List<string>> dataDefinitions = new Dictionary<uint, List<string>>();
        private readonly Dictionary<uint, Type> dataStructs = new Dictionary<uint, Type>();
        private readonly Dictionary<uint, string> clientEvents = new Dictionary<uint, string>();
        private readonly Dictionary<uint, string> watchedEvents = new Dictionary<uint, string>();
        private readonly Dictionary<uint, string> lastEventValues = new Dictionary<uint, string>();
        private readonly List<Request> requests = new List<Request>();
        private readonly Queue<SIMCONNECT_RECV> pending = new Queue<SIMCONNECT_RECV>();
        private uint sendId = 0;

        /// <summary>
        /// Throws COMException where no simulator runs: SIMCONNECT_STANDIN_DIR unset or its folder
        /// missing.
        /// </summary>
        public SimConnect(string name, IntPtr hWnd, uint userEventWin32, WaitHandle eventHandle, uint configIndex)
        {
            // This stub ignores name, hWnd, userEventWin32, eventHandle and configIndex and
            // connects to nothing, whereas the SimConnect library opens a connection to the
            // running simulator with them.
            this.folder = Environment.GetEnvironmentVariable("SIMCONNECT_STANDIN_DIR");
            if (string.IsNullOrEmpty(this.folder))
                throw new COMException("SIMCONNECT_STANDIN_DIR is not set: no simulator is running", unchecked((int)0x80004005));
            this.CheckRunning();
        }

        /// <summary>
        /// The body is empty here, whereas the library's Dispose closes the connection to the
        /// simulator.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Delivers the queued answers, the changed events and the due data, in that order.
        /// </summary>
        public void ReceiveDispatch(SignalProcDelegate dispatch)
        {
            this.CheckRunning();

            foreach (var watched in this.watchedEvents)
            {
                string text = this.ReadText(watched.Value);
                string last;
                if (text == null || (this.lastEventValues.TryGetValue(watched.Key, out last) && last == text))
                    continue;
                this.lastEventValues[watched.Key] = text;
                this.pending.Enqueue(new SIMCONNECT_RECV_EVENT { dwID = (uint)SIMCONNECT_RECV_ID.EVENT, uEventID = watched.Key, dwData = unchecked((uint)long.Parse(text, CultureInfo.InvariantCulture)) });
            }

            foreach (var request in this.requests)
            {
                byte[] bytes = request.Area != null ? this.ReadClientData(request) : this.ReadSimVars(request.DefineId);
                if (bytes == null || (request.Last != null && (request.Once || request.Last.SequenceEqual(bytes))))
                    continue;
                request.Last = bytes;

                if (request.Area == null)
                {
                    this.pending.Enqueue(new SIMCONNECT_RECV_SIMOBJECT_DATA { dwID = (uint)SIMCONNECT_RECV_ID.SIMOBJECT_DATA, dwRequestID = request.RequestId, dwData = new[] { FromBytes(bytes, this.dataStructs[request.DefineId]) } });
                }
                else
                {
                    object value = this.clientDefinitions[request.DefineId][1] == SIMCONNECT_CLIENTDATATYPE_INT64 ? BitConverter.ToInt64(bytes, 0) : FromBytes(bytes, this.clientStructs[request.DefineId]);
                    this.pending.Enqueue(new SIMCONNECT_RECV_CLIENT_DATA { dwID = (uint)SIMCONNECT_RECV_ID.CLIENT_DATA, dwRequestID = request.RequestId, dwData = new[] { value } });
                }
            }

            while (this.pending.Count > 0)
                dispatch(this.pending.Dequeue(), 0);
        }

        #region Client data

        public void MapClientDataNameToID(string clientDataName, Enum clientDataId)
        {
            this.clientDataNames[Id(clientDataId)] = clientDataName;
        }

        public void AddToClientDataDefinition(Enum defineId, uint offset, uint sizeOrType, float epsilon, uint datumId)
        {
            // Each call replaces the definition's single offset and size here, where the library
            // appends another datum to the definition; epsilon and datumId are ignored, so no
            // change is held back as smaller than epsilon.
            this.clientDefinitions[Id(defineId)] = new[] { offset, sizeOrType };
        }

        public void RegisterStruct<RECV, T>(Enum defineId)
        {
            this.clientStructs[Id(defineId)] = typeof(T);
        }

        public void RequestClientData(Enum clientDataId, Enum requestId, Enum defineId, SIMCONNECT_CLIENT_DATA_PERIOD period, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG flags, uint origin, uint interval, uint limit)
        {
            // flags, origin, interval and limit are ignored: ONCE gives one answer and any other
            // period an answer at each dispatch that finds changed bytes, where the library sends
            // every period unless CHANGED is set.
            this.sendId++;
            if (this.IsKnown(this.clientDataNames, clientDataId, 1) && this.IsKnown(this.clientDefinitions, defineId, 3))
                this.requests.Add(new Request { RequestId = Id(requestId), DefineId = Id(defineId), Area = this.clientDataNames[Id(clientDataId)], Once = period == SIMCONNECT_CLIENT_DATA_PERIOD.ONCE });
        }

        /// <summary>
        /// Writes the value into the area's file at the definition's offset.
        /// </summary>
        public void SetClientData(Enum clientDataId, Enum defineId, SIMCONNECT_CLIENT_DATA_SET_FLAG flags, uint reserved, object data)
        {
            this.sendId++;
            if (!this.IsKnown(this.clientDataNames, clientDataId, 1) || !this.IsKnown(this.clientDefinitions, defineId, 2))
                return;
            string area = this.clientDataNames[Id(clientDataId)];
            uint[] definition = this.clientDefinitions[Id(defineId)];
            byte[] bytes = definition[1] == SIMCONNECT_CLIENTDATATYPE_INT64 ? BitConverter.GetBytes(Convert.ToUInt64(data)) : ToBytes(data);

            byte[] content = this.ReadBytes(area) ?? new byte[0];
            if (content.Length < definition[0] + bytes.Length)
                Array.Resize(ref content, (int)definition[0] + bytes.Length);
            bytes.CopyTo(content, definition[0]);
            File.WriteAllBytes(this.PathOf(area), content);
            this.Send("SetClientData " + area + " " + BitConverter.ToString(bytes).Replace("-", ""));
        }

        private byte[] ReadClientData(Request request)
        {
            byte[] content = this.ReadBytes(request.Area);
            if (content == null)
                return null;
            uint[] definition = this.clientDefinitions[request.DefineId];
            var bytes = new byte[definition[1] == SIMCONNECT_CLIENTDATATYPE_INT64 ? 8 : definition[1]];
            long available = Math.Min(bytes.Length, content.Length - (long)definition[0]);
            if (available > 0)
                Array.Copy(content, definition[0], bytes, 0, available);
            return bytes;
        }

        #endregion

        #region Events

        public void MapClientEventToSimEvent(Enum eventId, string eventName)
        {
            this.clientEvents[Id(eventId)] = eventName;
        }

        public void TransmitClientEvent(uint objectId, Enum eventId, uint data, Enum groupId, SIMCONNECT_EVENT_FLAG flags)
        {
            // objectId, groupId and flags are ignored and nothing reaches a simulator; the event
            // name and data are only appended to Sent.log.
            this.sendId++;
            if (this.IsKnown(this.clientEvents, eventId, 2))
                this.Send("TransmitClientEvent " + this.clientEvents[Id(eventId)] + " " + data);
        }

        public void SubscribeToSystemEvent(Enum eventId, string systemEventName)
        {
            // The library reports a system event when it happens in the simulator; here the id is
            // reported whenever the trimmed text of the file named after the event differs from
            // the last one read.
            this.watchedEvents[Id(eventId)] = systemEventName;
        }

        public void AddClientEventToNotificationGroup(Enum groupId, Enum eventId, bool maskable)
        {
            this.sendId++;
            if (this.IsKnown(this.clientEvents, eventId, 2))
                this.watchedEvents[Id(eventId)] = this.clientEvents[Id(eventId)];
        }

        public void SetNotificationGroupPriority(Enum groupId, uint priority)
        {
            this.Send("SetNotificationGroupPriority " + groupId + " " + priority);
        }

        #endregion

        #region Simulation variables

        public void AddToDataDefinition(Enum defineId, string name, string units, SIMCONNECT_DATATYPE type, float epsilon, uint datumId)
        {
            // units, type, epsilon and datumId are ignored; every datum is read and written as an
            // 8-byte double, as with FLOAT64.
            List<string> names;
            if (!this.dataDefinitions.TryGetValue(Id(defineId), out names))
                this.dataDefinitions[Id(defineId)] = names = new List<string>();
            names.Add(name);
        }

        public void RegisterDataDefineStruct<T>(Enum defineId)
        {
            this.dataStructs[Id(defineId)] = typeof(T);
        }

        public void RequestDataOnSimObject(Enum requestId, Enum defineId, uint objectId, SIMCONNECT_PERIOD period, SIMCONNECT_DATA_REQUEST_FLAG flags, uint origin, uint interval, uint limit)
        {
            // objectId, period, flags, origin, interval and limit are ignored: data is sent at
            // each dispatch where its bytes changed, as with CHANGED, rather than per simulation
            // frame.
            this.sendId++;
            if (this.IsKnown(this.dataDefinitions, defineId, 2))
                this.requests.Add(new Request { RequestId = Id(requestId), DefineId = Id(defineId) });
        }

        /// <summary>
        /// Writes the struct's values, in the definition's order, into the file SimVars.
        /// </summary>
        public void SetDataOnSimObject(Enum defineId, uint objectId, SIMCONNECT_DATA_SET_FLAG flags, object data)
        {
            this.sendId++;
            if (!this.IsKnown(this.dataDefinitions, defineId, 1))
                return;
            List<string> names = this.dataDefinitions[Id(defineId)];
            byte[] bytes = ToBytes(data);
            Dictionary<string, string> simVars = this.ReadSimVarFile() ?? new Dictionary<string, string>();
            var written = new List<string>();
            for (int i = 0; i < names.Count; i++)
            {
                simVars[names[i]] = BitConverter.ToDouble(bytes, i * 8).ToString("R", CultureInfo.InvariantCulture);
                written.Add(names[i] + "=" + simVars[names[i]]);
            }
            File.WriteAllLines(this.PathOf("SimVars"), simVars.Select(v => v.Key + "=" + v.Value));
            this.Send("SetDataOnSimObject " + string.Join(" ", written));
        }

        private byte[] ReadSimVars(uint defineId)
        {
            Dictionary<string, string> simVars = this.ReadSimVarFile();
            if (simVars == null)
                return null;
            string value;
            return this.dataDefinitions[defineId]
                .SelectMany(name => BitConverter.GetBytes(simVars.TryGetValue(name, out value) ? double.Parse(value, CultureInfo.InvariantCulture) : 0.0))
                .ToArray();
        }

        private Dictionary<string, string> ReadSimVarFile()
        {
            string text = this.ReadText("SimVars");
            return text?.Split('\n').Where(line => line.Contains("="))
                .ToDictionary(line => line.Substring(0, line.IndexOf('=')).Trim(), line => line.Substring(line.IndexOf('=') + 1).Trim());
        }

        #endregion

        public void RequestSystemState(Enum requestId, string state)
        {
            // The library answers with the simulator's state; here the answer is the trimmed text
            // of the file named after the state, or an empty string when that file is missing.
            this.pending.Enqueue(new SIMCONNECT_RECV_SYSTEM_STATE { dwID = (uint)SIMCONNECT_RECV_ID.SYSTEM_STATE, dwRequestID = Id(requestId), szString = this.ReadText(state) ?? "" });
        }

        public void Text(SIMCONNECT_TEXT_TYPE type, float seconds, Enum eventId, object text)
        {
            // The library shows the text in the simulator for the given seconds; this stub only
            // appends a line to Sent.log.
            this.Send("Text " + type + " " + seconds.ToString(CultureInfo.InvariantCulture) + " " + text);
        }

        private static uint Id(Enum id)
        {
            return unchecked((uint)Convert.ToInt64(id));
        }

        /// <summary>
        /// An id that was never mapped or defined is answered with an exception (unrecognized id)
        /// at the next dispatch, with the number of the call and the argument's position.
        /// </summary>
        private bool IsKnown<T>(Dictionary<uint, T> known, Enum id, uint index)
        {
            if (known.ContainsKey(Id(id)))
                return true;
            this.pending.Enqueue(new SIMCONNECT_RECV_EXCEPTION { dwID = (uint)SIMCONNECT_RECV_ID.EXCEPTION, dwException = ExceptionUnrecognizedId, dwSendID = this.sendId, dwIndex = index });
            return false;
        }

        private void CheckRunning()
        {
            if (!Directory.Exists(this.folder))
                throw new COMException("The simulator is not running: " + this.folder, unchecked((int)0x80004005));
        }

        private string PathOf(string name)
        {
            return Path.Combine(this.folder, name);
        }

        private byte[] ReadBytes(string name)
        {
            return File.Exists(this.PathOf(name)) ? File.ReadAllBytes(this.PathOf(name)) : null;
        }

        private string ReadText(string name)
        {
            return File.Exists(this.PathOf(name)) ? File.ReadAllText(this.PathOf(name)).Trim() : null;
        }

        private void Send(string line)
        {
            File.AppendAllText(this.PathOf("Sent.log"), line + "\n");
        }

        private static byte[] ToBytes(object value)
        {
            var bytes = new byte[Marshal.SizeOf(value)];
            IntPtr buffer = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                Marshal.StructureToPtr(value, buffer, false);
                Marshal.Copy(buffer, bytes, 0, bytes.Length);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return bytes;
        }

        private static object FromBytes(byte[] bytes, Type type)
        {
            var buffer = new byte[Math.Max(bytes.Length, Marshal.SizeOf(type))];
            bytes.CopyTo(buffer, 0);
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type);
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
