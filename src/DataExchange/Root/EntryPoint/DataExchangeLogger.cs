/*
 * Fans logged events out to the registered listeners. The public log methods wrap their arguments
 * in LogData. Log discards an event whose source type carries NonLoggableAttribute, inherited ones
 * included, and otherwise hands it to each listener whose ShouldLog accepts it. Delivery runs
 * outside the lock on a snapshot of the list, so a listener added meanwhile sees only later
 * events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DataExchange.Interfaces;

namespace DataExchange.Root.EntryPoint
{
    /// <summary>
    /// Hands each event to the listeners that want it; events from [NonLoggable] sources are
    /// dropped.
    /// </summary>
    public class DataExchangeLogger : IDataExchangeLogger
    {
        private readonly object syncObj = new object();
        private readonly List<ILogListener> listeners = new List<ILogListener>();

        public void AddListener(ILogListener listener)
        {
            // Initialize runs before the listener joins the list; if it throws, the listener is
            // never added.
            listener.Initialize();
            lock (syncObj)
                listeners.Add(listener);
        }

        public void LogError(object source, string message, params object[] parameters)
        {
            Log(new LogData(TraceEventType.Error, source, message, parameters, null));
        }

        public void LogWarning(object source, string message, params object[] parameters)
        {
            Log(new LogData(TraceEventType.Warning, source, message, parameters, null));
        }

        public void LogException(object source, Exception exception)
        {
            // The exception's own message becomes the event message, with an empty parameter
            // array.
            Log(new LogData(TraceEventType.Error, source, exception.Message, new object[0], exception));
        }

        private void Log(LogData logData)
        {
            // A Type passed as the source stands for its class.
            Type sourceType = logData.Source as Type ?? (logData.Source == null ? null : logData.Source.GetType());
            if (sourceType != null && sourceType.IsDefined(typeof(NonLoggableAttribute), true))
                return;

            ILogListener[] current;
            lock (syncObj)
                current = listeners.ToArray();
            foreach (ILogListener listener in current)
            {
                if (listener.ShouldLog(logData))
                    listener.LogEvent(logData);
            }
        }
    }
}
