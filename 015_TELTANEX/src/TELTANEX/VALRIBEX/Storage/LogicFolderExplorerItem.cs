/*
 * Provides a logic folder in the device tree, specialised from the wire-surface folder. It points
 * its screen at the LogicParent wire surface of its virtual device, builds logic sub-configuration
 * children, and labels logic objects by the description of their logic object type. It also allows
 * dragging in three specific modes.
 */
using System;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Foundation;
using Foundation.Enumerations;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public class LogicFolderExplorerItem : WireSurfaceFolderExplorerItem
    {
        public LogicFolderExplorerItem(IObjectExplorerItemData data, IDeviceExplorerItem parent,
                                        IWindowGovernor windowGovernor,
                                        IPreferences preferences,
                                        IStateMachine stateMachine,
                                        IDeviceWindowHelper deviceWindowHelper)
            : base(data, parent, windowGovernor, preferences, stateMachine, deviceWindowHelper)
        {
        }

        #region Overrides - Implementation

        protected override IWireSurfaceScreenKey ScreenKey
        {
            get
            {
                // Only a VirtualDevice model yields a key; any other model is logged and gives no
                // screen key.
                var model = _model as VirtualDevice;
                if (model != null)
                    return new WireSurfaceScreenKey(model.Node.Key, WireSurfaceType.LogicParent);
                else
                {
                    TelnetLog.Fail("Unexpected model in LogicFolderExplorerItem");
                    return null;
                }
            }
        }

        protected override ITreeViewItem MakeSubConfigurationExplorerItem(Object obj)
        {
            // An obj that is not an ISubConfiguration reaches the item data as null, because the
            // cast uses as.
            return new LogicSubConfigurationExplorerItem(new SubConfigurationExplorerItemData(obj as ISubConfiguration, (Object)_model),
                                                       _parent as IDeviceExplorerItem,
                                                       _windowGovernor, _preferences, _stateMachine, _deviceWindowHelper);
        }

        protected override String GetItemType(ISoundwebLondonObject item)
        {
            var retVal = string.Empty;
            ILogicObject logicItem = item as ILogicObject;
            // Logic objects are labelled with their type description, and anything else falls back
            // to the base label.
            if (logicItem != null)
            {
                retVal = logicItem.LogicObjectType.GetDescription();
            }
            else
            {
                retVal = base.GetItemType(item);
            }

            return retVal;
        }

        public override bool IsDragSource
        {
            get
            {
                // If any one of these three modes is active, the folder can be dragged whatever
                // the base says; otherwise the base rule decides.
                if (_stateMachine.IsInMode(ThirdPartyControllerModes.Off) ||
                    _stateMachine.IsInMode(AuxiliaryDisplay.Hide) ||
                    _stateMachine.IsInMode(ConfigureAudio.Link))
                {
                    return true;
                }

                return base.IsDragSource;
            }
        }

        #endregion
    }

}
