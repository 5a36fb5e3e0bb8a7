namespace TELTANEX.VALRIBEX.Controls.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using Caliburn.Micro;
    using global::Utilities;

    /// <summary>
    /// Edits the addresses of a control's parameters: one row per parameter, its object address
    /// (node.vd.object) and parameter id. A row left without an address is dropped. OK gives the
    /// rows as items in Result (an unchanged row keeps its item); a parameter that the control
    /// cannot show, or an address that does not read, keeps the dialog open with a message.
    /// </summary>
    public class ParameterAddressEditorViewModel : Screen
    {
        private readonly TeltaNexSVControl _control;
        private string _message = "";

        /// <summary>One parameter of the list; Item is the one it started from (null for a new row).</summary>
        public class Row : PropertyChangedBase
        {
            public Row(StateVariableItem item)
            {
                Item = item;
                Address = item == null ? "" : item.ObjectAddrStr;
                SVID = item == null ? (ushort)0 : item.svID;
            }

            public StateVariableItem Item { get; private set; }

            public string Address { get; set; }

            public ushort SVID { get; set; }
        }

        public ParameterAddressEditorViewModel(StateVariableItem[] items, TeltaNexSVControl control)
        {
            _control = control;
            WasCancelled = true;
            DisplayName = "Parameter Addresses";
            Rows = new BindableCollection<Row>((items ?? new StateVariableItem[0]).Select(i => new Row(i)));
        }

        public BindableCollection<Row> Rows { get; private set; }

        public bool WasCancelled { get; private set; }

        public StateVariableItem[] Result { get; private set; }

        public string Message
        {
            get { return _message; }
            private set
            {
                _message = value;
                NotifyOfPropertyChange(() => Message);
            }
        }

        public void AddRow()
        {
            Rows.Add(new Row(null));
        }

        public void Ok()
        {
            var result = new List<StateVariableItem>();
            foreach (Row row in Rows)
            {
                if (string.IsNullOrWhiteSpace(row.Address))
                    continue;
                IQNetAddress addr;
                try
                {
                    addr = new IQNetAddress(row.Address.Trim());
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException)
                {
                    Message = "Not an address (node.vd.object): " + row.Address;
                    return;
                }
                StateVariableItem item = row.Item;
                if (item == null || !item.iAddr.Equals(addr) || item.svID != row.SVID)
                {
                    item = new StateVariableItem(addr, row.SVID, row.Item == null ? (ushort)0 : row.Item.nubIdx);
                    item.Tag = row.Item == null ? null : row.Item.Tag;
                    item.Attach();
                    if (item.SV != null)
                        item.svClassID = item.SV.ClassID;
                }
                if (_control != null && item.SV != null && !_control.SVIsCompatable(item.SV))
                {
                    Message = item.InfoLabel + " cannot be shown by this control.";
                    return;
                }
                result.Add(item);
            }
            Result = result.ToArray();
            WasCancelled = false;
            TryClose();
        }

        public void Cancel()
        {
            TryClose();
        }

        public static Dictionary<string, object> DialogOptions()
        {
            var dictionary = new Dictionary<string, object>();
            dictionary.Add("ResizeMode", ResizeMode.CanResize);
            string uri = string.Format("pack://application:,,,/{0};component/Resources/BrandIcons/VALRIBEX 16.png", "PMShell");
            dictionary.Add("Icon", new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute)));
            return dictionary;
        }
    }
}
