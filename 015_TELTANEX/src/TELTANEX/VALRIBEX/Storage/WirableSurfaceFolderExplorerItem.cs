/*
 * Two tree items. The folder fills its children by wrapping each sub-object, in address order, in
 * a wirable object item and handing it the folder's own session, window, preference, state-machine
 * and device-helper services. The wirable object item opens its surface screen on double-click,
 * raises its selection event and refreshes DisplayName when its model is renamed. It hooks the
 * name event in its constructor and unhooks it in Dispose.
 */
using Foundation;
using Foundation.Interfaces;

using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
   public class WirableSurfaceFolderExplorerItem : ObjectExplorerItem
    {
        public WirableSurfaceFolderExplorerItem(IObjectExplorerItemData data, IDeviceExplorerItem parent, IWindowGovernor windowGovernor, IPreferences preferences, IStateMachine stateMachine,  IDeviceWindowHelper deviceWindowHelper)
            : base(data, parent, windowGovernor, preferences, stateMachine, deviceWindowHelper)
        {
        }

        #region Tree Support

        /// <summary>
        /// Each sub-object becomes a new WirableObjectExplorerItem with this folder as its parent.
        /// </summary>
        protected override void AddChildObjects(Object obj)
        {
            foreach (Object o in obj.Objects.AddressOrderedCollection)
            {
                var newWirableSurfaceExplorerItem = new WirableObjectExplorerItem(new ObjectExplorerItemData(o), this, _sessionChanged, _windowGovernor,
                                                                            _preferences, _stateMachine, _deviceWindowHelper);

                if (newWirableSurfaceExplorerItem.Children.Count >= 0)
                {
                    Children.Add(newWirableSurfaceExplorerItem);
                }
            }

        }

        #endregion
    }

   public class WirableObjectExplorerItem : ObjectExplorerItem,
                                         IDoubleClickAction
    {
      public WirableObjectExplorerItem(IObjectExplorerItemData data, WirableSurfaceFolderExplorerItem wirableSurfaceFolderExplorerItem, IHaveSessionChangedEvent sessionChanged, IWindowGovernor windowGovernor,
                                        IPreferences preferences, IStateMachine  stateMachine, IDeviceWindowHelper deviceWindowHelper)
            : base(data, wirableSurfaceFolderExplorerItem, sessionChanged, windowGovernor, preferences, stateMachine)
        {
            // Kept for HandleDoubleClick, which uses it to look up the device that owns the
            // model's node.
            _deviceWindowHelper = deviceWindowHelper;
            (_model as IWirableObject).NameChanged += WirableObjectExplorerItem_NameChanged;
        }

        void WirableObjectExplorerItem_NameChanged(string newName)
        {
            // The new name is unused; raising the change for DisplayName makes bound views read
            // the name again.
            NotifyOfPropertyChange(() => DisplayName);
        }

        #region Ancestor Base Overrides

        public void HandleDoubleClick(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Auto-compositing is on for the rest of the handler and switched off after the
            // selection event.
            Caretaker.Instance.IsAutoCompositing = true;

            // Any non-null device qualifies here, unlike the Soundweb London item, which requires
            // a Soundweb device view model.
            var parentDevice = _deviceWindowHelper.GetDevice(_model.INode);
            if (parentDevice != null && _model is IWirableObject)
            {
                // Only Control held: screen selection, auto zoom and the grab bar are suspended
                // while the screen opens.
                if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
                {
                    using (new SuspendAction(Foundation.SuspendAction.SuspendActionType.ScreenSelection |
                                             Foundation.SuspendAction.SuspendActionType.AutoZoom |
                                             Foundation.SuspendAction.SuspendActionType.GrabBar))
                    {
                        WPFDeviceScreenManager.FindOrCreateAndThenShowScreen((_model as IWirableObject).AssociatedSurface);
                    }
                }
                else
                {
                    WPFDeviceScreenManager.FindOrCreateAndThenShowScreen((_model as IWirableObject).AssociatedSurface);
                }
                // Lets queued Windows Forms messages run before the selection event is raised.
                System.Windows.Forms.Application.DoEvents();
            }

            (_model as IWirableObject).FireExplorerSelectionEvent();
            Caretaker.Instance.IsAutoCompositing = false;
        }

       public bool CanDoubleClickNonSelectable
       {
          get
          {
             return false;
          }
       }

      /// <summary>
      /// Unhooks the name handler added in the constructor before the base disposal.
      /// </summary>
      public override void Dispose()
      {
         (_model as IWirableObject).NameChanged -= WirableObjectExplorerItem_NameChanged;
         base.Dispose();
      }

      #endregion
   }
}
