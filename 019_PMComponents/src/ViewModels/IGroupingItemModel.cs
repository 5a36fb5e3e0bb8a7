/*
 * Grouping item contract: Guid identity and parent Guid, name, bandpass list and a read-only user
 * group flag.
 */
using System;
using System.Collections.Generic;
using TELTANEX.VALRIBEX.Storage;

namespace PMComponents.ViewModels
{
    public interface IGroupingItemModel
    {
        Guid GuidId { get; set; }
        Guid ParentGuid { get; set; }
        string Name { get; set; }
        List<IBandpass> Bandpasses { get; set; }
        bool IsUserGroup { get; }
    }
}
