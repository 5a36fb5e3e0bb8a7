/*
 * ReadDefinitions takes definition lines, and the reader exposes classes, types and template rows
 * as dictionaries with integer keys.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IBSSEventLogDefReader
    {
        Dictionary<int, string> EventClasses { get; }
        Dictionary<int, string> EventTypes { get; }
        Dictionary<int, IBSSEventTemplateRow> EventTemplates { get; }
        void ReadDefinitions(string[] lines);
    }
}
