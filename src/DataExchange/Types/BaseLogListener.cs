/*
 * Base for log listeners that keeps an optional settings dictionary from construction, lets every
 * event through ShouldLog by default, and routes Dispose into the overridable Close.
 */
using System;
using System.Collections.Generic;
using DataExchange.Interfaces;

namespace DataExchange.Types
{
    [NonLoggable]
    public abstract class BaseLogListener : ILogListener, IDisposable
    {
        protected bool isClosed;
        protected Dictionary<string, string> settings;

        public abstract void Initialize();

        public BaseLogListener()
        {
        }

        public BaseLogListener(Dictionary<string, string> settings)
        {
            this.settings = settings;
        }

        public virtual void LogEvent(ILogData logData) { }

        public virtual bool ShouldLog(ILogData logData) { return true; }

        #region IDisposable Members

        /// <summary>
        /// Overrides should call this base so isClosed is set; the base class itself never reads
        /// the flag.
        /// </summary>
        public virtual void Close()
        {
            isClosed = true;
        }

        public void Dispose()
        {
            Close();
        }

        #endregion IDisposable Members
    }
}
