namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using Foundation;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;
    using global::Utilities;

    /// <summary>
    /// Base of the panel windows (device, venue and custom panels) that the shell docks or floats:
    /// the pane contract with the panel's id and type, live state handed to the widgets,
    /// recycling of a floating panel for the next one, and the hosting notice that graphs wait
    /// for at design time.
    /// </summary>
    public class TeltaNexFormBase : Form, IHProFormBase
    {
        public delegate void HostFormDelegate(TeltaNexFormBase form);

        /// <summary>
        /// Raised once the form is hosted (a designer form after its controls were created).
        /// </summary>
        public event HostFormDelegate FormHosted;

        private bool _liveControl;

        public TeltaNexFormBase()
        {
            FormType = FormTypes.StdForm;
        }

        public FormId FormId { get; set; }

        public FormTypes FormType { get; set; }

        public bool IsFloating { get; set; }

        /// <summary>
        /// True while this floating panel may be reused for the next panel opened (CanRecycle).
        /// </summary>
        public bool IsRecyclePoint { get; set; }

        /// <summary>The device the form shows; null for a form of no device.</summary>
        public TELTANEX.VALRIBEX.Storage.Node Node { get; set; }

        /// <summary>Which variants (basic, normal) of the device's form exist; null when unknown.</summary>
        public global::Utilities.FormsAvailable FormsAvailable { get; set; }

        /// <summary>How much the form grew to make room for its own menu strip.</summary>
        protected int heightOffset;

        /// <summary>Whether the form's frame shows the button that keeps it for reuse.</summary>
        public bool DrawRecycleButton { get; set; } = true;

        public bool IsRecycable
        {
            get { return IsRecyclePoint; }
        }

        public object Content
        {
            get { return this; }
        }

        public Form Form
        {
            get { return this; }
        }

        public object Header
        {
            get { return Text; }
        }

        public IConvertToCustomHandler ConvertToCustomHandler { get; set; }

        /// <summary>The panel's presets, each numbered, of the values of the parameters its widgets show.</summary>
        [System.ComponentModel.Browsable(false)]
        public PresetCollection PanelPresets { get; set; } = new PresetCollection();

        /// <summary>
        /// Keeps the current values of the parameters the panel's widgets are bound to as the
        /// preset of that number, in place of the one it had.
        /// </summary>
        public PanelPreset StorePanelPreset(int number)
        {
            var items = new System.Collections.Generic.List<PanelPreset.PresetItem>();
            IHProContainerHelper.WalkForm(Controls, (ctrl, args) =>
            {
                var svControl = ctrl as TeltaNexSVControl;
                if (svControl == null)
                    return;
                foreach (StateVariableItem svi in svControl.StateVariableItems)
                {
                    if (svi != null && svi.SV != null)
                        items.Add(new PanelPreset.PresetItem(svi.iAddr, Convert.ToString(svi.SV.Value, CultureInfo.InvariantCulture), svi.svID));
                }
            }, null);
            PanelPreset preset = new PanelPreset(FormId, number, "Preset " + number, Name, items);
            PanelPresets.Remove(PanelPresets.GetPreset(FormId, number));
            PanelPresets.Add(preset);
            UpdatePresetBar(preset);
            return preset;
        }

        /// <summary>Sends each value of the preset to its parameter and shows the preset in the panel's preset bars.</summary>
        public void RecallPanelPreset(PanelPreset preset)
        {
            if (preset == null)
                return;
            foreach (PanelPreset.PresetItem item in preset)
            {
                StateVariable sv = ControlLinkManager.Instance == null ? null : ControlLinkManager.Instance.StateVariable(item.Address, item.SvID);
                if (sv != null)
                    sv.SetValue(this, item.Value);
            }
            UpdatePresetBar(preset);
        }

        /// <summary>The panel's preset bars show the preset's number.</summary>
        public void UpdatePresetBar(PanelPreset preset)
        {
            IHProContainerHelper.WalkForm(Controls, (ctrl, args) =>
            {
                var bar = ctrl as TeltaNexPresetSetupControl;
                if (bar != null && preset != null)
                    bar.PresetNumber = preset.Number;
            }, null);
        }

        public virtual bool CanConvertToCustom
        {
            get { return true; }
        }

        protected virtual bool IsDockable
        {
            get { return true; }
        }

        /// <summary>
        /// Handed on to every live-capable widget of the form.
        /// </summary>
        public bool LiveControl
        {
            get { return _liveControl; }
            set
            {
                _liveControl = value;
                foreach (Control ctrl in Controls)
                {
                    ILiveControl lc = ctrl as ILiveControl;
                    if (lc != null)
                    {
                        lc.LiveControl = value;
                    }
                }
            }
        }

        /// <summary>
        /// Whether this form may be reused to show newForm instead of opening another window.
        /// </summary>
        public virtual bool CanRecycle(TeltaNexFormBase newForm)
        {
            return false;
        }

        protected virtual void SetRecyclePoint()
        {
        }

        public void SetIsFloating(bool isFloating)
        {
            IsFloating = isFloating;
        }

        public virtual void UpdateConvertToCustomMenuItems()
        {
        }

        public void ActivateIFormPane()
        {
            Activate();
        }

        public void FloatFormPane()
        {
            SetIsFloating(true);
        }

        public void DockFormPane()
        {
            SetIsFloating(false);
        }

        public void FormHostedCallback()
        {
            HostFormDelegate handler = FormHosted;
            if (handler != null)
            {
                handler(this);
            }
        }

        /// <summary>
        /// Looks for a control with the given name at any depth; null if there is none.
        /// </summary>
        public Control FindChildControl(string name)
        {
            Control[] found = Controls.Find(name, true);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// Fills bm with the part of the form's background (colour, then image) under the child
        /// ctrl, so that a transparent child blends with the form.
        /// </summary>
        public void PaintTransparentBackground(Control ctrl, Bitmap bm)
        {
            using (Graphics gr = Graphics.FromImage(bm))
            {
                gr.Clear(BackColor);
                if (BackgroundImage != null)
                {
                    gr.TranslateTransform(-ctrl.Left, -ctrl.Top);
                    IHProContainerHelper.DrawBackgroundImageIntoGraphic(gr, BackgroundImage, BackgroundImageLayout, ClientRectangle);
                }
            }
        }

        public virtual void ShowHelp()
        {
        }

        protected virtual void OnClickSimple(object sender, EventArgs e)
        {
            FormType = FormTypes.SIMPLE;
        }

        protected virtual void OnClickNormal(object sender, EventArgs e)
        {
            FormType = FormTypes.NORMAL;
        }

        protected override void OnLoad(EventArgs e)
        {
            SetRecyclePoint();
            base.OnLoad(e);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            ShowHelp();
            hevent.Handled = true;
            base.OnHelpRequested(hevent);
        }
    }
}
