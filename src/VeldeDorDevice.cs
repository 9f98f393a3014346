/*
 * Connects a telephony device to a VeldeDor account and exposes its telephony, call history and
 * peer features. A keep-alive pass opens a session once: it creates a REST client, then a
 * websocket client on the REST session, picks an API version and loads peers. The session is
 * stored as DeviceData in KeepAliveDataLocked, and every feature reads that one object under its
 * reader lock. Websocket messages flow through OnMessage into TelephonyFeatureImpl.UpdateCall,
 * which turns raw call events into CallHub updates. A keep-alive failure or an unload disposes the
 * session and marks the device not ready.
 */
namespace Device.VeldeDor
{
  using Client;
  using Client.Extensions;
  using Client.RestDTO;
  using Client.SupplementaryDTO;
  using Client.WsDTO;
  using Exceptions;
  using Helpers;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Net.Http;
  using System.Runtime.ExceptionServices;
  using System.Threading.Tasks;
  using UC.Common;
  using UC.Common.Contacts;
  using UC.Common.Core;
  using UC.Common.Device;
  using UC.Common.Device.Features;
  using UC.Common.Exceptions;
  using UC.Common.Extensions;
  using UC.Common.Logging;
  using UC.Common.Misc;
  using UC.Common.Networking;

  [DeviceDescription("VeldeDor", Author = "John Doe", DeviceType = DeviceType.VeldeDor)]
  public class VeldeDorDevice : DeviceBase, IDisposable {
    /// <summary>
    /// Used by InnerLoad when the configured host URI carries its scheme's default port.
    /// </summary>
    private const int DefaultPortaPort = 8445;

    /// <summary>
    /// All three features share this device and reach the session through KeepAliveDataLocked.
    /// </summary>
    public VeldeDorDevice() : base(DeviceType.VeldeDor)
    {
      this.telephonyFeature = new TelephonyFeatureImpl(this);
      this.peerFeature = new PeerFeatureImpl(this);
      this.callHistoryFeature = new CallHistoryFeatureImpl(this);
    }

    /// <summary>
    /// Pings over the websocket of the current session under the reader lock.
    /// </summary>
    private async Task KeepAliveLock()
    {
      await this.KeepAliveDataLocked.ReaderLock(d => d.ClientWs.KeepAlive(), true);
    }

    /// <summary>
    /// Runs ConnectLock first, which does nothing if a session exists, then pings, so each pass
    /// either reuses or rebuilds the session before the ping.
    /// </summary>
    protected override async Task KeepAliveProc(KeepAliveState arg)
    {
      Exception exception = null;
      try
      {
        var data = arg.InitialState.Cast<PortaDeviceCreateData>();
        await this.ConnectLock(data);
        await this.KeepAliveLock();
      }
      catch (Exception e)
      {
        exception = e;
      }

      // The session is torn down before the exception is rethrown; ExceptionDispatchInfo keeps the
      // original stack trace.
      if (exception != null) {
        await this.UpdateData(HookState.Failed);

        ExceptionDispatchInfo.Capture(exception).Throw();
      }
    }

    private readonly AsyncLocked<DeviceData> KeepAliveDataLocked = new AsyncLocked<DeviceData>();
    /// <summary>
    /// Replaces the session with null, closing the old one if present, and reports the device not
    /// ready with the given hook state.
    /// </summary>
    private Task UpdateData(HookState e)
    {
      return this.KeepAliveDataLocked.UpdateObject(async old => {
        try {
          try {
            var oldDispose = old?.DisposeAsync() ?? Task.CompletedTask;

            await oldDispose;
          } catch (Exception exx) {
            Logger.Exception(exx, "TODO");
          }
        } finally {
          // Dispose runs in finally, so the clients are closed and the ready state reset even when
          // DisposeAsync throws.
          old?.Dispose();
          this.ReadyState(false, e);
        }

        return null;
      });
    }

    /// <summary>
    /// Builds a session only if none is stored; otherwise the existing DeviceData is returned
    /// unchanged.
    /// </summary>
    private Task ConnectLock(PortaDeviceCreateData cfg)
    {
      return this.KeepAliveDataLocked.UpdateObject(async old => {
        if (old != null) {
          return old;
        }

        // HTTP traffic of the REST client is written to DataLogger as Tx and Rx under the device
        // type name.
        var client = await VeldeDorRestClient.Create(cfg.Username, cfg.Password, cfg.Uri.ToString(), HttpClientFactory.Default.CreateHttpClient(handler => new HttpClientLoggingHandler2(handler, (s) => {
          DataLogger.Log(this.DeviceType.ToString(), DataDirection.Tx, s);
        }, (s) => {
          DataLogger.Log(this.DeviceType.ToString(), DataDirection.Rx, s);
        })));

        VeldeDorWsClient PortaClientWs = null;
        try {
          var accountInfo = await client.GetAccountInfo();
          var username = accountInfo.Info.IAccount;

          // Owner contacts are set before the websocket opens, from the REST account info.
          this.SetOwnerContacts(accountInfo, cfg.Extension, cfg.Email);

          PortaClientWs = new VeldeDorWsClient(client.SessionId, username, cfg.WebSocketUrl, (s) => {
            DataLogger.Log(this.DeviceType.ToString(), DataDirection.Tx, s);
          }, (s) => {
            DataLogger.Log(this.DeviceType.ToString(), DataDirection.Rx, s);
          });
          PortaClientWs.MessageHandler = this.OnMessage;
          // The websocket client needs MessageHandler and AnswerMode set before Connect, so no
          // early message is missed.
          PortaClientWs.AnswerMode = VeldeDorSafeLazyBrandingValueExtensions.MobileClientAnswerMode.Value;

          await PortaClientWs.Connect();

          // Versions are tried from the highest enum value down; a false result or an exception
          // moves on to the next one, and the first success is kept.
          var clientCandidates = Enum.GetValues(typeof(VeldeDorWsClient.ApiVersion)).Cast<VeldeDorWsClient.ApiVersion>().OrderByDescending(r => r);
          this.apiVersion = null;
          foreach (var candidate in clientCandidates)
          {
            try
            {
              if (!await PortaClientWs.SubscribeCallControl(candidate, VeldeDorWsClient.Methods.EnableApiNotifications, VeldeDorWsClient.Events.CallControlNotifications)) {
                throw new VeldeDorDeviceException("SubscribeCallControl failed");
              }

              // apiVersion lives on the device, not on DeviceData; it is cleared before the loop, so
              // a version found on an earlier connect cannot pass the check below.
              this.apiVersion = candidate;
              break;
            }
            catch (Exception) { }
          }

          if (!this.apiVersion.HasValue)
          {
            throw new TerminateKeepAliveException(
              "Cannot determine VeldeDor ApiVersion", null);
          }

          try
          {
            // A snapshot is requested once a version is subscribed; if it fails, the keep-alive is
            // stopped just as when no version works.
            await PortaClientWs.SnapshotCallControl();
          }
          catch (Exception)
          {
            throw new TerminateKeepAliveException("Cannot determine VeldeDor ApiVersion", null);
          }

          var peers = new Peer[] {};
          VeldeDorSupplementaryClient legacyClient = null;

          // On the supplementary path a failure is only logged, so the session still comes up with
          // an empty peer list.
          if (VeldeDorSafeLazyBrandingValueExtensions.UseSupplementaryClient.Value) {
            try {
              legacyClient = VeldeDorSafeLazyBrandingValueExtensions.CreateSupplementaryClient(cfg.Uri, cfg.OwnerId);
              var peersList = await legacyClient.GetExtensionsList(client.SessionId,
                cfg.OwnerId);
              peers = peersList.Select(p => p.ToPeer(this, cfg.OwnerClientId)).ToArray();
            }
            catch (Exception e) {
              Logger.Exception(e, "Cannot fetch extensions list");
            }
          } else {
            // Here only the first 250 contacts that have extensions are read, and a failure aborts
            // the connect through the catch below.
            var getPeersContactListRequest = new GetPeersContactListRequestDto
            {
              Limit = 250, Offset = 0, IAccount = username, OnlyWithExtensions = 1
            };
            var getPeersContactListResponse =
              await client.GetPeersContactList(getPeersContactListRequest);

            peers = getPeersContactListResponse.PeersContactsList
                    .Select(p => p.ToPeer(this, cfg.OwnerClientId))
                    .ToArray();
          }

          // The device reports ready before DeviceData is stored, once every step above has
          // succeeded.
          this.ReadyState(true);

          var data = new DeviceData(client, PortaClientWs, legacyClient,
            this.apiVersion.Value, cfg)
          {
            Peers = peers
          };

          return data;
        } catch {
          // A failed connect closes the clients it made, so no websocket is left open behind it.
          PortaClientWs?.Dispose();
          client.Dispose();
          throw;
        }
      });
    }

    private readonly object MessageHandlerLock = new object();
    /// <summary>
    /// The lock keeps call updates from overlapping when messages arrive on different threads. A
    /// call list updates each call, a single call info updates one, and other message types are
    /// ignored.
    /// </summary>
    private void OnMessage(object e) {
      lock (MessageHandlerLock) {
        switch (e)
        {
          case RootCallListDto rootCallListDto:
          {
            {
              this.telephonyFeature.UpdateCalls(rootCallListDto.CallsList);
            }

            break;
          }
          case RootCallInfoDto callInfoDto:
          {
            {
              this.telephonyFeature.UpdateCalls(new[] { callInfoDto.CallInfo });
            }

            break;
          }
        }
      }
    }

    /// <summary>
    /// The internal contact uses the configured extension, falling back to the account number, and
    /// carries the configured email; the external contact always uses the account number.
    /// </summary>
    private void SetOwnerContacts(AccountInfoResponseDto e, string extensionInt = null, string emailInt = null) {
      var (name, numberExt, _) = e.GetNameAndNumberAndId();
      this.OwnerContactInt = this.CreateContact(new ContactInfo (extensionInt ?? numberExt, name) {InternalInfo = new ContactInfo.InternalContactInfo {Email = emailInt}});
      this.OwnerContactExt = this.CreateContact(new ContactInfo (numberExt, name));
    }

    private VeldeDorWsClient.ApiVersion? apiVersion;
    /// <summary>
    /// A host without an explicit port gets 8445. The websocket URL is the same URI with the wss
    /// scheme plus a trailing slash; if ChangeScheme yields null, it is just "/".
    /// </summary>
    protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
    {
      var uri = new Uri(cfg.Host);
      if (uri.IsDefaultPort) {
        uri = uri.ChangePort(VeldeDorDevice.DefaultPortaPort);
      }
      return Task.FromResult<object>(
        new PortaDeviceCreateData(
          cfg.Username,
          cfg.Password,
          uri.ToString(), 
          uri.ChangeScheme("wss")?.ToString() + "/",
          cfg.Extension,
          cfg.Email,
          cfg.CustomData.GetValueOrDefault("ownerClientId"),
          cfg.CustomData.GetValueOrDefault("ownerId")
        ));
    }

    /// <summary>
    /// Unloading closes the session and marks the device inactive.
    /// </summary>
    protected override Task InnerUnload(bool reset)
    {
      return this.UpdateData(HookState.Inactive);
    }

    /// <summary>
    /// Holds one connected session: the REST, websocket and optional supplementary clients, the
    /// chosen API version and the peers read at connect time.
    /// </summary>
    private class DeviceData : IDisposable {
      public readonly VeldeDorRestClient Client;
      public readonly VeldeDorWsClient ClientWs;
      public readonly VeldeDorWsClient.ApiVersion ApiVersion;
      public readonly VeldeDorSupplementaryClient ExtensionsClient;
      public readonly string OwnerClientId;
      public readonly string OwnerId;
      /// <summary>
      /// Set once after construction from the peer list built during the connect.
      /// </summary>
      public Peer[] Peers;
      public DeviceData(VeldeDorRestClient client,
        VeldeDorWsClient clientWs,
        VeldeDorSupplementaryClient extensionsClient,
        VeldeDorWsClient.ApiVersion apiVersion,
        PortaDeviceCreateData data)
      {
        this.Client = client;
        ClientWs = clientWs;
        ApiVersion = apiVersion;
        ExtensionsClient = extensionsClient;
        this.OwnerClientId = data.OwnerClientId;
        this.OwnerId = data.OwnerId;
      }
      public void Dispose()
      {
        // The websocket is closed too, so a replaced session hears no more call updates.
        ClientWs?.Dispose();
        ExtensionsClient?.Dispose();
        this.Client?.Dispose();
      }

      /// <summary>
      /// Has no work of its own; UpdateData awaits it and then calls Dispose, which closes the
      /// clients.
      /// </summary>
      public Task DisposeAsync()
      {
        return Task.CompletedTask;
      }
    }

    /// <summary>
    /// Connection settings built by InnerLoad and passed as the keep-alive state to ConnectLock.
    /// </summary>
    private class PortaDeviceCreateData {
      public readonly string Username;
      public readonly string Password;
      public readonly string Extension;
      public readonly string Email;
      public readonly string Uri;
      public readonly string WebSocketUrl;
      public readonly string OwnerClientId;
      public readonly string OwnerId;
      public PortaDeviceCreateData(
        string username,
        string password,
        string uri,
        string webSocketUrl,
        string extension = null,
        string email = null,
        string ownerClientId = null,
        string ownerId = null
      )
      {
        this.Username = username;
        this.Password = password;
        this.Uri = uri;
        this.WebSocketUrl = webSocketUrl;
        Extension = extension;
        Email = email;
        OwnerClientId = ownerClientId;
        OwnerId = ownerId;
      }
    }

    /// <summary>
    /// Only telephony, call history and peers are provided; every other feature type yields null.
    /// </summary>
    public override IFeature GetFeature(FeatureType type)
    {
      switch (type) {
        case FeatureType.Telephony:
          return this.telephonyFeature;
        case FeatureType.CallHistory:
          return this.callHistoryFeature;
        case FeatureType.PeerFeature:
          return this.peerFeature;
        case FeatureType.VoiceMail:
        case FeatureType.Message:
        case FeatureType.PresenceFeature:
        case FeatureType.ScreenSharing:
        default:
          return null;
      }
    }

    #region Features
    private readonly TelephonyFeatureImpl telephonyFeature;
    private class TelephonyFeatureImpl : TelephonyFeature<VeldeDorDevice> {
      public TelephonyFeatureImpl(VeldeDorDevice device) : base(device) { }
      /// <summary>
      /// Each call is a VeldeDorCall, whose Tags the commands below read.
      /// </summary>
      public override Call CreateCall(CallUpdateInfo info) => new VeldeDorCall(this, info);
      protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
      {
        return this.Device.KeepAliveDataLocked.ReaderLockForResult(async data => {
          CallDto callResponse = await data.ClientWs.MakeCall(data.ApiVersion, destination.ToString(), this.Device.LoadInfo.Username);
          Call heldCall = null;
          return heldCall;
        }, true);
      }

      /// <summary>
      /// Hangup, Hold and InnerUnhold below follow this same scheme for their own commands.
      /// </summary>
      protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
      {
        // Each call can carry several legs keyed by tag; the command goes to every leg and
        // completes as soon as any one of them finishes, failing if that leg failed. Failures on
        // the other legs are not observed.
        return this.Device.KeepAliveDataLocked.ReaderLock(
          async data => await await Task.WhenAny(((VeldeDorCall)call).Tags.ToArray().Select(
            (kv) => data.ClientWs.Answer(kv.Value.OriginalId, kv.Value.Tag,
              kv.Value.TransportId))), true);
      }

      public override Task Hangup(Call call)
      {
        return this.Device.KeepAliveDataLocked.ReaderLock(
          async data => await await Task.WhenAny(((VeldeDorCall)call).Tags.ToArray().Select(
            (kv) => data.ClientWs.Hangup(kv.Value.OriginalId, kv.Value.Tag,
              kv.Value.TransportId))), true);
      }

      public override Task Hold(Call call)
      {
        return this.Device.KeepAliveDataLocked.ReaderLock(
          async data => await await Task.WhenAny(((VeldeDorCall)call).Tags.ToArray().Select(
            (kv) => data.ClientWs.Hold(kv.Value.OriginalId, kv.Value.Tag,
              kv.Value.TransportId))), true);
      }

      protected override Task InnerUnhold(Call call)
      {
        return this.Device.KeepAliveDataLocked.ReaderLock(
          async data => await await Task.WhenAny(((VeldeDorCall)call).Tags.ToArray().Select(
            (kv) => data.ClientWs.Unhold(kv.Value.OriginalId, kv.Value.Tag,
              kv.Value.TransportId))), true);
      }

      public override Task Deflect(Call call, PreparedNumber destination)
      {
        throw new NotSupportedException();
      }

      /// <summary>
      /// Unlike the other commands, the transfer waits for every leg, and the first failure
      /// surfaces only once all of them have finished.
      /// </summary>
      public override Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
      {
        return this.Device.KeepAliveDataLocked.ReaderLock(
          async data => await Task.WhenAll(((VeldeDorCall)call).Tags.ToArray()
            .Select((kv) => data.ClientWs.TransferCall(kv.Value.OriginalId,
              kv.Value.Tag, kv.Value.TransportId, destination.ToString()))), true);
      }

      public override Task TransferComplete(Call heldcall, Call call)
      {
        return this.Device.KeepAliveDataLocked.ReaderLock(data => {
          // Only the first tag of each call is used to join the two calls.
          var consultTags = ((VeldeDorCall)heldcall).Tags.FirstOrDefault().Value;
          var inconsultTags = ((VeldeDorCall)call).Tags.FirstOrDefault().Value;
          // The join's own task is returned, so a failed join faults TransferComplete.
          return data.ClientWs.JoinCalls(consultTags.OriginalId, consultTags.Tag, inconsultTags.OriginalId, inconsultTags.Tag);
        }, true);
      }

      public override Task Conference(Call heldcall, Call call)
      {
        throw new NotSupportedException();
      }

      internal void UpdateCalls(CallInfoDto[] o)
      {
        foreach (var callInfoDto in o) {
          this.UpdateCall(callInfoDto);
        }
      }

      /// <summary>
      /// Maps one websocket call event to a CallHub update, or drops it. Events whose Type differs
      /// from the tracked call's Type are ignored.
      /// </summary>
      internal void UpdateCall(CallInfoDto callInfoDto)
      {
        const string _DeclineReason = "CallOnAnotherNode";

        var callIdNormalized = callInfoDto.Call.CallId.SplitLeft("@");
        var call = (VeldeDorCall)this.CallHub.GetCallById(callIdNormalized);
        if (call != null && call.Type != callInfoDto.Type) {
          return;
        }

        var callState = CallState.Initial;
        // A call already in CallingTransfer is handled as if disconnected: the event's tag is
        // dropped from the call, and the call is removed once no tags are left.
        if (callInfoDto.State == "Disconnected" || (call != null && call.CallState == CallState.CallingTransfer))
        {
          if (call != null) {
            call.Tags.Remove(callInfoDto.Call.Tag);

            // The decline reason marks the call CallingTransfer, so later events on it only remove
            // tags.
            if (callInfoDto.Reason == _DeclineReason) {
              this.CallHub.UpdateCall(new CallUpdateInfo(callIdNormalized, CallState.CallingTransfer));
            }

            if (!call.Tags.Any()) {
              this.CallHub.RemoveCallByHostId(call.HostId, true);
            }
          }

          return;
        }

        var isClickToDial = false;

        var isSelfCaller = callInfoDto.Caller.AccountId == this.Device.LoadInfo.Username;
        var isSelfCallee = callInfoDto.Callee.AccountId == this.Device.LoadInfo.Username;

        // Events where this account is neither caller nor callee are ignored.
        if (!isSelfCaller && !isSelfCallee) {
          return;
        }

        var callerDisplayId = NormalizeDisplayId(callInfoDto.Caller.DisplayId);
        if (callerDisplayId == this.Device.LoadInfo.Username)
        {
          callerDisplayId = this.Device.LoadInfo.Extension;
        }

        // When this account placed the call, the caller is always shown as the configured
        // extension.
        if (isSelfCaller)
        {
          callerDisplayId = this.Device.LoadInfo.Extension;
        }

        var calleeDisplayId = callInfoDto.Callee.ExtensionId ?? callInfoDto.Callee.DisplayId;
          if (calleeDisplayId == this.Device.LoadInfo.Username)
        {
          calleeDisplayId = this.Device.LoadInfo.Extension;
        }
        else
        {
          // The callee counts as external when it has an account id or at most 6 characters; then
          // a leading "+" is stripped.
          var isExternalCall = !(callInfoDto.Callee.AccountId.IsNullOrEmpty()) || calleeDisplayId.Length <= 6;
          if (isExternalCall)
          {
            calleeDisplayId = calleeDisplayId.StripPrefix("+", StringComparison.OrdinalIgnoreCase);
          }

          // For other callees this adds a "+", except for ClickToDial calls still proceeding or
          // ringing. For example, "4915123456789" with no account id has 13 characters, is not
          // external, and becomes "+4915123456789".
          if (VeldeDorSafeLazyBrandingValueExtensions.ClickToDialHack.Value && !isExternalCall && !isClickToDial)
          {
            if (!(callInfoDto.Type == "ClickToDial" && (callInfoDto.State == "Proceeding" || callInfoDto.State == "Ringing"))) {
              calleeDisplayId = "+" + calleeDisplayId.StripPrefix("+", StringComparison.OrdinalIgnoreCase);
            }
          }
        }

        var calleeNumber = NormalizeDisplayId(calleeDisplayId);

        // Initiated and Setup are skipped. Proceeding counts only for the caller's side. Ringing
        // becomes Calling for ClickToDial or a known outgoing call. States not listed are ignored.
        switch (callInfoDto.State)
        {
          case "Initiated":
          case "Setup":
            return;
          case "Proceeding":
            callState = CallState.RemoteRinging;
            if (!isSelfCaller) {
              return;
            }

            break;
          case "Ringing":
            callState = CallState.LocalRinging;
            if (callInfoDto.Type != "ClickToDial" && (call?.Direction != CallDirection.Outgoing)) {
              break;
            }

            callState = CallState.Calling;
            break;
          case "InProgress":
            callState = CallState.Connected;
            break;
          case "OnHold":
            callState = CallState.Held;
            break;
          default:
            return;
        }

        var caller = this.Device.CreateContact(new ContactInfo(callerDisplayId, null, null));
        var callee = this.Device.CreateContact(new ContactInfo(calleeNumber, null, null));
        // The event's raw call id, tag and transport id travel in Data, so commands can address
        // the same leg later.
        this.CallHub.UpdateCall(new CallUpdateInfo(callIdNormalized, callState)
        {
          Called = callee,
          Caller = caller,
          Data = new VeldeDorCall.StateObject
          {
            Type = callInfoDto.Type,
            OriginalId = callInfoDto.Call.CallId,
            Tag = callInfoDto.Call.Tag,
            TransportId = callInfoDto.TransportId,
            ClickToDial = isClickToDial
          }
        });
      }

      private static string NormalizeDisplayId(string displayId)
      {
        return displayId;
      }
    }

    private readonly PeerFeatureImpl peerFeature;
    private class PeerFeatureImpl : PeerFeature<VeldeDorDevice> {
      public PeerFeatureImpl(VeldeDorDevice e) : base(e) { }

      /// <summary>
      /// Returns the peers stored at connect time; no new request is made.
      /// </summary>
      public override Task<Peer[]> FetchPeers()
      {
        return this.Device.KeepAliveDataLocked.ReaderLockForResult(t => Task.FromResult(t.Peers), true);
      }
    }

    private readonly CallHistoryFeatureImpl callHistoryFeature;
    private class CallHistoryFeatureImpl : CallHistoryFeature<VeldeDorDevice> {
      public CallHistoryFeatureImpl(VeldeDorDevice e) : base(e) { }
      public override Task<CallHistoryItem[]> FetchCallHistory()
      {
        // Reads the history through the current session; with no session it returns null.
        return this.Device.KeepAliveDataLocked.ReaderLockForResult(this.FetchCallHistoryLocked, false);
      }

      /// <summary>
      /// Cuts the value with SplitLeft on "/", turns null or WITHHELD (any case) into the unknown
      /// number, and prefixes "+" when more than 10 characters remain. For example, "441234567890"
      /// becomes "+441234567890", while "1234" stays as it is.
      /// </summary>
      private static string NormalizeNumber(string e)
      {
        if (e == null) {
          return Call.UnknownNumber;
        }

        e = e.SplitLeft("/");

        if (e.ToUpper() == "WITHHELD") {
          return Call.UnknownNumber;
        }

        if (e.Length > 10) {
          e = "+" + e;
        }

        return e;
      }

      private async Task<CallHistoryItem[]> FetchCallHistoryLocked(DeviceData data)
      {
        CallHistoryItem[] ret = null;

        if (data == null)
        {
          return ret;
        }

        // Asks for the latest 50 records between DateTime.MinValue and now.
        var getXdrListResponse = await data.Client.GetXdrList(new GetXdrListRequestDto
        {
          ToDate = DateTime.Now, FromDate = DateTime.MinValue, Limit = 50, Offset = 0, IService = 3, IServiceType = 3, ShowUnsuccessful = 1
        });

        // Peers without a number are left out; of peers sharing one Tel value the first is kept.
        var peersByPeerId = data.Peers.Where(pd => pd.Contact.Tel != null).GroupBy(pd => pd.Contact.Tel).ToDictionary(g => g.Key, g => g.First());

        var callHistoryItems = new List<CallHistoryItem>();
        var duplicateControl = new HashSet<DateTime>();
        foreach (var xdr in getXdrListResponse.XdrList.ToEnumerableWithNullCheck())
        {
          var calledName = Call.UnknownNumber;
          var called = NormalizeNumber(xdr.Cld);

          // "<WITHHELD>" is exactly 10 characters, so NormalizeNumber leaves it as it is and it
          // reaches this check; it becomes the name, and the number becomes unknown.
          if (called == "<WITHHELD>")
          {
            calledName = called;
            called = Call.UnknownNumber;
          }

          // Numbers matching a peer's Tel reuse that peer's contact; any other number gets a new
          // contact.
          var calledContact = peersByPeerId.TryGetValue(called, out var calledPeer)
            ? calledPeer.Contact
            : this.Device.CreateContact(
              new ContactInfo(called, calledName, Call.UnknownNumber));

          var caller = NormalizeNumber(xdr.Cli);
          var callerContact = peersByPeerId.TryGetValue(caller, out var callerPeer)
            ? callerPeer.Contact
            : this.Device.CreateContact(
              new ContactInfo(caller, Call.UnknownNumber, Call.UnknownNumber));

          // A record counts as answered when its BitFlags masked with 0xC equal 0x8. Such a record
          // is skipped if an earlier record had the same disconnect time.
          var isAnswered = (xdr.BitFlags & 0xC) == 0x8;
          if (isAnswered)
          {
            var seenIt = duplicateControl.Contains(xdr.DisconnectTime.DateTime);
            if (seenIt)
            {
              continue;
            }
          }

          // Every record's disconnect time is recorded, whatever its flags, so a later answered
          // record with that time is skipped.
          duplicateControl.Add(xdr.DisconnectTime.DateTime);

          // The item's Direction is Outgoing when the masked flags equal 0x4, and Incoming
          // otherwise. IsAnswered here compares connect and disconnect times, not the flags.
          // StartTimeUtc reuses BillTime's ticks and marks them as UTC without converting them.
          callHistoryItems.Add(
            new CallHistoryItem(xdr.IXdr.ToString())
            {
              Direction = (xdr.BitFlags & 0xC) == 0x4 ? CallDirection.Outgoing : CallDirection.Incoming,
              CalledContact = calledContact,
              CallerContact = callerContact,
              Duration = TimeSpan.FromSeconds(xdr.ChargedQuantity),
              StartTimeUtc = new DateTime(xdr.BillTime.DateTime.Ticks, DateTimeKind.Utc),
              IsAnswered = (xdr.UnixConnectTime != xdr.UnixDisconnectTime),
            });
        }

        ret = callHistoryItems.ToArray();

        return ret;
      }
    }

    #endregion


    #region IDisposable Support
    /// <summary>
    /// Only the peer feature is disposed here; the session in KeepAliveDataLocked is closed through
    /// UpdateData.
    /// </summary>
    public void Dispose() {
      this.peerFeature?.Dispose();
    }
    #endregion
  }
}
