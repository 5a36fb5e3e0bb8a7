namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Windows.Forms;
    using Foundation.Interfaces;

    /// <summary>
    /// A panel widget that holds other widgets (panel, graphs): the panel form recurses into it
    /// when attaching, copying and saving, and its children name it by ParentID.
    /// </summary>
    public interface IHProContainer : ILiveControl
    {
        Guid ParentID { get; }
        Control.ControlCollection Controls { get; }
        void AttachControls(TELTANEX.VALRIBEX.Storage.Object obj);
        Control FindChildControl(string name);
        IHProContainer FindChildContainer(string parentID);
        void WalkForm(FormWalkerCallback cb, object args);

        /// <summary>Marks the container's background for redrawing (its own and its children's).</summary>
        void CreateBackgroundImage_Reset();

        /// <summary>Fills bm with what of the container lies under the child ctrl.</summary>
        void PaintTransparentBackground(Control ctrl, System.Drawing.Bitmap bm);
    }
}
