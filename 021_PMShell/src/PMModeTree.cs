namespace PMShell
{
    using Foundation;
    using Foundation.Interfaces;

    /// <summary>
    /// The mode trees that the bootstrapper gives the state machine, apart from the WPF
    /// bootstrapper so that the trees load without WPF.
    /// </summary>
    public static class PMModeTree
    {
        public static void Create(IStateMachine stateMachine)
        {
            // Order of root changes is important.  Root's need to be unique or they will be considered overriding the same mode

            // For setting the sub root
            stateMachine.StartNewTree((PMRootWorkflow)PMMainWorkflow.RootMode, false);
            stateMachine.AppendToTree(PMMainWorkflow.RootMode, (PMRootWorkflow)PMMainWorkflow.RootMode);
            stateMachine.AppendToTree(PMPreShowWorkflow.RootMode, PMMainWorkflow.RootMode);
            stateMachine.AppendToTree(PMOfflineDesign.RootMode, PMPreShowWorkflow.RootMode);
            // Online control hangs off the OnlineControl node of pre-show, not off its root.
            stateMachine.AppendToTree(PMOnlineControl.RootMode, PMPreShowWorkflow.OnlineControl);
            // Run show hangs off the OperateShow node of the main workflow.
            stateMachine.AppendToTree(PMRunShow.RootMode, PMMainWorkflow.OperateShow);

            // For setting the default mode
            stateMachine.StartNewTree((PMRootModeFunctions)PMModeFunctions.Export, false);
            stateMachine.AppendToTree(PMModeFunctions.Export, (PMRootModeFunctions)PMModeFunctions.Export);
            // For setting the default mode
            stateMachine.StartNewTree((PMRootBandpassMode)PMDeviceMode.LPF, false);
            stateMachine.AppendToTree(PMDeviceMode.LPF, (PMRootBandpassMode)PMDeviceMode.LPF);
            // For setting the default mode
            stateMachine.StartNewTree(default(PMRootShowSoloMode), false);
            stateMachine.AppendToTree(PMShowSoloMode.Isolated, default(PMRootShowSoloMode));
            // For setting the default mode
            stateMachine.StartNewTree((PMRootSoloMode)PMSoloMode.DynamicSolo, false);
            stateMachine.AppendToTree(PMSoloMode.DynamicSolo, (PMRootSoloMode)PMSoloMode.DynamicSolo);

            // For setting the default mode
            stateMachine.StartNewTree(default(PMRootMuteProtection), false);
            stateMachine.AppendToTree(PMMuteProtection.MuteAlerts, default(PMRootMuteProtection));

            // General
            stateMachine.StartNewTree(default(PMRootMeterType), false);
            stateMachine.AppendToTree(PMMeterType.Forensic, default(PMRootMeterType));
            stateMachine.StartNewTree(default(PMRootShowACType), false);
            stateMachine.AppendToTree(PMShowACType.VoltmeterAC, default(PMRootShowACType));
            stateMachine.StartNewTree((PMRootMeterKind)PMMeterKind.VRMS, false);
            stateMachine.AppendToTree(PMMeterKind.VRMS, (PMRootMeterKind)PMMeterKind.VRMS);

            stateMachine.StartNewTree((PMRootDelayType)PMDelayType.Time, false);
            stateMachine.AppendToTree(PMDelayType.Time, (PMRootDelayType)PMDelayType.Time);
            stateMachine.StartNewTree(default(PMRootRunShowMetersModeFunction), false);
            stateMachine.AppendToTree(PMRunShowMeterSubModeType.A_Meters, default(PMRootRunShowMetersModeFunction));

            // Computer Link
            stateMachine.StartNewTree((PMRootPrefMsrmt)PMPrefMsrmt.Interval, false);
            stateMachine.AppendToTree(PMPrefMsrmt.Interval, (PMRootPrefMsrmt)PMPrefMsrmt.Interval);
            // The measurement show joins the main workflow tree under Instrumentation, even though
            // it sits in the measurement block.
            stateMachine.AppendToTree(PMMeasurementShow.RootMode, PMMainWorkflow.Instrumentation);

            stateMachine.StartNewTree(default(PMRootMsrmtConnectionStatus), false);
            stateMachine.AppendToTree(PMMsrmtConnectionStatus.Closed, default(PMRootMsrmtConnectionStatus));
        }
    }
}
