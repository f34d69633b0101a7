using System;

namespace DataExchange.Interfaces
{
    /// <summary>
    /// Events whose source is of a class carrying this attribute are not logged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class NonLoggableAttribute : Attribute
    {
    }
}
