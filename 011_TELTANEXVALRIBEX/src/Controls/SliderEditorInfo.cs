/*
 * Property-grid editors for image properties. ImageInfoEditor and ImageEditor open a file dialog
 * and return either an ImageInfoItem looked up through ImageLibrarian or a plain Image loaded from
 * disk. SliderImageInfoEditor and SliderImageEditor instead show SliderImagePanel, a form that
 * offers the embedded slider images plus a Browse button. They read its public _Image,
 * _ResourceName and _ResType fields once it closes with OK. The paint overrides draw the current
 * value as a thumbnail stretched to the preview bounds.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using Utilities;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace TELTANEX.VALRIBEX.Controls
{
    public class ImageInfoEditor : UITypeEditor
    {
        /// <summary>
        /// Static, so every ImageInfoEditor shares it. It starts at the user's My Pictures folder
        /// and is replaced by the folder of each accepted file, so the next dialog opens where the
        /// last pick was made.
        /// </summary>
        private static
        string
        lastDirectory
            =
        Environment.GetFolderPath(
            Environment.SpecialFolder.MyPictures
        );

        /// <summary>
        /// Fetched on every EditValue call and only checked for null; a null service means no
        /// Windows Forms editing host, and the value is then returned unchanged.
        /// </summary>
        IWindowsFormsEditorService edSrv;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Result by dialog outcome: OK with a file name gives a new ImageInfoItem; Cancel or Abort
        /// gives back the old value; any other outcome gives null.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            edSrv = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (edSrv == null)
            {
                return value;
            }

            // Load image from file
            OpenFileDialog dlg = new OpenFileDialog();
            if (dlg != null)
            {
                dlg.InitialDirectory = lastDirectory;
                dlg.Filter = "Image Files|*.png;*.bmp;*.jpg;*.jpeg";
                dlg.Title = "Select Image File";
                DialogResult dlgRc = dlg.ShowDialog();
                // An OK with an empty FileName fails this test and reaches the final else below,
                // because OK is neither Cancel nor Abort, so the property is set to null.
                if (dlgRc == DialogResult.OK && dlg.FileName != "")
                {
                    ImageInfoItem imgInfoItem = ImageLibrarian.Instance.LookupResource(dlg.FileName, ResType.FILE);

                    // A Handle of -1 marks a file the librarian could not load; the item is still
                    // returned and lastDirectory is still updated.
                    if (imgInfoItem.Handle == -1)
                    {
                        Dialog<Answer> dialog = new Dialog<Answer>(DialogType.OK,
                            "Image", "Problem loading specified image file", new Answer[] { Answer.OK });
                    }
                    
                    // Update lastDirectory
                    FileInfo info = new FileInfo(dlg.FileName);
                    lastDirectory = info.DirectoryName;
                    return imgInfoItem;
                }
                else
                    if (dlgRc == DialogResult.Cancel || dlgRc == DialogResult.Abort)
                    {
                        return value;
                    }
                    else
                    {
                        // Reached by any result other than OK, Cancel or Abort, and by OK with an
                        // empty name; null clears the property.
                        return null;
                    }
            }
            else
            {
                return value;
            }
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            // e.Value must be an ImageInfoItem or null, otherwise the cast throws.
            ImageInfoItem img = (ImageInfoItem)e.Value;
            if (img != null && img.Image != null)
            {
                e.Graphics.DrawImage(img.Image, 0, 0, e.Bounds.Width, e.Bounds.Height);
            }

        }
    }

    public class ImageEditor : UITypeEditor
    {
        IWindowsFormsEditorService edSrv;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            edSrv = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (edSrv == null)
            {
                return value;
            }

            // Load image from file
            OpenFileDialog dlg = new OpenFileDialog();
            if (dlg != null)
            {
                dlg.Filter = "Image Files|*.png;*.bmp;*.jpg;*.jpeg";
                dlg.Title = "Select Image File";
                DialogResult dlgRc = dlg.ShowDialog();
                // Only a non-empty name of an existing file is loaded; a cancelled dialog, a
                // missing file or a failed load all fall through and return the previous value.
                if (dlgRc == DialogResult.OK && dlg.FileName != null && dlg.FileName != ""
                    && File.Exists(dlg.FileName))
                {
                    try
                    {
                        return Image.FromFile(dlg.FileName);
                    }
                    catch (Exception)
                    {
                        Dialog<Answer> dialog = new Dialog<Answer>(DialogType.CANCEL,
                            "Exception", "Problem with image file", new Answer[] { Answer.OK });
                    }
                }
            }

            return value;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            Image img = (Image)e.Value;
            if (img != null)
            {
                e.Graphics.DrawImage(img, 0, 0, e.Bounds.Width, e.Bounds.Height);
            }
        }
    }

    public class SliderImageInfoEditor : UITypeEditor
    {
        IWindowsFormsEditorService edSrv;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Both context and provider must be non-null; otherwise the old value is kept.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && provider != null)
            {
                edSrv = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                if (edSrv == null)
                {
                    return value;
                }

                SliderImagePanel sldrImagePanel = new SliderImagePanel();

                if (edSrv.ShowDialog(sldrImagePanel) == DialogResult.OK)
                {
                    // A Browse on a missing or unreadable file still closes the panel with OK but
                    // leaves _ResourceName empty, so the old value is kept.
                    if (sldrImagePanel._ResourceName != null && sldrImagePanel._ResourceName != "")
                    {
                        // Built-in picks arrive as THIS_DLL with the full manifest resource name;
                        // browsed files arrive as FILE with the file path.
                        ImageInfoItem imgInfoItem = ImageLibrarian.Instance.LookupResource(
                            sldrImagePanel._ResourceName,
                            sldrImagePanel._ResType);
                        return imgInfoItem;
                    }
                }
            }

            return value;
        }

    }

    public class SliderImageEditor : UITypeEditor
    {
        IWindowsFormsEditorService edSrv;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Drop-down style only sets the button shown in the grid; EditValue still opens the
            // panel modally through ShowDialog.
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && provider != null)
            {
                edSrv = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                if (edSrv == null)
                {
                    return value;
                }

                SliderImagePanel sldrImagePanel = new SliderImagePanel();

                if (edSrv.ShowDialog(sldrImagePanel) == DialogResult.OK)
                {
                    // HACK to fix designer crash when you select the same image twice to trigger cleanup of stream
                    TeltaNexSlider._hackAndCrackResType = sldrImagePanel._ResType;

                    // Only the Image is returned, so the resource type reaches the slider through
                    // the static field set just above. After a failed Browse, _Image is null and
                    // the property is cleared.
                    return sldrImagePanel._Image;
                }
            }

            return value;
        }

        private void CloseDialog(object sender, EventArgs e)
        {
            edSrv.CloseDropDown();
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            Image img = (Image)e.Value;
            if (img != null)
            {
                e.Graphics.DrawImage(img, 0, 0, e.Bounds.Width, e.Bounds.Height);
            }
        }

    }

    /// <summary>
    /// Modal picker form. Clicking a picture or browsing fills the public fields and closes the
    /// form with OK; the editors read the fields after ShowDialog returns.
    /// </summary>
    internal class SliderImagePanel : Form
    {
        public Image _Image;
        public string _ResourceName;
        /// <summary>
        /// Stays UNKNOWN until a picture click sets THIS_DLL or a successful browse sets FILE.
        /// </summary>
        public ResType _ResType = ResType.UNKNOWN;
        TextBox _curPathBox;


        public SliderImagePanel() : base()
        {
            Assembly assemblySelf = System.Reflection.Assembly.GetExecutingAssembly();

            // Paired with ResumeLayout at the end of the constructor, so all the controls added
            // here are laid out once.
            this.SuspendLayout();
            this.BackColor = Color.FromArgb(83, 83, 83);
            this.ClientSize = new Size(255, 210);
            // Lets rows of pictures below the 210-pixel client height be reached by scrolling.
            this.AutoScroll = true;

            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Select Image";

            _curPathBox = new TextBox();
            _curPathBox.Location = new Point(2, 2);
            _curPathBox.Size = new Size(184, 15);
            _curPathBox.BorderStyle = BorderStyle.FixedSingle;
            _curPathBox.BackColor = Color.FromArgb(100, 100, 100);
            _curPathBox.ForeColor = Color.WhiteSmoke;
            _curPathBox.ReadOnly = true;
            _curPathBox.TabStop = false; // don't select me first on a tab sequence..

            this.Controls.Add(_curPathBox);

            Button brsBtn = new Button();
            brsBtn.Text = "&Browse";
            brsBtn.BackColor = Color.FromArgb(112, 112, 112);
            brsBtn.ForeColor = Color.WhiteSmoke;
            brsBtn.Location = new Point(190, 2);
            brsBtn.Size = new Size(60, 24);

            this.Controls.Add(brsBtn);

            brsBtn.Click += new EventHandler(brsBtn_Click);

            Button cancleBtn = new Button();
            cancleBtn.Text = "Cancel";
            cancleBtn.BackColor = Color.FromArgb(112, 112, 112);
            cancleBtn.ForeColor = Color.WhiteSmoke;
            cancleBtn.Location = new Point(190, 30);
            cancleBtn.Size = new Size(60, 24);

            this.Controls.Add(cancleBtn);
            cancleBtn.Click += new EventHandler(cancelBtn_Click);


            //pictured slider caps
            int x = 2, y = 24;
            int id = 0;

            // Probes Slider1.png, Slider2.png and so on, and stops at the first number with no
            // manifest resource. The images must therefore be numbered without gaps starting at 1.
            while (true)
            {
                string res = "TELTANEX.VALRIBEX.Controls.Images.Faders.Slider" + (id + 1).ToString() + ".png";

                if (assemblySelf.GetManifestResourceInfo(res) == null)
                {
                    break;
                }

                PictureBox pb = new PictureBox();
                pb.Image = new Bitmap(typeof(resfinder), res);
                pb.Location = new Point(x, y);
                pb.Width = 60;
                pb.Height = 60;
                pb.BorderStyle = BorderStyle.FixedSingle;
                pb.SizeMode = PictureBoxSizeMode.CenterImage;
                // The full resource name is kept in Tag; pb_MouseEnter uses it for the path box
                // and pb_Click uses it for _ResourceName.
                pb.Tag = res;
                pb.MouseEnter += new EventHandler(pb_MouseEnter);
                pb.Click += new EventHandler(pb_Click);
                pb.Show();

                this.Controls.Add(pb);

                // Tiles are 60 pixels wide with a 62-pixel pitch, three per row. Pictures with id
                // 0, 1 and 2 go to x 2, 64 and 126 at y 24, and id 3 starts a new row at (2, 86).
                x += 62;
                if (id % 3 == 2)
                {
                    x = 2;
                    y += 62;

                }
                id++;

            }
            this.ResumeLayout();
        }




        private void pb_MouseEnter(object sender, EventArgs e)
        {
            Control ctrl = (Control)sender;
            if (ctrl.GetType() == typeof(PictureBox))
            {
                // First every PictureBox is reset to grey 90, then the hovered one is raised by
                // this amount to 110 per channel, so exactly one tile looks highlighted.
                const int hack = 20;

                foreach (Control c in this.Controls)
                {
                    if (c.GetType() == typeof(PictureBox))
                    {
                        PictureBox pc = (PictureBox)c;
                        pc.BackColor = Color.FromArgb(90, 90, 90);
                    }
                }
                PictureBox pb = (PictureBox)sender;
                pb.BackColor = Color.FromArgb(pb.BackColor.R + hack, pb.BackColor.G + hack, pb.BackColor.B + hack);

                string sResPath = (string)pb.Tag;
                int posOfDot = sResPath.LastIndexOf(".");
                // For "...Faders.Slider1.png", posOfDot is the dot before "png". The cut drops the
                // character before that dot, so the last dot left in sResPathRest is the one
                // before "Slider", and the box shows "[Slider1.png]".
                string sResPathRest = sResPath.Substring(0, posOfDot - 1);
                if (posOfDot > 1 && posOfDot <= sResPath.Length)
                {
                    int posOfDot1 = sResPathRest.LastIndexOf(".");
                    _curPathBox.Text = "[" + sResPath.Substring(posOfDot1 + 1) + "]";
                    _curPathBox.Update();
                }

            }
        }
        /// <summary>
        /// Picks a built-in image and closes the form with OK.
        /// </summary>
        private void pb_Click(object sender, EventArgs e)
        {
            PictureBox pb = (PictureBox)sender;
            _Image = pb.Image;
            _ResourceName = (string)pb.Tag;
            _ResType = ResType.THIS_DLL;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelBtn_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();

        }

        /// <summary>
        /// Cancelling the file dialog leaves the panel open. An OK with a name always closes it
        /// with OK, but the fields change only when the file exists and loads; otherwise they keep
        /// their earlier values.
        /// </summary>
        private void brsBtn_Click(object sender, EventArgs e)
        {
            // Load image from file
            OpenFileDialog dlg = new OpenFileDialog();
            if (dlg != null)
            {
                dlg.Filter = "Image Files|*.png;*.bmp;*.jpg;*.jpeg";
                dlg.Title = "Select a slider cap image file";

                DialogResult dlgRc = dlg.ShowDialog();

                if (dlgRc == DialogResult.OK && dlg.FileName != "")
                {
                    if (File.Exists(dlg.FileName))
                    {
                        try
                        {
                            _Image = Image.FromFile(dlg.FileName);
                            _ResourceName = dlg.FileName;
                            _ResType = ResType.FILE;
                        }
                        catch (Exception)
                        {
                            Dialog<Answer> dialog = new Dialog<Answer>(DialogType.CANCEL,
                            "Exception", "Problem with image file", new Answer[] { Answer.OK });
                        }
                    }

                    DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
        }

    }

}
