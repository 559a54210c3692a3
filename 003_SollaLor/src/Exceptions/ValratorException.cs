/*
 * Wraps a StatusCode with an ordinary exception so that a catcher can branch on the code. Every
 * constructor sets StatusCode, and the overloads differ only in the message and inner exception
 * they pass to the base Exception.
 */
using System;
using SollaLor.Enums;

namespace SollaLor.Exceptions
{
    public class ValratorException : Exception
    {
        public StatusCode StatusCode { get; set; }

        public ValratorException(StatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        public ValratorException(StatusCode statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        /// <summary>
        /// The inner exception's Message becomes this exception's own message.
        /// </summary>
        public ValratorException(StatusCode statusCode, Exception ex)
            : base(ex.Message, ex)
        {
            StatusCode = statusCode;
        }

        public ValratorException(StatusCode statusCode, string message, Exception inner)
            : base(message, inner)
        {
            StatusCode = statusCode;
        }
    }
}
