/*
 * Defines the messages that cross the named pipes between host and connector. A command either
 * calls a connector method (InvokeMethodCommand) or a host callback (InvokeCallbackCommand),
 * naming its target by enum and carrying an untyped parameter array, and every answer derives from
 * BaseResponse. CommandServer deserializes a command and hands it to its handler in a
 * BaseCommandEventArgs. It sends back the Response the handler set, or a StandardResponse if none
 * was set. Everything that crosses the pipe, parameters included, must be marked Serializable or
 * BinaryFormatter throws.
 */
using System;
using System.Collections.Generic;
using FSConnectorEntities.FlightControls;

namespace FSConnectorEntities.IO
{
    /// <summary>
    /// Lets a receiver tell the two command kinds apart; each subclass fixes it through the base
    /// constructor.
    /// </summary>
    public enum CommandType
    {
        InvokeMethod,
        InvokeCallback
    }

    /// <summary>
    /// The connector's methods that the host invokes.
    /// </summary>
    public enum MethodName
    {
        /// <summary>
        /// Nothing here ties a method to the count or types of its Parameters, so sender and
        /// handler must agree on them, and on this member order, since values travel by number.
        /// </summary>
        InitializeConnector,
        KeepAlive,
        TestCallback,
        EnqueueWaitCommand,
        EnqueuePMDGCommand,
        EnqueueMaddogXCommand,
        EnqueueASCRJCDUCommand,
        EnqueueASCRJTabletCommand,
        EnqueueTFDi_717_Command,
        EnqueueTFDi_MD11_Command,
        CanProcessCommandQueue,
        TryConnect,
        GetStatus,
        GetAircraftType,
        ShowText,
        SimConnectInit,
        ProcessSingleCommand,
        ReceiveDispatch,
        GetFlightControls,
        SetTargetFlightControlPositions
    }

    [Serializable]
    public abstract class BaseCommand
    {
        protected BaseCommand(CommandType commandType)
        {
            this.CommandType = commandType;
        }

        public CommandType CommandType { get; private set; }
    }

    [Serializable]
    public class InvokeMethodCommand : BaseCommand
    {
        /// <summary>
        /// With no extra arguments Parameters is an empty array; a single null as the only extra
        /// argument makes Parameters itself null.
        /// </summary>
        public InvokeMethodCommand(MethodName method, params object[] parameters) : base(CommandType.InvokeMethod)
        {
            this.Method = method;
            // The array is kept as passed, so changes the caller makes to it before the command is
            // serialized are sent too.
            this.Parameters = parameters;
        }

        public MethodName Method { get; private set; }
        public object[] Parameters { get; private set; }
    }

    [Serializable]
    public class InvokeCallbackCommand : BaseCommand
    {
        /// <summary>
        /// Same params rules as InvokeMethodCommand: no extra arguments give an empty array, and a
        /// lone null gives a null one.
        /// </summary>
        public InvokeCallbackCommand(CallbackName name, params object[] parameters) : base(CommandType.InvokeCallback)
        {
            this.Name = name;
            this.Parameters = parameters;
        }

        public CallbackName Name { get; private set; }
        public object[] Parameters { get; private set; }
    }

    /// <summary>
    /// Not marked Serializable, so it stays in process, carrying the command to the CommandReceived
    /// handler and the handler's Response back.
    /// </summary>
    public class BaseCommandEventArgs : EventArgs
    {
        public BaseCommandEventArgs(BaseCommand command)
        {
            this.Command = command;
        }

        public BaseCommand Command { get; private set; }
        /// <summary>
        /// Set by the handler; sent back to the caller.
        /// </summary>
        public BaseResponse Response { get; set; }
    }

    /// <summary>
    /// Carries no data; SendCommand casts a received answer to this type once it has ruled out an
    /// exception.
    /// </summary>
    [Serializable]
    public abstract class BaseResponse
    {
    }

    /// <summary>
    /// The answer to a command that returns no data.
    /// </summary>
    [Serializable]
    public class StandardResponse : BaseResponse
    {
    }

    [Serializable]
    public class SucceededResponse : BaseResponse
    {
        /// <summary>
        /// Base for the answers that add details to a bare success flag.
        /// </summary>
        public SucceededResponse(bool succeeded)
        {
            this.Succeeded = succeeded;
        }

        public bool Succeeded { get; private set; }
    }

    [Serializable]
    public class InitializationResponse : SucceededResponse
    {
        public InitializationResponse(bool succeeded, bool simConnectDLLIsMissing) : base(succeeded)
        {
            this.SimConnectDLLIsMissing = simConnectDLLIsMissing;
        }

        public bool SimConnectDLLIsMissing { get; private set; }
    }

    [Serializable]
    public class CanProcessQueueResponse : BaseResponse
    {
        public CanProcessQueueResponse(bool canProcess)
        {
            this.CanProcess = canProcess;
        }

        public bool CanProcess { get; private set; }
    }

    [Serializable]
    public class TryConnectResponse : SucceededResponse
    {
        /// <summary>
        /// MessageLog is kept as passed and may be null; the caller receives its own deserialized
        /// copy of the list.
        /// </summary>
        public TryConnectResponse(bool succeeded, bool encounteredCOMException, List<string> messageLog) : base(succeeded)
        {
            this.EncounteredCOMException = encounteredCOMException;
            this.MessageLog = messageLog;
        }

        public bool EncounteredCOMException { get; private set; }
        public List<string> MessageLog { get; private set; }
    }

    [Serializable]
    public class ReceiveDispatchResponse : SucceededResponse
    {
        /// <summary>
        /// Like TryConnectResponse, without a message log.
        /// </summary>
        public ReceiveDispatchResponse(bool succeeded, bool encounteredCOMException) : base(succeeded)
        {
            this.EncounteredCOMException = encounteredCOMException;
        }

        public bool EncounteredCOMException { get; private set; }
    }

    [Serializable]
    public class GetStatusResponse : BaseResponse
    {
        public GetStatusResponse(ConnectionStatus status)
        {
            this.Status = status;
        }

        public ConnectionStatus Status { get; private set; }
    }

    [Serializable]
    public class GetAircraftTypeResponse : BaseResponse
    {
        public GetAircraftTypeResponse(AircraftType aircraftType)
        {
            this.AircraftType = aircraftType;
        }

        public AircraftType AircraftType { get; private set; }
    }

    [Serializable]
    public class GetFlightControlsResponse : BaseResponse
    {
        /// <summary>
        /// Both arguments are structs, so the response holds copies taken at construction.
        /// </summary>
        public GetFlightControlsResponse(FlightControlYokePosition yokePosition, FlightControlSurfacePosition surfacePosition)
        {
            this.YokePosition = yokePosition;
            this.SurfacePosition = surfacePosition;
        }

        public FlightControlYokePosition YokePosition { get; private set; }
        public FlightControlSurfacePosition SurfacePosition { get; private set; }
    }
}
