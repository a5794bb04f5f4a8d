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
    public enum SIMCONNECT_EVENT_FLAG { GROUPID_IS_PRIORITY = 0x10 }
    public enum SIMCONNECT_TEXT_TYPE { PRINT_RED = 0x102 }
    public enum SIMCONNECT_DATATYPE { FLOAT64 = 4 }
    public enum SIMCONNECT_PERIOD { SIM_FRAME = 3 }
    public enum SIMCONNECT_DATA_REQUEST_FLAG { CHANGED = 1 }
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
        public const uint SIMCONNECT_CLIENTDATATYPE_INT64 = 0xFFFFFFFA;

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
        public SimConnect(string szName, IntPtr hWnd, uint UserEventWin32, WaitHandle hEventHandle, uint ConfigIndex)
        {
            this.folder = Environment.GetEnvironmentVariable("SIMCONNECT_STANDIN_DIR");
            if (string.IsNullOrEmpty(this.folder))
                throw new COMException("SIMCONNECT_STANDIN_DIR is not set: no simulator is running", unchecked((int)0x80004005));
            this.CheckRunning();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Delivers the queued answers, the changed events and the due data, in that order.
        /// </summary>
        public void ReceiveDispatch(SignalProcDelegate pfcnDispatch)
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
                pfcnDispatch(this.pending.Dequeue(), 0);
        }

        #region Client data

        public void MapClientDataNameToID(string szClientDataName, Enum ClientDataID)
        {
            this.clientDataNames[Id(ClientDataID)] = szClientDataName;
        }

        public void AddToClientDataDefinition(Enum DefineID, uint dwOffset, uint dwSizeOrType, float fEpsilon, uint DatumID)
        {
            this.clientDefinitions[Id(DefineID)] = new[] { dwOffset, dwSizeOrType };
        }

        public void RegisterStruct<RECV, T>(Enum dwID)
        {
            this.clientStructs[Id(dwID)] = typeof(T);
        }

        public void RequestClientData(Enum ClientDataID, Enum RequestID, Enum DefineID, SIMCONNECT_CLIENT_DATA_PERIOD Period, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG Flags, uint origin, uint interval, uint limit)
        {
            this.sendId++;
            if (this.IsKnown(this.clientDataNames, ClientDataID, 1) && this.IsKnown(this.clientDefinitions, DefineID, 3))
                this.requests.Add(new Request { RequestId = Id(RequestID), DefineId = Id(DefineID), Area = this.clientDataNames[Id(ClientDataID)], Once = Period == SIMCONNECT_CLIENT_DATA_PERIOD.ONCE });
        }

        /// <summary>
        /// Writes the value into the area's file at the definition's offset.
        /// </summary>
        public void SetClientData(Enum ClientDataID, Enum DefineID, SIMCONNECT_CLIENT_DATA_SET_FLAG Flags, uint dwReserved, object pDataSet)
        {
            this.sendId++;
            if (!this.IsKnown(this.clientDataNames, ClientDataID, 1) || !this.IsKnown(this.clientDefinitions, DefineID, 2))
                return;
            string area = this.clientDataNames[Id(ClientDataID)];
            uint[] definition = this.clientDefinitions[Id(DefineID)];
            byte[] bytes = definition[1] == SIMCONNECT_CLIENTDATATYPE_INT64 ? BitConverter.GetBytes(Convert.ToUInt64(pDataSet)) : ToBytes(pDataSet);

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

        public void MapClientEventToSimEvent(Enum EventID, string EventName)
        {
            this.clientEvents[Id(EventID)] = EventName;
        }

        public void TransmitClientEvent(uint ObjectID, Enum EventID, uint dwData, Enum GroupID, SIMCONNECT_EVENT_FLAG Flags)
        {
            this.sendId++;
            if (this.IsKnown(this.clientEvents, EventID, 2))
                this.Send("TransmitClientEvent " + this.clientEvents[Id(EventID)] + " " + dwData);
        }

        public void SubscribeToSystemEvent(Enum EventID, string SystemEventName)
        {
            this.watchedEvents[Id(EventID)] = SystemEventName;
        }

        public void AddClientEventToNotificationGroup(Enum GroupID, Enum EventID, bool bMaskable)
        {
            this.sendId++;
            if (this.IsKnown(this.clientEvents, EventID, 2))
                this.watchedEvents[Id(EventID)] = this.clientEvents[Id(EventID)];
        }

        public void SetNotificationGroupPriority(Enum GroupID, uint uPriority)
        {
            this.Send("SetNotificationGroupPriority " + GroupID + " " + uPriority);
        }

        #endregion

        #region Simulation variables

        public void AddToDataDefinition(Enum DefineID, string DatumName, string UnitsName, SIMCONNECT_DATATYPE DatumType, float fEpsilon, uint DatumID)
        {
            List<string> names;
            if (!this.dataDefinitions.TryGetValue(Id(DefineID), out names))
                this.dataDefinitions[Id(DefineID)] = names = new List<string>();
            names.Add(DatumName);
        }

        public void RegisterDataDefineStruct<T>(Enum dwID)
        {
            this.dataStructs[Id(dwID)] = typeof(T);
        }

        public void RequestDataOnSimObject(Enum RequestID, Enum DefineID, uint ObjectID, SIMCONNECT_PERIOD Period, SIMCONNECT_DATA_REQUEST_FLAG Flags, uint origin, uint interval, uint limit)
        {
            this.sendId++;
            if (this.IsKnown(this.dataDefinitions, DefineID, 2))
                this.requests.Add(new Request { RequestId = Id(RequestID), DefineId = Id(DefineID) });
        }

        /// <summary>
        /// Writes the struct's values, in the definition's order, into the file SimVars.
        /// </summary>
        public void SetDataOnSimObject(Enum DefineID, uint ObjectID, SIMCONNECT_DATA_SET_FLAG Flags, object pDataSet)
        {
            this.sendId++;
            if (!this.IsKnown(this.dataDefinitions, DefineID, 1))
                return;
            List<string> names = this.dataDefinitions[Id(DefineID)];
            byte[] bytes = ToBytes(pDataSet);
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

        public void RequestSystemState(Enum RequestID, string szState)
        {
            this.pending.Enqueue(new SIMCONNECT_RECV_SYSTEM_STATE { dwID = (uint)SIMCONNECT_RECV_ID.SYSTEM_STATE, dwRequestID = Id(RequestID), szString = this.ReadText(szState) ?? "" });
        }

        public void Text(SIMCONNECT_TEXT_TYPE type, float fTimeSeconds, Enum EventID, object pDataSet)
        {
            this.Send("Text " + type + " " + fTimeSeconds.ToString(CultureInfo.InvariantCulture) + " " + pDataSet);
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
