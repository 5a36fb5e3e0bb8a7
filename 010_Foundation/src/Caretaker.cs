using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

using Foundation.Interfaces;
using System.Windows;
using System.Windows.Threading;
using System.Collections;

namespace Foundation
{
    /// <summary>
    /// Event data for a stack change. SetDirtyFlag is Unknown when no command is attached.
    /// </summary>
    public class CaretakerChangedEventArgs : EventArgs
    {
        public CaretakerChanges WhatChanged { get; private set; }        
        public SetDirtyFlag SetDirtyFlag {get; private set;}        
        public ICommand Command {get; private set;}

        public CaretakerChangedEventArgs(CaretakerChanges whatchaged, SetDirtyFlag isSetDirtyFlag, ICommand command = null)
        {
            WhatChanged = whatchaged;
            SetDirtyFlag = isSetDirtyFlag;
            Command = command;
        }
    }

    public delegate void CaretakerChangedHandler(object sender, CaretakerChangedEventArgs e);

    /// <summary>
    /// Keeps the undo and redo stacks with a bounded depth, groups commands into auto composites,
    /// and tracks the dirty state relative to the last save.
    /// </summary>
    public class Caretaker : IHaveDefaultState, IDependency, ICanProvideCurrentlyBuildingCompositeInformation
    {
        /// <summary>
        /// Groups commands added during an auto-compositing scope into one undo step. It never sets
        /// the dirty flag itself, so callers look at its children instead.
        /// </summary>
        public class AutoComposite : IComposite, IDisposable, IDontSetDirtyFlag, ICommand
        {
            private readonly List<ICommand> _children = new List<ICommand>();
            public List<ICommand> Children { get { return _children; } }

            public bool IsAutoCompositing { get; set; }

            #region ICommand Members

            /// <summary>
            /// Children run in order. Each child's pre-process runs right after that child. Finish
            /// steps run only after every child has executed, in the order the children were added.
            /// The first failure stops everything and returns false, and steps already done are not
            /// rolled back.
            /// </summary>
            public bool Execute()
            {
                var buildPostProcessCommand = new List<IFinishCommand>();
                for (int i = 0; i < _children.Count; i++)
                {
                    var command = _children[i];
                    if (!command.Execute())
                    {
                        return false;
                    }
                    var preProcessCommand = command as IPreProcessCommand;
                    if (preProcessCommand != null)
                    {
                        if (!preProcessCommand.ExecutePreProcess())
                        {
                            return false;
                        }
                    }

                    var postCommand = command as IFinishCommand;
                    if (postCommand != null)
                    {
                        buildPostProcessCommand.Add(postCommand);
                    }
                }

                for (int i = 0; i < buildPostProcessCommand.Count; i++)
                {
                    if (!buildPostProcessCommand[i].ExecuteFinish())
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Undo runs in three passes, newest child first. Pass one undoes pre-process children
            /// and their pre-process. Pass two undoes the other children and collects their finish
            /// steps. Pass three reverses the finish steps in the collected order.
            /// </summary>
            public bool Unexecute()
            {
                var buildPostProcessCommand = new List<IFinishCommand>();
                for (int i = _children.Count - 1; i >= 0; i--)
                {
                    var preProcessCommand = _children[i] as IPreProcessCommand;
                    if (preProcessCommand != null)
                    {
                        if (!_children[i].Unexecute())
                        {
                            return false;
                        }
                        if (!preProcessCommand.UnexecutePreProcess())
                        {
                            return false;
                        }
                    }
                }
                for (int i = _children.Count - 1; i >= 0; i--)
                {
                    var preProcessCommand = _children[i] as IPreProcessCommand;
                    if (preProcessCommand == null)
                    {
                        if (!_children[i].Unexecute())
                        {
                            return false;
                        }
                        var postCommand = _children[i] as IFinishCommand;
                        if (postCommand != null)
                        {
                            buildPostProcessCommand.Add(postCommand);
                        }
                    }
                }

                // The collected list is newest-first, so walking it forwards runs finish steps
                // newest-first.
                for (int i = 0; i < buildPostProcessCommand.Count; i++)
                {
                    if (!buildPostProcessCommand[i].UnexecuteFinish())
                    {
                        return false;
                    }
                }

                return true;
            }

            public void Add(ICommand child)
            {
                _children.Add(child);
            }

            /// <summary>
            /// The composite accepts children only while its scope is open. Once closed, new
            /// commands go onto the stack as separate entries.
            /// </summary>
            public bool CanAdd(ICommand child)
            {
                return IsAutoCompositing;
            }

            public void Remove(ICommand child)
            {
                _children.Remove(child);
            }

            public ICommand GetChild(int i)
            {
                return _children[i];
            }

            public Int32 Count
            {
                get { return _children.Count; }
            }

            /// <summary>
            /// Only the first occurrence is replaced. If the child is absent, nothing happens.
            /// </summary>
            public void Replace(ICommand childToBeReplaced, ICommand childToReplaceWith)
            {
                if (_children.Contains(childToBeReplaced))
                {
                    _children[_children.IndexOf(childToBeReplaced)] = childToReplaceWith;
                }
            }

            public bool ChildrenAdded
            {
                get { return _children.Count > 0; }
            }
            #endregion

            #region Object Overrides
            public override string ToString()
            {
                var sb = new StringBuilder();

                foreach (var child in _children)
                {
                    sb.Append(child.ToString());
                    sb.AppendLine(";");
                }

                return sb.ToString();
            }
            #endregion

            public void Dispose()
            {
                foreach (var child in _children)
                {
                    var disposableChild = child as IDisposable;
                    if (disposableChild != null)
                    {
                        disposableChild.Dispose();
                    }
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Maximum number of undo entries. Add trims the oldest ones past this count.
        /// </summary>
        private const Int32 MAX_UNDO_DEPTH = 1000;

        private readonly List<ICommand> _undo = new List<ICommand>();
        private readonly List<ICommand> _redo = new List<ICommand>();

        /// <summary>
        /// Reference to the top dirtying command at the last save. Null means either no save or
        /// nothing dirty at the time of the save.
        /// </summary>
        private ICommand _lastSaveLocation;
        private bool _inProgressOfUndoOrRedo;
        private bool _inProgressOfMultiTierAdd;

        private readonly UndoStackModificationHelper _stackModificationHelper = new UndoStackModificationHelper();
        private event CaretakerChangedHandler _caretakerChanged;

        // This event and backing variable are used to specifically inform 
        // listeners when something is dirtied manually (i.e. other than an
        // Execute method).
        private event CaretakerChangedHandler _manualDirtyChanged;
        /// <summary>
        /// Nested openings of auto compositing share one composite. The last close ends it.
        /// </summary>
        private int _autoCompositingReferenceCount;
        #endregion

        private bool _manualIsDirtySet;

        #region Properties

        /// <summary>
        /// Dirty if it was set manually, or if any dirtying command lies above the save point, or
        /// if the save point was undone or lost.
        /// </summary>
        public Boolean IsDirty
        {
            get
            {
                if (_manualIsDirtySet)
                {
                    return true;
                }
                return UndoStackContainsDirtyCommand();
            }
        }

        /// <summary>
        /// Marker passed to listeners of manual dirty changes so they can read the reason. It is
        /// never executed or put on a stack.
        /// </summary>
        private class ManualSetDirty : ICommand, ISetManualDirty
        {
            public ManualSetDirty(ManualSetDirtyReason reason)
            {
                Reason = reason;
            }

            public ManualSetDirtyReason Reason { get; private set; }

            public bool Execute()
            {
                throw new NotSupportedException();
            }

            public bool Unexecute()
            {
                throw new NotSupportedException();
            }
        }

        public void SetIsDirtyManually(ManualSetDirtyReason reason = ManualSetDirtyReason.SaveVenueFile)
        {
            // We need to be smarter than just calling RaiseChangedEvent, because
            // we need to know if it has already been manually set before we set
            // it.
            if (!_manualIsDirtySet)
            {
                _manualIsDirtySet = true;

                // Also send the general event, so people listening to changes
                // only still get informed of the dirty state of the caretaker.
                RaiseChangedEvent(CaretakerChanges.IsDirty);
            }

            // Send directly to anyone who cares about this particular
            // possibility.
            if (_manualDirtyChanged != null)
            {
                // Manual-dirty listeners are told on every call, even when the flag was already
                // set.
                _manualDirtyChanged(this, new CaretakerChangedEventArgs(CaretakerChanges.IsDirty, SetDirtyFlag.Yes, new ManualSetDirty(reason)));
            }
        }

        public Boolean CanUndo
        {
            get { return (_undo.Count > 0); }
        }

        public Int32 UndoCount
        {
            get { return _undo.Count; }
        }

        public Boolean CanRedo
        {
            get { return (_redo.Count > 0); }
        }

        public Int32 RedoCount
        {
            get { return _redo.Count; }
        }

        #endregion

        public event CaretakerChangedHandler CaretakerChanged
        {
            add
            {
                _caretakerChanged += value;
            }
            remove
            {
                _caretakerChanged -= value;
            }
        }

        public event CaretakerChangedHandler ManualDirtyChanged
        {
            add
            {
                _manualDirtyChanged += value;
            }
            remove
            {
                _manualDirtyChanged -= value;
            }
        }

        /// <summary>
        /// Set when the redo entries holding the save point are discarded, so the saved state can't
        /// be reached again.
        /// </summary>
        private bool _lastSavedPointLost;

        #region Contstructor

        /// <summary>
        /// Default constructor for caretaker class.
        /// </summary>
        public Caretaker()
        {
        }

        #endregion

        /// <summary>
        /// The shared instance of the undo/redo caretaker.
        /// </summary>
        private static Caretaker _instance;

        /// <summary>
        /// Returns the static instance of the undo/redo caretaker and allocates the original instance if it has not already been assigned.
        /// </summary>
        public static Caretaker Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Caretaker();
                }

                return _instance;
            }
        }

        #region Add

        /// <summary>
        /// Takes the given action and adds it to the undo/redo buffer.
        /// </summary>
        /// <param name="action"></param>
        public void Add(ICommand action)
        {
            if (SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.ADD_UNDO_ACTION))
            {
                return;
            }

            // Commands created while an undo or redo runs are side effects of that operation.
            // Recording them would corrupt the history, so they are disposed instead.
            if (_inProgressOfUndoOrRedo)
            {
                TryDispose(action);
                return;
            }

            try
            {
                // Peek runs before the modification helper changes the stack, so the composite
                // seen here is from before any cancellation.
                var higherOrderUndo = Peek(true) as IComposite;

                // Cancel and replace come first. A matching command changes the existing history
                // and is never appended or grouped.
                if (_stackModificationHelper.DoesThisCommandModifyTheCallStack(action, _undo))
                {
                    _stackModificationHelper.ModifyTheCallStack();
                }
                else if (higherOrderUndo != null && higherOrderUndo.CanAdd(action))
                {
                    higherOrderUndo.Add(action);
                }
                else
                {
                    _undo.Add(action);
                }

                // A new edit always discards the redo history and trims the undo stack to the
                // depth limit.
                Clear(MAX_UNDO_DEPTH);
                
                if (!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.UNDO_NOTIFICATION))
                {
                    RaiseChangedEvent(CaretakerChanges.Add, action);
                    RaiseChangedEvent(CaretakerChanges.IsDirty);
                }

            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                TelnetLog.Fail(string.Format("Undo: {0}", ex));
            }
        }

        private static void TryDispose(ICommand action)
        {
            if (action is IDisposable)
            {
                try
                {
                    (action as IDisposable).Dispose();
                }
                catch (Exception ex)
                {
                    ExceptionTracker.Send(ex);
                    TelnetLog.Fail(string.Format("Undo: {0}", ex));
                }
            }
        }

        /// <summary>
        /// Caretaker Execute will attempt to execute a command prior to adding it.  If it fails, the command is disposed.
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool ExecuteAdd(ICommand action)
        {
            var successful = action.Execute();
            if (successful)
            {
                Add(action);
            }
            else
            {
                TryDispose(action);
            }
            return successful;
        }

        /// <summary>
        /// AddExecute will Add the given command then execute the action.
        /// If the action fails, it is then removed from the undo stack and disposed.
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool AddExecute(ICommand action)
        {
            // During an undo or redo the command runs without being recorded. Empty composites
            // opened by nested code are cleared away.
            if (_inProgressOfUndoOrRedo)
            {
                var successful = action.Execute();
                TryDispose(action);
                PopEmptyAutoComposites();
                return successful;
            }
            
            // The command is added before it executes, so commands it adds while running are
            // grouped into any open composite after it.
            Add(action);
            if (!action.Execute())
            {
                RemoveAndDisposeFailedAction(action);
                return false;
            }
            return true;
        }

        private void RemoveAndDisposeFailedAction(ICommand action)
        {
            Remove(action);

            TryDispose(action);

            PopEmptyAutoComposites();

            RaiseChangedEvent(CaretakerChanges.IsDirty);
        }

        /// <summary>
        /// Removes the newest matching top-level entry. The search stops at the first composite
        /// from the top and only removes from inside it, even if the command is not in that
        /// composite.
        /// </summary>
        private void Remove(ICommand action)
        {
            for (int i = _undo.Count - 1; i >= 0; i--)
            {
                if (_undo[i].Equals(action))
                {
                    _undo.RemoveAt(i);
                    return;
                }
                var composite = _undo[i] as IComposite;
                if (composite != null)
                {
                    composite.Remove(action);
                    return;
                }
            }
        }

        /// <summary>
        /// Adds the given action to our undo list, unless a multi tier command or an undo/redo is already in progress.
        /// </summary>
        /// <param name="action"></param>
        public void MultiTierAdd(ICommand action)
        {
            if (!_inProgressOfMultiTierAdd && !_inProgressOfUndoOrRedo)
            {
                Add(action);
            }
        }

        /// <summary>
        /// The command will be added to the stack and then executed.
        /// If the execution fails or throws, the command is removed from the stack and disposed; exceptions are re-thrown.
        /// </summary>		
        /// <param name="action"></param>
        /// <returns></returns>
        public bool MultiTierAddThenExecute(ICommand action)
        {
            return MultiTierCommand(action, true);
        }

        /// <summary>
        /// The command will be executed and then added to the stack.
        /// If the execution fails or throws, the command is disposed; exceptions are re-thrown.
        /// </summary>		
        /// <param name="action"></param>
        /// <returns></returns>
        public bool MultiTierExecuteThenAdd(ICommand action)
        {
            return MultiTierCommand(action, false);
        }

        private bool MultiTierCommand(ICommand action, bool addthenExecute)
        {
            // Nested calls, calls during undo or redo, and server mode just execute, so only the
            // outermost command is recorded.
            if (_inProgressOfMultiTierAdd || _inProgressOfUndoOrRedo || ApplicationState.IsServer)
            {
                return action.Execute();
            }
            _inProgressOfMultiTierAdd = true;

            try
            {
                if (addthenExecute)
                {
                    Add(action);
                }
                if (!action.Execute())
                {
                    RemoveAndDisposeFailedAction(action);
                    return false;
                }
                if (!addthenExecute)
                {
                    Add(action);
                }
                return true;
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                RemoveAndDisposeFailedAction(action);
                // The command is rolled back before the exception is rethrown, so the stack never
                // holds a command that threw.
                throw;
            }
            finally
            {
                _inProgressOfMultiTierAdd = false;
            }
        }
        #endregion

        #region Clear

        /// <summary>
        /// Clears both undo and redo stacks.
        /// </summary>
        public void Clear()
        {
            _lastSaveLocation = null;
            _manualIsDirtySet = false;
            _lastSavedPointLost = false;
            Clear(0);
        }

        /// <summary>
        /// Clears things off the redo stack.
        /// </summary>
        public void ClearRedo()
        {
            // Keeping UndoCount entries trims nothing from undo, so only the redo stack is
            // cleared.
            Clear(UndoCount);
        }

        #endregion

        #region Peek

        /// <summary>
        /// Peeks at the next command that will be undone or redone.
        /// </summary>
        /// <returns>
        /// the ICommand that will be undone or redone next.
        /// </returns>
        /// <remarks>
        /// This method will always return the next command that will be undone
        /// or redone, or null if there are no commands to be done.
        /// 
        /// Calling Peek while an undo or redo is in progress will always
        /// return null.
        /// </remarks>
        public ICommand Peek(Boolean undo = true)
        {
            // Commands running inside an undo or redo see no top entry, so they can't add to or
            // group with the stack.
            if (_inProgressOfUndoOrRedo)
            {
                return null; // To prevent inner commands from seeing what they shouldn't.
            }

            var theStack = undo == true ? _undo : _redo;
            if (theStack.Count > 0)
            {
                return theStack[theStack.Count - 1];
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region Save

        private bool UndoStackContainsDirtyCommand()
        {
            for (int i = _undo.Count - 1; i >= 0; i--)
            {
                var action = _undo[i];

                // Reaching the last save location means nothing after it is dirty.
                if (action.Equals(_lastSaveLocation))
                {
                    return false;
                }

                // Next, if it's an auto composite, any command inside it
                // that sets the dirty flag makes it dirty.
                var autoComposite = action as AutoComposite;
                if (autoComposite != null)
                {
                    if (!autoComposite.Children.All(cmd => cmd is IDontSetDirtyFlag))
                    {
                        return true;
                    }
                }

                // Finally, any command that isn't the save location, isn't an
                // auto composite, and isn't explicitly tagged as not setting
                // the dirty flag is dirty.
                else if (!(action is IDontSetDirtyFlag))
                {
                    return true;
                }
            }
            
            // Nothing dirty lies above the save point, but it is still dirty if the save point was
            // undone onto the redo stack or discarded.
            if ((_lastSaveLocation != null && _redo.Contains(_lastSaveLocation)) || _lastSavedPointLost)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Private Methods
        private void Clear(int depth)
        {
            try
            {
                // Record the loss before the redo entries are disposed. Otherwise IsDirty would
                // report clean once the saved state can no longer be reached.
                if (_lastSaveLocation != null && _redo.Contains(_lastSaveLocation))
                {
                    _lastSavedPointLost = true;
                }
                _redo.ForEach((item) =>
                    {
                        TryDispose(item);
                    });
                _redo.Clear();

                // The oldest entries are removed first. A depth of 0 empties the undo stack.
                while (_undo.Count > depth)
                {
                    TryDispose(_undo[0]);
                    _undo.RemoveAt(0);
                }

                if (!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.UNDO_NOTIFICATION))
                {
                    RaiseChangedEvent(CaretakerChanges.Clear);
                    RaiseChangedEvent(CaretakerChanges.IsDirty);
                }
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
                TelnetLog.Fail(string.Format("Clear: {0}", ex));
            }
        }
        #endregion

        #region Undo

        public void Undo()
        {
            TelnetLog.Assert(!_inProgressOfUndoOrRedo);

            using (new HoldCompile())
            using (new VERefreshSuspendAction(true))
            using (new GenericFinalRefreshSuspendAction(SuspendAction.SuspendActionType.SORT_SURFACE_OBJECTS_BY_Z_ORDER))
            {
                try
                {
                    _inProgressOfUndoOrRedo = true;
                    
                    var index = _undo.Count - 1;
                    if (index >= 0)
                    {
                        var item = _undo[index];
                        // A refused permission leaves both stacks unchanged. The finally block
                        // still raises the dirty event.
                        if (!CheckPermissions(item, true))
                        {
                            return;
                        }
                        // The item is taken off before it runs, so a failure leaves it on neither
                        // stack.
                        _undo.RemoveAt(index);
                        if (item.Unexecute())
                        {
                            _redo.Add(item);
                            RaiseChangedEvent(CaretakerChanges.Undo, item);
                        }
                        else
                        {
                            // After a failed undo, the remaining redo history can't be trusted, so
                            // it is dropped.
                            ClearInconsistentStack(item);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionTracker.Send(ex);
                    TelnetLog.Fail(string.Format("Undo: {0}", ex));
                }
                finally
                {
                    _inProgressOfUndoOrRedo = false;
                    RaiseChangedEvent(CaretakerChanges.IsDirty);
                }
            }
        }

        /// <summary>
        /// Every nested child of a composite must also give permission. The first refusal stops the
        /// check.
        /// </summary>
        private bool CheckPermissions(ICommand item, bool isUndo)
        {
            if (item is IRequestPermissionCommand)
            {
                if (!((IRequestPermissionCommand)item).RequestPermission(isUndo))
                {
                    return false;
                }
            }

            var composite = item as IComposite;
            if (composite != null)
            {
                for (int i = 0; i < composite.Count; i++)
                {
                    if (!CheckPermissions(composite.GetChild(i), isUndo))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        #region Redo

        public void Redo()
        {
            TelnetLog.Assert(!_inProgressOfUndoOrRedo);

            using (new HoldCompile())
            using (new VERefreshSuspendAction(true))
            using (new GenericFinalRefreshSuspendAction(SuspendAction.SuspendActionType.SORT_SURFACE_OBJECTS_BY_Z_ORDER))
            {
                try
                {
                    _inProgressOfUndoOrRedo = true;
                    
                    var index = _redo.Count - 1;
                    if (index >= 0)
                    {
                        var item = _redo[index];
                        if (!CheckPermissions(item, false))
                        {
                            return;
                        }
                        _redo.RemoveAt(index);
                        if (item.Execute())
                        {
                            _undo.Add(item);
                            RaiseChangedEvent(CaretakerChanges.Redo, item);
                        }
                        else
                        {
                            ClearInconsistentStack(item);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionTracker.Send(ex);
                    TelnetLog.Fail(string.Format("Undo: {0}", ex));
                }
                finally
                {
                    _inProgressOfUndoOrRedo = false;
                    RaiseChangedEvent(CaretakerChanges.IsDirty);
                }
            }
        }

        private void ClearInconsistentStack(ICommand item)
        {
            TelnetLog.Fail("An undo or redo action has failed and the undo stack is compromised");
            TryDispose(item);
            ClearRedo();
        }



        #endregion

        #region Save

        /// <summary>
        /// Puts the caretaker into saved state.
        /// </summary>
        public void Save()
        {
            // The save point is the top dirtying entry. Non-dirtying entries above it stay clean
            // against this point.
            _lastSaveLocation = GetLastDirtyCommand();
            _lastSavedPointLost = false;
            _manualIsDirtySet = false;
            RaiseChangedEvent(CaretakerChanges.IsDirty);
        }

        /// <summary>
        /// Returns the location in the Undo stack of the last command that can
        /// set our dirty flag.  Generally this means get the last non-composite,
        /// non-IDontSetDirtyFlag command.
        /// 
        /// An exception is made when we get to a composite, we end up storing
        /// the composite as the save location.  This is because some compound
        /// operations start out in our IDontSetDirtyFlag stack, but then 
        /// represent a more permanent sort of operation.  The idea is that when it
        /// gets to such a composite, it stops there and returns that operation.  This
        /// will now happen any time a composite has *any* command which sets the dirty
        /// flag.
        /// </summary>
        /// <returns>The ICommand requested, or null if there aren't any.</returns>
        private ICommand GetLastDirtyCommand()
        {
            if (_undo.Count == 0)
            {
                return null;
            }

            for (int i = _undo.Count - 1; i >= 0; i--)
            {
                var command = _undo[i];
                if (command is IDontSetDirtyFlag)
                {
                    var autocomposite = command as AutoComposite;
                    if (autocomposite != null)
                    {
                        // An auto composite counts as dirtying if any direct child sets the flag,
                        // even though the composite itself is marked as not setting it.
                        if (autocomposite.Children.Any(x => !(x is IDontSetDirtyFlag)))
                        {
                            return autocomposite;
                        }
                    }
                    continue;
                }
                return command;
            }
            return null;
        }
        #endregion

        #region Debugging

        public override string ToString()
        {
            var sbUndo = new StringBuilder();
            sbUndo.AppendLine("====Undo stack contents====");
            foreach (string s in GetStackContents(true))
            {
                sbUndo.AppendLine(s);
            }
            sbUndo.AppendLine("====Redo stack contents====");
            foreach (string s in GetStackContents(false))
            {
                sbUndo.AppendLine(s);
            }
            return sbUndo.ToString();
        }

        public IList<string> GetStackContents(Boolean undo)
        {
            var theStack = undo == true ? _undo : _redo;
            return (from i in theStack select i.ToString()).ToList<string>();
        }
        #endregion

        #region IAutoCompositing
        public bool IsAutoCompositing
        {
            get { return CurrentAutoCompositingObject != null; }
            set
            {
                if (value)
                {
                    // The count increases even when a composite is already open. Each true needs a
                    // matching false.
                    _autoCompositingReferenceCount++;
                    if (IsAutoCompositing)
                    {
                        return; //Already Auto-Compositing => don't requery the undo stack
                    }
                    // Goes through Add, so the new composite can nest inside an open composite
                    // that accepts it. Otherwise it lands on top of the stack.
                    Add(new AutoComposite() { IsAutoCompositing = true });
                }
                else
                {
                    // Extra closes are ignored rather than making the count negative.
                    if (_autoCompositingReferenceCount > 0)
                    {
                        // if this is false, then we are unbalanced somewhere, and this function is just failing silently. 
                        _autoCompositingReferenceCount--;
                    }

                    if (_autoCompositingReferenceCount == 0)
                    {
                        var ac = CurrentAutoCompositingObject;
                        if (ac != null)
                        {
                            ac.IsAutoCompositing = false;
                            // A scope that recorded nothing leaves no empty undo step behind.
                            if (!ac.ChildrenAdded)
                            {
                                PopEmptyAutoComposites();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes only empty auto composites from the top, stopping at the first non-empty entry.
        /// </summary>
        private void PopEmptyAutoComposites()
        {
            while (_undo.Count > 0)
            {                
                var autoComp = _undo[_undo.Count - 1] as AutoComposite;
                if (autoComp != null && !autoComp.ChildrenAdded)
                {
                    _undo.RemoveAt(_undo.Count - 1);
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the auto composite on top of the undo stack if it is still accepting commands, otherwise null.
        /// </summary>
        private AutoComposite CurrentAutoCompositingObject
        {
            get
            {
                var potentialAutoComposite = Peek(true) as AutoComposite;
                if (potentialAutoComposite == null || !potentialAutoComposite.IsAutoCompositing)
                {
                    return null;
                }

                return potentialAutoComposite;
            }
        }
        #endregion

        public void RaiseChangedEvent(CaretakerChanges change)
        {
            RaiseChangedEvent(change, null);
        }

        private void RaiseChangedEvent(CaretakerChanges change, ICommand command)
        {
            if (_caretakerChanged != null)
            {
                // Listeners learn whether the attached command dirtied the document. Unknown means
                // no command came with the event.
                var isSetDirty = SetDirtyFlag.Unknown;
                if (command != null)
                {
                    var autocomposite = command as AutoComposite;
                    if (autocomposite != null)
                    {
                        isSetDirty = FindIfAnyItemChangeDirtyFlag(autocomposite);
                    }
                    else
                    {
                        isSetDirty = command is IDontSetDirtyFlag ? SetDirtyFlag.No : SetDirtyFlag.Yes;
                    }
                }

                _caretakerChanged(this, new CaretakerChangedEventArgs(change, isSetDirty, command));
            }
        }

        private SetDirtyFlag FindIfAnyItemChangeDirtyFlag(AutoComposite composite)
        {
            if (composite == null)
            {
                return SetDirtyFlag.Unknown;
            }

            // anything within the autocomposite composit will trigger a dirty flag
            var anyDirty = SetDirtyFlag.No;
            foreach (var item in composite.Children)
            {
                var autoComposite = item as AutoComposite;
                if (autoComposite != null)
                {
                    // A nested composite that is clean does not end the search. Later siblings are
                    // still checked.
                    anyDirty = FindIfAnyItemChangeDirtyFlag(autoComposite);
                    if (anyDirty == SetDirtyFlag.Yes)
                    {
                        return anyDirty;
                    }
                }
                else
                {
                    if (!(item is IDontSetDirtyFlag))
                    {
                        return SetDirtyFlag.Yes;
                    }
                }
            }

            return anyDirty;
        }

        IComposite ICanProvideCurrentlyBuildingCompositeInformation.CurrentComposite
        {
            get
            {
                return CurrentAutoCompositingObject;
            }
        }



        public void RevertToDefault()
	    {
		    Clear();
	    }
    }
}
