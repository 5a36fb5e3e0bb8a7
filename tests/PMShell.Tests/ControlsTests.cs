using System.Drawing;
using System.IO;
using System.Xml;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Controls;

namespace PMShell.Tests
{
    [TestFixture]
    public class ControlsTests
    {
        private static string WriteControl(TeltaNexControl ctrl)
        {
            var sw = new StringWriter();
            var w = new XmlTextWriter(sw);
            w.WriteStartElement("Panel");
            w.WriteStartElement("Control");
            ctrl.ToXml(w);
            w.WriteEndElement();
            w.WriteEndElement();
            w.Flush();
            return sw.ToString();
        }

        private static TeltaNexControl ReadControl(string xml)
        {
            var r = new XmlTextReader(new StringReader(xml));
            while (r.Read() && !(r.NodeType == XmlNodeType.Element && r.Name == "Control"))
            {
            }
            var ctrl = new TeltaNexControl();
            ctrl.FromXml(r);
            return ctrl;
        }

        [Test]
        public void PanelFileKeepsAControlsLayoutAndLook()
        {
            var ctrl = new TeltaNexControl
            {
                Size = new Size(40, 120),
                Location = new Point(7, 9),
                BackColor = Color.DarkBlue,
                ForeColor = Color.Yellow,
                ToolTipText = "Main level",
                TeltaNexLocked = true,
                Format = "0.0"
            };

            var copy = ReadControl(WriteControl(ctrl));

            Assert.AreEqual(new Size(40, 120), copy.Size);
            Assert.AreEqual(new Point(7, 9), copy.Location);
            Assert.AreEqual(Color.DarkBlue.ToArgb(), copy.BackColor.ToArgb());
            Assert.AreEqual(Color.Yellow.ToArgb(), copy.ForeColor.ToArgb());
            Assert.AreEqual("Main level", copy.ToolTipText);
            Assert.IsTrue(copy.TeltaNexLocked);
            Assert.AreEqual("0.0", copy.Format);
        }

        [Test]
        public void ReadingStopsAtTheEndOfItsOwnControlElement()
        {
            string xml = WriteControl(new TeltaNexControl { ToolTipText = "first" })
                .Replace("</Panel>", "<Next>after</Next></Panel>");
            var r = new XmlTextReader(new StringReader(xml));
            while (r.Read() && r.Name != "Control")
            {
            }
            new TeltaNexControl().FromXml(r);

            Assert.AreEqual(XmlNodeType.EndElement, r.NodeType);
            Assert.AreEqual("Control", r.Name);
        }

        [Test]
        public void AnUnreadableValueLeavesTheControlsOwn()
        {
            string xml = WriteControl(new TeltaNexControl { BackColor = Color.Red })
                .Replace("<BackColor>Red</BackColor>", "<BackColor>no colour</BackColor>");
            var fresh = new TeltaNexControl();

            var copy = ReadControl(xml);

            Assert.AreEqual(fresh.BackColor, copy.BackColor);
        }

        [Test]
        public void ThePropertyGridShowsFractionsAsPercentagesAndReadsThemBack()
        {
            var percent = new PercentDblConverter();
            var labels = new StringArrayConverter();

            Assert.AreEqual("62.5%", percent.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, 0.625));
            Assert.AreEqual(0.3, (double)percent.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, " 30 %"), 1e-9);
            Assert.AreEqual(0.3, (double)percent.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, "30"), 1e-9);
            Assert.AreEqual(new[] { "-inf", "0", "10" }, labels.ConvertFromString("-inf, 0,10"));
            Assert.AreEqual("(none)", new ImageInfoConverter().ConvertToString(new ImageInfoItem()));
        }

        private class LiveWidget : System.Windows.Forms.Control, Foundation.Interfaces.ILiveControl
        {
            public bool LiveControl { get; set; }
        }

        [Test]
        public void APanelWindowGoesLiveWithItsWidgetsAndFindsANestedOneByName()
        {
            var form = new TeltaNexFormBase();
            var widget = new LiveWidget();
            var group = new System.Windows.Forms.Panel();
            var nested = new TeltaNexControl { Name = "Gain" };
            group.Controls.Add(nested);
            form.Controls.Add(widget);
            form.Controls.Add(group);
            TeltaNexFormBase hosted = null;
            form.FormHosted += f => hosted = f;

            form.LiveControl = true;
            form.FormHostedCallback();

            Assert.IsTrue(widget.LiveControl);
            Assert.AreSame(nested, form.FindChildControl("Gain"));
            Assert.IsNull(form.FindChildControl("Trim"));
            Assert.AreSame(form, hosted);
            Assert.IsFalse(form.CanRecycle(new TeltaNexFormBase()));
        }

        [Test]
        public void TheTextCacheCrcIsTheStandardCrc32AndTellsTextsApart()
        {
            var crc = new Crc32();
            uint check = 0, other = 0;
            crc.StringCrc32("123456789", ref check);
            crc.StringCrc32("123456780", ref other);
            Assert.AreEqual(0xCBF43926u, check);
            Assert.AreNotEqual(check, other);
        }

        private static TextBoxComp EditBox(string text, int maxLength = 32767)
        {
            var box = new TextBoxComp(new System.Windows.Forms.Control(), 2) { Size = new Size(200, 24), MaxLength = maxLength };
            box.Text = text;
            return box;
        }

        private static void Type(TextBoxComp box, string keys)
        {
            foreach (char c in keys)
                box.OnKeyPress(new System.Windows.Forms.KeyPressEventArgs(c));
        }

        [Test]
        public void TypingInTheTextBoxReplacesTheSelectionAndStopsAtMaxLength()
        {
            var box = EditBox("Gain 10");
            box.OnEnter(System.EventArgs.Empty);
            Type(box, "Trim");
            Assert.AreEqual("Trim", box.Text);

            box = EditBox("abcd", 6);
            Type(box, "efgh");
            Assert.AreEqual("abcdef", box.Text);
            Type(box, "\b\b");
            Assert.AreEqual("abcd", box.Text);
        }

        [Test]
        public void ArrowKeysMoveTheCaretAndShiftSelectsWhatDeleteRemoves()
        {
            var box = EditBox("level");
            Assert.IsTrue(box.ProcessDialogKey(System.Windows.Forms.Keys.Home));
            box.ProcessDialogKey(System.Windows.Forms.Keys.Right | System.Windows.Forms.Keys.Shift);
            box.ProcessDialogKey(System.Windows.Forms.Keys.Right | System.Windows.Forms.Keys.Shift);
            Assert.AreEqual(0, box.SelectionStart);
            Assert.AreEqual(2, box.SelectionLength);
            Assert.IsTrue(box.ProcessDialogKey(System.Windows.Forms.Keys.Delete));
            Assert.AreEqual("vel", box.Text);
            Assert.IsFalse(box.ProcessDialogKey(System.Windows.Forms.Keys.Tab));
        }

        [Test]
        public void AReadOnlyTextBoxTakesNoTyping()
        {
            var box = EditBox("fixed");
            box.IsWriteable = false;
            var press = new System.Windows.Forms.KeyPressEventArgs('x');
            box.OnKeyPress(press);
            Assert.IsFalse(press.Handled);
            Assert.IsFalse(box.ProcessDialogKey(System.Windows.Forms.Keys.Delete));
            Assert.AreEqual("fixed", box.Text);
        }

        [Test]
        public void EnterIsLeftToTheWidgetThatCommitsTheValue()
        {
            var box = EditBox("12");
            var enter = new System.Windows.Forms.KeyPressEventArgs('\r');
            box.OnKeyPress(enter);
            Assert.IsFalse(enter.Handled);
            Assert.AreEqual("12", box.Text);
        }

        private class ListOwner : System.Windows.Forms.Control, IHProHasListBoxComp
        {
            public ListBoxComp List;
            public int Chosen = -1;

            public int SelectedIndex
            {
                get { return List.SelectedIndex; }
                set { Chosen = value; List.SelectedIndex = value; }
            }
        }

        private static ListOwner ListOf(int count)
        {
            var owner = new ListOwner();
            owner.List = new ListBoxComp(owner, 2, 15) { Size = new Size(120, 4 + 5 * (System.Windows.Forms.Control.DefaultFont.Height + 2)) };
            var items = new System.Collections.Generic.List<DiscreteItem>();
            for (int i = 0; i < count; i++)
                items.Add(new DiscreteItem("Item " + i, i.ToString()));
            owner.List.Items = items;
            return owner;
        }

        [Test]
        public void ClickingARowChoosesItThroughTheOwner()
        {
            var owner = ListOf(3);
            int row = owner.List.ItemHeight;
            owner.List.OnMouseDown(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 10, 2 + row + row / 2, 0));
            Assert.AreEqual(1, owner.Chosen);
            Assert.AreEqual(1, owner.List.SelectedIndex);
            Assert.AreEqual(-1, owner.List.IndexFromPoint(new Point(10, 2 + 4 * row)));
        }

        [Test]
        public void KeysAndTheWheelKeepTheSelectionInViewAndInRange()
        {
            var owner = ListOf(20);
            Assert.AreEqual(5, owner.List.VisibleRows);
            owner.List.ProcessDialogKey(System.Windows.Forms.Keys.End);
            Assert.AreEqual(19, owner.Chosen);
            Assert.AreEqual(15, owner.List.TopIndex);
            owner.List.ProcessDialogKey(System.Windows.Forms.Keys.Down);
            Assert.AreEqual(19, owner.List.SelectedIndex);
            owner.List.OnMouseWheel(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 0, 0, 120));
            Assert.AreEqual(12, owner.List.TopIndex);
            owner.List.SelectedIndex = 2;
            Assert.AreEqual(2, owner.List.TopIndex);
            owner.List.Items = new System.Collections.Generic.List<DiscreteItem>();
            Assert.AreEqual(-1, owner.List.SelectedIndex);
            Assert.IsFalse(owner.List.ProcessDialogKey(System.Windows.Forms.Keys.Down));
        }
            [Test]
        public void RuleTextsGiveTheNumberTheyBeginWith()
        {
            Assert.AreEqual(12, TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction.ParseUShortFromString("12 : Amp : Class"));
            Assert.AreEqual(3, TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction.ParseUShortFromString(" 3 - Preset"));
            Assert.AreEqual(0, TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction.ParseUShortFromString("Lobby 2"));
            Assert.AreEqual(0, TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction.ParseUShortFromString("70000"));
        }

        private static readonly System.Collections.Generic.List<string> s_masterPanels = new System.Collections.Generic.List<string>();

        private static Moq.Mock<Foundation.Interfaces.IMasterPanelNotification> MasterPanels()
        {
            if (Utilities.ServiceLocator.Instance.GetService<Foundation.Interfaces.IMasterPanelNamesAndIDs>() == null)
            {
                var names = new Moq.Mock<Foundation.Interfaces.IMasterPanelNamesAndIDs>();
                names.Setup(n => n.GetMasterPanelNames()).Returns(() => new System.Collections.Generic.List<string>(s_masterPanels));
                names.Setup(n => n.GetMasterPanelFormId(Moq.It.IsAny<string>())).Returns((string name) => new Utilities.FormId(0, 0, (uint)s_masterPanels.IndexOf(name) + 1));
                Utilities.ServiceLocator.Instance.AddService<Foundation.Interfaces.IMasterPanelNamesAndIDs>(names.Object);
            }
            s_masterPanels.Clear();
            var notification = new Moq.Mock<Foundation.Interfaces.IMasterPanelNotification>();
            Utilities.TeltaNexApplication.MasterPanelNotification = notification.Object;
            return notification;
        }

        [Test]
        public void APanelFunctionIsReadBackFromThePanelFileAsItsKind()
        {
            MasterPanels();
            var function = new TELTANEX.VALRIBEX.Controls.SystemControlFunctions.LaunchMasterPanelFunction("Stage") { IsOnFunction = false };
            var sw = new StringWriter();
            var w = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
            w.WriteStartElement("SystemFunction");
            function.ToXml(w);
            w.WriteEndElement();
            w.Flush();

            var r = new XmlTextReader(new StringReader(sw.ToString()));
            r.MoveToContent();
            r.Read();
            var read = new TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction().FromXml(r, null);

            Assert.IsInstanceOf<TELTANEX.VALRIBEX.Controls.SystemControlFunctions.LaunchMasterPanelFunction>(read);
            Assert.AreEqual("Stage", read.PanelName);
            Assert.IsFalse(read.IsOnFunction);
            var unknown = new XmlTextReader(new StringReader("<Function Type=\"Reboot\" />"));
            Assert.IsNull(new TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction().FromXml(unknown, null));
        }

        [Test]
        public void AMasterPanelFunctionOpensItsPanelOnlyWhileThePanelExistsAndFollowsARename()
        {
            var notification = MasterPanels();
            var display = new Moq.Mock<Utilities.IDisplayPanel>();
            Utilities.TeltaNexApplication.IDisplayPanel = display.Object;
            var function = new TELTANEX.VALRIBEX.Controls.SystemControlFunctions.LaunchMasterPanelFunction("Stage");
            var changes = new System.Collections.Generic.List<bool>();
            function.ConnectionChanged += changes.Add;

            function.Execute();
            display.Verify(d => d.DisplayPanel(Moq.It.IsAny<Utilities.FormId>(), Moq.It.IsAny<bool>()), Moq.Times.Never());

            s_masterPanels.Add("Stage");
            notification.Raise(n => n.PanelAdded += null, "Stage");
            function.Execute();
            display.Verify(d => d.DisplayPanel(Moq.It.Is<Utilities.FormId>(id => id.Obj == 1), false), Moq.Times.Once());

            s_masterPanels[0] = "Main";
            notification.Raise(n => n.PanelRenamed += null, "Stage", "Main");
            Assert.AreEqual("Main", function.PanelName);
            Assert.IsTrue(function.IsConnected);

            s_masterPanels.Clear();
            notification.Raise(n => n.PanelRemoved += null, "Main");
            Assert.AreEqual(new[] { true, false }, changes);
        }
    }
}
