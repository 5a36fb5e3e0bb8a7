/*
 * Three Log overloads record one event for a node. Each longer overload adds fields to the shorter
 * one: the second adds an event ID, and the third adds a device event category ID and a group
 * name.
 */
using System;

namespace Foundation.Interfaces
{
    public interface ILogEvents
    {
        void Log(ushort node, LogType type, LogCategory cat, LogPriority pri, DateTime dt, String eventName, String eventDetail);
        void Log(ushort node, Int32 eventID, LogType type, LogCategory cat, LogPriority pri, DateTime dt, String eventName, String eventDetail);
        void Log(ushort node, Int32 eventID, LogType type, LogCategory cat, LogPriority pri, DateTime dt, String eventName, String eventDetail, Int32 deviceEventCategoryID, String groupName);
    }
}
