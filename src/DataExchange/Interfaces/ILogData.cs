using System;
using System.Diagnostics;

namespace DataExchange.Interfaces
{
    /// <summary>
    /// One logged event, as a listener reads it.
    /// </summary>
    public interface ILogData
    {
        TraceEventType EventType { get; }
        object Source { get; }
        string Message { get; }
        object[] Parameters { get; }
        Exception Exception { get; }
    }
}
