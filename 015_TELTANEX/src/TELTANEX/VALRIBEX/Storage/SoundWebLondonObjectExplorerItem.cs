/*
 * Tree item for a Soundweb London object. On double-click it opens the object's associated surface
 * screen and raises the object's explorer selection event. The constructor hooks the model's
 * name-changed event so DisplayName refreshes, and Dispose unhooks it. Child filtering is checked
 * only while the state machine is outside both the NotConfigureAudio and SoundwebLondon.None
 * modes.
 */
using System.Windows.Input;

using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Venue;

using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
   public class SoundWebLondonObjectExplorerItem : ObjectExplorerItem,
                                             IDoubleClickAction
   {
      
      public SoundWebLondonObjectExplorerItem(IObjectExplorerItemData data,
         SoundWebObjectFolderExplorerItem soundWebLondonFolderExplorerItem,
                                       IHaveSessionChangedEvent sessionChanged,
                                       IWindowGovernor     windowGovernor,
                                       IPreferences        preferences,
                                       IStateMachine       stateMachine,
                                       IDeviceWindowHelper deviceWindowHelper)
         : base(data, soundWebLondonFolderExplorerItem, sessionChanged, windowGovernor, preferences, stateMachine)
      {
         // Kept for HandleDoubleClick, which uses it to look up the device that owns the model's
         // node.
         _deviceWindowHelper = deviceWindowHelper;
         ((_model as ISoundwebLondonObject) as IWirableObject).NameChanged += SoundWebLondonObjectExplorerItem_NameChanged;
      }

      public void HandleDoubleClick(MouseButtonEventArgs e)
      {
         // Auto-compositing is turned on for the rest of the handler and turned off again after
         // the selection event.
         Caretaker.Instance.IsAutoCompositing = true;

         // The screen opens only when the node's device is a Soundweb device view model; otherwise
         // the handler just raises the selection event.
         var parentDevice = _deviceWindowHelper.GetDevice(_model.INode) as ISoundwebDeviceViewModel;
         if (parentDevice != null && _model is ISoundwebLondonObject)
         {
            // Equality means only Control may be held; then screen selection, auto zoom and the
            // grab bar are suspended while the screen opens.
            if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
            {
               using (new SuspendAction(Foundation.SuspendAction.SuspendActionType.ScreenSelection |
                                        Foundation.SuspendAction.SuspendActionType.AutoZoom |
                                        Foundation.SuspendAction.SuspendActionType.GrabBar))
               {
                  WPFDeviceScreenManager.FindOrCreateAndThenShowScreen((_model as ISoundwebLondonObject).AssociatedSurface);
               }
            }
            else
            {
               WPFDeviceScreenManager.FindOrCreateAndThenShowScreen((_model as ISoundwebLondonObject).AssociatedSurface);
            }
            // Lets queued Windows Forms messages run after the screen is shown and before the
            // selection event is raised.
            System.Windows.Forms.Application.DoEvents();
         }

         (_model as ISoundwebLondonObject).FireExplorerSelectionEvent();
         Caretaker.Instance.IsAutoCompositing = false;
      }

      public bool CanDoubleClickNonSelectable
      {
         get
         {
            // Always false for this item.
            return false;
         }
      }
      #region Disposal



      /// <summary>
      /// Unhooks the name handler added in the constructor, then runs the base disposal.
      /// </summary>
      public override void Dispose()
      {
         ((_model as ISoundwebLondonObject) as IWirableObject).NameChanged -= SoundWebLondonObjectExplorerItem_NameChanged;
         base.Dispose();
      }

      #endregion

      protected override bool CheckForFilteredChildren
      {
         get
         {
            // True only when the state machine is in neither mode, for example false during
            // SoundwebLondon.None.
            return !_stateMachine.IsInMode(ConfigureAudio.NotConfigureAudio) &&
                   !_stateMachine.IsInMode(SoundwebLondon.None);
         }
      }

      void SoundWebLondonObjectExplorerItem_NameChanged(string newName)
      {
         // The new name itself is unused; raising the change for DisplayName makes bound views
         // read the name again.
         NotifyOfPropertyChange(() => DisplayName);
      }
   }
}
