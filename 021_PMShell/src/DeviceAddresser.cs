/*
 * Shows a dialog with one row for each device address given, then applies the HiQnet addresses the
 * user changed. For an IP readdress, the rows show read-only IP addresses, looked up through the
 * discovery manager, and nothing is applied. Each change goes through ReaddressHiQnet. That method
 * refuses zero or an address the node collection manager reports as taken, and otherwise asks the
 * manager to move the device.
 */
namespace PMShell
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Foundation.Interfaces.Device;
    using TELTANEX.VALRIBEX.Storage;
    using Utilities;

    /// <summary>
    /// Readdresses devices. For the devices it was made with it shows each one's HiQnet address
    /// (or, for an IP readdress, its IP address) and moves every device whose HiQnet address the
    /// user changed to the new one; an address already in use is refused.
    /// </summary>
    public class DeviceAddresser : IDeviceAddresser, ISingleAddresser
    {
        private readonly List<ushort> _addresses;

        public DeviceAddresser(List<ushort> addresses)
        {
            // Keeps the list as passed; the parameterless constructor gives an empty one, so the
            // dialog then shows no rows.
            _addresses = addresses;
        }

        public DeviceAddresser()
            : this(new List<ushort>())
        {
        }

        public bool IsIpReaddress { get; set; }

        public void Readdress()
        {
            // Maps each original address to the text box holding its new value. After the dialog
            // closes, this is how each edit is traced back to its device.
            var rows = new Dictionary<ushort, TextBox>();
            var grid = new Grid { Margin = new Thickness(12) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(140) });
            foreach (var address in _addresses)
            {
                grid.RowDefinitions.Add(new RowDefinition());
                var label = new TextBlock { Text = "Device " + address, Margin = new Thickness(0, 2, 8, 2) };
                var value = new TextBox { Text = IsIpReaddress ? GetIPAddress(address) : address.ToString(), IsReadOnly = IsIpReaddress, Margin = new Thickness(0, 2, 0, 2) };
                // Rows are placed in the order of the address list. rows.Count is the index of the
                // row being built, so the third address goes on grid row 2.
                Grid.SetRow(label, rows.Count);
                Grid.SetRow(value, rows.Count);
                Grid.SetColumn(value, 1);
                grid.Children.Add(label);
                grid.Children.Add(value);
                rows[address] = value;
            }

            var dialog = new Window { Title = IsIpReaddress ? "Readdress IP" : "Readdress HiQnet", SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(12), HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (sender, e) => dialog.DialogResult = true;
            var panel = new StackPanel();
            panel.Children.Add(grid);
            panel.Children.Add(ok);
            dialog.Content = panel;
            WindowWrapper.SetOwner(dialog, Application.Current == null ? null : Application.Current.MainWindow);
            // Closing the window without OK leaves DialogResult not true, so nothing changes. An
            // IP readdress also stops here, because its boxes were read-only.
            if (dialog.ShowDialog() != true || IsIpReaddress)
            {
                return;
            }

            foreach (var row in rows)
            {
                ushort newAddress;
                // Text that does not read as a ushort, such as "abc" or "70000", is skipped. So is
                // an unchanged address. " 12 " is trimmed and read as 12.
                if (ushort.TryParse(row.Value.Text.Trim(), out newAddress) && newAddress != row.Key)
                {
                    ReaddressHiQnet(row.Key, newAddress);
                }
            }
        }

        public string GetIPAddress(ushort address)
        {
            var ipAddress = NodeCollectionManager.Instance.DiscoveryManager.GetIPAddress(address);
            // A device the discovery manager has no IP address for shows as "Offline".
            return ipAddress == null ? "Offline" : ipAddress.ToString();
        }

        public void ReaddressHiQnet(ushort oldAddress, ushort newAddress)
        {
            var nodeCollectionManager = NodeCollectionManager.Instance;
            // Zero is refused along with any address in use. The user gets a warning and that one
            // device stays where it is, while the others are still processed.
            if (newAddress == 0 || !nodeCollectionManager.IsHiQnetAddressAvailable(newAddress))
            {
                WPFMessageBox.Show("Readdress", "The address " + newAddress + " is not available.", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);
                return;
            }
            nodeCollectionManager.ReaddressDevice(oldAddress, newAddress);
        }
    }
}
