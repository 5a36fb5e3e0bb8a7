/*
 * An ICommand whose constructor ignores its arguments and always reports canAddAction as false,
 * while Execute and Unexecute both return false without acting.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Foundation;
using Foundation.Interfaces;
using Component=System.ComponentModel.Component;

namespace WiringUI
{
    public class UndoSaveAVBStreamsMapping : ICommand
    {
        public UndoSaveAVBStreamsMapping(List<IVenueObject> selectedLeafItems, IWpfDeviceScreenManager deviceScreenManager, out bool canAddAction)
        {
            // C# requires the out parameter to be assigned before the constructor returns.
            canAddAction = false;
        }

        public bool Execute()
        {
            return false;
        }

        public bool Unexecute()
        {
            return false;
        }
    }
}
