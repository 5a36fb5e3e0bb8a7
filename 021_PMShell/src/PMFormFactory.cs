/*
 * Supplies tool forms and device addressers to the shell. A tool form comes from the IoC container
 * and is made embeddable. It is then registered with the reaper, so that when the reaper invokes
 * the callback the form goes back to the composition root.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Device;
using Foundation.Interfaces.Factories;
using FirmwareUpdateGUI;

using TELTANEX.VALRIBEX.Storage;

using Caliburn.Micro;

namespace PMShell
{
    public class PMFormFactory : IFormFactory
    {
        protected IGrimReaper _grimReaper;

        public PMFormFactory(IGrimReaper grimReaper)
        {
            // The reaper is required because every form created here is registered with it.
            if (null == grimReaper) throw new ArgumentNullException();
            _grimReaper = grimReaper;
        }

        public Form Create(Tools type)
        {
            Form form;
            // Only the firmware update tool is known; any other Tools value throws
            // ArgumentException and no form is registered.
            switch (type)
            {
                case Tools.FirmwareUpdateTool:
                    form = IoC.Get<FWGUI>();
                    break;
                default:
                    throw new ArgumentException("No Tool found.");
            }
            // A form with TopLevel off can be hosted as a child control inside another container
            // instead of as its own window.
            form.TopLevel = false;
            _grimReaper.SubscribeForFuneralInvitation(form, ReleasedDoomedForm);
            return form;
        }

        private void ReleasedDoomedForm(object doomedForm)
        {
            if (!(doomedForm is Form))
            {
                // Anything other than a Form is logged and ignored, so no release is attempted for
                // it.
                TelnetLog.Fail("Illegal use of release callback was detected.");
                return;
            }
            Release((Form)doomedForm);
        }

        public IDeviceAddresser Create(List<ushort> address)
        {
            return new DeviceAddresser(address);
        }

        public ISingleAddresser Create()
        {
            return new DeviceAddresser();
        }

        private void Release(Form instance)
        {
            PMCompositionRoot.Instance.Release(instance);
        }
    }
}
