namespace PMShell
{
    using AccessControl;
    using Foundation;
    using Foundation.Interfaces;
    using Utilities;

    /// <summary>
    /// A device panel may be shown when the access control session allows device panel access.
    /// </summary>
    public class PanelAccessHelper : IPanelAccessHelper
    {
        public bool IsPanelAllowedToDisplayByAccessControl(FormId formId)
        {
            return CheckPoint.IsAllowedGuiFunction(GuiFunctionIndexes.Funct_2011_DevicePanelAccessAndEdit);
        }
    }
}
