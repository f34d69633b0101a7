/*
 * Bundles one ExternalService, one DataExchangeLogger and one AdmissionManager, created with the
 * service object and returned through their interface properties. Every caller of the same service
 * instance therefore shares the same listeners and admission counts.
 */
using DataExchange.Interfaces;

namespace DataExchange.Root.EntryPoint
{
    public class DataExchangeService : IDataExchangeService
    {
        private readonly ExternalService externalService = new ExternalService();
        private readonly DataExchangeLogger dataExchangeLogger = new DataExchangeLogger();
        private readonly AdmissionManager admissionManager = new AdmissionManager();

        public IExternalService ExternalService
        {
            get { return externalService; }
        }

        public IDataExchangeLogger DataExchangeLogger
        {
            get { return dataExchangeLogger; }
        }

        public IAdmissionManager AdmissionManager
        {
            get { return admissionManager; }
        }
    }
}
