/*
 * Declares an importer that reads a stream into event log rows, and the row types it yields: a log
 * row is a template row (id, type, class, name, description, help text) plus its timestamp,
 * message and class text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Foundation.Interfaces;

namespace NetworkUtils
{
    public interface IImportRALRAREXEventLog
    {
        IEnumerable<IBSSEventLogRow> Import(Stream sr);
    }

    public class RALRAREXEventTemplateRow : IBSSEventTemplateRow
    {
        public int ID { get; set; }
        public int Type { get; set; }
        public int Class { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string HelpString { get; set; }
    }

    public class RALRAREXEventLogRow : RALRAREXEventTemplateRow, IBSSEventLogRow
    {
        public DateTime Timestamp { get; set; }
        public string Message { get; set; }
        public string ClassString { get; set; }
    }
}
