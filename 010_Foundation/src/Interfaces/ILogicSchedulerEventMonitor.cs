/*
 * Tracks scheduler events in a dictionary keyed by Guid. It can add, update, find and remove
 * events by id, and it writes XML through LINQ to XML as well as through XmlTextWriter and
 * XmlTextReader.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Foundation.Interfaces
{
    public interface ILogicSchedulerEventMonitor : ILinqXml
    {
        String ParentName { get; set; }
        void AddEvent(ILogicSchedulerEvent saEvent);
        void UpdateEvent(ILogicSchedulerEvent saEvent);
        ILogicSchedulerEvent FindEvent(Guid eventId);
        /// <summary>
        /// Because the dictionary is keyed by Guid, two entries with the same key cannot both be
        /// stored.
        /// </summary>
        Dictionary<Guid, ILogicSchedulerEvent> EventList { get; set; }
        Dictionary<Guid, ILogicSchedulerEvent> GetClonedEvents();
        void RemoveEvent(Guid eventId);
        void ToXml(XmlTextWriter w);
        void FromXml(XmlTextReader r);
    }
}
