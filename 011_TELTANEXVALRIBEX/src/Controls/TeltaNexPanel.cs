/*
 * Implements a designer-hosted panel that paints its own background and saves and loads itself and
 * its children as XML. The background is composed off-screen into a cached bitmap held in
 * base.BackgroundImage, from the solid or gradient fill, optional rounded corners, the parent's
 * pixels where colors are translucent, and the user's image. Most appearance setters set
 * _backgroundImageDirty and invalidate, and DrawFast or PaintTransparentBackground rebuilds the
 * cache lazily. ToXml writes attributes, a PanelProperties element and one Control element per
 * serializable child, and FromXml reads them back in the same shape, creating children through the
 * designer host when there is one. A static dictionary keyed by _controlKey maps each live panel
 * for GetFromUndoStore; construction registers an entry, FromXml may re-key it and Dispose removes
 * it.
 */
namespace TELTANEX.VALRIBEX.Controls
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Collections;
	using System.Collections.Generic;
	using System.Xml;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using Foundation.Interfaces;
	using TELTANEX.VALRIBEX.Controls;
	using global::Utilities;
	using TELTANEX.VALRIBEX.Storage;

	/// <summary>
	/// Panel whose painting goes through DrawFast over a cached composite background rather than
	/// the stock WinForms background path. Children that are containers take part in transparency
	/// by calling back into PaintTransparentBackground. XML persistence is recursive: each child
	/// element is delegated to that child's own ToXml, FromXml or CopyFromXml.
	/// </summary>
	[TypeConverter(typeof(global::Utilities.PropertiesTypeConverter))]
	[Designer(typeof(TeltaNexContainerDesigner))]
	[ToolboxName("Panel")]
	[ToolboxOrder(1)]
	[ToolboxBitmap(typeof(TELTANEX.VALRIBEX.Controls.resfinder), "TELTANEX.VALRIBEX.Controls.Images.Panel.bmp")]
	[TELTANEX.VALRIBEX.Controls.TeltaNexContainer]
	public class TeltaNexPanel : Panel, IHProContainer, ILiveControl, IXMLSerializableControl, IDrawControl, IDrawFastControl,
		IControlInfo, IHiddenProperties, ISupportConvertCustom, ISupportInitialize,
		IImageInfoItem, IHProRegionButtonParent, TELTANEX.VALRIBEX.Controls.Interfaces.IAcceptsImportOrPaste, IHProAddressBumpable, IAlignable<Point>, ILocation<Point>, IHaveUndoStore
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		protected System.ComponentModel.Container components = null;
		/// <summary>
		/// What ToXml of a parent should do with this panel: write it, skip it, or write the object
		/// returned by _convertCustomFunction.
		/// </summary>
		protected ControlConvertCustom _convertCustom;
		protected ConvertToCustom _convertCustomFunction = null;

		/// <summary>
		/// The user's source image, kept apart from base.BackgroundImage, which holds the composed
		/// bitmap that is actually drawn.
		/// </summary>
		private Image _backgroundImageOrig;
		/// <summary>
		/// Set whenever size, position, visibility, colors, layout or image change; the next
		/// DrawFast or PaintTransparentBackground clears it and rebuilds the cached background
		/// once.
		/// </summary>
		private bool _backgroundImageDirty;
		private LinearGradientMode _linearGradientMode;
		private bool _borderDraw;
		private fPaintStyle _paintStylePick;
		private bool _rounded;
		private int _radius;
		/// <summary>
		/// Clip rectangle from the last OnPaint, reused by DrawFast to limit which child controls
		/// are drawn.
		/// </summary>
		private Rectangle _paintClipRect;
		/// <summary>
		/// True only for the duration of CopyFromXml; FromXml uses it to keep this panel's ParentID
		/// and to let the designer name children instead of reusing saved names.
		/// </summary>
		protected bool _copying;
		/// <summary>
		/// Set between BeginInit and EndInit; CreateBackgroundImage and PaintTransparentBackground
		/// do nothing while it is true.
		/// </summary>
		protected bool _inInitialization;
		/// <summary>
		/// Key under which this panel is stored in _undoableControls and written as the ControlKey
		/// attribute.
		/// </summary>
		private Guid _controlKey;
		/// <summary>
		/// Passed by reference to IHProContainerHelper so the helper can remember, across
		/// RouteMouseMove and RouteMouseLeave calls, which child was last under the region button.
		/// </summary>
		private TeltaNexControl _lastCtrlUnderRegionControl;
		private ImageInfoItem _backgroundInfo = new ImageInfoItem();
		protected string _helpLink = "Controls.htm";
		private Color _colorLeft = Color.DarkGray;
		private Color _colorRight = Color.Gray;
		private Border3DStyle _borderStyle = Border3DStyle.Etched;
		protected bool _LiveControl = true;
		/// <summary>
		/// A fresh identifier per instance; FromXml replaces it with the saved value unless
		/// copying, and FindChildContainer matches against its string form.
		/// </summary>
		private Guid _ParentID = Guid.NewGuid();
		/// <summary>
		/// Shared by every panel in the process; one entry per undisposed panel, keyed by its
		/// control key.
		/// </summary>
		private static Dictionary<Guid, Panel> _undoableControls = new Dictionary<Guid, Panel>();

		public TeltaNexPanel()
		{
			// Creates the components container that Dispose later releases.
			InitializeComponent();
			// UserPaint with AllPaintingInWmPaint routes all painting through OnPaint, and the
			// double-buffer flags avoid flicker from the full-bitmap draw;
			// SupportsTransparentBackColor lets BackColor take alpha values, which WinForms
			// otherwise rejects.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
			// The static flag picks a different set of defaults: no border, 150 by 150 and a dark
			// gray fill instead of a drawn border at the stock size.
			if (TeltaNexControl.CreatingControlOnCCPanel)
			{
				_borderDraw = false;
				ControlSize = new Size(150, 150);
				BackColor = Color.FromArgb(70, 70, 70);
			}
			else
			{
				_borderDraw = true;
			}
			// Set after any size change above, because the Radius setter only accepts values below
			// half the shorter side; with 150 by 150 the limit is 75 and with the stock 200 by 100
			// it is 50, so 25 passes either way.
			Radius = 25;
			HelpLink = "Panel.htm";
			Scroll += new ScrollEventHandler(TeltaNexPanel_Scroll);
			MouseWheel += new MouseEventHandler(TeltaNexPanel_MouseWheel);

			if (_controlKey == Guid.Empty)
			{
				_controlKey = Guid.NewGuid();
			}
			// Registers this panel so GetFromUndoStore can find it; FromXml may later move the
			// entry to a saved key.
			_undoableControls[_controlKey] = (Panel)this;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// A new delegate over the same method compares equal, so these lines remove the
				// handlers added in the constructor.
				Scroll -= new ScrollEventHandler(TeltaNexPanel_Scroll);
				MouseWheel -= new MouseEventHandler(TeltaNexPanel_MouseWheel);
				// Children are disposed through the helper before the base disposal runs.
				IHProContainerHelper.DisposeChildren(this.Controls);
				if (_backgroundInfo != null)
				{
					_backgroundInfo = null;
				}
				if (components != null) 
				{
					components.Dispose();
					components = null;
				}
				// Without this removal the static dictionary would keep the disposed panel
				// reachable.
				_undoableControls.Remove(_controlKey);
			}
			base.Dispose( disposing );
		}

		#region Implementation of IXMLSerializableControl
		/// <summary>
		/// Writes this panel as attributes on an element the caller has already opened, then nested
		/// elements: complex properties, PanelProperties, and one Control element per serializable
		/// child. FromXml reads the same layout back.
		/// </summary>
		public virtual void ToXml(System.Xml.XmlTextWriter w) 
		{
			w.WriteAttributeString("Name", CtrlName);
			w.WriteAttributeString("Type", this.GetType().ToString());
			// The assembly name is written through PublicKeyModifier so the saved form does not
			// carry the public key token as written by the runtime.
			w.WriteAttributeString("Assembly", PublicKeyModifier.NullifyPublicToken(this.GetType().Assembly.FullName));
			w.WriteAttributeString("ControlKey", _controlKey.ToString());
			w.WriteAttributeString("Text", this.Text);
			w.WriteAttributeString("Size", Safe.FromSize(Size));
			w.WriteAttributeString("Location", Safe.FromPoint(Location));
			w.WriteAttributeString("BackColor", Safe.FromColor(BackColor));
			w.WriteAttributeString("ForeColor", Safe.FromColor(ForeColor));
			w.WriteAttributeString("ColorLeft", Safe.FromColor(_colorLeft));
			w.WriteAttributeString("ColorRight", Safe.FromColor(_colorRight));
			w.WriteAttributeString("GradientMode", _linearGradientMode.ToString());
			w.WriteAttributeString("BorderStyle", _borderStyle.ToString());
			w.WriteAttributeString("BorderDraw", _borderDraw.ToString());
			w.WriteAttributeString("RoundedCorners", _rounded.ToString());
			w.WriteAttributeString("CornerRadius", _radius.ToString());
			w.WriteAttributeString("PaintStyle", _paintStylePick.ToString());
			w.WriteAttributeString("ParentID", _ParentID.ToString());
			w.WriteAttributeString("TabIndex", this.TabIndex.ToString());
			w.WriteAttributeString("TabStop", this.TabStop.ToString());
			w.WriteAttributeString("AutoScroll", this.AutoScroll.ToString());
			// A handle of -1 means the background image is not registered in the ImageLibrarian,
			// so no attribute is written and FromXml leaves the image alone.
			if (_backgroundInfo.Handle != -1)
			{
				w.WriteAttributeString("BackgroundHandle", _backgroundInfo.Handle.ToString());
			}
			w.WriteAttributeString("BackgroundImageLayout", this.BackgroundImageLayout.ToString());


			WriteComplexProperties(w);

			// Subclasses add name/value pairs in WriteProperties; each becomes a child element of
			// PanelProperties, for example Version with the text 2.
			Hashtable h = new Hashtable();
			WriteProperties(h);
			w.WriteStartElement("PanelProperties");
			foreach(string key in h.Keys)
			{
				w.WriteElementString(key, (string)h[key]);
			}
			w.WriteEndElement();
			// A panel with no children still gets a nested element so the saved form always has
			// content after PanelProperties; FromXml skips elements named Dummy.
			if (this.Controls.Count == 0)
			{
				w.WriteStartElement("Dummy");
				w.WriteEndElement();
			}

			foreach (Control ctrl in this.Controls)
			{
				if (ctrl is IXMLSerializableControl)
				{
					IXMLSerializableControl xctrl = (IXMLSerializableControl)ctrl;

					if (ctrl is ISupportConvertCustom)
					{

						// Skip omits the child from the saved form entirely.
						if (((ISupportConvertCustom)ctrl).ConvertToCustomAction == ControlConvertCustom.Skip)
						{
							continue;
						}
						else if (((ISupportConvertCustom)ctrl).ConvertToCustomAction == ControlConvertCustom.Custom)
						{
							// Without a delegate the child is logged as a warning and left out,
							// rather than written in its unconverted form.
							if (((ISupportConvertCustom)ctrl).ConvertToCustomDelegate == null)
							{
								EventLog.TeltaNexLog.Log(0, EventLog.logType.WARN, EventLog.logCategory.TeltaNexToolbox, EventLog.logPriority.NORMAL, DateTime.Now, "Convert To Custom", "The Convert To Custom delegate was not provided by the dll.");
								continue;
							}
							// The delegate's result is written in place of the child; it must
							// implement IXMLSerializableControl or the cast throws.
							xctrl = (IXMLSerializableControl)((ISupportConvertCustom)ctrl).ConvertToCustomDelegate.Invoke(ctrl);
						}
					}
					w.WriteStartElement("Control");
					xctrl.ToXml(w);
					w.WriteEndElement();
				}
			}
		}

		/// <summary>
		/// Loads a pasted or duplicated panel: runs FromXml with _copying set, then decides this
		/// panel's name. The saved name is reused only in design mode, when the naming service
		/// accepts it and no component in the container has it yet; otherwise the current Name is
		/// kept.
		/// </summary>
		public virtual void CopyFromXml(System.Xml.XmlTextReader r) 
		{
			_copying = true;
			bool renamed = false;
			string origName = r.GetAttribute("Name");

			if (this.DesignMode)
			{
				INameCreationService nameSvc = (INameCreationService)this.GetService(typeof(INameCreationService));
				// Assumes the panel is sited in a container that is also the designer host; the
				// casts throw otherwise.
				IDesignerHost host = (IDesignerHost)this.Container;
				if (nameSvc.IsValidName(origName) && host.Container.Components[origName] == null)
				{
					renamed = true;
				}
			}
			this.FromXml(r);

			if (renamed)
			{
				CtrlName = origName;
			}
			else
			{
				CtrlName = this.Name;
			}
			_copying = false;
		}

		/// <summary>
		/// Reads the attributes written by ToXml, then walks the nested nodes until the end tag of
		/// this panel's Control element. Children are created and loaded recursively, and the text
		/// of other elements is collected as properties and passed to ReadProperties. Location and
		/// Size are applied last, so the Radius setter and child placement during loading see the
		/// size the panel already had.
		/// </summary>
		public virtual void FromXml(System.Xml.XmlTextReader r) 
		{
			this.Text = r.GetAttribute("Text");
			string key = r.GetAttribute("ControlKey");
			// Re-keys this panel to the saved key only when no other live panel holds that key.
			// For example, pasting a copy while the original still exists keeps the fresh key, so
			// two panels never share an entry. Either way this panel ends up registered under its
			// final key.
			if (!String.IsNullOrWhiteSpace(key))
			{
				_undoableControls.Remove(_controlKey);
				Guid cKey = new Guid(key);
				if (!_undoableControls.ContainsKey(cKey)) { _controlKey = cKey; }
				_undoableControls[_controlKey] = (Panel)this;
			}
			// Size and location are parsed now but applied at the end of the method.
			Size sz = Safe.ToSize(r.GetAttribute("Size"), new Size());
			Point pt = Safe.ToPoint(r.GetAttribute("Location"), new Point());
			this.BackColor = Safe.ToColor(r.GetAttribute("BackColor"), this.BackColor);
			this.ForeColor = Safe.ToColor(r.GetAttribute("ForeColor"), this.ForeColor);
			this._colorLeft = Safe.ToColor(r.GetAttribute("ColorLeft"), _colorLeft);
			this._colorRight = Safe.ToColor(r.GetAttribute("ColorRight"), _colorRight);
			this._linearGradientMode = (LinearGradientMode)Safe.ToEnum(typeof(LinearGradientMode), r.GetAttribute("GradientMode"), _linearGradientMode);
			// These go through properties rather than fields, so BorderDraw's setter runs and
			// clears _rounded when true; the next line then writes _rounded directly.
			this.Border3DStyle = (Border3DStyle)Safe.ToEnum(typeof(Border3DStyle), r.GetAttribute("BorderStyle"), this.Border3DStyle);
			this.BorderDraw = Safe.ToBool(r.GetAttribute("BorderDraw"), BorderDraw);
			this._rounded = Safe.ToBool(r.GetAttribute("RoundedCorners"), _rounded);
			this._radius = Safe.ToInt(r.GetAttribute("CornerRadius"), _radius);
			this._paintStylePick = (fPaintStyle)Safe.ToEnum(typeof(fPaintStyle), r.GetAttribute("PaintStyle"), _paintStylePick);
			// A copy keeps its own fresh ParentID so FindChildContainer does not confuse it with
			// the original.
			if (!_copying)
			{
				this._ParentID = Safe.ToGuid(r.GetAttribute("ParentID"), _ParentID);
			}
			this.TabIndex = Safe.ToInt(r.GetAttribute("TabIndex"), this.TabIndex);
			this.TabStop = Safe.ToBool(r.GetAttribute("TabStop"), this.TabStop);
			this.AutoScroll = Safe.ToBool(r.GetAttribute("AutoScroll"), this.AutoScroll);
			int cHandle;
			if (r.GetAttribute("BackgroundHandle") != null)
			{
				cHandle = Safe.ToInt(r.GetAttribute("BackgroundHandle"), -1);
				// Saved handles may have been remapped in the image library, so the forwarding
				// handle is resolved before the lookup.
				cHandle = ImageLibrarian.Instance.GetForwardingHandle(cHandle);
				_backgroundInfo = ImageLibrarian.Instance.LookupResource(cHandle);
				// When the image is gone the user is warned and an empty ImageInfoItem is assigned
				// through the property, which also resets _backgroundImageOrig.
				if (_backgroundInfo == null)
				{
					ImageInfoItem img1 = new ImageInfoItem();
					new Dialog<global::Utilities.Answer>(global::Utilities.DialogType.WARNING, "Background Image", "An image associated with this control has been lost and will have to be reset", new global::Utilities.Answer[] { global::Utilities.Answer.OK });
					BackgroundImageInfo = img1;
				}
				_backgroundImageOrig = _backgroundInfo.Image;
			}
			// Defaults to Stretch when the attribute is missing or unreadable.
			BackgroundImageLayout = (ImageLayout)Safe.ToEnum(typeof(ImageLayout), r.GetAttribute("BackgroundImageLayout"), ImageLayout.Stretch);

			Hashtable controlProperties = new Hashtable();
			string lastElement = "";
			// Reads forward from the current element; the loop relies on each child's FromXml
			// consuming through its own end tag, so the first Control end tag seen here closes
			// this panel.
			while (r.Read())
			{

				if (r.NodeType == XmlNodeType.Element)
				{
					// Empty elements carry no text or children and are not processed, including an
					// empty Control element.
					if (!r.IsEmptyElement)
					{
						if (r.Name == "ComplexProperties")
						{
							// The Tag attribute lets ReadComplexProperties in subclasses tell
							// different complex property blocks apart.
							string tag = r.GetAttribute("Tag");

							ReadComplexProperties(r, tag);
						}
						else if (r.Name == "Control")
						{
							string type = r.GetAttribute("Type");
							string assembly = r.GetAttribute("Assembly");
							string name = r.GetAttribute("Name");
							IDesignerHost host = (IDesignerHost)this.Container;
							IUndoControl undoControl = null;
							// The factory builds a control from the saved type and assembly names.
							// When a designer host exists it is replaced below by a host-created
							// instance of the same type so the designer sites it.
							Control ctrl = SerializationControlFactory.CreateControl(type, assembly);
							if (host != null)
							{
								Type ty = ctrl.GetType();
								undoControl = (IUndoControl)host.GetService(typeof(IUndoControl));
								// Undo processing is switched on for the child's construction and
								// load and switched off again once the child has been added.
								undoControl.ChangeUndoProcessingFlag(true);
								if (_copying)
								{
									// When copying, the host chooses the name, so a paste never
									// collides with existing components.
									ctrl = (Control)host.CreateComponent(ty);
								}
								else
								{
									INameCreationService ns = (INameCreationService)host.GetService(typeof(INameCreationService));
									if (ns.IsValidName(name))
									{
										string root = name;
										int attempt = 0;
										// Appends a counter until the name is free. For example,
										// with Gauge and Gauge_1 already present, the saved name
										// Gauge becomes Gauge_2. An invalid name leaves the
										// factory-created control unsited.
										while (host.Container.Components[name] != null)
										{
											name = root + "_" + ++attempt;
										}
										ctrl = (Control)host.CreateComponent(ty, name);
									}
								}
							}
							// Children inherit this panel's live setting before they load.
							ILiveControl lc = ctrl as ILiveControl;
							if (lc != null)
							{
								lc.LiveControl = LiveControl;
							}
							if (ctrl is IHProSVControl)
							{
								IHProSVControl hSVControl = (IHProSVControl)ctrl;
								if (ctrl is IXMLSerializableControl)
								{
									// Leaf controls load through CopyFromXml when this panel is
									// being copied, so their own naming rules apply.
									if (_copying)
										((IXMLSerializableControl)ctrl).CopyFromXml(r);
									else
										((IXMLSerializableControl)ctrl).FromXml(r);
								}
								if (ctrl is IControlInfo && !_copying)
								{
									((IControlInfo)ctrl).CtrlName = name;
								}
								// Leaf controls are attached once loaded.
								hSVControl.Attach();
							}
							else if (ctrl is IHProContainer)
							{
								IHProContainer hPContainer = (IHProContainer)ctrl;
								if (ctrl is IXMLSerializableControl)
								{
									if (_copying)
										((IXMLSerializableControl)ctrl).CopyFromXml(r);
									else
										((IXMLSerializableControl)ctrl).FromXml(r);
								}
								if (ctrl is IControlInfo && !_copying)
								{
									((IControlInfo)ctrl).CtrlName = name;
								}
							}
							else if (ctrl is IXMLSerializableControl) 
							{
								((IXMLSerializableControl)ctrl).FromXml(r);
								if (ctrl is IControlInfo && !_copying)
								{
									((IControlInfo)ctrl).CtrlName = name;
								}
							}
							// Added to the collection only after loading, so the child arrives
							// with its saved size and location.
							this.Controls.Add(ctrl);
							// A leaf control placed on a widget panel has its widget assignment
							// updated from the saved name to the name it now has. During a copy
							// that name comes from the control itself; otherwise the deduplicated
							// name is used for both.
							if (ctrl is TELTANEX.VALRIBEX.Controls.TeltaNexSVControl && this is TELTANEX.VALRIBEX.Graphs.TeltaNexWidgetPanel)
							{
								TELTANEX.VALRIBEX.Graphs.TeltaNexWidgetPanel parent = (this as TELTANEX.VALRIBEX.Graphs.TeltaNexWidgetPanel);
								TELTANEX.VALRIBEX.Controls.TeltaNexSVControl child = (ctrl as TELTANEX.VALRIBEX.Controls.TeltaNexSVControl);
								if (_copying)
								{
									parent.FixupWidgetAssignment(name, child.CtrlName, child);
								}
								else
								{
									parent.FixupWidgetAssignment(name, name, child);
								}
							}
							if (undoControl != null)
							{
								undoControl.ChangeUndoProcessingFlag(false);
							}
							// Shown only after undo processing has been switched back off.
							if (ctrl != null)
							{
								ctrl.Show();
							}
						}
						else if (r.Name != "Dummy")
						{
							lastElement = r.Name;
						}
					}
				}
				else if (r.NodeType == XmlNodeType.Text)
				{
					// Only the first value for a name is kept, and the name is cleared after each
					// text node so that stray text is not mapped to an earlier element.
					if ((!String.IsNullOrEmpty(lastElement)) && (!controlProperties.Contains(lastElement)))
					{
						controlProperties.Add(lastElement, r.Value);
					}
					lastElement = "";
				}
				else if (r.NodeType == XmlNodeType.EndElement && r.Name == "Control")
				{
					break;
				}
			}
			// Subclasses get every collected name/value pair at once, after all children exist.
			ReadProperties(controlProperties);

			this.Location = pt;
			this.Size = sz;
		}

		/// <summary>
		/// Base entry read back by nothing in this class; subclasses add their own keys, and
		/// duplicate keys throw from Hashtable.Add.
		/// </summary>
		public virtual void WriteProperties(Hashtable h)
		{
			h.Add("Version", Version.ToString());
		}

		public virtual void ReadProperties(Hashtable h)
		{

		}

		public virtual void ReadComplexProperties(XmlTextReader r, string tag)
		{
		}

		public virtual void WriteComplexProperties(XmlTextWriter w)
		{
		}
		#endregion
		#region Implementation of IImageInfoItem

		/// <summary>
		/// Marks this panel's background image and, recursively, every child's images as in use in
		/// the ImageLibrarian. An image set directly but not yet registered is looked up as a file
		/// resource first so it gets a handle.
		/// </summary>
		public void MarkImages()
		{
			if ((_backgroundImageOrig != null) && (_backgroundInfo.Handle == -1))
			{
				_backgroundInfo = ImageLibrarian.Instance.LookupResource(_backgroundImageOrig, ResType.FILE);
			}
			if (_backgroundInfo.Handle != -1)
			{
				ImageLibrarian.Instance.MarkItem(_backgroundInfo.Handle);
			}

			foreach (Control ctrl in this.Controls)
			{
				if (ctrl is IImageInfoItem)
				{
					((IImageInfoItem)ctrl).MarkImages();
				}
			}

		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual string HappyClassName { get { return "Panel"; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string CtrlType
		{
			get
			{
				// Returns the text after the last dot of the full type name, for example
				// TeltaNexPanel from TELTANEX.VALRIBEX.Controls.TeltaNexPanel.
				string tn = this.GetType().ToString();
				string[] tparts = tn.Split('.');
				if (tparts.Length > 0)
				{
					return tparts[tparts.Length - 1];
				}
				return "";
			}
		}

		/// <summary>
		/// Name property should redirect to Site.Name.  For some reason
		/// the Site object assumes ownership of the name property, so changing
		/// the name directly through 
		/// Panel.Name = "foo";
		/// doesn't have any effect.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string CtrlName
		{
			get
			{
				// The site name wins when sited, because the designer owns the name.
				if (this.Site != null)
				{
					return this.Site.Name;
				}
				return this.Name;
			}
			set
			{
				if (this.Site != null)
				{
					// Both the site name and Name are set, so the two stay in step whether or not
					// the control is sited.
					this.Site.Name = value;
				}
				this.Name = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual double Version
		{
			get
			{
				// Written by WriteProperties as the Version entry of PanelProperties.
				return 2.0;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Editor("TELTANEX.VALRIBEX.Controls.PanelInfoEditor", typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(PanelInfoConverter))]
		[Category("\t\t\t\t\t\t\tGeneral")]
		[DisplayName("Control Info")]
		[PropertyOrder(100)]
		[Description("Control Information")]
		public TeltaNexPanel ControlInfo
		{
			get
			{
				// Exposes the panel itself so the property grid can open PanelInfoEditor on it;
				// the setter ignores assignments.
				return this;
			}
			set
			{
			}
		}

		#region ILiveControl
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool LiveControl
		{
			get { return _LiveControl; }
			set { _LiveControl = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Guid ParentID
		{
			get { return _ParentID; }
		}
		#endregion

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		[Category("Appearance")]
		[DisplayName("Location")]
		[Description("The location of the top left corner of the control.")]
		[PropertyOrder(100)]
		public new Point ControlLocation
		{
			get { return this.Location; }
			set
			{
				// In design mode a move is refused when the control's centre would land outside
				// the parent. For example, with Width 100, X = -60 gives a centre of -60 + 50 =
				// -10, so the move is ignored. Outside design mode any location is accepted.
				bool useIt = true;
				if (DesignMode)
				{
					float x = value.X + this.Width / 2;
					float y = value.Y + this.Height / 2;
					if (x < 0 || y < 0)
					{
						useIt = false;
					}
					else if (this.Parent != null)
					{
						if (x > this.Parent.Width || y > this.Parent.Height)
						{
							useIt = false;
						}
					}
				}
				if (useIt)
				{
					this.Location = value;
					InvalidateEx();
				}
			}
		}

		[Browsable(false)]
		public new Point Location
		{
			get
			{
				return base.Location;
			}
			set
			{
				base.Location = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(typeof(Size), "200,100")]
		[Category("Appearance")]
		[DisplayName("Size")]
		[Description("The size of the control.")]
		[PropertyOrder(110)]
		public virtual new Size ControlSize
		{
			get { return this.Size; }
			set
			{
				// Only sizes from 1 to 1999 on both axes are applied; others are dropped silently
				// but the background is still marked for rebuild.
				if (value.Height > 0 && value.Width > 0 &&
					value.Height < 2000 && value.Width < 2000)
				{
					this.Size = value;
				}
				_backgroundImageDirty = true;
			}
		}

		[Browsable(false)]
		public new Size Size
		{
			get
			{
				return base.Size;
			}
			set
			{
				// Same 1 to 1999 limit as ControlSize, so code that sets Size through this class
				// cannot create a zero-size or oversized panel. Code going through the base
				// Control type bypasses this check.
				if (value.Height > 0 && value.Width > 0 &&
					value.Height < 2000 && value.Width < 2000)
				{
					base.Size = value;
				}
				_backgroundImageDirty = true;
			}
		}

		[Category("Appearance")]
		[DefaultValue(fPaintStyle.SolidBrush)]
		[TypeConverter(typeof(EnumDescConverter))]
		[Description("The type of background fill.")]
		[DisplayName("Paint Style")]
		[PropertyOrder(120)]
		public fPaintStyle PaintStyle
		{
			get
			{
				return _paintStylePick;
			}
			set
			{
				_paintStylePick = value;
				InvalidateEx();
				_backgroundImageDirty = true;
			}
		}

		[DisplayName("Gradient Mode")]
		[DefaultValue(typeof(LinearGradientMode), "Horizontal")]
		[Category("Appearance")]
		[Description("The direction a color gradient will flow.")]
		[PropertyOrder(130)]
		public LinearGradientMode GradientMode
		{
			get
			{
				return _linearGradientMode;
			}
			set
			{
				_linearGradientMode = value;
				InvalidateEx();
				_backgroundImageDirty = true;
			}
		}

		#region Foreground and background sync
		[Browsable(false)]
		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set { base.ForeColor = value; }
		}

		[Category("Appearance")]
		[DisplayName("Background Color")]
		[Description("The background color when in SolidBrush style")]
		[PropertyOrder(140)]
		public override Color BackColor
		{
			get { return base.BackColor; }
			set
			{
				// Only used for the fill when PaintStyle is not GradientBrush; an alpha below 255
				// makes CreateBackgroundImage paint the parent first.
				base.BackColor = value;
				InvalidateEx();
				_backgroundImageDirty = true;
			}
		}

		[DisplayName("Gradient Color Start")]
		[Description("The starting color of a gradient fill.")]
		[Category("Appearance")]
		[PropertyOrder(150)]
		public Color GradientColorStart
		{
			get { return _colorLeft; }
			set
			{
				// Left and right are the gradient start and end; either one having alpha makes the
				// parent show through.
				_colorLeft = value;
				InvalidateEx();
				_backgroundImageDirty = true;
			}
		}

		[DisplayName("Gradient Color End")]
		[Description("The ending color of a gradient fill.")]
		[Category("Appearance")]
		[PropertyOrder(160)]
		public Color GradientColorEnd
		{
			get { return _colorRight; }
			set
			{
				_colorRight = value;
				InvalidateEx();
				_backgroundImageDirty = true;
			}
		}
		#endregion


		#region BackgroundImage
		/// <summary>
		/// PLEASE USE BackgroundImageInfo
		/// This replaces the method of creating Background Images when
		/// the designer creates images it assumes that they are file based
		/// so we override that behavior here.  We also shouldn't ever
		/// get null from a serializer.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Appearance")]
		[DisplayName("BackgroundImage")]
		[Description("USE ONLY in DevStudio Not in SystemArchitect.")]
		[PropertyOrder(170)]
		[Editor("TELTANEX.VALRIBEX.Controls.ImageEditor", typeof(System.Drawing.Design.UITypeEditor))]
		public override Image BackgroundImage
		{
			// Returns the user's source image, not the composed bitmap that is drawn.
			get
			{
				return _backgroundImageOrig;
			}
			set
			{
				_backgroundImageOrig = value;
				// Setting the image directly also looks it up in the ImageLibrarian as a file
				// resource, so BackgroundImageInfo follows it.
				_backgroundInfo = ImageLibrarian.Instance.LookupResource(_backgroundImageOrig, ResType.FILE);
				InvalidateEx();
				_backgroundImageDirty = true;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[PropertyOrder(180)]
		[Category("Appearance")]
		[DisplayName("Background Image")]
		[Description("The image to display in the background.")]
		[Editor("TELTANEX.VALRIBEX.Controls.ImageInfoEditor", typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(TELTANEX.VALRIBEX.Controls.ImageInfoConverter))]
		[DefaultValue(null)]
		public ImageInfoItem BackgroundImageInfo
		{
			get { return _backgroundInfo; }
			set
			{
				// A null value becomes an empty ImageInfoItem, so _backgroundInfo stays non-null
				// for MarkImages and ToXml.
				if (value == null)
				{
					_backgroundInfo = new ImageInfoItem();
				}
				else
				{
					_backgroundInfo = value;
				}
				_backgroundImageOrig = _backgroundInfo.Image;
				InvalidateEx();
				_backgroundImageDirty = true;
			}
		}

		[DisplayName("Background Image Layout")]
		[DefaultValue(typeof(ImageLayout), "Tile")]
		[Category("Appearance")]
		[Description("The way to draw the background image.")]
		[PropertyOrder(185)]
		public override ImageLayout BackgroundImageLayout
		{
			get
			{
				return base.BackgroundImageLayout;
			}
			set
			{
				base.BackgroundImageLayout = value;
				InvalidateEx();
				_backgroundImageDirty = true;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool BackgroundImageTiled
		{
			// Always false, and assignments are ignored; the property is also in HiddenProperties.
			get
			{
				return false;
			}
			set
			{

			}
		}
		#endregion


		#region BorderStyleModifications
		[Browsable(false)]
		[Obsolete("The BorderStyle property is wrong use the Border3DStyle instead! Please")]
		public new BorderStyle BorderStyle
		{
			get
			{
				return base.BorderStyle;
			}
			set
			{
				base.BorderStyle = value;
			}
		}

		[DefaultValue(typeof(Border3DStyle), "Etched")]
		[Category("Appearance")]
		[DisplayName("Border Style")]
		[Description("The border style to be used.")]
		[PropertyOrder(190)]
		public Border3DStyle Border3DStyle
		{
			get
			{
				return _borderStyle;
			}
			set
			{
				_borderStyle = value;
				InvalidateEx();
			}
		}

		[TeltaNexRefreshPropertyGridOnChanged]
		[DisplayName("Draw Border")]
		[Description("If 'True', the selected border type will be drawn around the panel.")]
		[Category("Appearance")]
		[PropertyOrder(200)]
		public bool BorderDraw
		{
			get
			{
				return _borderDraw;
			}
			set
			{
				// BorderDraw and Rounded clear each other when set true: a 3D border is drawn as a
				// rectangle and would not follow rounded corners.
				_borderDraw = value;
				if (_borderDraw)
				{
					_rounded = false;
				}
				InvalidateEx();
				_backgroundImageDirty = true;
			}
		}
		#endregion

		#region Corners

		[TeltaNexRefreshPropertyGridOnChanged]
		[DefaultValue(false)]
		[Category("Appearance")]
		[DisplayName("Rounded Corners")]
		[Description("The corners of the panel will be rounded if set to 'True'.")]
		[PropertyOrder(210)]
		public bool Rounded
		{
			get
			{
				return _rounded;
			}
			set
			{
				_rounded = value;
				if (_rounded)
				{
					_borderDraw = false;
				}
				InvalidateEx();
				_backgroundImageDirty = true;
			}
		}

		[DefaultValue(25)]
		[Category("Appearance")]
		[DisplayName("Corner Radius")]
		[Description("The radius of the corners.")]
		[PropertyOrder(220)]
		public int Radius
		{
			get { return _radius; }
			set
			{
				//lets not allow huge circles, etc...
				int minSide = (Width > Height ? Height : Width);
				if (value > 0 && value < (minSide / 2))
				{
					_radius = value;
					InvalidateEx();
					_backgroundImageDirty = true;
				}
			}
		}

		#endregion

		#region ITabStop Members
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0)]
		[Category("Appearance")]
		[DisplayName("Tab Index")]
		[Description("If Tab Stop is set to True, determines the position of the control in the tab order.")]
		[PropertyOrder(500)]
		public int TabIndexUser
		{
			get { return this.TabIndex; }
			set { this.TabIndex = value; }
		}

		[DefaultValue(true)]
		[Category("Appearance")]
		[DisplayName("Tab Stop")]
		[Description("Specifies whether the control appears in the tab order")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[PropertyOrder(510)]
		public bool TabStopUser
		{
			get { return this.TabStop; }
			set { this.TabStop = value; }
		}
		#endregion

		#region IControlInfo
		[Browsable(false)]
		public bool InDevStudioMode
		{
			get
			{
				// True only in design mode while the application reports that it is generating
				// code.
				return DesignMode && global::Utilities.TeltaNexApplication.InCodeDom;
			}
		}

		[Browsable(false)]
		public ControlConvertCustom ConvertToCustomAction
		{
			get
			{
				return _convertCustom;
			}
			set
			{
				_convertCustom = value;
			}
		}

		[Browsable(false)]
		public ConvertToCustom ConvertToCustomDelegate
		{
			get
			{
				return _convertCustomFunction;
			}
			set
			{
				_convertCustomFunction = value;
			}
		}
		#endregion

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected string HelpLink
		{
			get { return _helpLink; }
			set { _helpLink = value; }
		}

		public void BeginInit()
		{
			// Between BeginInit and EndInit the background is not rebuilt; the dirty flag stays
			// set so the first paint afterwards rebuilds it.
			_inInitialization = true;
		}

		public void EndInit()
		{
			_inInitialization = false;
		}

		#region Event catching (Parent overides)
		/// <summary>
		/// Attach the custom help event handler to the demand
		/// </summary>
		/// <param name="e">Some Event arguements</param>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			// Runs whenever the panel is reparented. The Help verb is added only when no verb with
			// that text exists yet, so moving the panel between parents does not add duplicates.
			IDesignerHost host = this.Container as IDesignerHost;
			if (host != null)
			{
				IDesigner designer = host.GetDesigner(this);

				if (designer != null)
				{
					bool alreadyAdded = false;
					foreach (DesignerVerb verb in designer.Verbs)
					{
						if (verb.Text == "Help")
						{
							alreadyAdded = true;
							break;
						}
					}

					if (!alreadyAdded)
						designer.Verbs.Add(new DesignerVerb("Help", new EventHandler(ControlHelp)));
				}
			}
		}

		/// <summary>
		/// Callback for help link on control
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">Some event arguements</param>
		private void ControlHelp(object sender, EventArgs e)
		{
			// Opens the page in _helpLink, which the constructor sets to Panel.htm, within the
			// application's help namespace.
			System.Windows.Forms.Help.ShowHelp(this, global::Utilities.TeltaNexApplication.HelpNameSpace, _helpLink);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// Visibility, size and location all change which parent pixels lie behind this panel,
			// so the background is marked for rebuild and the parent repaints too.
			_backgroundImageDirty = true;
			if (Parent != null)
			{
				Parent.Invalidate();
			}
		}
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			_backgroundImageDirty = true;
			if (Parent != null)
			{
				Parent.Invalidate();
			}
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);
			_backgroundImageDirty = true;
			if (Parent != null)
			{
				Parent.Invalidate();
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			// The cursor is hidden on entry and shown on leave only while the hosting form asks
			// for it, with HideCursorCount kept in step for each enter and leave.
			CustomControlPanel ccps = this.ParentForm as CustomControlPanel;
			if (ccps != null)
			{
				if (ccps.HideCursor)
				{
					++ccps.HideCursorCount;
					Cursor.Hide();
				}
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			CustomControlPanel ccps = this.ParentForm as CustomControlPanel;
			if (ccps != null)
			{
				if (ccps.HideCursor)
				{
					--ccps.HideCursorCount;
					Cursor.Show();
				}
			}
		}

		/// <summary>
		/// Block the mouse wheel if it has focused children that are sliders
		/// </summary>
		/// <param name="e">Mouse wheel info</param>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// A focused slider child takes the wheel, so the panel does not also scroll or run
			// TeltaNexPanel_MouseWheel.
			foreach (Control ctrl in Controls)
			{
				if ( ctrl.Focused && ctrl is TeltaNexSlider)
					return;
			}
			base.OnMouseWheel (e);
		}
		/// <summary>
		/// take focus from any children that have it
		/// </summary>
		/// <param name="e">Mouse click info</param>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// A click on the panel's own area takes focus back from any focused child.
			foreach (Control ctrl in Controls)
			{
				if ( ctrl.Focused)
					Focus();
			}
		}

		/// <summary>
		/// Left empty because DrawFast paints the whole client area from the cached bitmap; the
		/// default background paint would be overwritten anyway.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Saved so DrawFast can limit child drawing to the invalid area.
			_paintClipRect = e.ClipRectangle;
			DrawFast(e.Graphics);
		}
		#endregion

		#region IHProControl & IHProContainer
		/// <summary>
		/// Renders the panel into a premultiplied off-screen bitmap of its own size and copies that
		/// at the origin of gr, so the caller receives the same result DrawFast would produce on
		/// screen.
		/// </summary>
		public void Draw(Graphics gr)
		{
			Bitmap preMultipliedImage = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			Graphics g = Graphics.FromImage(preMultipliedImage);
			DrawFast(g);

			gr.DrawImageUnscaled(preMultipliedImage, 0, 0, Width, Height);
			g.Dispose();
			preMultipliedImage.Dispose();
		}

		/// <summary>
		/// Rebuilds the cached background if it is dirty, draws it, then adds decorations. Outside
		/// design mode the child controls are also drawn onto the same surface by the helper. In
		/// design mode the children paint themselves as ordinary controls.
		/// </summary>
		public void DrawFast(Graphics gr)
		{
			if (_backgroundImageDirty)
			{
				_backgroundImageDirty = false;
				CreateBackgroundImage(_backgroundImageOrig);
			}
			// base.BackgroundImage is the composed bitmap from CreateBackgroundImage, not the
			// user's image. It is null when the panel has zero size.
			gr.DrawImageUnscaled(base.BackgroundImage, this.ClientRectangle);
			DrawDecorations(gr);
			//if control is designer, IHProContainer becomes a normal container control
			//plack the children above us on the panel
			if (!DesignMode)
			{
				IHProContainerHelper.DrawChildControls(gr, _paintClipRect, this.Controls);
			}
		}

		/// <summary>
		/// Draw any decorations on or around the panel
		/// </summary>
		/// <param name="gr"></param>
		protected virtual void DrawDecorations(Graphics gr)
		{
			// Drawn last, over the fill and image, using the full control bounds.
			if (_borderDraw) { ControlPaint.DrawBorder3D(gr, 0, 0, Width, Height, _borderStyle); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Rectangle ControlRectangle
		{
			get { return new Rectangle(this.Left, this.Top, this.Width, this.Height); }
		}

		/// <summary>
		/// Custom invalidate, calls Invalidate by default, but
		/// sub- controls can do something different or more here
		/// </summary>
		public virtual void InvalidateEx()
		{
			// Setters call this instead of Invalidate, so subclasses can extend what a property
			// change repaints.
			Invalidate();
		}

		/// <summary>
		/// Create a new path for the rounded rectangle
		/// considering the min dimension of Width and Height
		/// and the possibility of a negative number that is
		/// less than but near enough to the maximum value to
		/// make the radius negative
		/// </summary>
		/// <returns></returns>
		private GraphicsPath PanelPathRounded()
		{
			// When twice the radius does not fit in the shorter side, the radius shrinks by half
			// the shortfall, with a floor of 1. For example, Height 40, Width 100 and radius 25
			// give max = 40 - 50 - 2 = -12, radius 25 - 6 = 19, diameter 36 and cHeight 38, so the
			// right-hand arcs start at x = 62.
			int max = Math.Min(Height, Width) - (_radius * 2) - 2;
			int radius = this._radius;
			if (max < 0)
			{
				radius += max / 2;
				if (radius < 1) radius = 1;
			}

			int diameter = (radius * 2) - 2;
			if (diameter < 1) diameter = 1;
			int cHeight = diameter + 2;

			GraphicsPath gp = new GraphicsPath();
			// The path starts and ends at the middle of the left edge and is inset by one pixel so
			// the antialiased outline stays inside the bitmap.
			gp.AddLine(1, Height / 2, 1, radius + 2);
			gp.AddArc(1, 1, diameter, diameter, 180, 90);									//top left
			gp.AddArc(Width - cHeight, 1, diameter, diameter, 270, 90);						//top right
			gp.AddArc(Width - cHeight, Height - cHeight, diameter, diameter, 0, 90);		//bottom right
			gp.AddArc(1, Height - cHeight, diameter, diameter, 90, 90);						//bottom left
			gp.AddLine(1, Height - 2 - radius, 1, Height / 2);						//left
			return gp;
		}

		#region IUndoControl Members

		public object GetFromUndoStore()
		{
			Panel obj = null;
			// Returns the panel registered under this panel's key, or null when there is none.
			_undoableControls.TryGetValue(_controlKey, out obj);
			return obj;
		}

		#endregion

		public void AttachControls(TELTANEX.VALRIBEX.Storage.Object obj)
		{
			// Forwards the storage object to each direct child. Containers pass it on to their own
			// children and leaf controls attach to it, so the whole tree is reached.
			foreach (Control ctrl in this.Controls)
			{
				if (ctrl is IHProContainer)
				{
					IHProContainer hPContainer = (IHProContainer)ctrl;
					hPContainer.AttachControls(obj);
				}
				else if (ctrl is IHProSVControl)
				{
					IHProSVControl svc = (IHProSVControl)ctrl;
					svc.Attach(obj);
				}
			}
		}

		/// <summary>
		/// Find a child control by its CtrlName property
		/// </summary>
		/// <param name="name">Name to look for</param>
		/// <returns>The control if found, or null </returns>
		public Control FindChildControl(string name)
		{
			foreach (Control ctrl in this.Controls)
			{
				// Checks the site name, then Name, then searches containers depth first, so a
				// direct child wins over a deeper match only when it comes earlier in the
				// collection.
				if (ctrl.Site != null && ctrl.Site.Name == name)
				{
					return ctrl;
				}
				if (ctrl.Name == name)
				{
					return ctrl;
				}
				if (ctrl is IHProContainer)
				{
					IHProContainer icontainer = (IHProContainer)ctrl;
					Control found = icontainer.FindChildControl(name);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		public IHProContainer FindChildContainer(string parentID)
		{
			foreach (Control ctrl in this.Controls)
			{
				if (ctrl is IHProContainer)
				{
					IHProContainer icontainer = (IHProContainer)ctrl;
					// Compares against the string form of each container's ParentID and searches
					// depth first through nested containers.
					if (parentID.Equals(icontainer.ParentID.ToString()))
					{
						return icontainer;
					}
					else
					{
						icontainer = icontainer.FindChildContainer(parentID);
						if (icontainer != null)
						{
							return icontainer;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A new list is built on each call; subclasses extend it by overriding.
		/// </summary>
		public virtual ArrayList HiddenProperties
		{
			get
			{
				ArrayList props = new ArrayList();
				props.Add("AccessibleDescription");
				props.Add("AccessibleName");
				props.Add("AccessibleRole");
				props.Add("Cursor");
				props.Add("Font");
				props.Add("AllowDrop");
				props.Add("ContextMenu");
				props.Add("Enabled");
				props.Add("ImeMode");
				props.Add("Visible");
				props.Add("DataBindings");
				props.Add("Tag");
				props.Add("CausesValidation");
				props.Add("RightToLeft");
				props.Add("Anchor");
				props.Add("AutoScroll");
				props.Add("AutoScrollMargin");
				props.Add("AutoScrollMinSize");
				props.Add("DockPadding");
				props.Add("Dock");
				props.Add("Locked");
				props.Add("Modifiers");
				props.Add("AutoSize");
				props.Add("AutoSizeMode");
				props.Add("Margin");
				props.Add("MaximumSize");
				props.Add("MinimumSize");
				props.Add("Padding");
				props.Add("UseWaitCursor");
				props.Add("ContextMenuStrip");
				props.Add("BackgroundImage");
				props.Add("BackgroundImageTiled");
				props.Add("DrawGrid");
				props.Add("SnapToGrid");
				props.Add("GridSize");
				props.Add("HiddenProperties");
				props.Add("FactoryHiddenProperties");
				props.Add("DynamicHiddenProperties");
				props.Add("CtrlName");
				props.Add("CtrlType");
				props.Add("LiveControl");
				props.Add("Version");
				props.Add("TabStop");
				props.Add("TabIndex");
				return props;
			}
		}

		public virtual ArrayList FactoryHiddenProperties
		{
			get
			{
				ArrayList props = new ArrayList();
				props.Add("DrawGrid");
				props.Add("SnapToGrid");
				props.Add("GridSize");
				props.Add("BackgroundImageInfo");
				props.Add("HiddenProperties");
				props.Add("FactoryHiddenProperties");
				props.Add("DynamicHiddenProperties");
				props.Add("TabStopUser");
				props.Add("TabIndexUser");
				return props;
			}
		}

		public virtual ArrayList DynamicHiddenProperties
		{
			get
			{
				return new ArrayList();
			}
		}

		public bool IsHiddenProperty(string propertyName)
		{
			// Checks only HiddenProperties; FactoryHiddenProperties and DynamicHiddenProperties
			// are not consulted here.
			foreach (string name in HiddenProperties)
			{
				if (name == propertyName) return true;
			}
			return false;
		}

		/// <summary>
		/// Find the parent form either by walking up the control heierarchy
		/// </summary>
		/// <returns>the form, or null if not found</returns>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Form ParentForm
		{
			get
			{
				// Walks up the whole parent chain instead of using Control.FindForm, and stops at
				// the first Form found.
				for (Control c = Parent; c != null; c = c.Parent)
				{
					if (c is Form)
					{
						return c as Form;
					}
				}
				return null;
			}
		}

		public void WalkForm(FormWalkerCallback cb, object args)
		{
			IHProContainerHelper.WalkForm(this.Controls, cb, args);
		}

		public void RouteMouseEvent(IHProRegionButton sender, MouseEventArgs e, RoutedMouseEvent eventType)
		{
			IHProContainerHelper.RouteMouseEvent(this.Controls, sender, e, eventType);
		}

		public void RouteMouseMove(IHProRegionButton sender, MouseEventArgs e)
		{
			IHProContainerHelper.RouteMouseMove(this.Controls, sender, e, ref _lastCtrlUnderRegionControl);
		}

		public void RouteMouseLeave(EventArgs e)
		{
			IHProContainerHelper.RouteMouseLeave(e, ref _lastCtrlUnderRegionControl);
		}

		/// <summary>
		/// Bump address space of systems controlled corresponding address space by offset amount specified by bumpAmount
		/// </summary>
		/// <param name="bumpAmount">Address space to re-arrange</param>
		/// <param name="type">Type of bump to be performed</param>
		public virtual void BumpAddress(int bumpAmount, BumpType type)
		{
			//call on children
			foreach (Control control in this.Controls)
			{
				// Only direct children are called; containers among them forward the bump to their
				// own children.
				IHProAddressBumpable bumpableControl = control as IHProAddressBumpable;
				if (bumpableControl != null)
				{
					bumpableControl.BumpAddress(bumpAmount, type);
				}
			}
		}

		///Event handlers to redraw backgrounds
		///these are used to draw the background
		///image only when it needs it
		private void TeltaNexPanel_Scroll(object sender, ScrollEventArgs e)
		{
			// Scrolling moves the view over the parent, so the composed background is marked for
			// rebuild on the next paint.
			_backgroundImageDirty = true;
			this.InvalidateEx();
		}
		private void TeltaNexPanel_MouseWheel(object sender, MouseEventArgs e)
		{
			_backgroundImageDirty = true;
			this.InvalidateEx();
		}

		/// <summary>
		/// DO NOT CALL THIS DIRECTLY EVER
		/// use _backgroundImageDirty and  InvalidateEx
		/// </summary>
		/// <param name="img">the image we used to create with</param>
		private void CreateBackgroundImage(Image img)
		{
			// During initialization the method returns without clearing anything; the caller has
			// already reset the dirty flag, so the next property change or paint trigger is needed
			// to rebuild.
			if (_inInitialization) { return; }
			// C# doesn't allow zero length images, after creating you have to assign it to BackgroundIamge...
			if (this.Height == 0 || this.Width == 0)
			{
				// A zero-size bitmap cannot be created, so the cache is cleared instead, and
				// DrawFast then has no background to draw.
				base.BackgroundImage = null;
				return;
			}

			Bitmap preMultipliedImage;
			// The existing bitmap is reused when the size matches and painted over in place;
			// otherwise a new premultiplied bitmap is allocated.
			if (base.BackgroundImage != null &&
				base.BackgroundImage.Height == Height &&
				base.BackgroundImage.Width == Width)
			{
				preMultipliedImage = (Bitmap)base.BackgroundImage;
			}
			else
			{
				preMultipliedImage = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			}

			Graphics gr = Graphics.FromImage(preMultipliedImage);
			if (_paintStylePick == fPaintStyle.GradientBrush)
			{
				//if either of the colors, has alpha, then paint behind the control
				//otherwise leave it alone and the following will paint over it
				if (_colorRight.A < 255 || _colorLeft.A < 255)
				{
					ParentPaintHelper(preMultipliedImage);
				}

				//paint our own background, assuming that we are not transparent
				if (_colorRight != Color.Transparent || _colorLeft != Color.Transparent)
				{
					LinearGradientBrush b = new LinearGradientBrush(this.ClientRectangle, _colorLeft, _colorRight, _linearGradientMode);
					// For rounded corners the parent is painted first so the areas outside the
					// curve show the parent. The path is filled, outlined in ForeColor with
					// antialiasing, then set as the clip so the background image stays inside the
					// curve.
					if (_rounded)
					{
						ParentPaintHelper(preMultipliedImage);
						GraphicsPath path = PanelPathRounded();
						SmoothingMode old = gr.SmoothingMode;
						gr.SmoothingMode = SmoothingMode.AntiAlias;
						gr.FillPath(b, path);
						gr.DrawPath(new Pen(this.ForeColor), path);
						gr.SmoothingMode = old;
						gr.SetClip(path);
						path.Dispose();
					}
					else
					{
						gr.FillRectangle(b, this.ClientRectangle);
					}
					b.Dispose();
				}
			}
			else
			{
				// Solid style follows the same steps as the gradient branch, keyed on BackColor's
				// alpha.
				if (this.BackColor.A < 255)
				{
					ParentPaintHelper(preMultipliedImage);
				}
				if (this.BackColor != Color.Transparent)
				{

					SolidBrush b = new SolidBrush(this.BackColor);
					if (_rounded)
					{
						ParentPaintHelper(preMultipliedImage);
						GraphicsPath path = PanelPathRounded();
						SmoothingMode old = gr.SmoothingMode;
						gr.SmoothingMode = SmoothingMode.AntiAlias;
						gr.FillPath(b, path);
						gr.DrawPath(new Pen(this.ForeColor), path);
						gr.SmoothingMode = old;
						gr.SetClip(path);
						path.Dispose();
					}
					else
					{
						gr.FillRectangle(b, this.ClientRectangle);
					}
					b.Dispose();
				}
			}
			if (img != null)
			{
				// The user's image is drawn last using the chosen layout, inside the rounded clip
				// when one was set.
				IHProContainerHelper.DrawBackgroundImageIntoGraphic(gr, img, BackgroundImageLayout, this.ClientRectangle);
			}

			// Assigned before the clip is reset; the Graphics is disposed but the bitmap stays as
			// the cache.
			base.BackgroundImage = preMultipliedImage;
			gr.ResetClip();
			gr.Dispose();

			//if there are any Containers, try to draw their sub members...
			//this is normally no harm if there are none.
			foreach (Control ctrl in this.Controls)
			{
				// Child containers compose their translucent parts from this bitmap, so they are
				// marked dirty to pick up the new one.
				if (ctrl is IHProContainer)
				{
					IHProContainer hpc = (IHProContainer)ctrl;
					hpc.CreateBackgroundImage_Reset();
				}
			}
		}

		private void ParentPaintHelper(Bitmap preMultipliedImage)
		{
			// Asks the form or containing panel to copy its pixels behind this panel into the
			// bitmap; with any other parent the bitmap is left as it is.
			if (this.Parent is TeltaNexFormBase)
			{
				TeltaNexFormBase frm = (TeltaNexFormBase)this.Parent;
				frm.PaintTransparentBackground(this, preMultipliedImage);
			}
			else if (this.Parent is IHProContainer)
			{
				IHProContainer parent = (IHProContainer)this.Parent;
				parent.PaintTransparentBackground(this, preMultipliedImage);
			}
		}

		public void CreateBackgroundImage_Reset()
		{
			// Called by a parent container after it rebuilds its own background.
			_backgroundImageDirty = true;
			InvalidateEx();
		}

		/// <summary>
		/// Called by a child container through ParentPaintHelper to fill the child's bitmap with
		/// what lies behind it.
		/// </summary>
		public void PaintTransparentBackground(Control ctrl, Bitmap bm)
		{
			//something is wrong, the control is not ours - probably a designer artifact?
			if (_inInitialization) { return; }
			// The child's index in the collection is passed on to the helper; a control not in
			// this collection gets nothing.
			int iCtrlZ = Controls.IndexOf(ctrl);
			if (iCtrlZ == -1) { return; }

			// This panel's own cache is rebuilt first if dirty, so the child copies current
			// pixels.
			if (_backgroundImageDirty)
			{
				_backgroundImageDirty = false;
				CreateBackgroundImage(_backgroundImageOrig);
			}

			Graphics gr = Graphics.FromImage(bm);
			if (base.BackgroundImage != null)
			{
				Rectangle dest = new Rectangle(0, 0, bm.Width, bm.Height);
				// The source rectangle is offset by the child's position. For example, a 50 by 30
				// child at (10, 20) copies the region from (10, 20) to (60, 50) of this panel's
				// background.
				Rectangle src = new Rectangle(ctrl.Left, ctrl.Top, bm.Width, bm.Height);
				gr.DrawImage(base.BackgroundImage, dest, src, GraphicsUnit.Pixel);
			}

			// Other child controls are drawn into the bitmap too only when the preference enabling
			// control transparency is set.
			if (TeltaNexApplication.Preferences != null && ((ICustomControlPanelPreferences)TeltaNexApplication.Preferences).EnableControlTransparency)
			{
				IHProContainerHelper.DrawChildControlsDesignTime(gr, ctrl, iCtrlZ, this.Controls);
			}
			gr.Dispose();
		}

		public void UpdateOverlayingControls(Control cc)
		{
			IHProContainerHelper.UpdateOverlayingControls(this.Controls, cc);
		}

		Control.ControlCollection IHProContainer.Controls
		{
			get
			{
				return this.Controls;
			}
		}

		public int Compare(IAlignable<Point> other, LayoutAxis axis, LayoutOrder order, bool useAnchorPoints)
		{
			// With anchor points, ordering is relative to the designer's primary selection;
			// otherwise the two locations are compared directly on the given axis and order.
			if (useAnchorPoints)
			{
				ISelectionService sel = GetService(typeof(ISelectionService)) as ISelectionService;
				return TeltaNexControl.SelectionCompare(sel.PrimarySelection, this, other, axis, order);
			}
			else
			{
				return TeltaNexControl.PointCompare(this.Location, other.Location, axis, order);
			}
		}
		#endregion

		#region IDrawControl
		/// <summary>
		/// Explicit IDrawControl members map straight onto the control's bounds; the Width and
		/// Height setters do not go through the 1 to 1999 limit of Size.
		/// </summary>
		int IDrawControl.Left
		{ 
			get
			{
				return this.Left;
			}
			set
			{
				this.Left = value;
			}
		}

		int IDrawControl.Top
		{
			get
			{
				return this.Top;
			}
			set
			{
				this.Top = value;
			}
		}

		int IDrawControl.Width
		{
			get
			{
				return this.Width;
			}
			set
			{
				this.Width = value;
			}
		}

		int IDrawControl.Height
		{
			get
			{
				return this.Height;
			}
			set
			{
				this.Height = value;
			}
		}
		#endregion

		#region IAlignable<Point> Members

		/// <summary>
		/// Read-only dimensions used by alignment against other IAlignable controls.
		/// </summary>
		int IAlignable<Point>.Width
		{
			get { return this.Width; }
		}

		int IAlignable<Point>.Height
		{
			get { return this.Height; }
		}

		#endregion
	}
}
