/*
 * A node in a tree of modes: each has a parent, a default child, an original default and an Enum
 * label, plus a flag for whether an undo entry should be created when it changes.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IMode
    {
        IMode OriginalDefault { get; }
        IMode DefaultChild { get; set; }
        IMode Parent { get; set; }
        Enum Label { get; }
        ITree MyTree { get; set; }
        bool IsDefault { get; }
        bool UndoShouldBeCreatedWhenIChange { get; }
    }
}
