/*
 * Declares a logger that accepts listeners and records errors, warnings and exceptions, each tied
 * to a source object.
 */
using System;

namespace DataExchange.Interfaces
{
    public interface IDataExchangeLogger
    {
        void AddListener(ILogListener listener);
        void LogError(object source, string message, params object[] parameters);
        void LogWarning(object source, string message, params object[] parameters);
        void LogException(object source, Exception exception);
    }
}
