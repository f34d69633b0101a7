/*
 * Declares what an exchange package exposes: an identifier, seven DataSet sections including the
 * exchanged Data, a Properties dictionary, a settable Information string, a creation time and a
 * Copy method that returns another package.
 */
using System;
using System.Collections;
using System.Data;

namespace DataExchange.Interfaces
{
    /// <summary>
    /// An exchange package: its sections, exchanged data and run-time properties.
    /// </summary>
    public interface IDataDescription
    {
        Guid Identifier { get; }
        DataSet TaskInfo { get; }
        DataSet DataInfo { get; }
        DataSet TransformationInfo { get; }
        DataSet ExchangeInfo { get; }
        DataSet ProviderInfo { get; }
        DataSet AdditionalInfo { get; }
        DataSet Data { get; }
        IDictionary Properties { get; }
        string Information { get; set; }
        DateTime CreationTime { get; }
        IDataDescription Copy();
    }
}
