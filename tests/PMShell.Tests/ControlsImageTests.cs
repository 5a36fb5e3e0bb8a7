/*
 * Exercises the shared ImageLibrarian instance: an XML save and reload, handle forwarding when a
 * saved library is loaded into a different one, and copying a StateIndicationItem. Since every
 * test uses the same singleton, each begins with Clear. Swatch makes small solid bitmaps whose
 * colour shows which image came back, and SaveLibrary and LoadLibrary wrap ToXml and FromXml.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Controls;

namespace PMShell.Tests
{
    [TestFixture]
    public class ControlsImageTests
    {
        private static Bitmap Swatch(Color c)
        {
            var b = new Bitmap(4, 3);
            using (var g = Graphics.FromImage(b))
                g.Clear(c);
            return b;
        }

        /// <summary>
        /// Wraps the librarian's output in an ImageLibrarian root element, so the result is one XML
        /// document that LoadLibrary can read back.
        /// </summary>
        private static string SaveLibrary()
        {
            var sw = new StringWriter();
            var w = new XmlTextWriter(sw);
            w.WriteStartElement("ImageLibrarian");
            ImageLibrarian.Instance.ToXml(w);
            w.WriteEndElement();
            w.Flush();
            return sw.ToString();
        }

        private static void LoadLibrary(string xml)
        {
            var r = new XmlTextReader(new StringReader(xml));
            // Positions the reader on the root element before FromXml reads it.
            r.MoveToContent();
            // Integrating is set on the shared instance, so the false value persists after this
            // call.
            ImageLibrarian.Instance.Integrating = false;
            ImageLibrarian.Instance.FromXml(r);
        }

        [Test]
        public void TheVenueFileKeepsTheImagesInUseUnderTheirHandles()
        {
            var lib = ImageLibrarian.Instance;
            lib.Clear();
            int used = lib.LookupResource(Swatch(Color.Red), ResType.FILE).Handle;
            lib.LookupResource(Swatch(Color.Blue), ResType.FILE);
            // Starts a new collection tag and marks only the red handle, leaving the blue image
            // unmarked.
            lib.SetNextGarbageCollectionTag();
            lib.MarkItem(used);

            string xml = SaveLibrary();
            lib.Clear();
            LoadLibrary(xml);

            // Reads the image back under the handle it had before saving; pixel (1,1) lies inside
            // the 4×3 swatch.
            var image = (Bitmap)lib.GetImage(used, false);
            Assert.AreEqual(Color.Red.ToArgb(), image.GetPixel(1, 1).ToArgb());
            // Exactly one Image element shows the unmarked blue image was not written.
            Assert.AreEqual(1, System.Text.RegularExpressions.Regex.Matches(xml, "<Image ").Count);
        }

        [Test]
        public void AnImportForwardsItsHandlesToTheImagesAlreadyThere()
        {
            var lib = ImageLibrarian.Instance;
            lib.Clear();
            lib.LookupResource(Swatch(Color.Red), ResType.FILE);
            int green = lib.LookupResource(Swatch(Color.Green), ResType.FILE).Handle;
            lib.SetNextGarbageCollectionTag();
            lib.MarkItem(green);
            string imported = SaveLibrary();

            lib.Clear();
            // Two other images are added before green, so the new green can land on a different
            // handle from the saved one, as the first assert checks.
            lib.LookupResource(Swatch(Color.Blue), ResType.FILE);
            lib.LookupResource(Swatch(Color.Yellow), ResType.FILE);
            int existingGreen = lib.LookupResource(Swatch(Color.Green), ResType.FILE).Handle;
            LoadLibrary(imported);

            Assert.AreNotEqual(green, existingGreen);
            // After the import, the saved green handle forwards to the green image that was
            // already present.
            Assert.AreEqual(existingGreen, lib.GetForwardingHandle(green));
        }

        [Test]
        public void AButtonStateCopyKeepsItsLabelColoursAndLibraryImage()
        {
            var lib = ImageLibrarian.Instance;
            lib.Clear();
            var red = lib.LookupResource(Swatch(Color.Red), ResType.FILE);
            var on = new StateIndicationItem
            {
                BackingImageHandle = red.Handle,
                LabelText = "On",
                LabelColor = Color.White,
                BackingColor = Color.Green,
                BackingImageLocation = "2"
            };

            // The original's label is changed after copying, to show the copy does not follow it.
            var copy = new StateIndicationItem(on);
            on.LabelText = "changed";

            Assert.AreEqual(red.Handle, copy.BackingImageHandle);
            // The copy must reference the very image object the library holds for that handle.
            Assert.AreSame(red.Image, copy.BackingImage);
            Assert.AreEqual("On", copy.LabelText);
            Assert.AreEqual(Color.White, copy.LabelColor);
            Assert.AreEqual(Color.Green, copy.BackingColor);
            Assert.AreEqual("2", copy.BackingImageLocation);
            // The converter renders the item as its label text.
            Assert.AreEqual("On", new IHProStateIndicationConverter().ConvertToString(copy));
        }
    }
}
