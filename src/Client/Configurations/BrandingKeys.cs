namespace Device.VeldeDor.Client.Configurations
{
    /// <summary>Names of the host's settings that the plug-in reads.</summary>
    public static class BrandingKeys
    {
        /// <summary>The answer mode that the websocket client sends by default (CALLEE or TRANSFEROR).</summary>
        public const string VeldeDorCalleeAnswerMode = "VeldeDorCalleeAnswerMode";

        /// <summary>The answer mode that the device gives its websocket client.</summary>
        public const string VeldeDorMobileClientAnswerMode = "VeldeDorMobileClientAnswerMode";

        /// <summary>Whether internal callees are shown with a leading "+".</summary>
        public const string VeldeDorClickToDialHack = "VeldeDorClickToDialHack";
    }

    /// <summary>Names of client properties set by name.</summary>
    public static class ClientPropertyKeys
    {
        /// <summary>WebSocketSharp's WebSocket.Log, whose setter is not public.</summary>
        public const string Logger = "Log";
    }
}
