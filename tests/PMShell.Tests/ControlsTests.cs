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
    }
}
