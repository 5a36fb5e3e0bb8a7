using System;
using System.Collections.ObjectModel;
using Caliburn.Micro;
using Foundation.Interfaces.Events.Messages;

namespace Foundation.Interfaces
{
    /// <summary>
    /// State machine that handles modes logic.
    /// For sake of convenience all methods use Enum instead of Mode.
    /// Modes in state machine connect in trees.
    /// Each tree must have only one active mode at a time.
    /// Tree also has default mode. Default mode of tree will be activated if active mode is deactivated and there is no other options.
    /// It is not possible to remove default mode once its added.
    /// Mode can be added to default state machine by defining its transisions on its widget.
    /// If mode has default mode parameter set in transisions and its parent is already present in state machine widget
    /// will be going through decription of stateMachie.Configure to see how the transitions defined on it.
    /// </summary>
    public interface IStateMachine : IHaveDefaultState, IDependency, IStateMachineBuilder
    {
        /// <summary>
        /// change mode
        /// any changes to state machine (removals,additions) do not take affect until change mode called at least once.
        /// </summary>
        /// <param name="toMode">if there is no such mode -> exception.</param>
        void ChangeMode(Enum toMode);

        /// <summary>
        /// Because wa can not react on removals of modes we have to handle this manually
        /// </summary>
        void ManuallyNotifyOfActiveModesChange();

        /// <summary>
        /// Collection of active modes on the last sucessful ChangeMode.
        /// </summary>
        ObservableCollection<Enum> ActiveModes { get; }
  
        /// <summary>
        /// Checks against the ActiveModes of the last successful ChangeMode, not against changes
        /// made since.
        /// </summary>
        bool IsInMode(Enum mode);

        /// <summary>
        /// Given mode label finds lowest active mode below (or this mode) in tree.
        /// </summary>
        /// <param name="modeFromTree">mode label</param>
        /// <returns>Label of lowest active mode in tree.</returns>
        Enum LowestActiveModeInTree(Enum modeFromTree);

        /// <summary>
        /// Tells whether submodeCandidate lies below parentMode in the same tree.
        /// </summary>
        bool IsModeASubmode(Enum submodeCandidate, Enum parentMode);

        /// <summary>
        /// handler is notified of changes to the given mode; call Unsubscribe with the same pair to
        /// stop.
        /// </summary>
        void Subscribe(object handler, Enum mode);
        void Unsubscribe(object handler, Enum mode);
    }

    /// <summary>
    /// Generator constructor for IStateMachine
    /// </summary>
    public interface IStateMachineBuilder
    {
        /// <summary>
        /// create new tree in state machine
        /// </summary>
        /// <param name="defaultMode">default mode of the tree, can not be null_mode</param>
        void StartNewTree(Enum defaultMode, bool alwaysCreateUndoOnModeChange);
        /// <summary>
        /// Appents new node to existing tree
        /// </summary>
        /// <param name="defaultMode">default mode of the node.</param>
        /// <param name="parent">parent of the node. If default parent is used state machine will try look up parent through IMode transitions.</param>
        void AppendToTree(Enum defaultMode, Enum parent);
    }
}
