using System;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// Keeps a view model's panel name in step with the cached name in CustomPanelModel, and
    /// records renames for undo.
    /// </summary>
    public class CcpNamingHelper : ICcpNamingHelper
    {
        CustomPanelModel _model;
        
        public CcpNamingHelper(IEventAggregator events)
        {
            _model = CustomPanelModel.Instance;
        }

        public void Register(FormId id, IListeningUnitSync<string> viewModelSync)
        {
            IListeningUnitSync<string> sync = _model.GetPanelNamingSync(id);
            // A panel with no naming sync is not registered.
            if (sync != null)
            {
                // listen to the name changes occuring in the CustomPanelModel
                // this link will continue through the lifetime of the cached panel name
                sync.ListenAndBroadcastTo(viewModelSync);

                // We want our kvp added to the dictionary before setting the initial panel name, because this
                // panel name needs to be updated in the dictionary
                _model.FormBeingSyncedForTheFirstTime = id;

                // set the initial panel name in our cached model
                UndoRename.NoUndoNeeded = true;
                // The undo flag is raised while the initial name is set, so registering records no
                // rename. A non-empty name from the view model wins; otherwise the cached model
                // name is used.
                if(string.IsNullOrEmpty(viewModelSync.SettableValue))
                { 
                    sync.SettableValue = _model.GetCustomPanelName(id);
                }
                else
                {
                    sync.SettableValue = viewModelSync.SettableValue;
                }
                UndoRename.NoUndoNeeded = false;

                // we want to set the panels name based on our cached value, and then remove the
                // form being synced for the first time so that any further naming inside the FormView class will trigger a name change
                _model.FormBeingSyncedForTheFirstTime = null;
            }
        }

        public void UpdateUndoStack(IListeningUnitSync<string> viewModelSync, string oldName, string newName)
        {
            // Renames are recorded only while the flag is clear.
            if (!UndoRename.NoUndoNeeded)
            {
                Caretaker.Instance.Add(new UndoRename(oldName, newName, viewModelSync));
            }
        }

        public class UndoRename : ICommand, IDisposable
        {
            private string _oldName;
            private string _newName;
            private IListeningUnitSync<string> _sync;

            /// <summary>
            /// Static flag shared by all renames. It is set around name changes made by code so
            /// that they add no undo entries.
            /// </summary>
            public static bool NoUndoNeeded { get; set; }

            public UndoRename(string o, string n, IListeningUnitSync<string> sync)
            {
                _oldName = o;
                _newName = n;
                _sync = sync;
            }
            public bool Execute()
            {
                // Raising the flag keeps a replayed rename from pushing another undo entry.
                NoUndoNeeded = true;
                _sync.SettableValue = _newName;
                NoUndoNeeded = false;
                return true;
            }

            public bool Unexecute()
            {
                NoUndoNeeded = true;
                _sync.SettableValue = _oldName;
                NoUndoNeeded = false;
                return true;
            }

            public virtual void Dispose()
            {
                _oldName = null;
                _newName = null;
                _sync = null;
            }
        }


    }
}
