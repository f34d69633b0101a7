namespace DataExchange.Interfaces
{
    /// <summary>
    /// The engine's service: external connections, logging and admissions.
    /// </summary>
    public interface IDataExchangeService
    {
        IExternalService ExternalService { get; }
        IDataExchangeLogger DataExchangeLogger { get; }
        IAdmissionManager AdmissionManager { get; }
    }
}
