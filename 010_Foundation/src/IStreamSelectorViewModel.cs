/*
 * Tracks AVB stream selection: the selected stream info and talker stream, a selection-mode flag,
 * host info and a TPS change list.
 */
namespace Foundation
{
    public interface IStreamSelectorViewModel
    {
        IAVBStreamInfo SelectedStreamInfo { get; }
        object SelectedTalkerStream { get; set; }
        bool IsInStreamSelectionMode { get; set; }
        HostInfo HostObjectInfo { get; set; }
        ITPSChangeList TPSChanges { get;}
    }
}
