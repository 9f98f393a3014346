// Part of the plain stand-in for the host's framework (UC.Common), which is not available here.
using System;
using System.Net;

namespace UC.Common.Exceptions
{
    /// <summary>Thrown out of a keep-alive pass to end the device's keep-alive loop.</summary>
    public class TerminateKeepAliveException : Exception
    {
        public TerminateKeepAliveException(string message, Exception inner) : base(message, inner) { }
    }

    public class AuthoritiveFailureException : Exception
    {
        public enum FailureType { BadCredentials }

        public FailureType Type { get; }

        public AuthoritiveFailureException(FailureType type, Exception inner) : base(type.ToString(), inner)
        {
            Type = type;
        }
    }

    /// <summary>A reply whose status is not a success.</summary>
    public class HttpResponseException : Exception
    {
        public HttpStatusCode StatusCode { get; }
        public string Content { get; }

        public HttpResponseException(HttpStatusCode statusCode, string content) : base($"HTTP {(int)statusCode}: {content}")
        {
            StatusCode = statusCode;
            Content = content;
        }
    }
}
