using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Storage;
using StorageObject = TELTANEX.VALRIBEX.Storage.Object;

namespace ControlPanels
{
    /// <summary>
    /// The panel designer's system explorer: a tool window with the venue's devices and, under
    /// each, its virtual devices, objects and parameters. Parameters dragged from it (a device,
    /// virtual device or object brings all the parameters under it) go as "StateVariable" drag
    /// data, the list of the dragged parameters, onto a panel being designed.
    /// </summary>
    public class SysExplorer : Form
    {
        private const string DragFormat = "StateVariable";

        private static SysExplorer _instance;

        private readonly TreeView _tree;

        private SysExplorer()
        {
            Text = "System Explorer";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            Size = new Size(300, 500);
            _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
            _tree.ItemDrag += TreeItemDrag;
            Controls.Add(_tree);
        }

        /// <summary>
        /// The explorer window; a new one once the last was closed.
        /// </summary>
        public static SysExplorer Instance
        {
            get { return _instance == null || _instance.IsDisposed ? (_instance = new SysExplorer()) : _instance; }
        }

        public static void CloseIfOpen()
        {
            if (_instance != null && !_instance.IsDisposed)
            {
                _instance.Close();
            }
        }

        /// <summary>
        /// Fills the tree with the venue's devices as they are now.
        /// </summary>
        public void Initialize()
        {
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            foreach (Node node in NodeCollectionManager.Instance.VenueNodes.OfType<Node>())
            {
                TreeNode item = _tree.Nodes.Add(node.Name);
                foreach (VirtualDevice virtualDevice in node.VirtualDevices)
                {
                    AddObject(item.Nodes, virtualDevice);
                }
            }
            _tree.EndUpdate();
        }

        private static void AddObject(TreeNodeCollection parent, StorageObject obj)
        {
            TreeNode item = parent.Add(obj.Name);
            foreach (StorageObject child in obj.Objects)
            {
                AddObject(item.Nodes, child);
            }
            foreach (StateVariable sv in obj.StateVariables)
            {
                item.Nodes.Add(new TreeNode(sv.Name) { Tag = sv });
            }
        }

        private void TreeItemDrag(object sender, ItemDragEventArgs e)
        {
            var stateVariables = new List<StateVariable>();
            CollectStateVariables((TreeNode)e.Item, stateVariables);
            if (stateVariables.Count > 0)
            {
                DoDragDrop(new DataObject(DragFormat, stateVariables), DragDropEffects.Copy);
            }
        }

        private static void CollectStateVariables(TreeNode item, List<StateVariable> stateVariables)
        {
            var sv = item.Tag as StateVariable;
            if (sv != null)
            {
                stateVariables.Add(sv);
            }
            foreach (TreeNode child in item.Nodes)
            {
                CollectStateVariables(child, stateVariables);
            }
        }
    }
}
