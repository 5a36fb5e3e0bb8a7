using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Caliburn.Micro;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls.ViewModels
{
    /// <summary>
    /// Dialog that edits the parameters a control shows, one row per parameter: its object
    /// address (node.vd.object) and its parameter id. OK looks each row's parameter up and, when a
    /// control is given, checks that the control can show it; Result then holds the parameters in
    /// row order. Empty rows are left out.
    /// </summary>
    public class ParameterAddressEditorViewModel : Screen
    {
        private readonly TeltaNexSVControl _control;
        private ParameterAddressRow _selectedRow;
        private string _errorMessage = String.Empty;

        public ParameterAddressEditorViewModel(StateVariableItem[] items, TeltaNexSVControl control)
        {
            _control = control;
            // Starts cancelled, so closing the window any way other than OK reports a cancel.
            WasCancelled = true;
            DisplayName = "Edit Parameters";
            Rows = new ObservableCollection<ParameterAddressRow>();
            foreach (StateVariableItem item in items ?? new StateVariableItem[0])
            {
                Rows.Add(item == null
                    ? new ParameterAddressRow()
                    : new ParameterAddressRow { Address = item.iAddr.ToString(), ParameterId = item.svID.ToString(CultureInfo.InvariantCulture), NubIndex = item.nubIdx });
            }
        }

        public ObservableCollection<ParameterAddressRow> Rows { get; private set; }

        public ParameterAddressRow SelectedRow
        {
            get { return _selectedRow; }
            set
            {
                _selectedRow = value;
                NotifyOfPropertyChange(() => SelectedRow);
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set
            {
                _errorMessage = value;
                NotifyOfPropertyChange(() => ErrorMessage);
            }
        }

        public bool WasCancelled { get; private set; }

        public StateVariableItem[] Result { get; private set; }

        public void AddRow()
        {
            Rows.Add(new ParameterAddressRow());
        }

        public void RemoveRow()
        {
            if (SelectedRow != null)
                Rows.Remove(SelectedRow);
        }

        public void OK()
        {
            var items = new List<StateVariableItem>();
            foreach (ParameterAddressRow row in Rows)
            {
                if (String.IsNullOrWhiteSpace(row.Address) && String.IsNullOrWhiteSpace(row.ParameterId))
                    continue;

                IQNetAddress address;
                ushort parameterId;
                try
                {
                    address = new IQNetAddress((row.Address ?? String.Empty).Trim());
                    parameterId = ushort.Parse((row.ParameterId ?? String.Empty).Trim(), CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    ErrorMessage = String.Format("\"{0}\" / \"{1}\" is not a parameter address.", row.Address, row.ParameterId);
                    return;
                }

                var item = new StateVariableItem(address, parameterId, row.NubIndex);
                item.Attach();
                if (item.SV == null)
                {
                    ErrorMessage = String.Format("There is no parameter {0} at {1}.", parameterId, address);
                    return;
                }
                if (_control != null && !_control.SVIsCompatable(item.SV))
                {
                    ErrorMessage = String.Format("The parameter {0} cannot be shown by this control.", item.SV.Name);
                    return;
                }
                items.Add(item);
            }

            Result = items.ToArray();
            WasCancelled = false;
            TryClose();
        }

        public void Cancel()
        {
            WasCancelled = true;
            TryClose();
        }

        public static Dictionary<string, object> DialogOptions()
        {
            return new Dictionary<string, object>
            {
                { "ResizeMode", System.Windows.ResizeMode.NoResize },
                { "SizeToContent", System.Windows.SizeToContent.WidthAndHeight },
            };
        }
    }

    /// <summary>One parameter of the editor as typed: object address, parameter id.</summary>
    public class ParameterAddressRow
    {
        public string Address { get; set; }
        public string ParameterId { get; set; }
        public ushort NubIndex { get; set; }
    }
}
