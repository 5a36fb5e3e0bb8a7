using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace AccessControl
{
  public class ValidModeEnforcer : Foundation.Interfaces.IValidModeEnforcer, IStartupDependency, IHandle<ISessionChangedMessage>
  {
    private readonly IStateMachine _stateMachine;
    private readonly IEventAggregator _eventAggregator;
    private readonly INodeAggregator _nodeAggregator;
    private readonly IGoOnlineGatekeeper _onlineGatekeeper;
    private readonly IFileLoadNotifier _fileLoadNotifier;
    private readonly HashSet<Enum> _onlineModes;

    /// <summary>
    /// Any mode missing from this map is treated as not allowed by IsModeAllowedByUser but is
    /// ignored when checking the current modes.
    /// </summary>
    private static readonly Dictionary<Enum, GuiFunctionIndexes> MODE_TO_PERMISSION = new Dictionary<Enum, GuiFunctionIndexes>
    {
      {Offline.PLAY, GuiFunctionIndexes.RUN_MODE},
      {Offline.SETUP, GuiFunctionIndexes.SETUP_MODE},
      {Offline.REHEARSAL, GuiFunctionIndexes.REHEARSAL_MODE},
      {Offline.SERVICE, GuiFunctionIndexes.SERVICE_MODE},
      {Offline.MAINTENANCE, GuiFunctionIndexes.MAINTENANCE_MODE},
      {Online.PLAY, GuiFunctionIndexes.ONLINE_VALIDATION},
    };

    private static readonly List<Enum> OfflineModesWithPermissionsInWorkflowOrder = new List<Enum>
    {
      Offline.PLAY,
      Offline.SETUP,
      Offline.REHEARSAL,
      Offline.SERVICE,
      Offline.MAINTENANCE,
    };

    /// <summary>
    /// Online.PLAY is appended last so that offline modes are always preferred over going online.
    /// </summary>
    private static readonly List<Enum> AllModesWithPermissionsInWorkflowOrder = OfflineModesWithPermissionsInWorkflowOrder.Concat(new List<Enum>{ Online.PLAY }).ToList();

    public ValidModeEnforcer(IStateMachine stateMachine, IEventAggregator eventAggregator, INodeAggregator nodeAggregator, IGoOnlineGatekeeper onlineGatekeeper, IStateMachineNavigator stateMachineNavigator, IFileLoadNotifier fileLoadNotifier)
    {
      _stateMachine = stateMachine;
      _eventAggregator = eventAggregator;
      _nodeAggregator = nodeAggregator;
      _onlineGatekeeper = onlineGatekeeper;
      _fileLoadNotifier = fileLoadNotifier;
      // The set includes descendants of ONLINE, so any nested online mode counts as online for
      // validation.
      _onlineModes = stateMachineNavigator.GetChildrenSet(MainWorkflow.ONLINE, true);
    }

    public void Stop()
    {
    }

    public void Start()
    {
      _eventAggregator.Subscribe(this);
    }

    public void Handle(ISessionChangedMessage message)
    {
      // when the user session changes, we'll move to the mode that the user has permissions to stay in
      bool startedOnline = _stateMachine.IsInMode(MainWorkflow.ONLINE);

      ISessionUser user = AccessControlProvider.Manager.CurrentSessionAccessor.CurrentUser;
      Enum validModeBasedOnUsersPermissions = FindModeWhichWillBeEnteredByUser(user);

      // A null result means either the current mode is already valid or no fallback applies, so
      // the mode is left unchanged.
      if (validModeBasedOnUsersPermissions != null)
        _stateMachine.ChangeMode(validModeBasedOnUsersPermissions);

      bool endedOffline = _stateMachine.IsInMode(MainWorkflow.OFFLINE);

      // if current user is different than loaded user, and the loaded user had gone online, the new user has to go offline
      SetAllDevicesToOfflineIfNecessary(startedOnline, endedOffline);
    }

    /// <summary>
    /// Goes through the list of available modes, from the bottom up, to find ones that we have permission to be in. If
    /// we're in a valid mode already, we return null, meaning we don't need to go into a new mode.
    /// </summary>
    /// <param name="user"></param>
    /// <returns></returns>
    public Enum FindModeWhichWillBeEnteredByUser(ISessionUser user)
    {
      if (AreWeAlreadyInAValidMode(user))
        return null;

      // Modes are tried in workflow order, so the first permitted one wins: a user with both
      // RUN_MODE and SETUP_MODE lands in Offline.PLAY, and Online.PLAY is only chosen when no
      // offline mode is permitted.
      foreach (Enum mode in AllModesWithPermissionsInWorkflowOrder.Where(mode => IsModeAllowedByUser(user, mode)))
        return mode;

      // seems we'll have to take what we can get! this should be unreachable
      if (!_stateMachine.IsInMode(Online.MAINTENANCE))
        return Online.REHEARSAL;

      return null;
    }

    /// <summary>
    /// Checks if we're swapping to online mode. If we are, it does the gatekeeper checks to see if we can go online.
    /// </summary>
    /// <param name="user"></param>
    /// <returns></returns>
    public bool DoOnlineValidation(ISessionUser user)
    {
      // Already being online skips validation, since no transition into online is taking place.
      if (_stateMachine.IsInMode(MainWorkflow.ONLINE))
        return true;

      Enum newMode = FindModeWhichWillBeEnteredByUser(user);
      // The gatekeeper only runs when the chosen mode is an online one; offline targets need no
      // online checks.
      if (newMode != null && _onlineModes.Contains(newMode))
      {
        // if there's a file loading, we simply re-use the earlier validation, because the message view is closed by that point
        // and we don't want to repeat the whole validation
        if (_fileLoadNotifier.IsFileLoading)
          return AccessControlProvider.Manager.SerializedCanGoOnline;

        // if not in a file load, we need to do the validation
        return _onlineGatekeeper.DoGoOnlineChecks(true, false);
      }
      // Returning true here means no online validation was required, not that going online is
      // allowed.
      return true;
    }

    private bool AreWeAlreadyInAValidMode(ISessionUser user)
    {
      // Permissions must cover every active mode, and while online the gatekeeper checks must also
      // pass; a failing online check makes the current mode invalid even with full permissions.
      return IsModeAllowedByAccessControlPermissions(user) && (!_stateMachine.IsInMode(MainWorkflow.ONLINE) || _onlineGatekeeper.DoGoOnlineChecks(false, false));
    }

    /// <summary>
    /// Checks on base GUI permissions, to see we have permission to be in all of the current modes.
    /// </summary>
    /// <param name="user"></param>
    /// <returns></returns>
    private bool IsModeAllowedByAccessControlPermissions(ISessionUser user)
    {
      // Only modes that appear in the permission map are checked, so active modes without an entry
      // never block the user.
      IEnumerable<Enum> currentAndParentModesWithPermissions = MODE_TO_PERMISSION.Keys.Intersect(_stateMachine.ActiveModes);
      foreach (Enum mode in currentAndParentModesWithPermissions)
      {
        if (!user.CanUserDoGuiFunction(MODE_TO_PERMISSION[mode]))
          return false;
      }
      return true;
    }

    private void SetAllDevicesToOfflineIfNecessary(bool startedOnline, bool endedOffline)
    {
      if (startedOnline && endedOffline)
      {
        // Only devices implementing INodeOperations are switched; other venue devices are skipped.
        IEnumerable<INodeOperations> allChildren = _nodeAggregator.Root.AllVenueDevices.OfType<INodeOperations>();
        foreach (INodeOperations device in allChildren)
        {
          device.Online = false;
        }
      }
    }

    /// <summary>
    /// Checks the offline mode permissions, in the preferred workflow order, to see if the user is allowed in any of them.
    /// </summary>
    /// <param name="user"></param>
    /// <returns></returns>
    public bool IsAnyOfflineModeAllowedByUser(ISessionUser user)
    {
      return OfflineModesWithPermissionsInWorkflowOrder.Any(mode => IsModeAllowedByUser(user, mode));
    }

    /// <summary>
    /// Gets the first offline mode which the user has access to. If there's no such mode, it simply returns null.
    /// </summary>
    /// <param name="user"></param>
    /// <returns></returns>
    public Enum GetFirstOfflineModeAllowedByUser(ISessionUser user)
    {
      return OfflineModesWithPermissionsInWorkflowOrder.FirstOrDefault(mode => IsModeAllowedByUser(user, mode));
    }

    /// <summary>
    /// Checks if we have permission based on the mode.
    /// </summary>
    /// <param name="user"></param>
    /// <param name="mode"></param>
    /// <returns></returns>
    public bool IsModeAllowedByUser(ISessionUser user, Enum mode)
    {
      // Checked first so that a mode without a permission entry returns false instead of throwing
      // on the dictionary lookup.
      if (!MODE_TO_PERMISSION.ContainsKey(mode))
        return false; // modes without an entry don't have permissions

      GuiFunctionIndexes permissionNeeded = MODE_TO_PERMISSION[mode];
      return user.CanUserDoGuiFunction(permissionNeeded);
    }
  }
}
