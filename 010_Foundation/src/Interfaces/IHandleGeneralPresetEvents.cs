/*
 * Receives a list of newly created preset configuration columns.
 */
using System.Collections.Generic;
using Foundation;

namespace Foundation.Interfaces
{
    public interface IHandleGeneralPresetEvents
    {
        void HandleNewPresets(List<IPresetConfigurationColumn> newPresets);
    }
}
