namespace DataExchange.Interfaces
{
    /// <summary>
    /// Limits how many objects may hold an admission of one type at once.
    /// </summary>
    public interface IAdmissionManager
    {
        bool RequestAdmission(string admissionType, object admissionObject, GetAdmissionPeriodDelegate getAdmissionPeriod);
        void StopAdmission(string admissionType, object admissionObject);
    }
}
