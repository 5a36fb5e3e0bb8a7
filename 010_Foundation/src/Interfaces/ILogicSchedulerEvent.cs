/*
 * One scheduled event with a subject, description, Guid id, recurrence string and start, end and
 * current trigger times. It can be written to XML through LINQ to XML and also through
 * XmlTextWriter and XmlTextReader.
 */
using System;
using System.Xml;

namespace Foundation.Interfaces
{
    public interface ILogicSchedulerEvent : ILinqXml
    {
        String Subject { get; set; }
        String Description { get; set; }
        Guid Id { get; set; }
        String Recurrence { get; set; }
        /// <summary>
        /// Enabled and IsChanged have no setters, so callers cannot change them through this
        /// interface.
        /// </summary>
        Boolean Enabled { get; }
        Boolean IsRecurring { get; set; }
        DateTime StartDateTime { get; set; }
        DateTime EndDateTime { get; set; }
        Boolean IsChanged { get; }

        void BringEventUpToDate();
        DateTime CurrentTriggerTime { get; set; }
        
        void ToXml(XmlTextWriter w);
        void FromXml(XmlTextReader r);
    }
}
