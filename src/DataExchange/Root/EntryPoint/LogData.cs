/*
 * Holds one log event for listeners to read. The constructor stores the event type, source,
 * message, parameter array and exception, and each read-only property returns its field unchanged.
 * The parameter array is kept by reference, so later changes by the caller show through
 * Parameters.
 */
using System;
using System.Diagnostics;
using DataExchange.Interfaces;

namespace DataExchange.Root.EntryPoint
{
    public class LogData : ILogData
    {
        private readonly TraceEventType eventType;
        private readonly object source;
        private readonly string message;
        private readonly object[] parameters;
        private readonly Exception exception;

        /// <summary>
        /// Any argument may be null; DataExchangeLogger passes a null exception for errors and
        /// warnings.
        /// </summary>
        public LogData(TraceEventType eventType, object source, string message, object[] parameters, Exception exception)
        {
            this.eventType = eventType;
            this.source = source;
            this.message = message;
            this.parameters = parameters;
            this.exception = exception;
        }

        public TraceEventType EventType
        {
            get { return eventType; }
        }

        public object Source
        {
            get { return source; }
        }

        public string Message
        {
            get { return message; }
        }

        public object[] Parameters
        {
            get { return parameters; }
        }

        public Exception Exception
        {
            get { return exception; }
        }
    }
}
