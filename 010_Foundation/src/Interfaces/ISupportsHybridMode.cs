/*
 * Queries hybrid mode state: configurations, button count, per-button selection, direct functions,
 * dual-gang status and preferred indices.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface ISupportsHybridMode
    {
        bool IsInHybridMode();
        Enum GetHybridConfigurations();
        bool IsHybridButtonSelectionChanged(Enum hybridConfig, ushort buttonID);
        ushort GetNumberOfHybridButtons();
        bool IsDirectFunctionsAvailable();
        /// <summary>
        /// Indices here are int, like those in PreferredIndices, while the button methods use
        /// ushort.
        /// </summary>
        void SetPreferredIndex(int iCurrentIndex, int iPreferredIndex);
        bool IsDualGangController();
        ushort GetSelectedIndexForButton(ushort iIndex);

        List<int> PreferredIndices { get; set; }
        bool CanShowSubZoneName(int zoneIndex);
    }
}
