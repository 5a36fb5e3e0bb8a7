/*
 * Keeps a bindable list of parameter assignments, each pairing a state variable item with a key,
 * and shows it in an Infragistics grid bound to that list. Items come in through the
 * StateVariableItems setter, the AddParameters overloads or a drag and drop; entries whose key is
 * already in the list are skipped, and dropped items are first checked against the edited control
 * and the current assignments. Edits to the Address, ObjectAddress and ParameterId cells rebuild
 * the row's item from the changed part of its address and test it before committing. The close-up
 * and update handlers share the _editErrorHandled flag, and every list change raises
 * SVAssignmentsChanged.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;


using Utilities;
using TELTANEX.VALRIBEX.Storage;

using TELTANEX.VALRIBEX.Controls.Interfaces;

#endregion

namespace TELTANEX.VALRIBEX.Controls.APSE
{
    public partial class ParameterDataGrid : System.Windows.Forms.UserControl, IAssignedSVClient
    {
        #region nested types

        /// <summary>
        /// Raised with the number of grid rows selected after the selection changes.
        /// </summary>
        public delegate void SelectedItemsChangedHandler(object sender, int NumberOfItems);

        #endregion // nested types

        #region members
        /// <summary>
        /// Data source of the grid; row ListIndex values are used as positions in this list.
        /// </summary>
        private BindingList<ParameterAssignment> _assignments;

        /// <summary>
        /// Read by CreateSVIfromSV to choose how the nub of a new item is set.
        /// </summary>
        AddressMode m_addressMode;
        private readonly string NOSVFOUND = "With the device, object and parameter values there is no parameter. The selection will be reverted to it's previous value.";
        private readonly string SVDUPLICATE = "There already is an assignment with this value. The selection will be reverted to it's previous value.";
        private readonly string SVNOTCOMPATIBLEWITHCONTROL = "The value selected is not compatible with the control. The selection will be reverted to it's previous value.";
        private readonly string SVNOTCOMPATIBLEWITHASSIGNED = "The value selected is not compatible with the other assignments. The selection will be reverted to it's previous value.";
        eControlCompatibility _controlType = eControlCompatibility.None;
        bool _useSVBuddies = true;
        /// <summary>
        /// Snapshot taken by the StateVariableItems setter; AreOriginalAndAssignedSVIsTheSame
        /// compares the current items against it.
        /// </summary>
        private StateVariableItem[] _originalSVIs;
        /// <summary>
        /// When set, each incoming or edited state variable must pass its SVIsCompatable check.
        /// </summary>
        private TeltaNexSVControl _svControlToEdit;
        bool _gridEnabled = true;
        private bool _alreadyDisposed;

        #endregion // members

        #region contsructors and destructors

        /// <summary>
        /// InitializeComponent must run first because it creates _dataGrid, which the key mapping,
        /// the binding and the handler hookups below all use.
        /// </summary>
        public ParameterDataGrid()
        {
            this.InitializeComponent();
            this.ChangeEnterKeyMap();
            _originalSVIs = new StateVariableItem[0];
            _assignments = new BindingList<ParameterAssignment>();
            // Subscribed before the list is bound, so every later add, remove or reset is
            // forwarded as SVAssignmentsChanged.
            _assignments.ListChanged += new ListChangedEventHandler(_assignments_ListChanged);
            this._dataGrid.DataSource = _assignments;
            this._dataGrid.AfterSelectChange += new AfterSelectChangeEventHandler(ultraGrid1_AfterSelectChange);
            this._dataGrid.BeforeCellActivate += new CancelableCellEventHandler(ultraGrid1_BeforeCellActivate);
            this._dataGrid.BeforeCellUpdate += new BeforeCellUpdateEventHandler(ultraGrid1_BeforeCellUpdate);
            this._dataGrid.AfterCellListCloseUp += new CellEventHandler(ultraGrid1_AfterCellListCloseUp);
            this._dataGrid.BeforeRowsDeleted += new Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventHandler(_dataGrid_BeforeRowsDeleted);
            this._dataGrid.BeforeExitEditMode += new BeforeExitEditModeEventHandler(_dataGrid_BeforeExitEditMode);
            // The designer creates the ObjectAddress column in band 0, so that column can be
            // looked up here by key and given its own sort order.
            _dataGrid.DisplayLayout.Bands[0].Columns["ObjectAddress"].SortComparer = new ObjectAddressSort();
        }


        /// <summary>
        /// True when the string holds no character outside a-z and A-Z; "abc" gives true and "ab1"
        /// gives false.
        /// </summary>
        private bool IsAlpha(string str)
        {
            Regex r = new Regex("[^a-zA-Z]");
            return !r.IsMatch(str);
        }

        /// <summary>
        /// True when every character is a digit 0-9, so a sign or decimal point fails; "123" passes
        /// and "-1" does not.
        /// </summary>
        private bool IsWholeNumber(string str)
        {
            Regex r = new Regex("[^0-9]");
            return !r.IsMatch(str);
        }

        /// <summary>
        /// Only the Address and ParameterId columns are checked here; the exit from edit mode
        /// itself is not cancelled for the grid, and a bad value is reverted instead.
        /// </summary>
        void _dataGrid_BeforeExitEditMode(object sender, BeforeExitEditModeEventArgs e)
        {
            e.Cancel = false;
            if(sender is UltraGrid)
            {
                UltraGrid grid = (UltraGrid)sender;
                string cellTxt = grid.ActiveCell.Text;
                bool isAlpha = IsAlpha(cellTxt);
                bool isNumber = IsWholeNumber(cellTxt);
                // Accepts one to four characters; for example "123" passes, while "12345" and ""
                // fail and are reverted.
                bool correctLength = (cellTxt.Length < 5 && cellTxt.Length >= 1);

                switch(grid.ActiveCell.Column.Key)
                {
                    case "Address":
                    case "ParameterId":
                        if( isAlpha || !isNumber || !correctLength)
                        {
                            // The pending edit is cancelled and the cell value is then set back to
                            // its value from before editing.
                            grid.ActiveCell.CancelUpdate();
                            grid.ActiveCell.Value = grid.ActiveCell.OriginalValue;
                        }
                        break;
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs only when Dispose was not called; passes false so that only the base clean-up runs.
        /// </summary>
        ~ParameterDataGrid()
        {
            Dispose(false);
        }

        #endregion // contsructors and destructors

        #region IDisposable Members

        /// <summary>
        /// The lock serializes concurrent calls and _alreadyDisposed makes every call after the
        /// first do nothing.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            lock (this)
            {
                // If you need thread safety, use a lock around these  
                // operations, as well as in your methods that use the resource. 
                if (!_alreadyDisposed)
                {
                    // If disposing equals true, dispose all managed  
                    // and unmanaged resources. 
                    if (isDisposing)
                    {
                        _svControlToEdit = null;
                        // Clearing the list raises ListChanged, so SVAssignmentsChanged
                        // subscribers are notified during disposal.
                        _assignments.Clear();
                        if (components != null)
                            components.Dispose();
                    }

                    // Call the appropriate methods to clean up  
                    // unmanaged resources here. 
                    // If disposing is false,  
                    // only the following code is executed.
                    base.Dispose(isDisposing);

                    _alreadyDisposed = true;
                }
            }
        }

        /// <summary>
        /// Hides the inherited Dispose; it also calls the override above with true and stops the
        /// finalizer from running later.
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IAssignedSVClient Members

        /// <summary>
        /// Builds a fresh value list every time a cell is activated, so each drop-down reflects the
        /// current nodes, objects and state variables of that row.
        /// </summary>
        void ultraGrid1_BeforeCellActivate(object sender, CancelableCellEventArgs e)
        {
            switch (e.Cell.Column.Key)
            {
                case "Address":
                    ValueList vl = new ValueList();
                    // Every address in the node collection becomes a choice for the device column.
                    foreach (ushort eNode in Storage.NodeCollectionManager.Instance.AddressList)
                    {
                        vl.ValueListItems.Add(eNode);
                    }
                    e.Cell.ValueList = vl;
                    break;
                case "ObjectAddress":
                    PopulateObjectAddressVL(e.Cell);
                    break;
                case "ParameterId":
                    PopulateParameterIdVL(e.Cell);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Lists the IDs of the state variables found on the object at the row's current address.
        /// </summary>
        private void PopulateParameterIdVL(UltraGridCell gridCell)
        {
            // The row's list index is used as the index into _assignments.
            ParameterAssignment paramAssign = _assignments[gridCell.Row.ListIndex];
            APSEStateVariableVisitor svVisitor = new APSEStateVariableVisitor();
            // The visitor collects what the finder reports; only its InterestingSVS end up in the
            // drop-down.
            VALRIBEXObjectFinder.FindObjectStateVariables(paramAssign.SVI.iAddr, svVisitor);
            //If there is more than 1 item in list, cell shows up as a dropdown
            ValueList vl = new ValueList();
            foreach (StateVariable sv in svVisitor.InterestingSVS)
            {
                vl.ValueListItems.Add(sv.ID);
            }
            gridCell.ValueList = vl;
        }

        /// <summary>
        /// Lists the addresses of the objects found on the row's current node address.
        /// </summary>
        private void PopulateObjectAddressVL(UltraGridCell gridCell)
        {
            ParameterAssignment paramAssign = _assignments[gridCell.Row.ListIndex];
            APSEObjectVisitor objectVisitor = new APSEObjectVisitor();
            VALRIBEXObjectFinder.FindNodeObjects(paramAssign.Address, objectVisitor);
            //If there is more than 1 item in list, cell shows up as a dropdown
            ValueList vl = new ValueList();
            foreach (Storage.Object obj in objectVisitor.InterestingObjects)
            {
                vl.ValueListItems.Add(obj.IQAddress);
            }
            gridCell.ValueList = vl;
        }

        /// <summary>
        /// Setting null or an empty array clears the list; otherwise the items are added to the
        /// existing rows and copied into _originalSVIs.
        /// </summary>
        public StateVariableItem[] StateVariableItems
        {
            set
            {
                // A null array is treated as length 0, so the clear branch covers both cases.
                int count = ((value == null) ? 0 : (value.Length));
                if (count < 1 || value == null)
                {
                    _assignments.Clear();
                }
                else
                {
                    // Adding does not clear first, so items already in the list stay and duplicate
                    // keys are skipped.
                    AddParameters(value);
                    _originalSVIs = new StateVariableItem[value.Length];
                    value.CopyTo(_originalSVIs, 0);
                }
            }

            get
            {
                // Returns the item of each assignment in list order.
                List<StateVariableItem> sviList = ConvertDictionaryToList();
                return sviList.ToArray();
            }
        }

        /// <summary>
        /// Raised with null event arguments.
        /// </summary>
        public event EventHandler SVAssignmentsChanged;

        public eControlCompatibility ControlType
        {
            get { return _controlType; }
            set { _controlType = value; }
        }


        public TeltaNexSVControl SvControlToEdit
        {
            get { return _svControlToEdit; }
            set { _svControlToEdit = value; }
        }

        #endregion

        #region Properties

        public AddressMode AddressMode
        {
            get { return m_addressMode; }
            set { m_addressMode = value; }

        }

        public bool UseSVBuddies
        {
            get { return _useSVBuddies; }
            set { _useSVBuddies = value; }
        }

        /// <summary>
        /// True when at least one assignment exists.
        /// </summary>
        public bool HaveSVs
        {
            get { return _assignments.Count > 0; }
        }

        public int SVCount
        {
            get { return (_assignments == null) ? 0 : _assignments.Count; }
        }

        /// <summary>
        /// The setter copies the flag onto the binding list's edit and remove permissions, while
        /// adding new rows through the list is always turned off.
        /// </summary>
        public bool Editable
        {
            get { return _gridEnabled; }
            set
            {
                _gridEnabled = value;
                if (_assignments != null)
                {
                    _assignments.AllowEdit = _gridEnabled;
                    _assignments.AllowNew = false;
                    _assignments.AllowRemove = _gridEnabled;
                }
            }
        }

        #endregion

        #region Grid event handlers

        /// <summary>
        /// Reports the number of selected rows to SelectedItemsChanged subscribers, if any.
        /// </summary>
        private void ultraGrid1_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            if (SelectedItemsChanged != null)
                SelectedItemsChanged(this, _dataGrid.Selected.Rows.Count);
        }

        public event SelectedItemsChangedHandler SelectedItemsChanged;

        public int SelectedItemCount
        {
            get
            {
                return this._dataGrid.Selected.Rows.Count;
            }
        }

        #endregion

        #region public functions

        /// <summary>
        /// Null entries are skipped; entries with a state variable are rebuilt from it, and entries
        /// without one are added as given.
        /// </summary>
        public void AddParameters(StateVariableItem[] sviArray)
        {
            int originalCount = _assignments.Count;

            // No extra event call follows this loop; each add still raises ListChanged and
            // therefore SVAssignmentsChanged.
            foreach (StateVariableItem svi in sviArray)
            {
                if (svi != null && svi.SV != null)
                {
                    AddSVParameter(svi.SV);
                }
                else if(svi != null && svi.SV == null)
                {
                    AddSVIParameters(svi);
                }
            }
        }

        /// <summary>
        /// Null entries are skipped; each add already raises SVAssignmentsChanged through
        /// ListChanged, and one more call follows if the count grew.
        /// </summary>
        public void AddParameters(List<StateVariable> svToAdd)
        {
            int originalCount = _assignments.Count;

            foreach (StateVariable sv in svToAdd)
            {
                if (sv != null)
                {
                    AddSVParameter(sv);
                }
            }

            // if the dictionary changed...call event
            if (originalCount != _assignments.Count)
            {
                CallAssignmentsChangedEvent();
            }
        }

        /// <summary>
        /// Items with a zero node address or zero class ID are dropped; the key is built from the
        /// item's own iAddr and svID, and an existing key blocks the add.
        /// </summary>
        private void AddSVIParameters(StateVariableItem svi)
        {
            if (svi.NodeAddr != 0 && svi.nodeClassID != 0)
            {
                SVAddress key = new SVAddress(svi.iAddr, svi.svID);
                if (!ContainsKey(key.Address))
                {
                    //Create a new ParameterAssignment to encapsulate all of the incoming SVI's properties
                    _assignments.Add(new ParameterAssignment(svi, key));
                }
            }
        }

        /// <summary>
        /// Unlike AddSVIParameters, the key is built from the object's IQAddress and the item's
        /// svID.
        /// </summary>
        private void AddSVParameter(StateVariable sv)
        {
            StateVariableItem svi = CreateSVIfromSV(sv);

            if (svi.NodeAddr != 0 && svi.nodeClassID != 0)
            {
                SVAddress key = new SVAddress(svi.OBJ.IQAddress, svi.svID);
                if (!ContainsKey(key.Address))
                {
                    _assignments.Add(new ParameterAssignment(svi, key));
                }
            }
        }

        public void Clear()
        {
            _assignments.Clear();
        }

        /// <summary>
        /// Deletes the selected grid rows; because BeforeRowsDeleted turns off the prompt, no
        /// confirmation message is shown.
        /// </summary>
        public void RemoveParameters()
        {
            _dataGrid.DeleteSelectedRows(false);
        }

        /// <summary>
        /// For each given item, removes the first assignment whose SVI compares equal with ==; when
        /// none matches, FirstOrDefault yields null and nothing is removed.
        /// </summary>
        public void RemoveParameters(List<StateVariableItem> sviList)
        {
            foreach (StateVariableItem svi in sviList)
            {
                _assignments.Remove(_assignments.FirstOrDefault(paramAssigment => paramAssigment.SVI == svi));
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Turns off the grid's delete confirmation for every row deletion, whether from the
        /// keyboard or from RemoveParameters.
        /// </summary>
        private void _dataGrid_BeforeRowsDeleted(object sender, BeforeRowsDeletedEventArgs e)
        {
            e.DisplayPromptMsg = false;
        }


        /// <summary>
        /// Forwards every change to the list, including adds, removals, item changes and resets.
        /// </summary>
        private void _assignments_ListChanged(object sender, ListChangedEventArgs e)
        {
            CallAssignmentsChangedEvent();
        }

        private void CallAssignmentsChangedEvent()
        {
            if (SVAssignmentsChanged != null)
                SVAssignmentsChanged(this, null);
        }

        #endregion

        #region Drag and Drop

        public void OnDragEnter(object sender, DragEventArgs drgEvent)
        {
            ValidateAndAddDragData(drgEvent, false);
        }

        protected void OnDragOver(object sender, DragEventArgs drgevent)
        {
            ValidateAndAddDragData(drgevent, false);
        }

        protected void OnDragDrop(object sender, DragEventArgs drgevent)
        {
            ValidateAndAddDragData(drgevent, true);
        }
        /// <summary>
        /// Effect starts as None, so an unknown data format or a failed check refuses the drop;
        /// only OnDragDrop passes true and adds the data.
        /// </summary>
        private void ValidateAndAddDragData(DragEventArgs drgevent, bool addData)
        {
            drgevent.Effect = DragDropEffects.None;
            // The data is looked up by this format name; other payloads are ignored.
            if (drgevent.Data.GetDataPresent("TELTANEX.VALRIBEX.Controls.StateVariableToolboxItem"))
            {
                StateVariableToolboxItem sv = (StateVariableToolboxItem)drgevent.Data.GetData("TELTANEX.VALRIBEX.Controls.StateVariableToolboxItem");

                if (ValidateList(sv.StateVariableList))
                {
                    drgevent.Effect = DragDropEffects.Copy;
                    if (addData)
                        AddParameters(sv.StateVariableList);
                }
            }
        }

        #endregion // Drag and Drop

        #region Validation of incoming parameters

        /// <summary>
        /// Both checks must pass: each incoming variable against the control and the current
        /// assignments, then the current and incoming items together against the context rules for
        /// SvControlToEdit.
        /// </summary>
        public bool ValidateList(List<StateVariable> stateVariables)
        {
            List<StateVariableItem> svi_list = new List<StateVariableItem>();
            svi_list.AddRange(this.StateVariableItems);
            svi_list.AddRange(ControlFilteringHelper.ToStateVariableItemList(stateVariables));
            return this.CheckInputListAgainistAssigned(stateVariables)
                && ControlFilteringHelper.AreTheseStateVariablesAllowedInThisContext(svi_list, SvControlToEdit).Success;
        }

        /// <summary>
        /// False while _controlType is None; otherwise true when every flag of svComp is in
        /// _controlType, or when the overlap equals svComp with the ALL bits removed. For example,
        /// svComp A|B with _controlType A|B|C passes the first test.
        /// </summary>
        private bool IsSVCompaitableWithControl(StateVariable sv)
        {
            eControlCompatibility svComp = StateVariableItem.ComputeControlCompatibility(sv);
            return (_controlType != eControlCompatibility.None &&
                 ((svComp & _controlType) == svComp ||
                  (((svComp & _controlType) == (svComp & ~eControlCompatibility.ALL)))));
        }

        /// <summary>
        /// Since the display list (in 'this') contains the input list, we only need to test the inputSVs against 'this' (this has all the assigned SVs and the SVs to be added) , to know fully validate that there would be no conflict if the input list was to be added to this display list.
        /// </summary>
        private bool CheckInputListAgainistAssigned(List<StateVariable> inputSVs)
        {
            // Returns false at the first incompatible variable; an exception is reported, marks
            // the result false and lets the loop go on to the next variable.
            bool rtn = true;

            foreach (StateVariable sv in inputSVs)
            {
                try
                {
                    if (_svControlToEdit != null && !this._svControlToEdit.SVIsCompatable(sv))
                        return false;

                    if (!IsCompaitiableWithAssigned(sv, new SVAddress(0)))
                        return false;
                }
                catch (Exception ex)
                {
                    Foundation.ExceptionTracker.Send(ex);
                    rtn = false;
                }
            }
            return rtn;
        }

        /// <summary>
        /// determines if the SV is type compatible with all the other assignments or not.
        /// </summary>
        /// <param name="sv">input SV</param>
        /// <param name="svToExclude">The existing assigned sv to not include in the compatability test. Pass a zero (0) to include all.</param>
        /// <returns><c>true</c> if type compatible, <c>false</c> if not.</returns>
        private bool IsCompaitiableWithAssigned(StateVariable sv, SVAddress svToExclude)
        {
            // Assignments without a state variable and the one matching svToExclude are skipped;
            // every other assignment must accept sv.
            foreach (ParameterAssignment assignment in _assignments)
            {
                if (assignment.SVKey != svToExclude && assignment.SVI.SV != null &&
                    !assignment.SVI.SV.IsStateVariablesCompatible(sv))
                    return false;
            }
            return true;
        }

        #endregion

        #region Data grid value changing

        /// <summary>
        /// Counts matches on node address, class ID, iAddr and svID across all pairs and reports
        /// equality when the count equals the original length.
        /// </summary>
        public bool AreOriginalAndAssignedSVIsTheSame()
        {
            StateVariableItem[] current = this.StateVariableItems;
            if (_originalSVIs.Length != current.Length)
            {
                return false;
            }

            // For example, originals {A, B} and current {A, C} give a count of 1, which is not 2,
            // so the result is false.
            int counter = 0;
            foreach (StateVariableItem originalSVI in _originalSVIs)
            {
                foreach (StateVariableItem currentSVI in current)
                {
                    if (originalSVI.NodeAddr == currentSVI.NodeAddr &&
                        originalSVI.nodeClassID == currentSVI.nodeClassID &&
                        originalSVI.iAddr == currentSVI.iAddr &&
                        originalSVI.svID == currentSVI.svID)
                    {
                        counter++;
                    }
                }
            }
            if (counter == _originalSVIs.Length)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A rejection already handled in the list close-up handler sets the flag; the next update
        /// is then let through once and the flag is cleared.
        /// </summary>
        void ultraGrid1_BeforeCellUpdate(object sender, BeforeCellUpdateEventArgs e)
        {
            if (_editErrorHandled)
            {
                _editErrorHandled = false;
                return;
            }

            ParameterAssignment sviOfRow = e.Cell.Row.ListObject as ParameterAssignment;
            if (sviOfRow != null)
            {
                // The new item is rebuilt from the row's address with only the edited part
                // changed, and it is checked before the row is changed.
                StateVariableItem newSVI = GetNewSVI(e.Cell.Column.Key, e.Cell.Row.ListIndex, e.Cell.Text);
                if (!TestNewSVI(newSVI, sviOfRow.SVKey))
                {
                    e.Cancel = true;
                    return;
                }
                // On success the row takes the new item and a key made from its iAddr and svID.
                sviOfRow.SetAssignment(newSVI, new SVAddress(newSVI.iAddr, newSVI.svID));
            }
            else
            {
                // Rows not backed by a ParameterAssignment cannot be updated.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Set only when the close-up handler has rejected and cancelled a choice; read and cleared
        /// by the next BeforeCellUpdate.
        /// </summary>
        private bool _editErrorHandled;

        /// <summary>
        /// Handles a value chosen from a drop-down as soon as the list closes, when the cell data
        /// changed, so it is tested without waiting for the cell update.
        /// </summary>
        void ultraGrid1_AfterCellListCloseUp(object sender, CellEventArgs e)
        {
            if (e.Cell.DataChanged)
            {
                ParameterAssignment sviOfRow = e.Cell.Row.ListObject as ParameterAssignment;
                if (sviOfRow != null)
                {
                    StateVariableItem newSVI = GetNewSVI(e.Cell.Column.Key, e.Cell.Row.ListIndex, e.Cell.Text);
                    if (!TestNewSVI(newSVI, sviOfRow.SVKey))
                    {
                        _editErrorHandled = true;
                        // The flag is set before the cancel so that the update handler that
                        // follows skips its own check.
                        e.Cell.CancelUpdate();
                        return;
                    }
                    sviOfRow.SetAssignment(newSVI, new SVAddress(newSVI.iAddr, newSVI.svID));
                }
                else
                {
                    e.Cell.CancelUpdate();
                    _editErrorHandled = true;
                }
            }
        }

        /// <summary>
        /// Runs four checks in order: a state variable was found, the control accepts it, the other
        /// assignments accept it while the row's old key is excluded, and its key is not already
        /// used. The user gets a message for the first check that fails.
        /// </summary>
        private bool TestNewSVI(StateVariableItem newSVI, SVAddress oldSVKey)
        {
            // A null item, which GetNewSVI returns for text that does not parse, is reported the
            // same way as an address with no parameter.
            if (newSVI == null || (newSVI != null && newSVI.SV == null))
            {
                InformUserOfBadChoice(this.NOSVFOUND);
                return false;
            }

            //Test new SVI against compatibility
            if (_svControlToEdit != null && !this._svControlToEdit.SVIsCompatable(newSVI.SV))
            {
                InformUserOfBadChoice(this.SVNOTCOMPATIBLEWITHCONTROL);
                return false;
            }

            if (!IsCompaitiableWithAssigned(newSVI.SV, oldSVKey))
            {
                InformUserOfBadChoice(this.SVNOTCOMPATIBLEWITHASSIGNED);
                return false;
            }

            // For example, changing a row's ParameterId to the ID of another row on the same
            // object builds a key that already exists, so the duplicate message is given.
            SVAddress newKey = new SVAddress(newSVI.iAddr, newSVI.ParamID);

            if (ContainsKey(newKey.Address))
            {
                InformUserOfBadChoice(this.SVDUPLICATE);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts from the row's current address and replaces only the part named by the column
        /// key; any other column, or Address or ParameterId text that does not parse, returns null.
        /// </summary>
        private StateVariableItem GetNewSVI(string rowKey, int rowIndex, string newValue)
        {
            StateVariableItem newSVI = null;
            ParameterAssignment cur = _assignments[rowIndex];
            if (cur != null)
            {
                IQNetAddress addr = cur.IQAddress;
                switch (rowKey)
                {
                    case "Address":
                    {
                        ushort nodeAddr = 0;
                        if (TryGetUshort(newValue, ref nodeAddr))
                        {
                            newSVI = cur.GetSVIFromAddresses(nodeAddr, addr.vd, addr.Obj, cur.ParameterId);
                        }

                        break;
                    }
                    case "ObjectAddress":
                    {
                        // convert the network string into it's binary address
                        StateVariableItem temp = new StateVariableItem();
                        // The text is parsed by assigning it to a temporary item's ObjectAddrStr,
                        // and the object number is then read back from its iAddr.
                        temp.ObjectAddrStr = newValue;
                        uint inum = temp.iAddr.Obj;
                        newSVI = cur.GetSVIFromAddresses(cur.Address, addr.vd, inum, cur.ParameterId);
                        break;
                    }
                    case "ParameterId":
                    {
                        ushort paramId = 0;
                        if (TryGetUshort(newValue, ref paramId))
                        {
                            newSVI = cur.GetSVIFromAddresses(cur.Address, addr.vd, addr.Obj, paramId);
                        }

                        break;
                    }

                }
            }
            return newSVI;
        }

        /// <summary>
        /// Convert.ToUInt16 throws on text that is not a number or is outside 0-65535, such as
        /// "70000"; that case returns false with 0. A null string converts to 0 without throwing.
        /// </summary>
        private bool TryGetUshort(string newValue, ref ushort extracted)
        {
            bool rtn = true;
            try
            {
                extracted = Convert.ToUInt16(newValue);
            }
            catch (Exception)
            {
                rtn = false;
                extracted = 0;
            }

            return rtn;
        }

        /// <summary>
        /// Creates a warning dialog titled "Selection Error" with the given message and a single OK
        /// answer.
        /// </summary>
        private void InformUserOfBadChoice(string message)
        {
            Dialog<Answer> dialog = new Dialog<Answer>(DialogType.Warning,
                "Selection Error",
                 message,
                 new Answer[] { Answer.OK });
        }

        /// <summary>
        /// Linear scan comparing each assignment's key Address with the given value.
        /// </summary>
        private bool ContainsKey(ulong key)
        {
            foreach (ParameterAssignment sv in _assignments)
            {
                if (sv.SVKey.Address == key)
                    return true;
            }
            return false;
        }

        #endregion

        #region private functions

        /// <summary>
        /// Collects the item of each assignment in list order.
        /// </summary>
        private List<StateVariableItem> ConvertDictionaryToList()
        {
            List<StateVariableItem> rtn = new List<StateVariableItem>();
            foreach (ParameterAssignment sviAssignment in _assignments)
            {
                rtn.Add(sviAssignment.SVI);
            }

            return rtn;
        }

        /// <summary>
        /// Copies the address, object, ID and state variable from an item built from newSV into a
        /// fresh item, then sets the nub from the address mode.
        /// </summary>
        private StateVariableItem CreateSVIfromSV(StateVariable newSV)
        {
            StateVariableItem svi = new StateVariableItem();
            StateVariableItem iNewSVI = new StateVariableItem(newSV);

            svi.iAddr = new IQNetAddress(iNewSVI.iAddr);
            svi.OBJ = iNewSVI.OBJ;
            svi.svID = iNewSVI.svID;
            svi.SV = iNewSVI.SV;

            // In CHANNEL_ACTIVE_ADDRESS mode nubIdx is set to 1; in any other mode NubID is set to
            // 0.
            if (this.m_addressMode == AddressMode.CHANNEL_ACTIVE_ADDRESS)
                svi.nubIdx = 1;
            else
                svi.NubID = 0;
            return svi;
        }

        #endregion

        #region KeyActionMapping

        /// <summary>
        /// Removes the grid's existing Return mappings and maps Return, while a cell is in edit, to
        /// ExitEditMode, so Enter ends the edit and BeforeExitEditMode runs.
        /// </summary>
        private void ChangeEnterKeyMap()
        {
            foreach (GridKeyActionMapping keyActionMapping in this._dataGrid.KeyActionMappings)
            {
                if (keyActionMapping.KeyCode == Keys.Return || keyActionMapping.KeyCode == Keys.Return)
                    keyActionMapping.Dispose();
            }
            this._dataGrid.KeyActionMappings.Add(new GridKeyActionMapping(Keys.Return, UltraGridAction.ExitEditMode, 0, UltraGridState.InEdit, SpecialKeys.All, 0));
            this._dataGrid.KeyActionMappings.Add(new GridKeyActionMapping(Keys.Return, UltraGridAction.ExitEditMode, 0, UltraGridState.InEdit, SpecialKeys.All, 0));
        }

        #endregion
    }
}
