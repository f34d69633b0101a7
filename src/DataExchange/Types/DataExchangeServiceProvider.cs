/*
 * Gives access to the process-wide IDataExchangeService, which is looked up by name from the root
 * service provider on first need and then cached. The instance property only forwards to the
 * static one.
 */
using System;
using DataExchange.Interfaces;
using DataExchange.Root.EntryPoint;

namespace DataExchange.Types
{
    /// <summary>
    ///  This class provides a simple way to GlobalDataExchangeService
    /// </summary>
    public class DataExchangeServiceProvider : MarshalByRefObject
    {
        /// <summary>
        /// Get DataExchangeService
        /// </summary>
        public virtual IDataExchangeService DataExchangeService
        {
            get { return GlobalDataExchangeService; }
        }

        /// <summary>
        /// Get DataExchangeService
        /// </summary>
        public static IDataExchangeService GlobalDataExchangeService
        {
            get
            {
                IDataExchangeService result = null;
                lock (syncObj)
                {
                    result = dataExchangeService;
                }

                // The lookup runs outside the lock, so callers arriving at the same time may each
                // look up. Only the first non-null result is cached, and a null result is never
                // cached, so the next call tries again.
                if (result == null)
                {
                    result = DataExchange.Root.EntryPoint.Root.VersionRoot.ServiceProvider.GetService("IDataExchangeService", null) as IDataExchangeService;
                    lock (syncObj)
                    {
                        if (dataExchangeService == null)
                            dataExchangeService = result;
                    }
                }
                return result;
            }
        }

        private static readonly object syncObj = new object();
        private static IDataExchangeService dataExchangeService = null;
    }
}
