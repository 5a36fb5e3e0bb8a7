/*
 * Item data for a sub-configuration explorer item. It keeps the sub-configuration next to the
 * object passed to the base as Model, and both are fixed at construction.
 */
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using System;

namespace TELTANEX.VALRIBEX.Storage
{
    public class SubConfigurationExplorerItemData : ObjectExplorerItemData, ISubConfigurationExplorerItemData
    {
        public ISubConfiguration SubConfig { get; private set; }

        public SubConfigurationExplorerItemData(ISubConfiguration subConfig, Object obj)
            : base(obj)
        {
            SubConfig = subConfig;
        }
    }
}
