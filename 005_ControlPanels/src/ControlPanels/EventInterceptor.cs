/*
 * Hooks a WinForms design surface so that mouse-up events over it are raised again to subscribers,
 * with the point mapped onto the control under design. The constructor runs TryToInitialize. That
 * method finds the view panel, the designed control and the BehaviorService, then puts a glyph
 * inside an adorner that is registered with that service. The default glyph behavior calls
 * FireMouseUpEvent. If setup throws an ArgumentException, the error is reported and the
 * interceptor stays inert: IsEnabled then reads false and ignores writes.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using Foundation;

namespace ControlPanels
{
    public class EventInterceptor
    {
        /// <summary>
        /// Holds _glyph. It is invalidated whenever the glyph is switched on or off, so the surface
        /// redraws.
        /// </summary>
        private Adorner         _blanketAdorner;
        private DeactivatableGlyph  _glyph;
        /// <summary>
        /// Maps points from the surface's coordinates onto _innerControl before the event is
        /// raised.
        /// </summary>
        private NestedControlTranslator _mapToInnerControl;
        private Control         _innerControl;
        /// <summary>
        /// False when setup threw. IsEnabled checks this first because _glyph can then be unset.
        /// </summary>
        private bool            _initializeSucceeded;

        /// <summary>
        /// Raised with _innerControl as sender and the location already mapped onto it. Nothing is
        /// raised when there are no subscribers.
        /// </summary>
        public event MouseEventHandler OnMouseUp;

        public EventInterceptor(DesignSurface designSurface, Adorner blanketAdorner = null, DeactivatableGlyph glyph = null, NestedControlTranslator mapToInnerControl = null, MouseBehavior behavior = null)
        {
            try
            {
                // Only ArgumentException is caught below. Any other exception from setup passes
                // out of the constructor.
                TryToInitialize(designSurface, blanketAdorner, glyph, mapToInnerControl, behavior);
                _initializeSucceeded = true;
            }
            catch (ArgumentException e)
            {
                ExceptionTracker.Send(e);
                _initializeSucceeded = false;   // interceptor doesn't work, hope this doesn't break anything
            }
        }

        private void TryToInitialize(DesignSurface designSurface, Adorner blanketAdorner, DeactivatableGlyph glyph,
                                     NestedControlTranslator mapToInnerControl, MouseBehavior behavior)
        {
            // Each check below throws ArgumentException, which the constructor catches. A surface
            // that lacks any of these pieces yields an inert interceptor rather than a failure.
            Control panel = designSurface.View as Control;
            if (panel == null) 
                throw new ArgumentException("The given design surface must use a winforms Control as a view.");

            var referenceService = (IReferenceService)designSurface.GetService(typeof(IReferenceService));
            if (referenceService == null) 
                throw new ArgumentException("The given design surface must have an IReferenceService.");

            // Takes the first Control that the reference service returns. Which control that is
            // depends on the order of that service's references.
            _innerControl = referenceService.GetReferences(typeof(Control)).FirstOrDefault() as Control;
            if (_innerControl == null) 
                throw new ArgumentException("The given design surface must contain a control or form under design.");

            var behaviorService = (BehaviorService)designSurface.GetService(typeof(BehaviorService));
            if (behaviorService == null) 
                throw new ArgumentException("The given design surface must have a BehaviorService.");

            _mapToInnerControl = mapToInnerControl ?? new NestedControlTranslator(panel, _innerControl, behaviorService);
            _blanketAdorner = blanketAdorner ?? new Adorner();
            // The default behavior is bound to FireMouseUpEvent. A behavior passed in by the
            // caller is used as given and is not wired to it here.
            var behaviorToUse = behavior ?? new MouseBehavior(FireMouseUpEvent);
            _glyph = glyph ?? new DeactivatableGlyph(behaviorToUse, _mapToInnerControl);
            // The glyph joins the adorner before the adorner is registered, so it is already
            // present when the BehaviorService first draws the adorner.
            _blanketAdorner.Glyphs.Add(_glyph);

            behaviorService.Adorners.Add(_blanketAdorner);
        }

        private void FireMouseUpEvent(object sender, MouseEventArgs args)
        {
            // Reading the event into a local keeps the null check and the call on the same
            // delegate, even if a handler is removed in between.
            var onMouseUp = OnMouseUp;
            if (onMouseUp != null)
            {
                var pointOnInnerControl = _mapToInnerControl.GetPointOnInnerControl(args.Location);
                // Only the location changes. Button, click count and wheel delta are copied from
                // the original args.
                var outerArgs = new MouseEventArgs(args.Button, args.Clicks, pointOnInnerControl.X, pointOnInnerControl.Y, args.Delta);
                onMouseUp(_innerControl, outerArgs);
            }
        }

        public bool IsEnabled
        {
            get { return _initializeSucceeded && _glyph.IsEnabled; }
            set
            {
                if (!_initializeSucceeded) return;
                if (_glyph.IsEnabled != value)
                {
                    _glyph.IsEnabled = value;
                    _blanketAdorner.Invalidate();
                }
            }
        }
    }
}
