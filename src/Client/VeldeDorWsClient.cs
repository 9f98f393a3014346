/*
 * Wraps a WebSocket connection to a call-control service: requests are built as DTOs, stamped with
 * the session's auth info and a fresh Cseq, serialized to JSON and sent. Every incoming text frame
 * goes through OnMessage. If its Cseq matches a pending entry in taskList, that awaiting task is
 * completed, faulted or cancelled. Otherwise the payload is turned into a typed object and pushed
 * to MessageHandler. Connect must finish before requests are sent, and the call-control methods
 * (answer, hangup, hold, transfer, join, originate) each build one request and await its typed
 * result.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Device.VeldeDor.Client.CommonDTO;
using Device.VeldeDor.Client.Configurations;
using Device.VeldeDor.Client.Exceptions;
using Device.VeldeDor.Client.WsDTO;
using UC.Common;
using UC.Common.Branding;
using UC.Common.Extensions;
using UC.Common.Logging;
using WebSocketSharp;
using Logger = UC.Common.Logging.Logger;

namespace Device.VeldeDor.Client
{
    public partial class VeldeDorWsClient : IDisposable
    {
        private readonly Action<string> send;
        public const int WaitTimeout = 100000;
        /// <summary>
        /// Pending requests keyed by Cseq; OnMessage removes an entry as it completes it, so each
        /// response settles at most one task.
        /// </summary>
        private readonly ConcurrentDictionary<string, TaskCompletionSource<object>> taskList = new ConcurrentDictionary<string, TaskCompletionSource<object>>();
        private readonly WebSocket ws;

        public const string DefaultBaseUrl = "wss://localhost:8445/ws";

        private readonly string sessionId;
        private readonly string accountId;
        private readonly string baseUrl;
        /// <summary>
        /// Read from branding when the instance is created; Answer reads the property at call time,
        /// so setting AnswerMode later affects the next answer only.
        /// </summary>
        private string answerMode = Branding.Current.GetString(BrandingKeys.VeldeDorCalleeAnswerMode);

        public string SessionId => sessionId;
        public string AccountId => accountId;
        public string BaseUrl => baseUrl;

        public string AnswerMode { get => answerMode; set => answerMode = value; }

        public VeldeDorWsClient(string sessionId, string accountId, string baseUrl = DefaultBaseUrl, Action<string> send = null, Action<string> received = null)
        {
            this.send = send;
            this.sessionId = sessionId;
            this.accountId = accountId;
            this.baseUrl = baseUrl;
            // The socket is only created here; nothing connects until Connect is called.
            ws = new WebSocket(baseUrl);
            ws.SetPropertyValue(ClientPropertyKeys.Logger,
                new WebSocketSharp.Logger(WebSocketSharp.LogLevel.Error)
                {
                    Output = (data, _) =>
                    {
                        // The logger is built at Error level and this filter forwards only error
                        // entries into the application logger, so library chatter stays out of the
                        // logs.
                        if (data.Level == WebSocketSharp.LogLevel.Error)
                            Logger.Error(data.Message);
                    }
                }
            );

            ws.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls | System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls12;
            // The raw text goes to the optional received callback before it is parsed, so the
            // callback still sees frames whose parsing later throws.
            ws.OnMessage += (_, e) =>
            {
                received?.Invoke(e.Data);
                OnMessage(e.Data);
            };
        }

        public async Task KeepAlive()
        {
            // Two checks in order: an application-level round trip (a call-list snapshot that also
            // refreshes MessageHandler subscribers), then a protocol ping frame, then the
            // library's liveness flag, which throws here when false.
            await Ping();
            ws.Ping();

            if (!ws.IsAlive)
            {
                throw new Exception("WS connection has dropped.");
            }
        }

        /// <summary>
        /// Join 2 calls (current active call with on hold call) 
        /// </summary>
        public Task<object> JoinCalls(string callId, string tag, string toCallId, string toCallTag)
        {
            // Call is the active leg and ToCall the held leg it is joined to; both need a call id
            // and a tag.
            var dto = new JoinCallsWsRequestDto
            {
                Method = Methods.JoinCalls,
                Service = Services.CallControl,
                Params = new JoinCallsWsRequestDto.ParamsDto
                {
                    ToCall = new CallDto
                    {
                        CallId = toCallId,
                        Tag = toCallTag
                    },
                    Call = new CallDto
                    {
                        Tag = tag,
                        CallId = callId
                    }
                }
            };
            return SendForResult<object>(dto);
        }

        public Task<object> TransferCall(string callId, string tag, string transportId, string cld)
        {
            var dto = new TransferCallWsRequestDto
            {
                Method = Methods.TransferCall,
                Service = Services.CallControl,
                Params = new TransferCallWsRequestDto.ParamsDto
                {
                    TransportId = transportId,
                    Cld = cld,
                    Call = new CallDto
                    {
                        Tag = tag,
                        CallId = callId
                    }
                }
            };
            return SendForResult<object>(dto);
        }

        public Task<object> Answer(string callId, string tag, string transportId)
        {
            // CalleeAnswerMode is taken from the AnswerMode property at the moment the request is
            // built.
            var dto = new AnswerWsRequestDto
            {
                Method = Methods.AnswerCall,
                Service = Services.CallControl,
                Params = new AnswerWsRequestDto.ParamsDto
                {
                    TransportId = transportId,
                    CalleeAnswerMode = AnswerMode,
                    Call = new CallDto
                    {
                        Tag = tag,
                        CallId = callId
                    }
                }
            };
            return SendForResult<object>(dto);
        }

        public Task<object> Hangup(string callId, string tag, string transportId)
        {
            var dto = new HangupWsRequestDto
            {
                Method = Methods.TerminateCall,
                Service = Services.CallControl,
                Params = new HangupWsRequestDto.ParamsDto
                {
                    TransportId = transportId,
                    Call = new CallDto
                    {
                        Tag = tag,
                        CallId = callId
                    }
                }
            };
            return SendForResult<object>(dto);
        }

        public Task<object> Hold(string callId, string tag, string transportId)
        {
            var dto = new HangupWsRequestDto
            {
                Method = Methods.HoldCall,
                Service = Services.CallControl,
                Params = new HangupWsRequestDto.ParamsDto
                {
                    TransportId = transportId,
                    Call = new CallDto
                    {
                        Tag = tag,
                        CallId = callId
                    }
                }
            };
            return SendForResult<object>(dto);
        }

        public Task<object> Unhold(string callId, string tag, string transportId)
        {
            var dto = new HangupWsRequestDto
            {
                Method = Methods.UnholdCall,
                Service = Services.CallControl,
                Params = new HangupWsRequestDto.ParamsDto
                {
                    TransportId = transportId,
                    Call = new CallDto
                    {
                        Tag = tag,
                        CallId = callId
                    }
                }
            };
            return SendForResult<object>(dto);
        }

        public async Task<CallDto> MakeCall(ApiVersion version, string dst, string myNumber = null)
        {
            // Only Version80 uses the advanced originate request; every other version value takes
            // the basic originate_call path keyed by the account id.
            if (version == ApiVersion.Version80)
            {
                var response = await SendForResult<RootCallDto>(
                    new OriginateAdvancedCallWsRequestDto
                    {
                        Method = Methods.OriginateAdvancedCall,
                        Service = Services.CallControl,
                        Params = new OriginateAdvancedCallWsRequestDto.ParamsDto
                        {
                            BillId = myNumber,
                            CalleeAutoPickup = "NO",
                            CalleeId = dst,
                            CallerId = myNumber.StripPrefix("billing_identity_", StringComparison.OrdinalIgnoreCase)
                        }
                    }
                );

                // Both branches expect the response to carry a top-level "call" property, which
                // CreateMessageObject maps to RootCallDto.
                return response.Call;
            }
            else
            {
                var response = await SendForResult<RootCallDto>(
                    new OriginateCallWsRequestDto
                    {
                        Method = Methods.OriginateCall,
                        Service = Services.CallControl,
                        Params = new OriginateCallWsRequestDto.ParamsDto
                        {
                            IAccount = AccountId,
                            Destination = dst
                        }
                    }
                );

                return response.Call;
            }
        }
        /// <summary>
        /// Used by KeepAlive as the application-level liveness check; a failed snapshot surfaces as
        /// the exception of this task.
        /// </summary>
        public async Task Ping()
        {
            await SnapshotCallControl();
        }

        public async Task<RootCallListDto> SnapshotCallControl()
        {
            var models = await SendForResult<RootCallListDto>(
                new ParamsWsRequestDto()
                {
                    Method = Methods.GetSipCallsList,
                    Service = Services.CallControl,
                    Params = new ParamsWsRequestDto.ParamsDto
                    {
                        IAccount = AccountId
                    }
                }
            );

            foreach (var model in models.CallsList)
            {
                // Each listed call is wrapped in the same RootCallInfoDto shape that call-control
                // notifications deserialize to, so handlers process snapshot entries and live
                // events the same way.
                MessageHandler?.Invoke(new RootCallInfoDto { CallInfo = model });
            }

            return models;
        }

        public async Task<bool> SubscribeCallControl(ApiVersion version, string method, string @event)
        {
            var result = await SendForResult<SuccessDto>(
                new ParamsWsRequestDto()
                {
                    Method = method,
                    Service = version == ApiVersion.Version80 ? "CallControl" : "Account",
                    Params = new ParamsWsRequestDto.ParamsDto
                    {
                        IAccount = AccountId,
                        Event = @event
                    }
                }
            );

            // The server reports success as a number; any positive value counts as subscribed, and
            // zero or a negative value gives false.
            return result.Success > 0;
        }


        public async Task Connect()
        {
            // Continuations run asynchronously so the code after await Connect does not execute on
            // the socket's event thread.
            var task = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            EventHandler onSuccess = (_, __) =>
            {
                task.TrySetResult(true);
            };

            EventHandler<CloseEventArgs> onClose = (_, args) =>
            {
                // Each handler uses TrySet, so only the first of open, close or error decides the
                // outcome; a close that follows an error is ignored.
                task.TrySetException(new Exception($"Connection has failed with reason '{args.Reason}' and code = {args.Code}"));
            };

            EventHandler<ErrorEventArgs> onError = (_, args) =>
            {
                task.TrySetException(args.Exception);
            };

            ws.OnOpen += onSuccess;
            ws.OnError += onError;
            ws.OnClose += onClose;
            // Handlers are attached before connecting so a fast open or failure cannot fire before
            // they are in place.
            ws.ConnectAsync();
            try
            {
                await task.Task;
            }
            finally
            {
                // Detaching afterwards stops later closes or errors of the live connection from
                // touching this finished completion source.
                ws.OnOpen -= onSuccess;
                ws.OnClose -= onClose;
                ws.OnError -= onError;
            }
        }

        private void OnMessage(string message)
        {
            var dto = message.DeserializeFromJson<WsGenericResponseDto>();

            string uid = dto.Cseq;
            // A response counts as an error only when Success is 0 and an Error object is present;
            // Success 0 without Error is treated as a normal reply.
            bool isError = dto.Success == 0 && dto.Error != null;

            object obj = CreateMessageObject(dto);

            // Frames without a Cseq, or whose Cseq has no pending entry, fall through and are
            // handled as unsolicited messages below.
            if (!uid.IsNullOrEmpty() && taskList.TryRemove(uid, out var task))
            {
                // Example: a reply with cseq "ab12", success 0 and an error faults the waiting
                // task with the error code and message; a reply with no recognizable result
                // cancels it instead.
                if (isError)
                    task.SetException(new PortaClientException(dto.Error.Code, dto.Error.Message, null));
                else if (obj != null)
                    task.SetResult(obj);
                else
                    task.SetCanceled();

                return;
            }

            // Unsolicited errors have no one waiting, so they are only logged.
            if (isError)
            {
                Logger.Error($"{dto.Error.Code} - {dto.Error.Message}");
                return;
            }

            if (obj != null)
            {
                MessageHandler?.Invoke(obj);
            }
        }

        private static object CreateMessageObject(WsGenericResponseDto dto)
        {
            // A frame without a result, such as a bare acknowledgement, yields null and so cancels
            // a matching pending task.
            if (dto.Result == null)
                return null;

            // The event name is compared in lower case, and a null event becomes empty first, so
            // it never throws here; this literal is the same value as
            // Events.CallControlNotifications.
            if (dto.Event.ToStringEmptyIfNull().ToLower() == "sip.call_control_notifications")
            {
                return dto.Result.ToObject<RootCallInfoDto>();
            }

            // The type is picked from the name of the first property of the result: {"call": ...}
            // gives RootCallDto and {"calls_list": ...} gives RootCallListDto.
            switch (ObjectExtensions.Cast<Newtonsoft.Json.Linq.JProperty>(dto.Result.First).Name.ToLower())
            {
                case "call":
                    return dto.Result.ToObject<RootCallDto>();

                case "calls_list":
                    return dto.Result.ToObject<RootCallListDto>();
            }

            // Any other shape is tried as a SuccessDto; if that parse fails the message produces
            // null.
            if (dto.Result.ToString().TryDeserializeJson(out SuccessDto success))
                return success;
            return null;
        }

        public Task Send(BaseWsRequestDto request)
        {
            var json = ConvertToJson(request);
            // Sending is synchronous; the returned task is already complete and carries no reply,
            // so callers that need a result must wait on the response path.
            ws.Send(json);
            // The optional send callback receives exactly the JSON that went on the wire,
            // including the generated Cseq and auth info.
            send?.Invoke(json);
            return Task.CompletedTask;
        }

        private string ConvertToJson(BaseWsRequestDto request)
        {
            // The request object is changed in place: auth info is overwritten and a new Cseq is
            // set on every call, so sending the same DTO twice produces two different Cseq values.
            request.AuthInfo = new AuthInfoDto(SessionId);
            // The "N" format gives 32 hex digits with no hyphens, which is the key OnMessage uses
            // to match replies.
            request.Cseq = Guid.NewGuid().ToString("N");

            return request.SerializeToJson(Newtonsoft.Json.Formatting.Indented);
        }

        public enum ApiVersion
        {
            Version60 = 60,
            Version80 = 80
        }

        public delegate void OnMessageDelegate(object obj);

        /// <summary>
        /// Receives notifications, unmatched typed replies and each call from a snapshot; it is
        /// invoked on the thread that delivered the frame or ran the snapshot.
        /// </summary>
        public OnMessageDelegate MessageHandler { get; set; }

        public void Dispose()
        {
            // Closes the connection only; entries still waiting in taskList are not completed
            // here.
            ws?.Close();
        }

        public static class Methods
        {
            public const string GetSipCallsList = "get_sip_calls_list";
            public const string EnableApiNotifications = "enable_api_notifications";
            public const string AnswerCall = "answer_call";
            public const string OriginateCall = "originate_call";
            public const string OriginateAdvancedCall = "originate_advanced_call";
            public const string TerminateCall = "terminate_call";
            public const string HoldCall = "hold_call";
            public const string UnholdCall = "unhold_call";
            public const string TransferCall = "transfer_call";
            public const string JoinCalls = "join_calls";
        }

        public static class Services
        {
            public const string CallControl = "CallControl";
            public const string Account = "Account";
        }
        public static class Events
        {
            public const string CallControlNotifications = "sip.call_control_notifications";
        }
    }
}
