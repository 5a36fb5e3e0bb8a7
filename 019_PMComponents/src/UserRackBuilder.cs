/*
 * Places a copy of a saved rack template on a venue surface when the template is dropped there.
 * The constructor stores the template as an XML string, and each drop parses that string into a
 * new RackTemplate. A drop then creates a rack container with one device per product name,
 * optionally readdresses those devices to a block the user picks, and applies the bandpass labels
 * channel by channel. It also attaches the template and, for VRack templates, the output wiring
 * mode to the rack model, and sets the amplifier model for HD-series devices. A window-disabling
 * wait cursor is held while devices are added.
 */
using Caliburn.Micro;
using ControlPanels;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.PMComponents;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using PMComponents.Interfaces;
using Storage.Models;
using Storage.RackBuilder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Utilities;
using Utilities.ViewModels;

namespace PMComponents
{
    public class UserRackBuilder : IDropAt<ContainerPanelViewModel>
    {
        private const string HDSeriesProductName = "I-Tech HD Series";
        internal const uint AmplifierObjectId = 1703936u;
        internal const ushort AmpModelStateVariableId = 0;

        private readonly IAddressRacksViewModel _addressRacksViewModel;
        private readonly IWindowGovernor _windowGoverner;
        private readonly string _xmlString;
        private readonly IEventAggregator _events;

        public UserRackBuilder(IRackTemplate template, IWindowGovernor windowGoverner, IAddressRacksViewModel addressRacksViewModel, IEventAggregator events)
        {
            // Serializing here fixes the template's state at construction, so later changes to the
            // template object do not change what is dropped.
            _xmlString = template.ToXml().ToString();
            _windowGoverner = windowGoverner;
            _events = events;
            _addressRacksViewModel = addressRacksViewModel;
        }

        public void DropAt(Point point, ISurface surface)
        {
            if (_xmlString == null)
            {
                return;
            }

            RackTemplate newTemplate = new RackTemplate();

            // A new template is built on each drop, so racks from repeated drops do not share one
            // template instance.
            newTemplate.FromXml(XElement.Parse(_xmlString));

            var customRackViewModel = AddRackTemplate(surface as IPMVenueViewModel, newTemplate, point);

            // Zoom runs only when a rack was created and the preference is on; the cast assumes
            // the surface supports zooming.
            if (customRackViewModel != null && TeltaNexApplication.PMPreferences.AutomaticZoomFitEnabled)
            {
                ((IZoomSupport)surface).ZoomToFit();
            }
        }

        private ICustomRackViewModel AddRackTemplate(IPMVenueViewModel surface, IRackTemplate template, Point location)
        {
            ICustomRackViewModel viewModel;

            if (template.ProductName == "VRack12000" || template.ProductName == "VRack4x3500")
            {
                viewModel = AddRackTemplate(surface, location, template.ProductNames, template.BandpassLabels);
            }
            else
            {
                viewModel = AddRackTemplate(surface, location, template.ProductNames, template.BandpassLabels);
            }

            // A null view model means the address dialog was cancelled, the rack could not be
            // created, or a VRack template had no devices, so nothing else is configured.
            if (viewModel != null)
            {
                (viewModel.Model as PMRackModel).Template = template;
                // The wiring mode is derived from the bandpass labels only for VRack templates.
                if (template is VRackTemplate)
                {
                    (viewModel.Model as PMRackModel).OutputWiringMode = VRackTemplate.GetVRackOutputWiringMode(template.BandpassLabels.ToArray());
                }
                // This runs after Template is assigned because it reads the template back from the
                // rack.
                SetRackTemplateDevicePowerModels(surface, viewModel.Model as PMRackModel);
            }
            return viewModel;
        }

        /// <summary>
        /// Assumes that ProductNames, AmplifierModels and the rack's AllNodes line up by index, so
        /// position i in each list describes the same device.
        /// </summary>
        private void SetRackTemplateDevicePowerModels(IPMVenueViewModel surface, PMRackModel rack)
        {
            IRackTemplate template = rack.Template;
            if (template == null || template.ProductNames == null || template.ProductNames.Count == 0)
                return;


            for (int i = 0; i < template.ProductNames.Count; i++)
            {
                if (template.ProductNames[i] == HDSeriesProductName)
                {
                    string amplifierModel = template.AmplifierModels[i];
                    Node rackChildDevice = rack.AllNodes[i];
                    TelnetLog.Assert(rackChildDevice != null && rackChildDevice.ProductName == HDSeriesProductName);
                    SetAmpPowerModel(amplifierModel, rackChildDevice);
                }
            }
        }

        private ICustomRackViewModel AddRackTemplate(IPMVenueViewModel surface, Point location, List<string> productNames, IList<string> bandpassLabels)
        {
            ICustomRackViewModel viewModel = null;

            // Add the rack, and the amplifiers that are in it
            if (productNames[0] == "VRack12000" || productNames[0] == "VRack4x3500")
            {
                // A VRack name with no device entries after it is treated as invalid: the code
                // asserts and returns no rack.
                if (productNames.Count == 1)
                {
                    TelnetLog.Assert(false);
                    return viewModel;
                }
            }

            viewModel = AddRackAndDevices(surface, location, productNames);

            // Set custom bandpass labels for each channel
            if (viewModel != null)
            {
                ConfigureRackBandpasses(viewModel.Model as PMRackModel, bandpassLabels);
            }
            return viewModel;
        }

        private ICustomRackViewModel AddRackAndDevices(IPMVenueViewModel surface, Point dropPoint, List<string> productNames)
        {
            IVenueElementKey key = NodeCollectionManager.Instance.RootNodeCollection.Key;

            //Add children of rack (that are in the rack)
            IDeviceCreationSettings deviceCreationSettings = null;

            DisablingWindowWaitCursor disablingCursor = null;

            try
            {
                // Zero means no readdressing; it stays zero unless the preference is on and the
                // user confirms the dialog.
                ushort optionalEndHiQnetAddress = 0;
                //show address racks and assign address
                if (TeltaNexApplication.PMPreferences.SpecifyHiQnetAddOnAutoAmp)
                {
                    var rackAdressInfo = new ViewModels.PMRackAddressInformation()
                    {
                        HouseNoneAmplifiersCount = productNames.Count
                    };

                    _addressRacksViewModel.Initialize(rackAdressInfo, null);
                    _windowGoverner.ShowDialog(_addressRacksViewModel, null);
                    if (_addressRacksViewModel.IsOperationCanceled)
                    {
                        return null;
                    }
                    // The end of the address block is the chosen start plus the device count minus
                    // one. For example, a start of 100 with 4 products gives 103.
                    optionalEndHiQnetAddress = (ushort)(_addressRacksViewModel.AssociatedRackAddressInfo.HouseNoneAddress + productNames.Count - 1);
                }


                // Set modal dialog so the user can't Undo while devices and channels are being added to the graph. 
                disablingCursor = new DisablingWindowWaitCursor(_events);

                var collection = surface.CollectionModel(key, DeviceContainerType.Rack, null, null, dropPoint);

                // Add the rack
                var rack = surface.CollectionViewModel(key, collection, dropPoint) as ContainerViewModel;

                if (rack == null)
                {
                    DisableWaitCursor(disablingCursor);
                    return null;
                }

                // Devices are stacked in slots: the first at Y=0, the next at Y=1, and so on.
                System.Drawing.Point location = new System.Drawing.Point(0, 0);

                foreach (string item in productNames)
                {
                    //The rack datastructure list from xml strings contains 4x3500HD (without a space)
                    //Need to convert to 4x3500 HD (with space in between - when HD was appended in 4.0 release)
                    string tmpStr = item.Replace("4x3500HD", "4x3500 HD");
                    var product = QuantityItem<IProductInfo>.TheProductInfoCollection.FindProductClassName(tmpStr);

                    // Products with no container type are changed to the Rack type so they can be
                    // added inside the rack.
                    if (product.ContainerType == DeviceContainerType.None)
                    {
                        product.ContainerType = DeviceContainerType.Rack;
                    }

                    // The same creation settings are passed by reference to every AddProducts
                    // call, so settings set up for one product carry over to the next.
                    rack.AddProducts(new QuantityItem<IProductInfo>(product),
                        false, ref deviceCreationSettings,
                        location);

                    location.Y += 1;
                }

                if (optionalEndHiQnetAddress != 0)
                {
                    ReaddressRack((INodeCollection)rack.Model, optionalEndHiQnetAddress);
                }

                DisableWaitCursor(disablingCursor);
                return rack as ICustomRackViewModel;
            }
            finally
            {
                DisableWaitCursor(disablingCursor);
            }
        }

        private void DisableWaitCursor(DisablingWindowWaitCursor disableWindow)
        {
            if (disableWindow != null)
            {
                disableWindow.Dispose();
                disableWindow = null;
            }
        }

        /// <summary>
        /// Assigns addresses downward from the end of the block, starting with the last device.
        /// With 4 devices and an end of 103, the last device gets 103 and the first gets 100.
        /// </summary>
        private void ReaddressRack(INodeCollection rackNodes, ushort endAddress)
        {
            var devices = rackNodes.AllVenueDevices;
            for (int i = devices.Count - 1; i >= 0; i--)
            {
                NodeCollectionManager.Instance.ReaddressDevice((devices[i] as INode).Address, endAddress--, true);
            }
        }

        /// <summary>
        /// Wraps a single product name in a list and delegates to the list overload.
        /// </summary>
        private ICustomRackViewModel AddRackTemplate(IPMVenueViewModel surface, Point location, string productName, IList<string> bandpassLabels)
        {
            return AddRackTemplate(surface, location, new List<string>() { productName }, bandpassLabels);
        }

        /// <summary>
        /// Uses the labels in order across the rack's Node devices, one label per channel. For
        /// example, a 2-channel device followed by a 4-channel device takes labels 0–1 and then
        /// 2–5. Devices that are not Nodes take no labels, and the list must hold at least as many
        /// labels as the rack has channels.
        /// </summary>
        void ConfigureRackBandpasses(PMRackModel rack, IList<string> bandpassLabels)
        {
            if (rack == null)
                return;

            int channelStartIndex = 0;
            foreach (var device in rack.AllVenueDevices)
            {
                var node = device as Node;
                if (node != null)
                {
                    var labelList = new List<string>();

                    int startIndex = channelStartIndex;
                    int endIndex = startIndex + node.NumberOfChannels;
                    for (int i = startIndex; i < endIndex; ++i)
                    {
                        labelList.Add(bandpassLabels[i]);
                    }

                    rack.ConfigureChannels(node, labelList);
                    channelStartIndex += node.NumberOfChannels;
                }
            }
        }

        /// <summary>
        /// Sets the amp power model.
        /// </summary>
        /// <param name="modelStr">The amplifier model name ('I-T5000', 'I-T9000' or 'I-T12000'),
        /// stored in the state variable as 0, 1 or 2.</param>
        /// <param name="device">The device to change settings for.</param>
        static void SetAmpPowerModel(string modelStr, Node device)
        {
            TelnetLog.Assert(device != null);
            TelnetLog.Assert(!String.IsNullOrEmpty(modelStr));

            // The model name is mapped to the numeric value that is written into the state
            // variable.
            int amplifierModel = 0;
            switch (modelStr)
            {
                case "I-T5000":
                    amplifierModel = 0;
                    break;
                case "I-T9000":
                    amplifierModel = 1;
                    break;
                case "I-T12000":
                    amplifierModel = 2;
                    break;
                default:
                    // Any other model name throws, which stops the rest of the rack's HD devices
                    // from being configured.
                    throw new Exception("Amp viewModel not known");
            }

            // Writes the value into a fixed object and state variable on the device, then raises a
            // Database change notification so listeners pick up the new model.
            StateVariable stateVariable = device.NodeManager.Objects[AmplifierObjectId].StateVariables[AmpModelStateVariableId];
            stateVariable.SetValue(null, amplifierModel);
            stateVariable.FireChangeNotification(null, eSvChangeType.Database);
        }
    }
}
