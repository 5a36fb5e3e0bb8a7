/*
 * Extends the lockable resize decorator so objects with an image background keep their aspect
 * ratio unless Shift is held. The decorator is also visible only while the state machine is in
 * designer mode.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Foundation;
using Foundation.Interfaces;
using Infragistics.Windows.DockManager;
using Utilities;

namespace Controls.ViewModels
{
    public class FrameResizeDecoratorViewModel<K> : LockableResizeDecoratorViewModel<K> where K : IEquatable<K>
    {
        public IStateMachine StateMachine
        {
            // Looked up from the service locator on every read rather than stored.
            get { return ServiceLocator.Instance.GetService<IStateMachine>(); }
        }

        public FrameResizeDecoratorViewModel(IResizableObject viewModel, IGridInfo grid, ISurface surface, K key, IViewModelUndoStore undoStore) :
            base(viewModel, grid, surface, key, undoStore)
        { }

        public bool HasImage
        {
            get
            {
                ISimpleObject simpleObject = _viewModel as ISimpleObject;

                // Objects that are not ISimpleObject never count as having an image.
                return (simpleObject != null) ? (simpleObject.Model.Background is ImageBrush) : false;
            }
        }

        public override bool MaintainAspectRatio
        {
            get
            {
                // Holding Shift frees the ratio for images; other objects keep the base rule.
                return HasImage ? !IsShiftKeyPressed : base.MaintainAspectRatio;
            }
        }

        public override bool IsVisible
        {
            get { return base.IsVisible && StateMachine.IsInMode(MainWorkflow.Designer); }
        }        
    }
}
