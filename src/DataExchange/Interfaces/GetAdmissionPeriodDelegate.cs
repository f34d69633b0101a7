using System;

namespace DataExchange.Interfaces
{
    /// <summary>
    /// Tells how long a granted admission lasts after its grant or renewal.
    /// </summary>
    public delegate TimeSpan GetAdmissionPeriodDelegate(string admissionType, object admissionObject);
}
