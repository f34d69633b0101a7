/*
 * Declares a lookup from a registration code to a dictionary of registration settings.
 */
using System.Collections.Generic;

namespace DataExchange.Interfaces
{
    public interface ITransportRegistrator
    {
        IDictionary<string, string> GetRegistrationInfo(string registrationCode);
    }
}
