using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using ControlPanels;
using Foundation;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using TELTANEX.VALRIBEX.Storage.Products;
using Utilities;

namespace PMShell.Tests
{
    /// <summary>
    /// Designing a venue: the product catalogue the root fills at start-up and the devices made
    /// from it.
    /// </summary>
    [TestFixture]
    public class VenueDesignTests
    {
        private PMCompositionRoot _root;
        private ProductInfoCollection _products;

        [SetUp]
        public void StartTheCatalogue()
        {
            _root = PMCompositionRoot.Instance;
            ((DllLoader)_root.Resolve(typeof(DllLoader), false)).Start();
            _products = (ProductInfoCollection)_root.Resolve(typeof(ProductInfoCollection), false);
        }

        [TearDown]
        public void DestroyRoot()
        {
            PMCompositionRoot.DestroyInstance();
        }

        [Test]
        public void TheCatalogueHoldsTheAmplifiersOfTheDeviceTableAndTheShippedSpeakers_AnAmplifierIsMadeAsACrownNode()
        {
            // The amplifiers of the device table (its powered speakers are no amplifiers), in the
            // amplifier toolbox's Crown group, dropped as racks.
            var amplifiers = _products.Collection.Where(p => p.Category == DeviceCategory.Amplifier).ToList();
            CollectionAssert.AreEquivalent(new[] { "I-Tech HD Series", "I-Tech 4x3500 HD" }, amplifiers.Select(p => p.ProductName));
            Assert.AreEqual(140, _products["I-Tech 4x3500 HD"].NodeClassID);
            Assert.AreEqual("Crown ITHD4", _products["I-Tech 4x3500 HD"].NodeClassName);
            Assert.AreEqual(4, _products["I-Tech 4x3500 HD"].DeviceInfo.NumberOfChannels);
            Assert.That(amplifiers.All(p => p.IsTourManagerDevice && p.PMGroup == "CROWN" && p.ContainerType == DeviceContainerType.Rack));

            // The two passive speakers shipped beside the program, in the speaker toolbox's VTX group.
            var speakers = _products.Collection.Where(p => p.IsPassive).ToList();
            CollectionAssert.AreEquivalent(new[] { "VTX_V25_II", "VTX_S28" }, speakers.Select(p => p.ProductName));
            Assert.That(speakers.All(p => p.IsTourManagerDevice && p.PMGroup == "VTX" && p.ContainerType == DeviceContainerType.Array && SpeakerModel.IsSpeaker(p.ProductName)));
            Assert.IsNull(_products["VTX_V99"]);

            // Made by the program's node factory, as the product factory makes it (neither the
            // product factory nor a scan of the program's types loads under Mono).
            IProductInfo hd = _products["I-Tech HD Series"];
            Assert.AreEqual(typeof(StorageNodeFactory).Module.FullyQualifiedName, hd.DllFileName);
            var amplifier = (CrownNode)new StorageNodeFactory().CreateProduct(hd, 12, null, null);
            Assert.AreEqual(12, amplifier.Address);
            Assert.AreEqual("Crown I-Tech HD", amplifier.ClassName);
            Assert.AreEqual(new[] { 1, 2 }, amplifier.GetDeviceChannels().Select(c => c.Number));
            Assert.IsTrue(amplifier.IsRackType);
            Assert.IsNotNull(amplifier.Key);
        }

        [Test]
        public void AnAmplifiersPresetIsReadFromItsFileAndRecalled_ItsValuesComeBackByChannel_AsTheGenericSpeakerSaveReadsThem()
        {
            // The amplifier as the product factory makes it; under Mono no device enters the venue
            // (the node collection's passive-device branch does not load), so it is driven alone.
            var amplifier = (CrownNode)new StorageNodeFactory().CreateProduct(_products["I-Tech HD Series"], 21, null, null);
            string file = Path.GetTempFileName();
            try
            {
                // Channel 1's filter object 9.35.1 (598785): its EQ bypass and a filter's Q; the
                // amplifier object 26.0.0 (1703936): its model.
                File.WriteAllText(file, "<Preset ClassID=\"76\" Name=\"Main\"><Object ClassID=\"9\" Address=\"598785\">"
                    + "<SV ID=\"96\" Value=\"1\" /><SV ID=\"2\" Value=\"-3.5\" /></Object><Object ClassID=\"26\" Address=\"1703936\"><SV ID=\"0\" Value=\"2\" /></Object></Preset>");
                amplifier.PresetFromFile(file, 3);
            }
            finally
            {
                File.Delete(file);
            }
            Assert.AreEqual("Main", amplifier.GetPresetNames()[2]);
            Assert.AreEqual(string.Empty, amplifier.GetPresetNames()[0]);

            amplifier.RecallPresetFromPM(3);
            Assert.AreEqual(3, amplifier.CurrentPresetNumber);
            var values = Traverse(amplifier);
            Assert.AreEqual("1=-3.5", values[598785 + ":2"]);
            Assert.AreEqual("1=1", values[598785 + ":96"]);
            Assert.AreEqual("0=2", values[1703936 + ":0"]);
            // The amplifier is made with the state variables its tables name, each at 0.
            Assert.AreEqual("2=0", values[598786 + ":2"]);

            // Stored under a name into another slot (the device presets dialog); recalling an empty
            // slot changes no value.
            amplifier.StorePreset(5, "Copy");
            Assert.AreEqual("Copy", amplifier.GetPresetNames()[4]);
            amplifier.RecallPresetFromPM(1);
            CollectionAssert.AreEquivalent(values, Traverse(amplifier));
        }

        [Test]
        public void TheAmplifierIsACrownBaseNode_ItsPresetGroupReadsThroughIt_APresetEntryRecallsIt()
        {
            var made = (CrownNode)new StorageNodeFactory().CreateProduct(_products["I-Tech HD Series"], 41, null, null);
            ((NodeCollectionManager)_root.Resolve(typeof(INodeAggregator), false)).FlatNodes[made.Key] = made;
            // As the amplifier's device view model and the device's preset group read it.
            var amplifier = made as ICrownBaseNode;
            Assert.IsNotNull(amplifier);
            Assert.IsFalse(amplifier.HasPresets);

            made.StorePreset(2, "Loud");
            made.StorePreset(7, "Quiet");
            Assert.IsTrue(amplifier.HasPresets);
            CollectionAssert.AreEqual(new ushort[] { 2, 7 }, amplifier.GetPresetNameIDs().Select(amplifier.PresetNameIDToPresetNr));
            Assert.AreEqual("Quiet", amplifier.GetPresetNameSV(7).Value);

            // The group's entry for slot 2 recalls it on the amplifier in the venue.
            var output = made.NodeManager.Objects[0x141602].StateVariables[4];
            output.SetValue(this, true);
            new Explorer.RecallCrownDevicePresetFunction("Loud", made.Key, 2, (INodeAggregator)_root.Resolve(typeof(INodeAggregator), false)).Execute();
            Assert.AreEqual("0", output.Value.ToString());
            Assert.AreEqual((ushort)2, amplifier.GetLastPresetSV().Value);
        }

        [Test]
        public void AnAmplifierWithStoredPresetsButNoneRecalledYet_GetsItsWholePresetGroup_WithNoPresetShownAsRecalled()
        {
            var made = (CrownNode)new StorageNodeFactory().CreateProduct(_products["I-Tech HD Series"], 42, null, null);
            ((NodeCollectionManager)_root.Resolve(typeof(INodeAggregator), false)).FlatNodes[made.Key] = made;
            made.StorePreset(1, "Loud");
            made.StorePreset(2, "Quiet");
            Assert.AreEqual((ushort)0, System.Convert.ToUInt16(((ICrownBaseNode)made).GetLastPresetSV().Value));

            // The group's function variables (their explorer items do not load under Mono), each at 0.
            var svs = new Dictionary<IVenueElementKey, Mock<IFunctionStateVariable>>();
            var fsvFactory = new Mock<IFunctionStateVariableFactory>();
            fsvFactory.Setup(f => f.MakeFunctionSV(It.IsAny<ushort>(), It.IsAny<string>(), It.IsAny<List<ISVFunction>>(), It.IsAny<FunctionSVMode>(),
                    It.IsAny<FSVPathLabelBehaviorType>(), It.IsAny<SVFLAGS2>(), It.IsAny<IVenueElementKey>(), It.IsAny<IVenueElementKey>()))
                .Returns(() =>
                {
                    var key = VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.StateVariableKey);
                    svs[key] = new Mock<IFunctionStateVariable>();
                    svs[key].Setup(sv => sv.Value).Returns((byte)0);
                    return key;
                });
            fsvFactory.Setup(f => f.FindFSV(It.IsAny<IVenueElementKey>())).Returns<IVenueElementKey>(key => svs[key].Object);
            var clm = new Mock<IControlLinkManager>();
            var store = new Explorer.CrownFunctionSVStore(null, (INodeAggregator)_root.Resolve(typeof(INodeAggregator), false), null, null, null,
                clm.Object, new Mock<IStateVariableChangedNotificationService>().Object, fsvFactory.Object, null, null);

            // The amplifier's item in the venue explorer gets the device's preset group.
            var item = new Mock<IVenueExplorerItem>();
            item.Setup(i => i.Model).Returns(made);
            store.TryAddItemToCrownStore(item.Object);

            var group = svs.Values.First();
            group.Verify(sv => sv.ProvideNewFunctionList(It.Is<List<ISVFunction>>(functions => functions.Count == 2)));
            // No preset is shown as recalled: the group's value is past its two presets.
            group.Verify(sv => sv.SetValueWithoutCallingFunctions(It.Is<byte>(value => value >= 2)));
            clm.Verify(c => c.AttachStateVariableToYearningControls(It.IsAny<IDeviceStateVariable>()), Times.Exactly(3));
        }

        [Test]
        public void Rename_WhileDesigningADevicesNameIsEditable_TheNodeCollectionRenamesIt_AndRefusesAnEmptyName()
        {
            // A device view model lets its name be edited in the pre-show's idle (offline) state.
            var modes = (IStateMachine)_root.Resolve(typeof(IStateMachine), false);
            PMModeTree.Create(modes);
            modes.ChangeMode(PMOfflineDesign.AddAmplifier);
            Assert.IsTrue(modes.IsInMode(PMPreShowWorkflow.Idle));
            modes.ChangeMode(PMOnlineControl.MatchingDevices);
            Assert.IsFalse(modes.IsInMode(PMPreShowWorkflow.Idle));

            // An amplifier's new name goes through the node collection (the passive branch of
            // ChangeElementName does not load under Mono).
            var amplifier = (CrownNode)new StorageNodeFactory().CreateProduct(_products["I-Tech HD Series"], 51, null, null);
            var ncm = (NodeCollectionManager)_root.Resolve(typeof(INodeAggregator), false);
            ncm.FlatNodes[amplifier.Key] = amplifier;
            ncm.ChangeNodeName(51, "Stage Left");
            Assert.AreEqual("Stage Left", amplifier.Name);
            ncm.ChangeNodeName(51, string.Empty);
            Assert.AreEqual("Stage Left", amplifier.Name);
        }

        [Test]
        public void AlignAndSpace_TheirModeCheckHoldsWhileDesigning_AtStartAfterAFileOpensAndInAddSpeakers_NotOnline()
        {
            // The modes the tools ribbon's CanAlign and CanSpace (WPF) ask for.
            var modes = (IStateMachine)_root.Resolve(typeof(IStateMachine), false);
            PMModeTree.Create(modes);
            System.Func<bool> designing = () => modes.IsInMode(PMOfflineDesign.DesignModeIdle) ||
                modes.IsInMode(PMOfflineDesign.DesignModeMovingDevices) || modes.IsInMode(PMOfflineDesign.DesignModeDrawingZone);
            modes.RevertToDefault();                             // the shell at start
            Assert.IsTrue(designing());
            modes.ChangeMode(PMOfflineDesign.OfflineDesignMode); // a file opened for design
            Assert.IsTrue(designing());
            modes.ChangeMode(PMOfflineDesign.AddPassiveDevices); // Add Speakers
            Assert.IsTrue(designing());
            modes.ChangeMode(PMOnlineControl.MatchingDevices);   // going online
            Assert.IsFalse(designing());
        }

        private static Dictionary<string, string> Traverse(IPresetParser amplifier)
        {
            var values = new Dictionary<string, string>();
            amplifier.PMPresets_Traverse((o, sv, channel) => values.Add(o.Address + ":" + sv.ID, channel + "=" + sv.Value));
            return values;
        }

        [Test]
        public void OpenDevice_TheDevicesFormIdMakesTheAmplifiersPanel_NoneForABusyOrUnknownDeviceOrAUserWithoutAccess()
        {
            var amplifier = (CrownNode)new StorageNodeFactory().CreateProduct(_products["I-Tech HD Series"], 21, null, null);
            // In the venue as the node collection keeps it (inserting does not load under Mono).
            ((NodeCollectionManager)_root.Resolve(typeof(INodeAggregator), false)).FlatNodes[amplifier.Key] = amplifier;
            // The control panel factory checks access in the program; it does not load under Mono.
            var access = new Mock<IAdvancedHostForm>();
            access.Setup(a => a.PreFormLaunchAccessCheck(amplifier)).Returns(true);
            var factory = new FormPanelFactory(access.Object, (IEventAggregator)_root.Resolve(typeof(IEventAggregator), false),
                (IStateMachine)_root.Resolve(typeof(IStateMachine), false));

            FormProxy proxy = factory.MakeFormProxy(new FormId(21, 0, 0));
            Assert.IsInstanceOf<TELTANEX.VALRIBEX.Controls.DefaultObjectEditor>(proxy.Form);
            Assert.IsNull(factory.MakeFormProxy(new FormId(22, 0, 0)));
            amplifier.Busy = true;
            Assert.IsNull(factory.MakeFormProxy(new FormId(21, 0, 0)));
            amplifier.Busy = false;
            access.Setup(a => a.PreFormLaunchAccessCheck(amplifier)).Returns(false);
            Assert.IsNull(factory.MakeFormProxy(new FormId(21, 0, 0)));
        }

        [Test]
        public void FirmwareUpdate_TheRootsFormFactoryMakesTheUpdateToolAsALegacyScreen_ListingNoBundles()
        {
            // The bootstrapper hands the container to IoC, which the form factory asks.
            var getInstance = IoC.GetInstance;
            IoC.GetInstance = (type, key) => _root.Resolve(type, false);
            try
            {
                var formFactory = (Foundation.Interfaces.Factories.IFormFactory)_root.Resolve(typeof(Foundation.Interfaces.Factories.IFormFactory), false);
                var tool = formFactory.Create(Foundation.Interfaces.Factories.Tools.FirmwareUpdateGui) as LegacyScreen;
                Assert.IsNotNull(tool, "the tools ribbon shows only a legacy screen");
                var bundles = tool.Controls.OfType<System.Windows.Forms.ListBox>().Single();
                CollectionAssert.AreEqual(new[] { "No firmware update bundles are installed." }, bundles.Items);
            }
            finally
            {
                IoC.GetInstance = getInstance;
            }
        }

        [Test]
        public void DeviceTools_SleepTurnsTheAmplifiersOutputsOffAndWakeOn()
        {
            var hd = (CrownNode)new StorageNodeFactory().CreateProduct(_products["I-Tech HD Series"], 31, null, null);
            var quad = (CrownNode)new StorageNodeFactory().CreateProduct(_products["I-Tech 4x3500 HD"], 32, null, null);
            var ncm = (NodeCollectionManager)_root.Resolve(typeof(INodeAggregator), false);
            ncm.FlatNodes[hd.Key] = hd;
            ncm.FlatNodes[quad.Key] = quad;

            PMComponents.AmpChannelInfoUtility.SendOutputEnabledParameters(false);
            // The device tools' sleep (AmpChannelInfoUtility, as the tools ribbon calls it) on the
            // amplifiers of the venue: channel 2's and 4's output objects (20.22.2, 24.23.4).
            Assert.AreEqual(false, hd.NodeManager.Objects[0x141602].StateVariables[4].Value);
            Assert.AreEqual(false, quad.NodeManager.Objects[0x181704].StateVariables[4].Value);
            PMComponents.AmpChannelInfoUtility.SendOutputEnabledParameters(true);
            Assert.AreEqual(true, hd.NodeManager.Objects[0x141602].StateVariables[4].Value);
            Assert.AreEqual(true, quad.NodeManager.Objects[0x181701].StateVariables[4].Value);
        }

        [Test]
        public void ThePropertiesPaneShowsWhatTheVenueSelects()
        {
            var pane = (IPropertiesGrid)_root.Resolve(typeof(IPropertiesGrid), false);
            Assert.IsInstanceOf<PMPropertiesGrid>(pane);

            // The venue's selection of two amplifiers, as the surface publishes it, then one of them
            // unselected; a designer's selection with an empty entry shows the rest.
            var hd = new StorageNodeFactory().CreateProduct(_products["I-Tech HD Series"], 41, null, null);
            var quad = new StorageNodeFactory().CreateProduct(_products["I-Tech 4x3500 HD"], 42, null, null);
            var events = (IEventAggregator)_root.Resolve(typeof(IEventAggregator), false);
            events.Publish(new Foundation.Events.SelectionEvent { SelectedItems = new object[] { hd, quad }, DeselectedItems = new object[0] }, null);
            CollectionAssert.AreEqual(new object[] { hd, quad }, pane.SelectedObjects);
            events.Publish(new Foundation.Events.SelectionEvent { SelectedItems = new object[0], DeselectedItems = new object[] { hd } }, null);
            CollectionAssert.AreEqual(new object[] { quad }, pane.SelectedObjects);
            pane.SelectedObjects = new object[] { null, hd };
            Assert.AreSame(hd, pane.SelectedObject);

            pane.RevertToDefault();
            CollectionAssert.IsEmpty(pane.SelectedObjects);
        }
    }
}
