using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Caliburn.Micro;
using ControlPanels;
using Foundation;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Components;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Controls.Interfaces;
using TELTANEX.VALRIBEX.Controls.SystemControlFunctions;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace PMShell.Tests
{
    /// <summary>
    /// A custom control panel made in the designer from the composition root, as the gallery's new
    /// panel and import make it (the gallery and the designer's view model are WPF types that Mono
    /// cannot load, and so is the window governor, bound to nothing here). The shell's venue file
    /// IO is WPF-bound too: in its place the venue file hands the rules it is given on to the
    /// root's rule engine, as it does.
    /// </summary>
    [TestFixture]
    public class CustomPanelsTests
    {
        private PMCompositionRoot _root;
        private Func<Type, string, object> _getInstance;

        [SetUp]
        public void StartAsTheProgramDoes()
        {
            _root = PMCompositionRoot.Instance;
            _root.RebindToConstant<IWindowGovernor>(false, null);
            _getInstance = IoC.GetInstance;
            IoC.GetInstance = (service, key) => _root.Resolve(service);
            ServiceLocator.UnitTesting_ResetServiceLocator();
            TeltaNexApplication.PMPreferences = (IPMPreferences)_root.Resolve(typeof(IPMPreferences));
            ((IInitializeTeltanexApp)_root.Resolve(typeof(IInitializeTeltanexApp))).Start();
        }

        [TearDown]
        public void DestroyRoot()
        {
            IoC.GetInstance = _getInstance;
            ServiceLocator.UnitTesting_ResetServiceLocator();
            TeltaNexApplication.PMPreferences = null;
            TeltaNexApplication.IDisplayPanel = null;
            PMCompositionRoot.DestroyInstance();
            CustomPanelModel.Instance.RevertToDefault();
        }

        /// <summary>A venue device with a gain parameter (id 7) on its first virtual device.</summary>
        private StateVariable AddDevice(ushort address)
        {
            var node = new Node(address, false, null, VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.DeviceKey));
            VirtualDevice vd = node.VirtualDeviceFactory(0);
            node.VirtualDevices.Add(vd);
            var gain = new StateVariable(1, 7, vd) { Name = "Gain", Min = -80, Max = 10 };
            vd.StateVariables.Add(gain);
            ((NodeCollectionManager)_root.Resolve(typeof(INodeAggregator))).AddNode(node, "\\", false, SyncReasonType.None, FileLoadReasonSubtype.None);
            return gain;
        }

        /// <summary>
        /// Places a widget of the designer's toolbox on the panel, as the designer's insert does
        /// (Mono's design surface has no reference service, which the insert names the widget by).
        /// </summary>
        private static T Drop<T>(ControlPanelForm designer, DropableControls widget, int x) where T : Control
        {
            var toolbox = (IEnumToToolboxItemMap)PMCompositionRoot.Instance.Resolve(typeof(IEnumToToolboxItemMap));
            TeltaNexControl.CreatingControlOnCCPanel = true;
            try
            {
                var control = (T)designer.Host.CreateComponent(toolbox.GetToolboxItem(widget).GetType(designer.Host));
                control.Location = new Point(x, 10);
                designer.CustomForm.Controls.Add(control);
                return control;
            }
            finally
            {
                TeltaNexControl.CreatingControlOnCCPanel = false;
            }
        }

        private static int Value(StateVariable sv)
        {
            return Convert.ToInt32(sv.Value);
        }

        /// <summary>
        /// A trigger's rule as the designer sets it: the rule wizard's model names it and takes the
        /// trigger's parameters and condition, its action page lists the panels with presets and
        /// the chosen panel's presets, and the engine gets its other rules and this one through the
        /// venue file IO.
        /// </summary>
        private static void SetRule(IRuleEngine engine, IVenueFileIO io, TeltaNexPresetTrigger trigger, string name,
                                    LogicStatement.PresetCondition condition, double threshold, string panel, int preset)
        {
            List<LogicStatement> rules = engine.RuleStatements;
            using (var wizard = new TeltaNexPresetTriggerForm(false, rules) { StateVariableItems = trigger.StateVariableItems, TriggerName = name })
            {
                wizard.Statement = new LogicStatement { StateVariableItems = null, Condition = condition, Threshold = threshold };
                Func<string, ComboBox> combo = field => (ComboBox)typeof(TeltaNexPresetTriggerForm)
                    .GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(wizard);
                combo("ActActionComboBox").SelectedItem = "Panel Preset";
                Assert.That(combo("Action1ComboBox").Items, Does.Contain(panel), "the wizard lists the panel");
                combo("Action1ComboBox").SelectedItem = panel;
                combo("Action2ComboBox").SelectedItem = preset + " Preset " + preset;
                Assert.That(new[] { wizard.Statement.ActivationQualifier, wizard.Statement.ActivationAction }, Is.EqualTo(new[] { panel, preset + " Preset " + preset }));
                trigger.Statement = wizard.Statement;
            }
            rules.Add(trigger.Statement);
            io.RuleEngineSetRuleStatements(rules);
        }

        [Test]
        public void ARuleThatFiredLeavesNoRuleActiveOnceTheRulesAreCleared()
        {
            var engine = (IRuleEngine)_root.Resolve(typeof(IRuleEngine));
            StateVariable stage = AddDevice(12);
            engine.SetRuleStatements(new List<LogicStatement> { new LogicStatement { Name = "Loud", StateVariableItems = new List<StateVariableItem> { new StateVariableItem(stage) },
                Condition = LogicStatement.PresetCondition.GREATER_THAN, Threshold = 5 } });
            stage.SetValue(this, 6);
            Assert.IsTrue(engine.Evaluate());

            ((IHaveDefaultState)engine).RevertToDefault();   // the venue is closed
            Assert.IsFalse(engine.Evaluate());
        }

        [Test]
        public void APanelRenamedInTheGridSavedAndImportedKeepsOneNameItsWidgetsBindingsRulesAndPresets_EachRuleRecallsItsPresetWhenItsConditionHolds()
        {
            var engine = (IRuleEngine)_root.Resolve(typeof(IRuleEngine));
            var fileIO = new Mock<IVenueFileIO>();
            List<LogicStatement> handed = null;
            fileIO.Setup(io => io.RuleEngineSetRuleStatements(It.IsAny<List<LogicStatement>>()))
                .Callback((List<LogicStatement> rules) => engine.SetRuleStatements(rules));
            // Appended rules whose names the engine holds are not taken twice.
            fileIO.Setup(io => io.RuleEngineAppendRuleStatements(It.IsAny<List<LogicStatement>>()))
                .Callback((List<LogicStatement> rules) => engine.SetRuleStatements(engine.RuleStatements
                    .Concat((handed = rules).Where(rule => engine.RuleStatements.All(held => held.Name != rule.Name))).ToList()));
            _root.RebindToConstant(false, Mock.Of<IVenueFile>(file => file.FileIO == fileIO.Object));
            StateVariable stage = AddDevice(12);
            StateVariable balcony = AddDevice(14);

            var factory = (IControlPanelFactory)_root.Resolve(typeof(IControlPanelFactory));
            FormId id;
            var designer = (ControlPanelForm)factory.CreateDesignerControlPanel(out id);
            // The gallery item's label, as the designer's view model registers it.
            var label = new UnitSync<string>(new SyncSettings<string>());
            ((ICcpNamingHelper)_root.Resolve(typeof(ICcpNamingHelper))).Register(id, label);
            var fader = Drop<TeltaNexSliderV>(designer, DropableControls.FaderVertical, 10);
            var knob = Drop<TeltaNexPot>(designer, DropableControls.RotaryKnob, 80);
            var trigger = Drop<TeltaNexPresetTrigger>(designer, DropableControls.LedPresetTrigger, 150);
            var quiet = Drop<TeltaNexPresetTrigger>(designer, DropableControls.LedPresetTrigger, 180);
            var bar = Drop<TeltaNexPresetSetupControl>(designer, DropableControls.PanelPresetBar, 200);
            fader.Attach(new StateVariableItem(stage));
            knob.Attach(new StateVariableItem(balcony));
            trigger.Attach(new StateVariableItem(stage));
            quiet.Attach(new StateVariableItem(balcony));

            // The designer's properties grid sets the Panel Name.
            CustomControlPanel renamed = designer.CustomForm;
            System.ComponentModel.TypeDescriptor.GetProperties(renamed)["PanelName"].SetValue(renamed, "Lobby");
            Assert.That(new[] { renamed.Name, renamed.PanelName, renamed.Text, label.SettableValue }, Is.All.EqualTo("Lobby"));
            Assert.That(CustomPanelModel.Instance.GetCustomPanelNames(), Is.EqualTo(new[] { "Lobby" }));
            // Clicks on the bar's Store (the designer is not shown: Mono cannot close it again).
            Action<int> store = number =>
            {
                bar.PresetNumber = number;
                typeof(Button).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(bar.Controls.OfType<Button>().Single(b => b.Text == "Store"), new object[] { EventArgs.Empty });
            };
            stage.SetValue(this, -20);
            balcony.SetValue(this, 3);
            store(1);
            stage.SetValue(this, -10);
            balcony.SetValue(this, -50);
            store(2);
            Assert.That(renamed.PanelPresets.Select(p => p.PanelName), Is.EqualTo(new[] { "Lobby", "Lobby" }));
            // Above 5 dB on the stage the panel's preset 1 is recalled, below -60 dB on the balcony its preset 2.
            SetRule(engine, fileIO.Object, trigger, "Loud", LogicStatement.PresetCondition.GREATER_THAN, 5, "Lobby", 1);
            SetRule(engine, fileIO.Object, quiet, "Quiet", LogicStatement.PresetCondition.LESS_THAN, -60, "Lobby", 2);
            stage.SetValue(this, 6);
            engine.Evaluate();
            Assert.That(new[] { Value(stage), Value(balcony) }, Is.EqualTo(new[] { -20, 3 }), "the first rule fires after the second is set");
            balcony.SetValue(this, -61);
            engine.Evaluate();
            Assert.That(new[] { Value(stage), Value(balcony) }, Is.EqualTo(new[] { -10, -50 }));

            // Exported as the gallery's export writes it; the panel is then deleted and imported.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".panel");
            try
            {
                using (var stream = new FileStream(file, FileMode.Create))
                    CustomPanelModel.Instance.SavePanels(stream, new List<FormId> { id }, true);
                factory.ReleaseControlPanel(id, false);
                FormId importedId;
                var imported = (ControlPanelForm)factory.CreateDesignerControlPanel(out importedId, new FileStream(file, FileMode.Open, FileAccess.Read));

                CustomControlPanel panel = imported.CustomForm;
                Assert.That(panel.Name, Is.EqualTo("Lobby"));
                Assert.That(panel.Controls.OfType<TeltaNexSVControl>().Select(c => c.Name), Is.EquivalentTo(new[] { fader.Name, knob.Name, trigger.Name, quiet.Name }));
                Assert.That(panel.Controls.OfType<TeltaNexSliderV>().Single().StateVariableItems.Single().SV, Is.SameAs(stage));
                Assert.That(panel.Controls.OfType<TeltaNexPot>().Single().StateVariableItems.Single().SV, Is.SameAs(balcony));
                LogicStatement rule = panel.Controls.OfType<TeltaNexPresetTrigger>().Single(t => t.Name == trigger.Name).Statement;
                Assert.That(rule.Name, Is.EqualTo("Loud"));
                Assert.That(rule.StateVariableItems.Single().SV, Is.SameAs(stage));
                Assert.That(handed.Select(r => r.Name), Is.EquivalentTo(new[] { "Loud", "Quiet" }));
                Assert.That(handed, Does.Contain(rule));
                Assert.That(engine.RuleStatements.Select(r => r.Name), Is.EqualTo(new[] { "Loud", "Quiet" }));
                Assert.That(panel.PanelPresets.GetPreset(importedId, 1).Select(item => item.Value), Is.EquivalentTo(new[] { "-20", "3", "-20", "3" }));

                balcony.SetValue(this, -60);
                stage.SetValue(this, 5);
                engine.Evaluate();
                Assert.That(new[] { Value(stage), Value(balcony) }, Is.EqualTo(new[] { 5, -60 }), "at their values the rules do not fire");
                stage.SetValue(this, 6);
                engine.Evaluate();
                Assert.That(new[] { Value(stage), Value(balcony) }, Is.EqualTo(new[] { -20, 3 }));
                balcony.SetValue(this, -61);
                engine.Evaluate();
                Assert.That(new[] { Value(stage), Value(balcony) }, Is.EqualTo(new[] { -10, -50 }), "the second rule fires after the import");

                // Imported again beside it, the panel gets a name of its own, which its presets carry.
                FormId againId;
                CustomControlPanel again = ((ControlPanelForm)factory.CreateDesignerControlPanel(out againId, new FileStream(file, FileMode.Open, FileAccess.Read))).CustomForm;
                Assert.That(new[] { again.Name, again.PanelName, again.Text }, Is.All.EqualTo("Lobby 1"));
                Assert.That(again.PanelPresets.Select(p => p.PanelName + " " + p.PanelId), Is.All.EqualTo("Lobby 1 " + againId));
                factory.ReleaseControlPanel(importedId, false);
                factory.ReleaseControlPanel(againId, false);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Test]
        public void ANewPanelsNameDialogStartsFromItsDefaultName_ATypedNameRenamesThePanelAndItsCaption()
        {
            var factory = (IControlPanelFactory)_root.Resolve(typeof(IControlPanelFactory));
            var naming = (ICcpNamingHelper)_root.Resolve(typeof(ICcpNamingHelper));
            // As the designer's view model makes its panel and registers its label (the name the
            // gallery's New Panel dialog starts from).
            FormId stageId, lobbyId;
            factory.CreateDesignerControlPanel(out stageId);
            factory.CreateDesignerControlPanel(out lobbyId);
            var stageLabel = new UnitSync<string>(new SyncSettings<string>());
            var lobbyLabel = new UnitSync<string>(new SyncSettings<string>());
            naming.Register(stageId, stageLabel);
            naming.Register(lobbyId, lobbyLabel);
            Assert.That(new[] { stageLabel.SettableValue, lobbyLabel.SettableValue }, Is.EqualTo(new[] { "Custom Panel", "Custom Panel 1" }));

            // The dialog takes a name the gallery calls validated and stays open on one it calls
            // empty (gallery and dialog are WPF-bound: the gallery's own check is asked).
            var gallery = (IStringValidation)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(CustomPanelGalleryViewModel));
            Assert.That(gallery.Validate("Custom Panel", "Stage"), Is.EqualTo(StringValidationStatus.NameValidated));
            Assert.That(gallery.Validate("Custom Panel", " "), Is.EqualTo(StringValidationStatus.NameIsEmpty));

            // The dialog's result becomes the label.
            stageLabel.SettableValue = "Stage";
            CustomControlPanel stage = ((ControlPanelForm)factory.GetDesignerControlPanel(stageId)).CustomForm;
            Assert.That(new[] { stage.Name, stage.PanelName, stage.Text }, Is.All.EqualTo("Stage"));
            Assert.That(CustomPanelModel.Instance.GetCustomPanelNames(), Is.EquivalentTo(new[] { "Stage", "Custom Panel 1" }));
            factory.ReleaseControlPanel(stageId, false);
            factory.ReleaseControlPanel(lobbyId, false);
        }

        [Test]
        public void ADesignerThatCannotBeBuiltLeavesNoPanelBehind()
        {
            var factory = (IControlPanelFactory)_root.Resolve(typeof(IControlPanelFactory));
            // Without the user's preferences (the grid the designer draws) no designer is built.
            TeltaNexApplication.PMPreferences = null;
            FormId id;

            Assert.That(() => factory.CreateDesignerControlPanel(out id), Throws.Exception);
            Assert.That(CustomPanelModel.Instance.PanelIds, Is.Empty);
        }

        [Test]
        public void AControlResizedFromItsLeftEdgeComesBackToItsPlaceAndSizeInOneUndo()
        {
            var saved = new CustomControlPanel { Name = "Stage", PanelName = "Stage" };
            saved.Controls.Add(new TeltaNexSliderV { Name = "Fader", Location = new Point(40, 10) });
            var file = new MemoryStream();
            var writer = new System.Xml.XmlTextWriter(file, System.Text.Encoding.UTF8);
            saved.ToXml(writer);
            writer.Flush();
            var factory = (IControlPanelFactory)_root.Resolve(typeof(IControlPanelFactory));
            FormId id;
            var designer = (ControlPanelForm)factory.CreateDesignerControlPanel(out id, file);
            Control fader = designer.CustomForm.Controls[0];
            Rectangle before = fader.Bounds;

            // Dragging its left edge, as the designer does: one transaction moves it left and widens it.
            var properties = System.ComponentModel.TypeDescriptor.GetProperties(fader);
            using (var resize = designer.Host.CreateTransaction("Resize"))
            {
                properties["Location"].SetValue(fader, new Point(before.X - 20, before.Y));
                properties["Size"].SetValue(fader, new Size(before.Width + 20, before.Height));
                resize.Commit();
            }
            Assert.That(fader.Bounds, Is.EqualTo(new Rectangle(before.X - 20, before.Y, before.Width + 20, before.Height)));

            Caretaker.Instance.Undo();
            Assert.That(fader.Bounds, Is.EqualTo(before));
            factory.ReleaseControlPanel(id, false);
        }

        [Test]
        public void ComboBoxesMorphedIntoListBoxesWhereOneShowsASensorMorphTheOthersInOneUndoableStep()
        {
            StateVariable gain = AddDevice(12);
            StateVariable level = AddDevice(14);
            level.Flags = SVFLAGS.Sensor;
            var factory = (IControlPanelFactory)_root.Resolve(typeof(IControlPanelFactory));
            FormId id;
            var designer = (ControlPanelForm)factory.CreateDesignerControlPanel(out id);
            var first = Drop<TeltaNexComboBox>(designer, DropableControls.ComboBox, 10);
            var second = Drop<TeltaNexComboBox>(designer, DropableControls.ComboBox, 80);
            first.Attach(new StateVariableItem(gain));
            second.Attach(new StateVariableItem(level));

            // Both selected, morphed from the context menu and undone inside transactions, as the
            // designer's own moves are (the selection handler then leaves out the WPF command manager,
            // which Mono lacks); the warning that a list box cannot show a sensor is closed.
            var warnings = new List<string>();
            EventHandler closeWarning = FormsOpenTests.ClosingModalDialogs(warnings);
            Application.Idle += closeWarning;
            try
            {
                using (var morph = designer.Host.CreateTransaction("Morph"))
                {
                    ((System.ComponentModel.Design.ISelectionService)designer.Host.GetService(typeof(System.ComponentModel.Design.ISelectionService)))
                        .SetSelectedComponents(new[] { first, second });
                    typeof(ControlPanelForm).GetMethod("OnMorph", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(designer, new object[] { new ToolStripMenuItem { Tag = typeof(TeltaNexListBox) }, EventArgs.Empty });
                    morph.Commit();
                }
            }
            finally
            {
                Application.Idle -= closeWarning;
            }
            Assert.That(warnings, Is.EqualTo(new[] { "Morphing Problem" }));

            Assert.That(designer.CustomForm.Controls.Cast<Control>().Select(c => c.GetType()), Is.EquivalentTo(new[] { typeof(TeltaNexListBox), typeof(TeltaNexComboBox) }));
            Assert.That(designer.Host.Container.Components.OfType<TeltaNexListBox>().Count(), Is.EqualTo(1));
            Assert.That(designer.CustomForm.Controls.Contains(second), Is.True);
            using (var undo = designer.Host.CreateTransaction("Undo"))
            {
                Caretaker.Instance.Undo();
                undo.Commit();
            }
            Assert.That(designer.CustomForm.Controls.OfType<TeltaNexComboBox>().Select(combo => combo.Name), Is.EquivalentTo(new[] { first.Name, second.Name }));
            factory.ReleaseControlPanel(id, false);
        }

        [Test]
        public void AButtonsFunctionOpensTheCustomPanelChosenByNameWhileThePanelIsThere()
        {
            var factory = (IControlPanelFactory)_root.Resolve(typeof(IControlPanelFactory));
            FormId stageId, lobbyId;
            ((ControlPanelForm)factory.CreateDesignerControlPanel(out stageId)).CustomForm.PanelNameWithUpdate = "Stage";
            ((ControlPanelForm)factory.CreateDesignerControlPanel(out lobbyId)).CustomForm.PanelNameWithUpdate = "Lobby";
            var functions = new List<SystemFunction>();
            using (var form = new SystemFunctionForm(functions, false, null))
            {
                form.Show();
                form.Controls.OfType<ComboBox>().First().SelectedItem = SystemFunctionType.LaunchCustomPanel;
                ComboBox panels = form.Controls.OfType<ComboBox>().ElementAt(1);
                Assert.That(panels.Items, Is.EquivalentTo(new[] { "Stage", "Lobby" }));
                panels.SelectedItem = "Lobby";
                form.Controls.OfType<Button>().Single(b => b.Text == "Add").PerformClick();
                functions = form.FunctionList;
            }
            SystemFunction open = functions.Single();
            Assert.That(open.PanelId, Is.EqualTo(lobbyId));
            // The window governor that would host it is WPF-bound: the display is watched instead.
            var display = new Mock<IDisplayPanel>();
            TeltaNexApplication.IDisplayPanel = display.Object;
            open.Execute();
            display.Verify(d => d.DisplayPanel(lobbyId, false), Times.Once());

            // Deleted, the panel opens no more; its undo brings it back.
            factory.ReleaseControlPanel(lobbyId, true);
            Assert.That(open.IsConnected, Is.False);
            Caretaker.Instance.Undo();
            Assert.That(open.IsConnected, Is.True);
            // A panel name the venue does not have gives no panel to open.
            Assert.That(SystemFunctionMediator.GetCustomPanelFormId("Foyer"), Is.Null);
            Assert.That(new LaunchCustomPanelFunction(null, "Foyer").IsConnected, Is.False);
            factory.ReleaseControlPanel(stageId, false);
            factory.ReleaseControlPanel(lobbyId, false);
        }
    }
}
