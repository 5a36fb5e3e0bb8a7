/*
 * Lets a newly added command that implements IModifyTheUndoStackWhenAdded cancel or rewrite an
 * earlier matching command instead of being pushed. The work is split into two calls that share
 * _undoStack and _detailsLearnedThisPass. DoesThisCommandModifyTheCallStack scans the undo list
 * from the top down and records which entries to drop, where the match sits and what should
 * replace it. Only when it returns true should ModifyTheCallStack be called to apply those
 * findings. Caretaker.Add calls them in that order and does not push the new command when they
 * apply.
 */
using System;
using System.Collections.Generic;

namespace Foundation
{
    public class UndoStackModificationHelper
    {
        private List<ICommand> _undoStack;

        /// <summary>
        /// Findings of one scan: the new command, the earlier command it matched, the replacement
        /// it supplied (null means delete only), the top-level indices to remove, and the composite
        /// to edit when the match sits inside one.
        /// </summary>
        private class ThingsDiscoveredSoFar
        {
            public ThingsDiscoveredSoFar()
            {
                IndeciesToDelete = new List<int>();
            }

            public IModifyTheUndoStackWhenAdded OriginalCommand { get; set; }
            public IModifyTheUndoStackWhenAdded CoorespondingCommand { get; set; }

            /// <summary>
            /// Filled top-down, so indices are in descending order, and removing them in list order
            /// never shifts an index still waiting to be removed.
            /// </summary>
            public List<int> IndeciesToDelete { get; private set; }
            public int IndexOfCoorespondingCommand { get; set; }
            public ICommand ReplacementCommand { get; set; }

            public bool DoesACompositeNeedToBeModified { get; set; }
            public IComposite CompositeThatNeedsToBeModified { get; set; }
        }

        private ThingsDiscoveredSoFar _detailsLearnedThisPass;

        public void ModifyTheCallStack()
        {
            if (_detailsLearnedThisPass == null && _undoStack != null)
            {
                TelnetLog.Fail("Unexpected null.");
                return;
            }

            // When the match sits inside a composite that has other children, it is removed or
            // replaced within that composite.
            if (_detailsLearnedThisPass.DoesACompositeNeedToBeModified)
            {
                //we need to manipulate the undo stack history within the composite
                IComposite composite = _detailsLearnedThisPass.CompositeThatNeedsToBeModified;
                if (composite == null)
                {
                    TelnetLog.Fail("Unexpected null.");
                    return;
                }

                if (_detailsLearnedThisPass.ReplacementCommand == null)
                {
                    //we're just removing the corresponding command
                    composite.Remove(_detailsLearnedThisPass.CoorespondingCommand);
                }
                else
                {
                    composite.Replace(_detailsLearnedThisPass.CoorespondingCommand, _detailsLearnedThisPass.ReplacementCommand);
                }
            }
            else
            {
                //start by removing in reverse order
                foreach (var index in _detailsLearnedThisPass.IndeciesToDelete)
                {
                    // Example: with entries 0 to 3, a match at 1 and insignificant entries at 3
                    // and 2, the list holds [3, 2]. Removing 3 and then 2 leaves entries 0 and 1,
                    // so index 1 below still points at the match.
                    _undoStack.RemoveAt(index);
                }

                var indexOfCoorespondingCommand = _detailsLearnedThisPass.IndexOfCoorespondingCommand;
                var replacementCommand = _detailsLearnedThisPass.ReplacementCommand;
                // The matched entry lies below every deleted index, so its index is still valid. A
                // replacement, when given, takes the same position in history.
                _undoStack.RemoveAt(indexOfCoorespondingCommand);
                if (replacementCommand != null)
                {
                    _undoStack.Insert(indexOfCoorespondingCommand, replacementCommand);
                }

                _detailsLearnedThisPass = null;
                _undoStack = null;
            }
        }

        //the goal is to modify "_undoStack" when it is called prior to actually adding the command.
        public bool DoesThisCommandModifyTheCallStack(ICommand originalCommand, List<ICommand> undoStack)
        {
            // A fresh result holder is stored on every call, so findings from an earlier scan
            // never carry into this one, even when the command is not a modifier.
            _undoStack = undoStack;
            _detailsLearnedThisPass = new ThingsDiscoveredSoFar();

            var comm = originalCommand as IModifyTheUndoStackWhenAdded;
            if (comm == null)
            {
                return false;
            }

            _detailsLearnedThisPass = new ThingsDiscoveredSoFar {OriginalCommand = comm};

            // True only when a match is reached before any entry that is too significant to
            // delete.
            return IsItSafeToDeleteAllCommandsBetweenTheTopOfTheStackAndTheCoorespondingCommand();
        }

        private bool HaveWeFoundTheCorrespondingCommand(IModifyTheUndoStackWhenAdded possibleCorrespondingCommand)
        {
            //only bother looking for this if we haven't yet found it.
            if (_detailsLearnedThisPass.CoorespondingCommand != null)
            {
                // A match is already recorded, so the new command is not asked again and the
                // caller sees true.
                return true;
            }

            ICommand potentiallyModifiedCommand;
            // The new command judges each earlier modifier. On a match, its out value becomes the
            // replacement, and a null replacement means the earlier command is simply removed.
            var doesPossibleCorrespondingCommandMatch = _detailsLearnedThisPass.OriginalCommand.ShouldTheUndoStackBeModified(possibleCorrespondingCommand, out potentiallyModifiedCommand);
            if (doesPossibleCorrespondingCommandMatch)
            {
                _detailsLearnedThisPass.CoorespondingCommand = possibleCorrespondingCommand;
                _detailsLearnedThisPass.ReplacementCommand = potentiallyModifiedCommand;
            }

            return doesPossibleCorrespondingCommandMatch;
        }

        //this runs through the stack, examining whether it is safe to delete the commands that are being examined.
        private bool IsItSafeToDeleteAllCommandsBetweenTheTopOfTheStackAndTheCoorespondingCommand()
        {
            var index = _undoStack.Count - 1;
            // An empty composite on top is stepped over. It is neither queued for deletion nor
            // treated as a blocker.
            if (IndexPointsToEmptyAutoComposite(index))
            {
                index--;
            }
            for (; index >= 0; index--)
            {
                var composite = _undoStack[index] as IComposite;
                if (composite != null)
                {
                    // A composite holding any significant child other than the match ends the scan
                    // with false.
                    if (DoesThisCompositeContainASignificantCommandThatIsntAlsoOurPreviousModifyingCommand(composite))
                    {
                        return false;
                    }

                    if (_detailsLearnedThisPass.CoorespondingCommand != null)
                    {
                        // A composite whose only child is the match is deleted whole, like a plain
                        // matched entry. With other children present, only the match inside it is
                        // edited.
                        if (composite.Count == 1)
                        {
                            //if the composite contains only one element and it is a corresponding command we simply want to delete this whole composite.
                            _detailsLearnedThisPass.IndexOfCoorespondingCommand = index;
                            return true;
                        }

                        //the composite contains more than one item
                        _detailsLearnedThisPass.DoesACompositeNeedToBeModified = true;
                        _detailsLearnedThisPass.CompositeThatNeedsToBeModified = composite;
                        return true;
                    }
                }
                else
                {
                    var commandModifyingTheStack = _undoStack[index] as IModifyTheUndoStackWhenAdded;
                    if (commandModifyingTheStack != null)
                    {
                        if (HaveWeFoundTheCorrespondingCommand(commandModifyingTheStack))
                        {
                            _detailsLearnedThisPass.IndexOfCoorespondingCommand = index; //we found it, delete it later.
                            return true;
                        }
                    }
                    // A plain entry that neither matches nor is insignificant blocks the scan. The
                    // list is untouched, because nothing is removed until ModifyTheCallStack runs.
                    if (IsCommandTooSignificantToDelete(_undoStack[index]))
                    {
                        return false;
                    }
                }

                // Insignificant plain entries, and composites with no match and only insignificant
                // children, are queued for deletion.
                _detailsLearnedThisPass.IndeciesToDelete.Add(index);
            }

            // Reaching the bottom without a match means the caller adds the new command in the
            // usual way.
            return false;
        }

        private bool IsCommandTooSignificantToDelete(ICommand command)
        {
            // Entries that set the dirty flag or request permission are never dropped silently,
            // and meeting one outside the match ends the scan.
            return (!(command is IDontSetDirtyFlag)) || (command is IRequestPermissionCommand);
        }

        private bool IndexPointsToEmptyAutoComposite(int index)
        {
            return (index >= 0 && _undoStack[index] is IComposite && ((IComposite) _undoStack[index]).Count == 0);
        }

        //Based on the results of the command, it also feeds back it's conclusions about what we need to do to our undo stack.
        private bool DoesThisCompositeContainASignificantCommandThatIsntAlsoOurPreviousModifyingCommand(IComposite composite)
        {

            // Turns false once this composite's match is found, so any later modifier child gets
            // only the significance test.
            bool allCommandsAreSafeThusFar = true;

            for (int j = 0; j < composite.Count; j++)
            {
                var childCommandBeingExamined = composite.GetChild(j);
                var commandModifyingTheStack = childCommandBeingExamined as IModifyTheUndoStackWhenAdded;
                if (allCommandsAreSafeThusFar && commandModifyingTheStack != null && HaveWeFoundTheCorrespondingCommand(commandModifyingTheStack))
                {
                    allCommandsAreSafeThusFar = false;
                }
                else if (IsCommandTooSignificantToDelete(childCommandBeingExamined))
                {
                    return true;
                }
            }

            return false;
        }

    }
}
