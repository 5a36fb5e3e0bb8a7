using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Utility functions for containers.
    /// </summary>
    public class IHProContainerHelper
    {
        /// <summary>
        /// Disposes the children.
        /// </summary>
        /// <param name="controls">The controls.</param>
        public static void DisposeChildren(Control.ControlCollection controls)
        {
            // Set once the first meter control is met, so the static update lock is taken at most
            // once and released exactly once in the finally block.
            bool lockedBalLock = false;

            try
            {
                // Always removes index 0 and re-reads Count, so the loop keeps working while the
                // collection shrinks; a forward index loop would skip every other control.
                while (controls.Count > 0)
                {
                    Control ctrl = controls[0];
                    controls.RemoveAt(0);

                    // Lock BalCtrls if needed
                    if (!lockedBalLock)
                    {
                        // Only a meter control triggers the lock; a list with no meters never
                        // calls LockUpdate or UnlockUpdate.
                        if (ctrl is TeltaNexMeterBase)
                        {
                            TeltaNexMeterBase.LockUpdate();
                            lockedBalLock = true;
                        }
                    }

                    if (ctrl is IHProSVControl)
                    {
                        IHProSVControl svCtrl = (IHProSVControl)ctrl;
                        // Detach runs before the control is destroyed or disposed, while its bound
                        // state variables can still be reached.
                        svCtrl.Detach();
                    }

                    // A sited control is also destroyed through its designer host, so the designer
                    // drops it from its own component list as well.
                    if (ctrl.Site != null)
                    {
                        ISite site = ctrl.Site;
                        // The control is sited separately
                        IDesignerHost host = (IDesignerHost)site.Container;
                        if (host != null)
                        {
                            host.DestroyComponent(ctrl);
                        }
                    }

                    ctrl.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any failure stops the loop, so controls from the failing one onward are not
                // disposed; the error is only logged.
                EventLog.TeltaNexLog.Log(0, EventLog.logType.E, EventLog.logCategory.W, EventLog.logPriority.H, DateTime.Now,
                    "DisposeChildren", ex.ToString());
            }
            finally
            {
                // Runs even after an exception, so a lock taken for meters is never left held.
                if (lockedBalLock)
                {
                    TeltaNexMeterBase.UnlockUpdate();
                }
            }
        }

        /// <summary>
        /// Draws FormBase background layout into the specified graphics object.
        /// </summary>
        /// <param name="gr">The graphics.</param>
        /// <param name="img">The img.</param>
        /// <param name="layout">The layout.</param>
        /// <param name="rect">The rect.</param>
        public static void DrawBackgroundImageIntoGraphic(Graphics gr, Image img, ImageLayout layout,
            System.Drawing.Rectangle rect)
        {
            if (img != null)
            {
                // Created for every draw and never disposed here.
                ImageAttributes wrapAttributes = new ImageAttributes();

                if (layout == ImageLayout.Tile)
                {
                    wrapAttributes.SetWrapMode(System.Drawing.Drawing2D.WrapMode.Tile);
                    gr.DrawImage(img, rect, 0, 0, rect.Width, rect.Height,
                        GraphicsUnit.Pixel, wrapAttributes);
                }
                else
                    if (layout == ImageLayout.Center)
                    {
                        wrapAttributes.SetWrapMode(System.Drawing.Drawing2D.WrapMode.Clamp);

                        // Negative when the rectangle is wider than the image; for example, a 100
                        // px image in a 300 px rect gives x = -100, which centres the image with
                        // clamped edges.
                        int x = (img.Width - rect.Width) / 2;
                        int y = (img.Height - rect.Height) / 2;

                        gr.DrawImage(img, rect, x, y, rect.Width, rect.Height,
                            GraphicsUnit.Pixel, wrapAttributes);
                    }
                    else
                        if (layout == ImageLayout.Stretch)
                        {
                            wrapAttributes.SetWrapMode(System.Drawing.Drawing2D.WrapMode.Clamp);

                            // Stretch maps the whole image (0,0,img.Width,img.Height) onto rect,
                            // scaling both axes independently.
                            gr.DrawImage(img, rect, 0, 0, img.Width, img.Height,
                                GraphicsUnit.Pixel, wrapAttributes);
                        }
                        else
                            if (layout == ImageLayout.Zoom)
                            {
                                wrapAttributes.SetWrapMode(System.Drawing.Drawing2D.WrapMode.Clamp);

                                // Zoom keeps the aspect ratio; a zero image or rect height makes
                                // these ratios infinite or NaN.
                                float ratio = (float)img.Width / (float)img.Height;
                                float ratioPanel = (float)rect.Width / (float)rect.Height;

                                float left = 0;
                                float top = 0;
                                float width = 0;
                                float height = 0;

                                // A wider image fills the width and is letterboxed vertically.
                                // Example: a 200x100 image (ratio 2) in a 100x100 rect gives width
                                // 100, height 50, top 25.
                                if (ratio > ratioPanel)
                                {
                                    left = 0;
                                    width = rect.Width;
                                    height = width / ratio;
                                    top = (float)(rect.Height - height) / 2;
                                }
                                else
                                {
                                    top = 0;
                                    height = rect.Height;
                                    width = height * ratio;
                                    left = (rect.Width - width) / 2;
                                }

                                // The zoomed rect is rebuilt from the origin, not from
                                // rect.Left/Top, so the fit assumes rect starts at 0,0. Fractions
                                // are truncated.
                                rect = new Rectangle((int)left, (int)top, (int)width, (int)height);
                                gr.DrawImage(img, rect, 0, 0, img.Width, img.Height,
                                    GraphicsUnit.Pixel, wrapAttributes);
                            }
                            else
                                // Normal
                            {
                                // Normal draws the image at its own size from the top-left,
                                // cropped to rect.
                                gr.DrawImage(img, rect, 0, 0, rect.Width, rect.Height,
                                    GraphicsUnit.Pixel, wrapAttributes);
                            }
            }
        }

        /// <summary>
        /// Adjust all overlaying controls over the specified control
        /// </summary>
        /// <param name="controls">A collection of controls.</param>
        /// <param name="ctrl">A control.</param>
        public static void UpdateOverlayingControls(Control.ControlCollection controls, Control ctrl)
        {
            lock (controls)
            {
                // Lower indices lie above in z-order, so the controls walked below are the ones
                // drawn over ctrl.
                int index = controls.IndexOf(ctrl);
                // The index > 1 check also excludes index 1, so a control at index 1 never
                // invalidates the one at index 0.
                if (index != -1 && index > 1)
                {
                    System.Drawing.Rectangle r1 = new System.Drawing.Rectangle(ctrl.Left,
                        ctrl.Top, ctrl.Width, ctrl.Height);

                    for (int i = index - 1; i >= 0; i--)
                    {
                        if (controls[i] is TeltaNexControl)
                        {
                            Control c = (Control)controls[i];
                            System.Drawing.Rectangle r2 = new System.Drawing.Rectangle(c.Left,
                                c.Top, c.Width, c.Height);

                            // Only TeltaNexControls that overlap ctrl are repainted; other control
                            // types are left alone.
                            if (r2.IntersectsWith(r1))
                            {
                                c.Invalidate();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws designtime child controls
        /// </summary>
        /// <param name="gr">Graphics</param>
        /// <param name="ctrl">Parent control</param>
        /// <param name="ctrlIdx">Control index</param>
        /// <param name="controls">The controls.</param>
        public static void DrawChildControlsDesignTime(Graphics gr, Control ctrl, int ctrlIdx,
            Control.ControlCollection controls)
        {
            Rectangle r1 = new Rectangle(ctrl.Left, ctrl.Top, ctrl.Width, ctrl.Height);

            // Walks from the back toward ctrlIdx, so controls beneath ctrl draw first and the
            // nearest one ends up on top.
            for (int iCtrl = (controls.Count - 1); iCtrl > ctrlIdx; iCtrl--)
            {
                if (controls[iCtrl] is IDrawControl && controls[iCtrl].Visible)
                {
                    IDrawControl drawCtrl = (IDrawControl)controls[iCtrl];

                    Rectangle r2 = new Rectangle(drawCtrl.Left, drawCtrl.Top, drawCtrl.Width, drawCtrl.Height);

                    if (r2.IntersectsWith(r1))
                    {
                        System.Drawing.Drawing2D.GraphicsState state = gr.Save();

                        // Moves the origin to the child's offset from ctrl, so the child draws in
                        // its own coordinates inside ctrl's surface.
                        gr.TranslateTransform(r2.Left - r1.Left, r2.Top - r1.Top);

                        drawCtrl.Draw(gr);

                        // Restoring after every child stops the offsets from adding up.
                        gr.Restore(state);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the child controls.
        /// </summary>
        /// <param name="gr">The gr.</param>
        /// <param name="clipRect">The clip rect.</param>
        /// <param name="controls">The controls.</param>
        public static void DrawChildControls(Graphics gr, Rectangle clipRect, Control.ControlCollection controls)
        {
            // we need to iterate controls backward
            if (controls == null)
                return;

            // Backward iteration paints the bottom control first so upper controls cover it.
            for (int i = controls.Count - 1; i >= 0; i--)
            {
                Control c = controls[i];

                if (c is IDrawFastControl && c.Visible)
                {
                    IDrawFastControl fastCtrl = (IDrawFastControl)c;
                    // Do we need to paint?
                    Rectangle controlRect = fastCtrl.ControlRectangle;
                    if (controlRect.IntersectsWith(clipRect))
                    {
                        // Sets the clip to the control, then narrows it to clipRect. The clip is
                        // not restored after the loop, so the caller's Graphics keeps the last
                        // control's clip.
                        gr.SetClip(controlRect);
                        gr.IntersectClip(clipRect);

                        gr.TranslateTransform(controlRect.Left, controlRect.Top);
                        fastCtrl.DrawFast(gr);
                        // Undoes the translate by hand instead of Save/Restore; DrawFast must not
                        // leave another transform in place.
                        gr.TranslateTransform(-controlRect.Left, -controlRect.Top);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the container and calls the callback function for each child.
        /// Also calls WalkForm if the child is also an IHProContainer
        /// </summary>
        /// <param name="controls">The controls.</param>
        /// <param name="cb">The cb.</param>
        /// <param name="args">The args.</param>
        public static void WalkForm(Control.ControlCollection controls, FormWalkerCallback cb, object args)
        {
            foreach (Control c in controls)
            {
                cb(c, args);
                IHProContainer cp = c as IHProContainer;
                // Recurses through nested containers, so cb reaches every descendant depth-first,
                // parent before children.
                if (cp != null) { cp.WalkForm(cb, args); }
            }
        }


        /// <summary>
        /// Special function for region buttons to route their mouse events to
        /// any TELTANEX control positioned on top of the button
        /// </summary>
        /// <param name="controls">A collection of controls.</param>
        /// <param name="sender">The IHProRegionButton that sends an event.</param>
        /// <param name="e">The MouseEventArgs instance containing the event data.</param>
        /// <param name="eventType">The routed mouse event default is OnMouseDown.</param>
        public static void RouteMouseEvent(Control.ControlCollection controls, IHProRegionButton sender,
            System.Windows.Forms.MouseEventArgs e, RoutedMouseEvent eventType)
        {
            Control sendingCtrl = sender as Control;

            // Turns the point from sender-local to parent coordinates; the sender must be a
            // Control, or sendingCtrl is null and this throws.
            int x = e.X + sendingCtrl.Location.X;
            int y = e.Y + sendingCtrl.Location.Y;

            int idx = controls.GetChildIndex(sendingCtrl);

            // Higher indices lie below the sender in z-order; only the first containing
            // TeltaNexControl receives the event.
            for (int i = idx + 1; i < controls.Count; i++)
            {
                TeltaNexControl ctrl = controls[i] as TeltaNexControl;
                if (ctrl != null)
                {
                    if (ctrl.ControlRectangle.Contains(x, y))
                    {
                        // Turns the point back into the target control's local coordinates.
                        int newX = x - ctrl.Location.X;
                        int newY = y - ctrl.Location.Y;

                        System.Windows.Forms.MouseEventArgs newArgs = new System.Windows.Forms.MouseEventArgs(
                            e.Button, e.Clicks, newX, newY, e.Delta);
                        switch (eventType)
                        {
                            case RoutedMouseEvent.OnMouseDown:
                                ctrl.OnMouseDownBackdoor(newArgs);
                                break;
                            case RoutedMouseEvent.OnMouseUp:
                                ctrl.OnMouseUpBackdoor(newArgs);
                                break;
                            case RoutedMouseEvent.OnMouseMove:
                                ctrl.OnMouseMoveBackdoor(newArgs);
                                break;
                            case RoutedMouseEvent.OnMouseClick:
                                ctrl.OnMouseClickBackdoor(newArgs);
                                break;
                            case RoutedMouseEvent.OnMouseDoubleClick:
                                ctrl.OnMouseDoubleClickBackdoor(newArgs);
                                break;
                        }
                        // Stops after the first hit, so at most one control receives the routed
                        // event.
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Special function for region buttons to route MouseMove events to
        /// any TELTANEX control positioned on top of the button
        /// </summary>
        /// <param name="controls">A collection of controls.</param>
        /// <param name="sender">The IHProRegionButton that sends an event.</param>
        /// <param name="e">The MouseEventArgs instance containing the event data.</param>
        /// <param name="lastCtrlUnderRegion">The last control under region.</param>
        public static
         void RouteMouseMove(Control.ControlCollection controls, IHProRegionButton sender,
            System.Windows.Forms.MouseEventArgs e, ref TeltaNexControl lastCtrlUnderRegion)
        {
            TeltaNexControl selfCtrl = sender as TeltaNexControl;
            TeltaNexControl newControlUnderRegion = null;

            // A hit on the button's own region wins; only points outside it are passed on to
            // controls below.
            if (sender.HitTest(e.X, e.Y))
            {
                newControlUnderRegion = selfCtrl;
            }
            else
            {
                // Uses the same search as RouteMouseEvent, so the control found here is the one
                // that gets the routed move.
                int x = e.X + selfCtrl.Location.X;
                int y = e.Y + selfCtrl.Location.Y;
                int idx = controls.GetChildIndex(selfCtrl);

                for (int i = idx + 1; i < controls.Count; i++)
                {
                    TeltaNexControl ctrl = controls[i] as TeltaNexControl;
                    if (ctrl != null)
                    {
                        if (ctrl.ControlRectangle.Contains(x, y))
                        {
                            newControlUnderRegion =  ctrl;
                            break;
                        }
                    }
                }
            }

            // Update events
            if (newControlUnderRegion != lastCtrlUnderRegion)
            {
                if (lastCtrlUnderRegion != null)
                {
                    lastCtrlUnderRegion.OnMouseLeaveBackdoor(new EventArgs());
                }

                if (newControlUnderRegion != null)
                {
                    newControlUnderRegion.OnMouseEnterBackdoor(new EventArgs());
                }

                lastCtrlUnderRegion = newControlUnderRegion;
            }

            // Moves inside the sender's own region are not routed; the sender handles them itself.
            if (newControlUnderRegion != null && newControlUnderRegion != sender)
            {
                RouteMouseEvent(controls, sender, e, RoutedMouseEvent.OnMouseMove);
            }
        }

        /// <summary>
        /// Special function for region buttons to route MouseLeave events to
        /// any TELTANEX control positioned on top of the button
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="lastCtrlUnderRegion"></param>
        public static void RouteMouseLeave(EventArgs e, ref TeltaNexControl lastCtrlUnderRegion)
        {
            // Clears the tracked control so a later move raises Enter again.
            if (lastCtrlUnderRegion != null)
            {
                lastCtrlUnderRegion.OnMouseLeaveBackdoor(e);
                lastCtrlUnderRegion = null;
            }
        }
    }
}
