/*
 * Plain model for a named set of bandpasses that sits under a parent group and is identified by
 * its own Guid.
 */
using System;
using System.Collections.Generic;
using TELTANEX.VALRIBEX.Storage;

namespace PMComponents.ViewModels
{
    public class CircuitBandpassGroup : IGroupingItemModel
    {
        /// <summary>
        /// Every construction gets a fresh GuidId, and the passed list itself is stored rather than
        /// a copy.
        /// </summary>
        public CircuitBandpassGroup(string name, List<IBandpass> bpList, Guid parent)
        {
            Name = name;
            Bandpasses = bpList;
            GuidId = Guid.NewGuid();
            IsUserGroup = false;
            ParentGuid = parent;
        }

        public Guid GuidId { get; set; }

        public Guid ParentGuid { get; set; }

        public string Name { get; set; }

        public List<IBandpass> Bandpasses { get; set; }

        public bool IsUserGroup { get; set; }
    }
}
