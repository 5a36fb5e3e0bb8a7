/*
 * An event log row is a template row plus a timestamp, a message and class text.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IBSSEventLogRow : IBSSEventTemplateRow
    {
        DateTime Timestamp { get; set; }
        string Message { get; set; }
        string ClassString { get; set; }
    }
}
