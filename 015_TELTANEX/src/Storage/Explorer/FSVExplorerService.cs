using System;
using System.Linq;
using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace Storage.Explorer
{
    /// <summary>
    /// Shows the application's function node in the explorer: an "Application" root with one item
    /// per function object read from the venue file, holding its function state variables. The
    /// objects' variables are read after the objects, so their items are filled when the file has
    /// loaded. The root goes when the function node goes, and comes back with its first object.
    /// </summary>
    public class FSVExplorerService : IFSVExplorerService
    {
        private readonly IExplorer _explorer;
        private readonly IPreferences _preferences;
        private readonly IStateMachine _stateMachine;
        private ITreeViewItem _root;

        public FSVExplorerService(IExplorer explorer, IPreferences preferences, IStateMachine stateMachine, IFileLoadNotifier fileLoadNotifier)
        {
            _explorer = explorer;
            _preferences = preferences;
            _stateMachine = stateMachine;
            fileLoadNotifier.Subscribe(PopulateFunctionObjects, int.MaxValue);
        }

        /// <summary>
        /// The window manager is asked for when an item is made: it is a screen of its own.
        /// </summary>
        private static IWindowGovernor WindowGovernor
        {
            get { return ServiceLocator.Instance.GetService<IWindowGovernor>(); }
        }

        public void AddFunctionObject(IHiQnetObject functionObject)
        {
            if (_root == null)
            {
                _root = new AppNodeRootExplorerItem();
                _explorer.AddItemToStore(_root, TreeItemType.AppNode, false, false);
            }

            var item = new ObjectExplorerItem(new ObjectExplorerItemData(functionObject), _root, null, WindowGovernor, _preferences, _stateMachine, null);
            _explorer.AddItemToStore(item, TreeItemType.AppNode, true, true);
        }

        public void ResetAppNode()
        {
            if (_root == null)
            {
                return;
            }

            _explorer.RemoveItemFromStore(_root, TreeItemType.AppNode, false, true);
            foreach (var item in _root.Children.OfType<IDisposable>().ToList())
            {
                item.Dispose();
            }

            _root = null;
        }

        /// <summary>
        /// The function objects' items take the variables that were read into them.
        /// </summary>
        private void PopulateFunctionObjects()
        {
            if (_root == null)
            {
                return;
            }

            foreach (var item in _root.Children.OfType<ObjectExplorerItem>())
            {
                item.Populate();
            }

            _explorer.Sort();
            _explorer.RefreshFilter();
        }
    }
}
