/*
 * Static helpers for Infragistics dock panes. Some look inside a pane's content to find a Windows
 * Forms form hosted in a WindowsFormsHost. A ControlPanelForm is not returned itself; its
 * CustomForm is returned in its place. Other helpers walk the WPF logical Parent chain to find the
 * enclosing Window, PaneToolWindow or TabGroupPane. Every helper returns null when nothing
 * matches.
 */
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Infragistics.Windows.DockManager;
using TELTANEX.VALRIBEX.Components;
using TELTANEX.VALRIBEX.Controls;

namespace PMComponents
{
    public sealed class ContentPaneFormHelper
    {
        public static TeltaNexFormBase GetTeltaNexFormSplitPanes(SplitPane splitPane, bool skipDesignerPanes)
        {
            // Only the first ContentPane is inspected. Its result is returned even when it is
            // null, so later panes are never searched.
            for (int i = 0; i < splitPane.Panes.Count; i++)
            {
                var pane = splitPane.Panes[i] as ContentPane;
                if (pane != null)
                {
                    return GetTeltaNexFormBasePanes(pane, skipDesignerPanes);
                }
            }

            return null;
        }

        public static Form GetFormFromPane(object viewToAdd)
        {
            // Anything that is not a Windows Forms Form, including a plain Control or null, yields
            // null.
            var control = viewToAdd as Control;
            if (control != null)
            {
                var form = control as Form;
                if (form != null)
                {
                    return form;
                }
            }

            return null;
        }

        public static TeltaNexFormBase GetTeltaNexFormBasePanes(ContentPane inputPane)
        {
            return GetTeltaNexFormBasePanes(inputPane, false);
        }

        public static TeltaNexFormBase GetTeltaNexFormBasePanes(ContentPane inputPane, bool skipDesignerForms)
        {
            // Panes with WPF content hold no hosted form, so they return null here.
            var whForm = inputPane.Content as WindowsFormsHost;
            if (whForm == null)
            {
                return null;
            }

            // A ControlPanelForm is checked first. For it, the result is its CustomForm, or null
            // when skipDesignerForms is set or it has no custom form. For example,
            // skipDesignerForms = true always gives null for a ControlPanelForm.
            var controlPanelForm = whForm.Child as ControlPanelForm;
            var teltanexFormBase     = whForm.Child as TeltaNexFormBase;
            if (controlPanelForm != null)
            {
                if (skipDesignerForms)
                {
                    return null;
                }

                teltanexFormBase = controlPanelForm.CustomForm;
                if (teltanexFormBase != null)
                {
                    return teltanexFormBase;
                }
            }
            else if (teltanexFormBase != null)
            {
                return teltanexFormBase;
            }

            return null;
        }

        public static WindowsFormsHost GetDockablePanes(object inputPaneContent, int formID)
        {
            // Null is returned for any content that is not a WindowsFormsHost.
            return inputPaneContent as WindowsFormsHost;
        }

        public static object GetDockableControls(object inputPaneContent, int formID)
        {
            // WPF controls are returned as they are. WindowsFormsHost derives from HwndHost, not
            // Control, so it falls through to the next check, which returns its Windows Forms
            // child.
            var control = inputPaneContent as System.Windows.Controls.Control;
            if (control != null)
            {
                return control;
            }

            if (inputPaneContent is WindowsFormsHost)
            {
                return (inputPaneContent as WindowsFormsHost).Child;
            }

            return null;
        }

        public static ControlPanelForm GetControlPanelFormFromPane(ContentPane inputPane)
        {
            // A null pane and a pane that does not host a ControlPanelForm both give null.
            if (inputPane == null)
            {
                return null;
            }

            var whForm = inputPane.Content as WindowsFormsHost;
            if (whForm == null)
            {
                return null;
            }

            var controlPanelForm = whForm.Child as ControlPanelForm;

            return controlPanelForm;
        }


        /// <summary>
        /// gets the parent window of the input element
        /// note-  this will not work on rendered controls
        /// </summary>
        public static System.Windows.Window GetParentWindow(SplitPane splitPane)
        {
            if (splitPane == null)
            {
                return null;
            }

            // The search starts at the split pane's parent and follows the logical Parent chain.
            // It stops with null at the first parent that is not a FrameworkElement.
            var parent = splitPane.Parent as System.Windows.FrameworkElement;
            while (parent != null)
            {
                var window = parent as System.Windows.Window;
                if (window != null)
                {
                    return window;
                }

                parent = parent.Parent as System.Windows.FrameworkElement;
            }

            return null;
        }

        public static PaneToolWindow GetParentWindow(System.Windows.FrameworkElement element)
        {
            // The search starts with the element itself, so a PaneToolWindow passed in is returned
            // directly. A null element gives null.
            var currentLevel = element;
            while (currentLevel != null)
            {
                var window = currentLevel as PaneToolWindow;
                if (window != null)
                {
                    return window;
                }

                currentLevel = currentLevel.Parent as System.Windows.FrameworkElement;
            }

            return null;
        }

        public static TabGroupPane GetParentTab(System.Windows.FrameworkElement element)
        {
            // This finds the nearest TabGroupPane, starting with the element itself and walking
            // the logical parents.
            var currentLevel = element;
            while (currentLevel != null)
            {
                var tabGroupPane = currentLevel as TabGroupPane;
                if (tabGroupPane != null)
                {
                    return tabGroupPane;
                }

                currentLevel = currentLevel.Parent as System.Windows.FrameworkElement;
            }

            return null;
        }
    }
}
