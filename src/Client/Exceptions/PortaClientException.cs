/*
 * Exception that carries a code and a message. The base exception text reads "message (code X)",
 * while Code and Message return each part as it was passed in.
 */
using System;

namespace Device.VeldeDor.Client.Exceptions
{
    public class PortaClientException : Exception
    {
        private readonly string _code;
        private readonly string _message;
        public string Code { get { return _code; } }
        public string Message { get { return _message; } }

        public PortaClientException(string code, string message, Exception inner = null) : base($"{message} (code {code})", inner)
        {
            _code = code;
            _message = message;
        }
    }
}
