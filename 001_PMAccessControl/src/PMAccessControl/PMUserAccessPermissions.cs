/*
 * Builds and queries a user's permission tree of named, tri-state checkable nodes.
 * SetDefaultPermissions returns a new object whose Children hold seven branch nodes, and whose
 * mode lists are the same List objects as those branches' Children, so a check change made through
 * either view is seen by both. IsPermissionAllowed turns a function into its description text and
 * looks for a node of that name in Children and in every mode list, treating checked or partly
 * checked as allowed. The whole tree is serialized with the PMUser that holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMAccessControl
{
    [Serializable]
    public class PMUserAccessPermissions
    {
        /// <summary>
        /// Top-level branch nodes only; the Root node is held separately in _root and is not in
        /// this list.
        /// </summary>
        private List<SelectPermissionsViewModel> _children = 
            new List<SelectPermissionsViewModel>();

        /// <summary>
        /// After SetDefaultPermissions, this list and the other mode lists each refer to one branch
        /// node's Children list; on an object made by the constructor they are just empty lists.
        /// </summary>
        private List<SelectPermissionsViewModel> _applicationModes = 
            new List<SelectPermissionsViewModel>();

        private List<SelectPermissionsViewModel> _offlineModes = 
            new List<SelectPermissionsViewModel>();

        private List<SelectPermissionsViewModel> _goOnlineModes = 
            new List<SelectPermissionsViewModel>();

        private List<SelectPermissionsViewModel> _onlineModes = 
            new List<SelectPermissionsViewModel>();

        private List<SelectPermissionsViewModel> _subModes = 
            new List<SelectPermissionsViewModel>();

        private List<SelectPermissionsViewModel> _toolsTabModes = 
            new List<SelectPermissionsViewModel>();

        private List<SelectPermissionsViewModel> _deviceAccessModes = 
            new List<SelectPermissionsViewModel>();

        /// <summary>
        /// Null on an object made by the constructor; set by SetDefaultPermissions or the setter.
        /// </summary>
        private SelectPermissionsViewModel _root;

        private List<SelectPermissionsViewModel> _runShowModes = 
            new List<SelectPermissionsViewModel>();
 
        /// <summary>
        /// Each setter replaces the list object, after which it refers to a branch node's Children
        /// only if that exact list is passed in.
        /// </summary>
        public List<SelectPermissionsViewModel> OfflineModes
        {
            get { return _offlineModes; }
            set { _offlineModes = value; }
        }

        public List<SelectPermissionsViewModel> OnlineModes
        {
            get { return _onlineModes; }
            set { _onlineModes = value; }
        }

        public List<SelectPermissionsViewModel> GoOnlineModes
        {
            get { return _goOnlineModes; }
            set { _goOnlineModes = value; }
        }

        public List<SelectPermissionsViewModel> ApplicationModes
        {
            get { return _applicationModes; }
            set { _applicationModes = value; }
        }

        public List<SelectPermissionsViewModel> Children
        {
            get { return _children; }
            set { _children = value; }
        }

        public SelectPermissionsViewModel Root 
        {
            get { return _root; }
            set { _root = value; }
        }

        public List<SelectPermissionsViewModel> SubModes
        {
            get { return _subModes; }
            set { _subModes = value; }
        }

        public List<SelectPermissionsViewModel> ToolsTabModes
        {
            get { return _toolsTabModes; }
            set { _toolsTabModes = value; }
        }

        public List<SelectPermissionsViewModel> DeviceAccessModes
        {
            get
            {
                // Recreated on demand when null, for example after the setter was given null, so
                // IsPermissionAllowed always has a list to enumerate.
                if (_deviceAccessModes == null)
                {
                    _deviceAccessModes = new List<SelectPermissionsViewModel>();
                }
                return _deviceAccessModes;

            }
            set { _deviceAccessModes = value; }
        }

        /// <summary>
        /// A function is allowed when a node carrying its description text is found, checked or
        /// partly checked, in any of the eight lists.
        /// </summary>
        public bool IsPermissionAllowed(PMAccessFunctions function)
        {
            
            // All eight lists are searched with no early exit. A leaf such as Delay is found only
            // in SubModes, while a branch name such as OnlineModes is found in Children.
            bool isRootPermissionAllowed = IsPermissionsAllowed(function, Children);
            bool isAppModesPermissionAllowed = IsPermissionsAllowed(function, ApplicationModes);
            bool isOfflinePermissionAllowed = IsPermissionsAllowed(function, OfflineModes);
            bool isGoOnlinePermissionsAllowed = IsPermissionsAllowed(function, GoOnlineModes);
            bool isOnlinePermissionsAllowed = IsPermissionsAllowed(function, OnlineModes);
            bool isSubPermissionsAllowed = IsPermissionsAllowed(function, SubModes);
            bool isToolsTabPermissionAllowed = IsPermissionsAllowed(function, ToolsTabModes);
            bool isDeviceAccessPermissionAllowed = IsPermissionsAllowed(function, DeviceAccessModes);
            // The results are combined with OR, so a name present in several lists is allowed if
            // any one matching node allows it.
            if (isRootPermissionAllowed || isAppModesPermissionAllowed || isOfflinePermissionAllowed
                || isGoOnlinePermissionsAllowed || isOnlinePermissionsAllowed
                || isSubPermissionsAllowed || isToolsTabPermissionAllowed || isDeviceAccessPermissionAllowed)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A node counts when its Name equals the function's description and IsChecked is true or
        /// null. Null is the mixed state SelectPermissionsViewModel gives a parent whose children
        /// disagree, so a branch with only some children unchecked still allows its own function. A
        /// node set to false, or no node with that name, gives false. The description is recomputed
        /// for every node compared.
        /// </summary>
        private bool IsPermissionsAllowed(PMAccessFunctions pmAccessFunctions, List<SelectPermissionsViewModel> selectPermissionsViewModels)
        {
            return selectPermissionsViewModels.Any(model => model.Name.Equals(PMUser.GetEnumerationDescription(pmAccessFunctions)) && model.IsChecked == null)
                   || selectPermissionsViewModels.Any(model => model.Name.Equals(PMUser.GetEnumerationDescription(pmAccessFunctions)) && model.IsChecked == true);
        }

        /// <summary>
        /// Ignores this instance's contents and returns a fresh tree in which every node starts
        /// checked, because the SelectPermissionsViewModel constructor defaults isChecked to true;
        /// every function named in the tree is therefore allowed until a node is unchecked.
        /// Building the nodes also sets the static IsSelectPermissionsDirty flag, since each
        /// constructor moves IsChecked from false to true.
        /// </summary>
        public PMUserAccessPermissions SetDefaultPermissions()
        {
            PMUserAccessPermissions permissions = new PMUserAccessPermissions();

            // Root is named after PMAccessFunctions.All and gets no children here;
            // SelectPermissionsViewModel.CreatePermissibleResource later makes Children the root's
            // children and sets parent links through Initialize, which upward check-state roll-up
            // needs.
            permissions.Root = new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.All));

            // Add 'Application Modes' Child Permissions (Children with Children.. Ugh this sucks)
            var appPermissions = GetApplicationModesPermissions();
            // The branch's own Children list is stored, not a copy, so ApplicationModes and the
            // Aplication node share the same entries.
            permissions.ApplicationModes = appPermissions.Children;
            permissions.Children.Add(appPermissions);


            // Add 'Offline Mode' Child Permissions
            var offlinePermissions = GetOfflineModesPermissions();
            permissions.OfflineModes = offlinePermissions.Children;
            permissions.Children.Add(offlinePermissions);

            // Add 'Go Online' ModePermissions
            var goOnlinePermissions = new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.GoOnline));
            // The GoOnline, ToolsTab and DeviceAccess branches are built with no children, so
            // their mode lists start empty and only the branch node in Children can match their
            // names.
            permissions.GoOnlineModes = goOnlinePermissions.Children;
            permissions.Children.Add(goOnlinePermissions);


            // Add 'Online Modes' ChildPermissions
            var onlinePermissions = GetOnlineModesPermissions(ref permissions);
            // OnlineModes holds EditGroups, SelectInputSources, TestSystem, TuneSystem and
            // RunShowModes as direct entries, so each of them can be matched by
            // IsPermissionAllowed.
            permissions.OnlineModes = onlinePermissions.Children;
            permissions.Children.Add(onlinePermissions);

            // Add 'SubModes' Child Permissions
            var subPermissions = GetSubModesPermissions();
            permissions.SubModes = subPermissions.Children;
            permissions.Children.Add(subPermissions);

            var toolsTabPermissions = new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.ToolsTab));
            permissions.ToolsTabModes = toolsTabPermissions.Children;
            permissions.Children.Add(toolsTabPermissions);

            var deviceAccessPermissions = new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.DeviceAccess));
            permissions.DeviceAccessModes = deviceAccessPermissions.Children;
            permissions.Children.Add(deviceAccessPermissions);


            return permissions;
        }

        private SelectPermissionsViewModel GetApplicationModesPermissions()
        {
            // Seven leaf entries under the Aplication branch, each named by its function's
            // description text, which is the text IsPermissionAllowed later compares.
            var appPermissions = new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.Aplication))
            {
                Children = 
                    {
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.New)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.OpenFile)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.OpenControlReceive)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.OpenControlSend)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.SaveFile)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.Options)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.Exit)),
                    }
            };
            return appPermissions;
        }

        private SelectPermissionsViewModel GetOfflineModesPermissions()
        {
            // Four leaf entries under the OfflineModes branch.
            var offlinePermissions = new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.OfflineModes))
            {
                Children = 
                    {
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.AddArrayTemplates)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.AddSpeakers)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.AddAmplifiers)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.SetSpeakerTunings)),

                    }
            };
            return offlinePermissions;
        }

        /// <summary>
        /// Fixed order: two leaves, then the TestSystem, TuneSystem and RunShowModes nodes, each
        /// created with no children of its own.
        /// </summary>
        private SelectPermissionsViewModel GetOnlineModesPermissions(ref PMUserAccessPermissions accessPermissions)
        {
            var onlinePermissions = new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.OnlineModes));
            onlinePermissions.Children.Add(new SelectPermissionsViewModel((PMUser.GetEnumerationDescription(PMAccessFunctions.EditGroups))));
            onlinePermissions.Children.Add(new SelectPermissionsViewModel((PMUser.GetEnumerationDescription(PMAccessFunctions.SelectInputSources))));

            // Add 'Test System' ChildPermissions
            var testPermissions = GetTestSystemModesPermissions();

            // Add 'Tune System' ChildPermissions
            var tunePermissions = GetTuneSystemModesPermissions();

            // Add the 'test system' permission to the 'Online Modes'
            onlinePermissions.Children.Add(testPermissions);

            // Add the 'Tune System' permission to the 'Online Modes'
            onlinePermissions.Children.Add(tunePermissions);

            var runShowPermissions = GetRunShowModesPermissions();

            onlinePermissions.Children.Add(runShowPermissions);

            return onlinePermissions;
        }
  
        private SelectPermissionsViewModel GetRunShowModesPermissions()
        {
            // A single childless node, built the same way as the TestSystem and TuneSystem nodes.
            var runShowPermissions = new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.RunShowModes));

            return runShowPermissions;
        }

        private SelectPermissionsViewModel GetSubModesPermissions()
        {
            // Nine leaf entries under the SubModes branch; TestSystemModeMeters has its own
            // description, separate from TestSystem under OnlineModes.
            var subPermissions = new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.SubModes))
            {
                Children = 
                    {
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.ShowDeviceView)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.AmplifySelection)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.TestSystemModeMeters)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.MuteProtection)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.GroupArrayTapering)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.MuteMatrix)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.Delay)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.GroupEQ)),
                        new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.ArrayLevelAndShading)),
                    }
            };
            return subPermissions;
        }

        private SelectPermissionsViewModel GetTestSystemModesPermissions()
        {
            var testPermissions = new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.TestSystem));
            return testPermissions;
        }

        private SelectPermissionsViewModel GetCalibrateArrayModesPermissions()
        {
            var calPermissions = new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.CalibrateArrays));
            return calPermissions;
        }

        private SelectPermissionsViewModel GetTuneSystemModesPermissions()
        {
            // A childless TuneSystem node that is added directly to the OnlineModes branch.
            var tunePermissions = new SelectPermissionsViewModel(PMUser.GetEnumerationDescription(PMAccessFunctions.TuneSystem));

            return tunePermissions;
        }
    }
}
