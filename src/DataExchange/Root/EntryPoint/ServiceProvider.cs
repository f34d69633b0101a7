namespace DataExchange.Root.EntryPoint
{
    /// <summary>
    /// Answers the engine's services by name.
    /// </summary>
    public class ServiceProvider
    {
        private readonly object syncObj = new object();
        private DataExchangeService dataExchangeService;

        /// <summary>
        /// "IDataExchangeService" gives the one DataExchangeService, created on the first request;
        /// any other name gives null.
        /// </summary>
        public object GetService(string serviceName, object context)
        {
            if (serviceName != "IDataExchangeService")
                return null;
            lock (syncObj)
            {
                if (dataExchangeService == null)
                    dataExchangeService = new DataExchangeService();
                return dataExchangeService;
            }
        }
    }
}
