/*
 * Builds a form with one row per StateVariable of a storage Object: a label plus either a segment
 * meter (when flag bit 2 is set) or a slider and text box, each attached through a
 * StateVariableItem. Rows sit 25 pixels apart from y = 15, the client height is capped at 530, and
 * a vertical scroll bar moves every row by the scroll offset. The File menu saves the Object as
 * XML inside an Objects element, or reads such a file back through the Object's FromXml and then
 * refreshes the controls. The constructor must set O and svCount before InitializeComponent, which
 * sizes every control array from svCount.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using Foundation;
using TELTANEX.VALRIBEX.Storage;
using EventLog;

namespace TELTANEX.VALRIBEX.Controls
{
	#region DefaultObjectEditor
	/// <summary>
	/// Default editor form that shows a control for each StateVariable of an object.
	/// </summary>
	public class DefaultObjectEditor : TeltaNexControlForm
	{
		/// <summary>
		/// These arrays are indexed by StateVariable position. For each index only the meter or the
		/// slider and text box pair is created, and a null variable gets only an unadded label.
		/// </summary>
		private System.Windows.Forms.Label[] label;
		private TeltaNexSliderH[] teltaNexSliderH;
		private TeltaNexTextBox[] teltaNexTextBox;
		private TeltaNexSegMeter[] teltaNexSegMeter2;
		private System.Windows.Forms.VScrollBar vScrollBar1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;

		// StateVariables
		protected internal TELTANEX.VALRIBEX.Storage.Object O;
		private int svCount;
		/// <summary>
		/// cur is the content height, svCount*25+30, and pos is the negated scroll value added to
		/// each row's y. With 25 variables cur is 655, over 530, so Maximum is 655-530+50-1 = 174
		/// and the top value reachable is 125, the hidden overflow.
		/// </summary>
		private int cur, pos;
		public DefaultObjectEditor(TELTANEX.VALRIBEX.Storage.Object obj)
		{
			O = obj;
			// svCount must be read before InitializeComponent, because it sizes the arrays and the
			// row loop.
			svCount = O.StateVariables.Count;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			AttachControls(obj);
		}
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TELTANEX.VALRIBEX.Controls.DefaultObjectEditor));
            label = new Label[svCount];
			teltaNexSliderH = new TeltaNexSliderH[svCount];
			teltaNexTextBox = new TeltaNexTextBox[svCount];
			teltaNexSegMeter2 = new TeltaNexSegMeter[svCount];

            mainMenu1 = new System.Windows.Forms.MainMenu();
            menuItem1 = new System.Windows.Forms.MenuItem();
            menuItem2 = new System.Windows.Forms.MenuItem();
            menuItem3 = new System.Windows.Forms.MenuItem();
            openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            vScrollBar1 = new System.Windows.Forms.VScrollBar();

            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.menuItem3});
            this.menuItem1.Text = "File";
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 0;
            this.menuItem2.Text = "Save As...";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "Open...";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.TabIndex = 30;

            SuspendLayout();

            for (ushort i = 0;i < svCount;i++)
            {
                label[i] = new Label();
                label[i].Font = new Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, GraphicsUnit.Point, (Byte)0);
                label[i].ForeColor = Color.White;
                label[i].BackColor = Color.DimGray;
                label[i].Location = new Point(15, 15 + i * 25);
                label[i].Size = new Size(85, 20);
                label[i].Name = "label1";
                label[i].TabIndex = i;

                if (O.StateVariables[i] != null)
                {
                    label[i].Text = O.StateVariables[i].Name;
                    if (((int)O.StateVariables[i].Flags & 2) == 2)
                    {
                        teltaNexSegMeter2[i] = new TeltaNexSegMeter();
                        teltaNexSegMeter2[i].BackColor = Color.Transparent;
                        this.teltaNexSegMeter2[i].BottomBorder = 0;
                        this.teltaNexSegMeter2[i].LeftBorder = 0;
                        this.teltaNexSegMeter2[i].TopBorder = 0;
                        this.teltaNexSegMeter2[i].RightBorder = 0;
                        this.teltaNexSegMeter2[i].Location = new System.Drawing.Point(105, 15 + i * 25);
                        this.teltaNexSegMeter2[i].Name = "teltaNexSegMeter2";
                        this.teltaNexSegMeter2[i].OffColor = System.Drawing.Color.Black;
                        this.teltaNexSegMeter2[i].Orientation = MeterOrientation.Left_to_Right;
                        this.teltaNexSegMeter2[i].Section1Color = System.Drawing.Color.Black;
                        this.teltaNexSegMeter2[i].Section2Color = System.Drawing.Color.Black;
                        this.teltaNexSegMeter2[i].Section3Color = System.Drawing.Color.Black;
                        this.teltaNexSegMeter2[i].SegBorder = System.Drawing.Color.LightGray;
                        this.teltaNexSegMeter2[i].SegmentCount = 20;
                        this.teltaNexSegMeter2[i].SegmentSpacing = 2;
                        this.teltaNexSegMeter2[i].Size = new System.Drawing.Size(305, 20);
                        this.teltaNexSegMeter2[i].TabIndex = 83;
                        this.teltaNexSegMeter2[i].ToolTipText = "";
                        this.teltaNexSegMeter2[i].Attach(new StateVariableItem(O, i, 0));

                        this.Controls.Add(this.teltaNexSegMeter2[i]);
                        this.Controls.Add(label[i]);
                    }
                    else
                    {
                        teltaNexSliderH[i] = new TeltaNexSliderH();
                        teltaNexSliderH[i].BackColor = Color.DimGray;
                        teltaNexSliderH[i].ChannelCenter = 0.5F;
                        teltaNexSliderH[i].ChannelColor = Color.FromArgb(50, 50, 50);
                        teltaNexSliderH[i].InitialValue = 0.5;
                        teltaNexSliderH[i].MajorTickLength = 6;
                        teltaNexSliderH[i].MinorTickLength = 3;
                        teltaNexSliderH[i].Location = new Point(105, 15 + i * 25);
                        teltaNexSliderH[i].MajorTickColor = System.Drawing.Color.Black;
                        teltaNexSliderH[i].MinorTickColor = System.Drawing.Color.DarkBlue;
                        teltaNexSliderH[i].Name = "teltaNexSliderH1";
                        teltaNexSliderH[i].Size = new Size(200, 20);
                        teltaNexSliderH[i].TabIndex = i;
                        teltaNexSliderH[i].TabStop = true;
                        teltaNexSliderH[i].InterfaceType = BumpInterface.Bump;
                        teltaNexSliderH[i].Increment = 1;
                        teltaNexSliderH[i].Attach(new StateVariableItem(O, i, 0));

                        teltaNexTextBox[i] = new TeltaNexTextBox();
                        teltaNexTextBox[i].BackColor = Color.Black;
                        teltaNexTextBox[i].Font = new Font("Arial", 7, System.Drawing.FontStyle.Bold, GraphicsUnit.Point, (Byte)0);
                        teltaNexTextBox[i].ForeColor = Color.White;
                        teltaNexTextBox[i].Border3DStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
                        teltaNexTextBox[i].Location = new Point(310, 15 + i * 25);
                        teltaNexTextBox[i].Name = "teltaNexTextBox1";
                        teltaNexTextBox[i].Size = new Size(94, 20);
                        teltaNexTextBox[i].TabIndex = i;
                        teltaNexTextBox[i].TabStop = true;
                        teltaNexTextBox[i].Text = "teltaNexTextBox1";
                        teltaNexTextBox[i].TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
                        teltaNexTextBox[i].Attach(new StateVariableItem(O, i, 0));

                        this.Controls.Add(this.teltaNexTextBox[i]);
                        this.Controls.Add(this.teltaNexSliderH[i]);
                        this.Controls.Add(label[i]);
                    }
                }
            }
            // 
            // DefaultObjectEditor
            // 
            this.Controls.Add(this.vScrollBar1);
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.MaximizeBox = false;
            this.BackColor = System.Drawing.Color.Gray;
            cur = svCount * 25 + 30;
            if (cur > 530)
            {
                this.ClientSize = new System.Drawing.Size(440, 530);
                vScrollBar1.Location = new System.Drawing.Point(425, 0);
                vScrollBar1.Size = new System.Drawing.Size(17, 530);
                vScrollBar1.Minimum = 0;
                vScrollBar1.SmallChange = 25;
                vScrollBar1.LargeChange = 50;
                vScrollBar1.Maximum= cur - 530 + vScrollBar1.LargeChange - 1;
            }
            else
            {
                this.ClientSize = new System.Drawing.Size(425, cur);
                vScrollBar1.Visible = false;
            }
            vScrollBar1.Scroll+=new ScrollEventHandler(vScrollBar1_Scroll);

            this.Name = "DefaultObjectEditor";
            this.Text = O.Name+" ("+O.Node.Address+","+O.VirtualDevice.Index+","+O.Address+")";
            this.ResumeLayout(false);


            SizeChanged+=new EventHandler(DefaultObjectEditor_SizeChanged);
		}
        /// <summary>
        /// Writes an Objects root wrapping O.ToXml. On failure it logs, closes the writer and
        /// deletes the partial file.
        /// </summary>
        private void menuItem2_Click(object sender, System.EventArgs e)
        {
            saveFileDialog1.Filter = "Object File (*.hpo)|*.hpo";
            if (saveFileDialog1.ShowDialog() != DialogResult.OK) return;
            string fileName = saveFileDialog1.FileName;

            if (fileName.Length > 0) 
            {
                XmlTextWriter writer = new XmlTextWriter(fileName, null);

                writer.Formatting = System.Xml.Formatting.None;
                try
                {
                    writer.WriteStartElement("Objects");

                    O.ToXml(writer);

                    writer.WriteEndElement();
                }
                catch (Exception ex)
                {
                    ExceptionTracker.Send(ex);
                    TeltaNexLog.Log(ex);
                    writer.Close();
                    FileInfo fileInfo = new FileInfo(fileName);
                    if (fileInfo.Exists) fileInfo.Delete();
                    // Nulling the writer keeps the finally block from closing it a second time.
                    writer = null;
                }
                finally
                {
                    if (writer != null) writer.Close();
                }

            }
        }
        /// <summary>
        /// Reads until the closing Objects element. Each Object element is applied to the same O in
        /// turn. Errors are logged, and UpdateControls still runs afterward.
        /// </summary>
        private void menuItem3_Click(object sender, System.EventArgs e)
        {
            openFileDialog1.Filter = "Object File (*.hpo)|*.hpo";
            if (openFileDialog1.ShowDialog() != DialogResult.OK) return;
            string fileName = openFileDialog1.FileName;
            if (fileName.Length>0)
            {
                XmlTextReader reader = new XmlTextReader(fileName);
                try
                {
                    // A null resolver stops the reader from fetching external resources named in
                    // the file.
                    reader.XmlResolver = null;
                    reader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
                    reader.MoveToContent();
                    while (reader.Read()) 
                    {
                        // Empty elements are skipped, so a self-closing Object element never
                        // reaches FromXml.
                        if (reader.IsEmptyElement) continue;

                        if (reader.NodeType == System.Xml.XmlNodeType.Element) 
                        {
                            switch (reader.Name)
                            {
                                case "Object":
                                    O.FromXml(reader);
                                    break;
                            }
                        }
                        else
                        {
                            if ((reader.NodeType == System.Xml.XmlNodeType.EndElement) && (reader.Name == "Objects")) break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionTracker.Send(ex);
                    TeltaNexLog.Log(ex);
                }
                finally
                {
                    if (reader != null) reader.Close();
                }
                UpdateControls();
            }
        }

        private void vScrollBar1_MouseWheel(object sender, MouseEventArgs e)
        {
            Point x = this.AutoScrollPosition;
            x.Y += e.Delta;
        }

        /// <summary>
        /// Moves every row by the scroll value. For example, NewValue 50 gives pos -50 and puts row
        /// 0 at y = -35.
        /// </summary>
        private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            pos = -e.NewValue;
            this.SuspendLayout();
            for (ushort i=0;i<svCount;i++)
            {
                label[i].Location = new System.Drawing.Point(15, pos + 15 + i * 25);
                // A row with a null variable has only its label to move.
                if (O.StateVariables[i] == null) continue;
                if (((int)O.StateVariables[i].Flags & 2) == 2)
                    teltaNexSegMeter2[i].Location = new System.Drawing.Point(105, pos + 15 + i * 25);
                else
                {
                    teltaNexSliderH[i].Location = new Point(105, pos + 15 + i * 25);
                    teltaNexTextBox[i].Location = new Point(310, pos + 15 + i * 25);
                }
            }
            this.ResumeLayout(false);
        }

        /// <summary>
        /// If growing the form would show space below the content, the rows are pulled back. With
        /// cur 655, h 600 and pos -125, 725 is over 655, so rows scroll to 55. The bar's Maximum is
        /// then recomputed for the new height.
        /// </summary>
        private void DefaultObjectEditor_SizeChanged(object sender, EventArgs e)
        {
            int h = this.ClientRectangle.Height;
            if (h - pos > cur)
            {
                pos = Math.Max(0,cur - h);
                this.vScrollBar1_Scroll(this, new ScrollEventArgs(ScrollEventType.EndScroll,pos));
            }
            if (cur > h) 
            {
                this.ClientSize = new System.Drawing.Size(440, h);
                vScrollBar1.Size = new System.Drawing.Size(17, h);
                vScrollBar1.Maximum = cur - h + vScrollBar1.LargeChange - 1;
                vScrollBar1.Visible = true;
            }
            else
            {
                this.ClientSize = new System.Drawing.Size(425, h);
                vScrollBar1.Visible = false;
            }
        }
	}
	#endregion
}
