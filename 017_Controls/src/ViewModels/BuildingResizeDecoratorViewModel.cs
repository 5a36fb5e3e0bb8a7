/*
 * Resize decorator for buildings that records each resize as an UndoResizeBuilding command and
 * shows itself only when the base visibility holds and the state machine is in VisualBuilder mode.
 */
using System;
using Foundation;
using Foundation.Interfaces;
using Utilities;
using Utilities.ViewModels;

namespace Controls.ViewModels
{
    public class BuildingResizeDecoratorViewModel<K> : LockableResizeDecoratorViewModel<K>
        where K : IEquatable<K>
    {
        public IStateMachine StateMachine
        {
            // Fetched from the service locator on every read rather than stored.
            get { return ServiceLocator.Instance.GetService<IStateMachine>(); }
        }

	    public BuildingResizeDecoratorViewModel(IResizableObject viewModel, IGridInfo grid, ISurface surface, K key, IViewModelUndoStore undoStore)
            : base(viewModel, grid, surface, key, undoStore)
	    {
	    }

        #region Overrides of ResizeDecoratorViewModel

        protected override ICommand CreateResizeUndoAction()
        {
            return new UndoResizeBuilding<K>(_initialViewModelSize, _initialViewModelLocation, _key, _surface, _undoStore);
        }

        public override bool IsVisible
        {
            get { return base.IsVisible && StateMachine.IsInMode(MainWorkflow.VisualBuilder); }
        }

        #endregion
    }
}
