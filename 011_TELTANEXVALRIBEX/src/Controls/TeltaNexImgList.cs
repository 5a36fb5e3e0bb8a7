/*
 * Shows an LED as one of several images chosen by value range. Each MinMaxImg pairs min/max range
 * strings with an image and its image-library handle, and TeltaNexImgList keeps an array of them.
 * The constructor builds a two-entry default list that is also the fallback image when drawing.
 * SetCurrentItem picks which entry's image DrawFast paints, and Draw layers that image between the
 * background and highlight in an off-screen bitmap. WriteComplexProperties and
 * ReadComplexProperties store entries in XML by image handle, MarkImages marks those handles in
 * the shared ImageLibrarian, and MorphMe rebuilds the list from a color or region LED.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using Storage;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls
{
	/// <summary>
	/// Range entry carrying an image and its library handle, where a handle of -1 means no handle
	/// is known yet.
	/// </summary>
	public class MinMaxImg : MinMaxItem
	{
		private Image _img;
		private int _imgHandle;

		public MinMaxImg() {
			_img = null;
			_imgHandle = -1;
		}

		public MinMaxImg(MinMaxImg rhs) : base(rhs) {
			_img = rhs._img;
			_imgHandle = rhs._imgHandle;
		}

		/// <summary>
		/// Setting a new image resets the handle to -1 so a stale handle never stays paired with
		/// it. Callers that know the handle must set ImageHandle after Image, as the constructor
		/// does.
		/// </summary>
		public Image Image {
			set {
				_img = value;
				_imgHandle = -1;
			}
			get { return _img; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ImageHandle {
			set { _imgHandle = value; }
			get { return _imgHandle; }
		}
	}

	[ToolboxBitmap(typeof (resfinder), "TELTANEX.VALRIBEX.Controls.Images.LED Image.bmp")]
	[Designer(typeof (TeltaNexBaseDesigner))]
	[Description("LED Image Control")]
	[ToolboxName("LED - Image")]
	[ToolboxOrder(50)]
	[TeltaNexControl]
	public class TeltaNexImgList : TeltaNexLEDBase, IDrawFastControl
	{
		/// <summary>
		/// m_defList is the built-in two-entry list. m_MinMax is the active list: it starts as the
		/// same array but is replaced by MinMaxArray, by reading and by morphing, while m_defList
		/// stays as the fallback image source for DrawFast.
		/// </summary>
		private MinMaxImg[] m_defList;
		private MinMaxImg[] m_MinMax;
		private Image m_curImage;

		public TeltaNexImgList() {
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);

			_SupportedMorphTypes = new Type[2];
			_SupportedMorphTypes[0] = typeof (TeltaNexLEDColor);
			_SupportedMorphTypes[1] = typeof (TeltaNexLEDRegion);

			_controlType = eControlCompatibility.Numeric |
			               eControlCompatibility.Text |
			               eControlCompatibility.ReadOnly;

			var imglib = ImageLibrarian.Instance;
			ImageInfoItem img_On, img_Off;

			// Picks which stock on/off image pair the default entries use, depending on whether
			// the control is being created on the CC panel.
			if (CreatingControlOnCCPanel) {
				img_On = imglib.LookupResource("TELTANEX.VALRIBEX.Controls.Images.LED_ON_AH.png", ResType.THIS_DLL);
				img_Off = imglib.LookupResource("TELTANEX.VALRIBEX.Controls.Images.LED_OFF_AH.png", ResType.THIS_DLL);
			}
			else {
				img_On = imglib.LookupResource("TELTANEX.VALRIBEX.Controls.Images.GrnSLedOn.png", ResType.THIS_DLL);
				img_Off = imglib.LookupResource("TELTANEX.VALRIBEX.Controls.Images.GrnSLedOff.png", ResType.THIS_DLL);
			}

			m_defList = new MinMaxImg[2];
			m_MinMax = m_defList;
			m_defList[0] = new MinMaxImg();
			m_defList[1] = new MinMaxImg();

			// The two default ranges share the bound 0. Entries only hold the strings; this class
			// never compares a value against them itself.
			m_defList[0].MinString = "-127";
			m_defList[0].MaxString = "0";
			m_defList[0].Image = img_Off.Image;
			m_defList[0].ImageHandle = img_Off.Handle;

			m_defList[1].MinString = "0";
			m_defList[1].MaxString = "127";
			m_defList[1].Image = img_On.Image;
			m_defList[1].ImageHandle = img_On.Handle;

			// Starts on the off image with value -127 and sizes the control to that image. The
			// Size line needs m_curImage to be non-null, so the off resource must supply an image.
			m_curImage = m_MinMax[0].Image;

			m_value = -127;
			BackColor = Color.Transparent;
			Size = m_curImage.Size;

			TabStop = false;

			HelpLink = "LED_Image.htm";
		}

		#region Properties

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override double Version {
			get { return 1.1; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string HappyClassName {
			get { return "LED - Image"; }
		}

		[DefaultValue(typeof (Size), "15,15")]
		[TeltaNexCopyPasteProperty(false)]
		public override Size ControlSize {
			set { base.ControlSize = value; }
			get { return base.ControlSize; }
		}

		/// <summary>
		/// Returns null for a missing list or an index past the end; a negative index is not
		/// checked.
		/// </summary>
		public override MinMaxItem GetMinMaxItem(int index) {
			if (m_MinMax == null || index >= m_MinMax.Length) return null;
			return m_MinMax[index];
		}

		public override int GetMinMaxCount() {
			if (m_MinMax == null) return 0;
			return m_MinMax.Length;
		}

		/// <summary>
		/// With no current image this falls back to 15x15, the same as the ControlSize default.
		/// </summary>
		public override Size GetDefaultSize() {
			if (m_curImage == null) return new Size(15, 15);
			return m_curImage.Size;
		}

		/// <summary>
		/// Anything that is not a MinMaxImg, including null, clears the current image, so DrawFast
		/// then paints the default off image instead.
		/// </summary>
		public override void SetCurrentItem(MinMaxItem item) {
			var mmi = item as MinMaxImg;
			if (mmi != null)
				m_curImage = mmi.Image;
			else
				m_curImage = null;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("\t\t\t\t\t\tParameters")]
		[DisplayName("MinMaxArray")]
		[Description("This is the Min/Max/Color array.")]
		[PropertyOrder(200)]
		public MinMaxImg[] MinMaxArray {
			// Stores the given array itself, localizes each entry's strings in place when needed,
			// then makes the first entry's image current. A null or empty list, or a first entry
			// without an image, leaves no current image.
			set {
				m_MinMax = value;
				if (NeedsLocalization && m_MinMax != null) {
					foreach (var mmi in m_MinMax) {
						mmi.MinString = LocalizeUnitString(mmi.MinString);
						mmi.MaxString = LocalizeUnitString(mmi.MaxString);
					}
				}
				if (m_MinMax != null && m_MinMax.Length > 0 && m_MinMax[0].Image != null)
					m_curImage = m_MinMax[0].Image;
				else
					m_curImage = null;
				InvalidateEx();
			}
			get { return m_MinMax; }
		}

		[DisplayName("Background Color")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[PropertyOrder(120)]
		[Category("\t\t\t\t\tAppearance")]
		[Description("The background color for the note.")]
		[DefaultValue(typeof (Color), "Transparent")]
		public override Color BackColor {
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}

		[Category("\t\t\t\t\t\tParameters")]
		[Editor("TELTANEX.VALRIBEX.Controls.MinMaxEditor", typeof (UITypeEditor))]
		[PropertyOrder(200)]
		[DisplayName("Image Values")]
		[Description("Editor for assigning images to different states of the LED.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[TypeConverter(typeof (ThisLEDObjectConverter))]
		public TeltaNexImgList ThisImageLEDObject {
			// Exists only to host the MinMax editor in the property grid. The setter ignores the
			// assigned value and just repaints.
			get { return this; }
			set { InvalidateEx(); }
		}

		[Obsolete("The Value property is being depreciated please remove from all code.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double Value {
			get { return m_value; }
			set {
				m_value = value;
				InvalidateEx();
			}
		}

		#endregion

		#region Drawing Methods

		//----Paint functions----------
		public override void Draw(Graphics gr) {
			UndoExTransparentStyle(); //for compatibility with old Windows platforms XP and W2K
			// Background, LED image and highlight are layered into a premultiplied 32-bit bitmap
			// of the control's size, then copied to the target in one call.
			var img = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			var graphics = Graphics.FromImage(img);

			this.DrawBackground(img, graphics);
			this.DrawFast(graphics);
			DrawHighlightImage(graphics, img, ClientRectangle);

			gr.DrawImageUnscaled(img, ClientRectangle);

			graphics.Dispose();
			img.Dispose();
		}

		/// <summary>
		/// Outside design mode the background is drawn and CalculateDisplay runs first, so the
		/// current image can change before it is painted. The image is stretched to the client
		/// rectangle. Unless OverrideAlert is set, an alert icon goes in the top-right corner: the
		/// normal icon when not attached, the red one when detached, and none when attached.
		/// </summary>
		public void DrawFast(Graphics dc) {
			if (!DesignMode) {
				DrawFastBackground(dc);
			}
			if (!DesignMode) {
				CalculateDisplay();
			}
			if (m_curImage != null) {
				dc.DrawImage(m_curImage, ClientRectangle);
			}
			else {
				dc.DrawImage(m_defList[0].Image, ClientRectangle);
			}
			if (!OverrideAlert) {
				switch (_controlAttachMode) {
					case ControlAttachMode.NotAttached:
						dc.DrawImage(AlertIcon, Width - AlertIcon.Width, 0);
						break;

					case ControlAttachMode.Detached:
						dc.DrawImage(AlertIconRed, Width - AlertIcon.Width, 0);
						break;

					case ControlAttachMode.Attached:
						break;
				}
			}
			//Mixed display
			if (null == m_ValueAssem)
				if (MixedState)
          dc.DrawImage(AlertIconMixed, 4, 4, AlertIconMixed.Width, AlertIconMixed.Height);
		}
		#endregion

		//--Load and Save methods---
		#region Load and Save Methods

		public override void WriteComplexProperties(XmlTextWriter w) {
			// Writes a ComplexProperties element tagged TeltaNexImgList that holds a MinMaxList
			// with a Length attribute and one MinMaxImg per entry. Each MinMaxImg has MinString
			// and MaxString, plus an Image attribute holding the library handle when the entry has
			// an image. The base class writes its properties after this element closes.
			w.WriteStartElement("ComplexProperties");
			w.WriteAttributeString("Tag", "TeltaNexImgList");

			w.WriteStartElement("MinMaxList");
			w.WriteAttributeString("Length", m_MinMax.Length.ToString());
			for (var i = 0; i < m_MinMax.Length; ++i) {
				var mmi = m_MinMax[i];
				w.WriteStartElement("MinMaxImg");
				w.WriteAttributeString("MinString", FormatInCurrentLocale(mmi.MinString));
				w.WriteAttributeString("MaxString", FormatInCurrentLocale(mmi.MaxString));
				//Quick fix to ensure that the image Handle is set in the MinMax Objects.
				if (mmi.Image != null) {
					// An image without a handle is looked up in the library as a file resource,
					// and the handle is stored back on the entry so later saves reuse it.
					if (mmi.ImageHandle == -1) {
						var iii = ImageLibrarian.Instance.LookupResource(mmi.Image, ResType.FILE);
						mmi.ImageHandle = iii.Handle;
					}
					w.WriteAttributeString("Image", mmi.ImageHandle.ToString());
				}
				w.WriteEndElement();
			}

			w.WriteEndElement();
			w.WriteEndElement();

			base.WriteComplexProperties(w);
		}

		public override void ReadComplexProperties(XmlTextReader r, string tag) {
			// An empty tag is accepted as well. Reading stops at the MinMaxList end element. The
			// Length attribute sizes the array, and each MinMaxImg element fills the next slot in
			// document order.
			if (tag == "TeltaNexImgList" || tag == "") {
				string attr;
				var iMinMaxCnt = 0;
				var iCnt = -1;
				var bDone = false;

				while (!bDone && r.Read()) {
					var iTemp = 0;

					switch (r.NodeType) {
						case XmlNodeType.Element:
							switch (r.Name) {
								case "MinMaxList":
									attr = r.GetAttribute("Length");
									
									iMinMaxCnt = int.Parse(attr);
									m_MinMax = new MinMaxImg[iMinMaxCnt];
									break;
								case "MinMaxImg":
									iCnt++;
									m_MinMax[iCnt] = new MinMaxImg();
									m_MinMax[iCnt].MinString = r.GetAttribute("MinString");
									m_MinMax[iCnt].MaxString = r.GetAttribute("MaxString");
									if (r.GetAttribute("Image") != null) {
										// An unparsable handle becomes -1. The stored handle is
										// passed through GetForwardingHandle before the image is
										// fetched with it.
										iTemp = Safe.ToInt(r.GetAttribute("Image"), -1);
										iTemp = ImageLibrarian.Instance.GetForwardingHandle(iTemp);
										m_MinMax[iCnt].ImageHandle = iTemp;
										m_MinMax[iCnt].Image = ImageLibrarian.Instance.GetImage(iTemp, false);
									}
									break;
							}

							break;
						case XmlNodeType.EndElement:
							if (r.Name == "MinMaxList")
								bDone = true;
							break;
					}
				}

				// After loading, the first entry's image becomes current. If no list was read, the
				// previous current image stays.
				if (m_MinMax != null && m_MinMax.Length > 0)
					m_curImage = m_MinMax[0].Image;
			}
			else
				base.ReadComplexProperties(r, tag);
		}

		/// <summary>
		/// Gives every entry that has an image a handle, looking it up as a file resource when
		/// missing. Each known handle is then marked in the library, alongside whatever the base
		/// class marks.
		/// </summary>
		public override void MarkImages() {
			base.MarkImages();

			foreach (MinMaxImg mmi in m_MinMax) {
				if (mmi.Image != null && mmi.ImageHandle == -1) {
					var imageII = ImageLibrarian.Instance.LookupResource(mmi.Image, ResType.FILE);
					mmi.ImageHandle = imageII.Handle;
				}
				if (mmi.ImageHandle != -1) ImageLibrarian.Instance.MarkItem(mmi.ImageHandle);
			}
		}
        #endregion

        #region IMorphControl Interface
        public override void MorphMe(TeltaNexControl srcCtrl) {
			base.MorphMe(srcCtrl);
      // Each source range keeps its min and max strings but gets a stock image: the last entry
      // gets the on image and every earlier one the off image. For example, three source entries
      // become off, off, on.
      if (srcCtrl is TeltaNexLEDColor || srcCtrl is TeltaNexLEDRegion) {
		    var srcColor = (TeltaNexLEDColor)srcCtrl;
		    var iCurrentMinMaxElem = 0;
		    var iMinMaxSize    = srcColor.MinMaxArray.Length;
		    var imageLib = ImageLibrarian.Instance;

		    //image object to be loaded, depending on which minmax position is being processed
		    ImageInfoItem srcImage;

		    //initialize destination minmax array
		    var destMinMax = new MinMaxImg[iMinMaxSize];

		    //go through source minmax array
		    foreach(MinMaxItem smmi in srcColor.MinMaxArray) {
		      //assume "off" led, in destination, so source's last minimum value is assigned the "on" led
		      if (iCurrentMinMaxElem == (iMinMaxSize - 1))
		        srcImage = imageLib.LookupResource("TELTANEX.VALRIBEX.Controls.Images.LED_ON_AH.png", ResType.THIS_DLL);
		      else
		        srcImage = imageLib.LookupResource("TELTANEX.VALRIBEX.Controls.Images.LED_OFF_AH.png", ResType.THIS_DLL);
		      var newMinMax = new MinMaxImg();

		      //move min/max images, discard midColorIdx
		      newMinMax.MinString  = smmi.MinString;
		      newMinMax.MaxString  = smmi.MaxString;
		      newMinMax.Image      = srcImage.Image;
		      newMinMax.ImageHandle = srcImage.Handle;

		      destMinMax.SetValue(newMinMax, iCurrentMinMaxElem);
		      iCurrentMinMaxElem++;
		    }

		    //pass to properties, to invalidate drawing and localize
		    MinMaxArray = destMinMax;

        this.Size = srcColor.Size;
        this.BackColor = srcColor.BackColor;

		    // Makes the first entry's image current again after the property assignment. An empty
		    // source keeps whatever MinMaxArray set.
		    if (iMinMaxSize > 0) {
		      m_curImage = m_MinMax[0].Image;
		    }
		  } //end src control is compatible
    }
    #endregion

  }
}
