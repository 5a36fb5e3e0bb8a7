namespace TELTANEX.VALRIBEX.Controls.SystemControlFunctions
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;
    using Foundation;
    using Foundation.Interfaces;
    using global::Utilities;

    /// <summary>What a system function does when its control is pressed.</summary>
    public enum SystemFunctionType
    {
        None,
        LaunchCustomPanel,
        LaunchMasterPanel,
        ExecuteCustomScene,
        PanelAlarm,
        FootswitchAlarm
    }

    /// <summary>Raised when the thing a system function acts on comes or goes.</summary>
    public delegate void ConnectionChangedDelegate(bool connected);

    /// <summary>A control that runs system functions.</summary>
    public interface ISystemFunctionSupport
    {
        List<SystemFunction> SystemFunctions { get; set; }
    }

    /// <summary>
    /// A function a panel control runs besides setting parameters (open a panel, ...). The base
    /// class reads any function back from a panel file (FromXml) as the class of its type.
    /// </summary>
    public class SystemFunction : IDisposable
    {
        private bool _isConnected;
        private bool _isAllowed = true;

        public SystemFunction()
        {
            IsOnFunction = true;
        }

        protected SystemFunction(SystemFunctionType type) : this()
        {
            Type = type;
        }

        public event ConnectionChangedDelegate ConnectionChanged;

        public SystemFunctionType Type { get; protected set; }

        /// <summary>Run when the control turns on (false: when it turns off).</summary>
        public bool IsOnFunction { get; set; }

        /// <summary>The panel the function names, as saved before the panel has an id.</summary>
        public string PanelName { get; set; }

        public FormId PanelId { get; set; }

        public virtual bool HasDeviceAddress
        {
            get { return false; }
        }

        public virtual ushort DeviceAddress { get; set; }

        /// <summary>A function tied to no device never keeps a loose readdress from happening.</summary>
        public virtual bool HasLooseDeviceAddress
        {
            get { return !HasDeviceAddress; }
        }

        /// <summary>Whether what the function acts on exists.</summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            protected set
            {
                if (_isConnected == value)
                    return;
                _isConnected = value;
                var handler = ConnectionChanged;
                if (handler != null)
                    handler(value);
            }
        }

        /// <summary>Notes whether the signed-in user may open control panels; Execute does nothing if not.</summary>
        public void CheckAccessControl(Control control)
        {
            var manager = AccessControlProvider.Manager;
            ISession session = manager == null ? null : manager.CurrentSessionAccessor;
            _isAllowed = session == null || session.IsAllowedGuiFunction(GuiFunctionIndexes.TurnOnControlPanel);
        }

        public void Execute()
        {
            if (_isAllowed && IsConnected)
                Run();
        }

        protected virtual void Run()
        {
        }

        /// <summary>Writes the function as a Function element inside the caller's element.</summary>
        public void ToXml(XmlTextWriter w)
        {
            w.WriteStartElement("Function");
            w.WriteAttributeString("Type", Type.ToString());
            w.WriteAttributeString("OnFunction", IsOnFunction.ToString(CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(PanelName))
                w.WriteAttributeString("PanelName", PanelName);
            if (PanelId != null)
                w.WriteAttributeString("PanelId", PanelId.ToString());
            if (HasDeviceAddress)
                w.WriteAttributeString("DeviceAddress", DeviceAddress.ToString(CultureInfo.InvariantCulture));
            w.WriteEndElement();
        }

        /// <summary>
        /// Reads a Function element written by ToXml, as the class of its type; null when the
        /// reader is on none or the type is unknown.
        /// </summary>
        public SystemFunction FromXml(XmlTextReader r, Control control)
        {
            if (r.MoveToContent() != XmlNodeType.Element || r.Name != "Function")
                return null;
            SystemFunctionType type;
            if (!Enum.TryParse(r.GetAttribute("Type"), out type))
                return null;
            string panelName = r.GetAttribute("PanelName");
            string panelId = r.GetAttribute("PanelId");
            FormId formId = FormId.IsValid(panelId) ? FormId.FromString(panelId) : null;
            SystemFunction function;
            switch (type)
            {
                case SystemFunctionType.LaunchCustomPanel:
                    function = new LaunchCustomPanelFunction(formId, panelName);
                    break;
                case SystemFunctionType.LaunchMasterPanel:
                    function = new LaunchMasterPanelFunction(panelName);
                    break;
                default:
                    function = new SystemFunction(type) { PanelName = panelName, PanelId = formId };
                    break;
            }
            bool on;
            function.IsOnFunction = !bool.TryParse(r.GetAttribute("OnFunction"), out on) || on;
            ushort address;
            if (function.HasDeviceAddress && ushort.TryParse(r.GetAttribute("DeviceAddress"), NumberStyles.Integer, CultureInfo.InvariantCulture, out address))
                function.DeviceAddress = address;
            return function;
        }

        /// <summary>
        /// The number a text such as "12 : Amp : Class" or "3 - Preset" begins with; 0 when it
        /// begins with none that fits a ushort.
        /// </summary>
        public static ushort ParseUShortFromString(string text)
        {
            if (text == null)
                return 0;
            string digits = new string(text.TrimStart().TakeWhile(char.IsDigit).ToArray());
            ushort value;
            return ushort.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out value) ? value : (ushort)0;
        }

        public virtual void Dispose()
        {
            ConnectionChanged = null;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(PanelName) ? Type.ToString() : Type + ": " + PanelName;
        }
    }

    /// <summary>A function on a custom panel, connected while the panel exists.</summary>
    public class PanelSystemFunction : SystemFunction
    {
        protected PanelSystemFunction(SystemFunctionType type, FormId panelId, string panelName) : base(type)
        {
            PanelId = panelId;
            PanelName = panelName;
            ICustomPanelNotification notification = TeltaNexApplication.CustomPanelNotification;
            if (notification != null)
            {
                notification.PanelAdded += OnPanelChanged;
                notification.PanelRemoved += OnPanelChanged;
            }
            IsConnected = !string.IsNullOrEmpty(SystemFunctionMediator.GetCustomPanelName(PanelId));
        }

        private void OnPanelChanged(FormId formId)
        {
            IsConnected = !string.IsNullOrEmpty(SystemFunctionMediator.GetCustomPanelName(PanelId));
        }

        public override void Dispose()
        {
            ICustomPanelNotification notification = TeltaNexApplication.CustomPanelNotification;
            if (notification != null)
            {
                notification.PanelAdded -= OnPanelChanged;
                notification.PanelRemoved -= OnPanelChanged;
            }
            base.Dispose();
        }
    }

    /// <summary>A function on a master panel, connected while a master panel of its name exists.</summary>
    public class MasterPanelSystemFunction : SystemFunction
    {
        protected MasterPanelSystemFunction(SystemFunctionType type, string panelName) : base(type)
        {
            PanelName = panelName;
            IMasterPanelNotification notification = TeltaNexApplication.MasterPanelNotification;
            if (notification != null)
            {
                notification.PanelAdded += OnPanelChanged;
                notification.PanelRemoved += OnPanelChanged;
                notification.PanelRenamed += OnPanelRenamed;
            }
            OnPanelChanged(panelName);
        }

        private void OnPanelChanged(string panelName)
        {
            IsConnected = SystemFunctionMediator.GetMasterPanelNames().Contains(PanelName);
        }

        /// <summary>A renamed panel keeps its functions.</summary>
        private void OnPanelRenamed(string oldName, string newName)
        {
            if (PanelName == oldName)
                PanelName = newName;
            OnPanelChanged(newName);
        }

        public override void Dispose()
        {
            IMasterPanelNotification notification = TeltaNexApplication.MasterPanelNotification;
            if (notification != null)
            {
                notification.PanelAdded -= OnPanelChanged;
                notification.PanelRemoved -= OnPanelChanged;
                notification.PanelRenamed -= OnPanelRenamed;
            }
            base.Dispose();
        }
    }

    /// <summary>Opens a custom panel.</summary>
    public class LaunchCustomPanelFunction : PanelSystemFunction
    {
        public LaunchCustomPanelFunction(FormId panelId, string panelName)
            : base(SystemFunctionType.LaunchCustomPanel, panelId, panelName)
        {
        }

        protected override void Run()
        {
            SystemFunctionMediator.DisplayPanel(PanelId);
        }
    }

    /// <summary>Opens a master panel.</summary>
    public class LaunchMasterPanelFunction : MasterPanelSystemFunction
    {
        public LaunchMasterPanelFunction(string panelName)
            : base(SystemFunctionType.LaunchMasterPanel, panelName)
        {
        }

        protected override void Run()
        {
            SystemFunctionMediator.DisplayPanel(SystemFunctionMediator.GetMasterPanelFormId(PanelName));
        }
    }

    /// <summary>Reaches the panel lists and the panel display for the system functions.</summary>
    public static class SystemFunctionMediator
    {
        public static string GetCustomPanelName(FormId formId)
        {
            var panels = ServiceLocator.Instance.GetService<ICustomPanelNamesAndIDs>();
            return formId == null || panels == null ? null : panels.GetCustomPanelName(formId);
        }

        public static FormId GetCustomPanelFormId(string panelName)
        {
            var panels = ServiceLocator.Instance.GetService<ICustomPanelNamesAndIDs>();
            return panels == null ? null : panels.GetCustomPanelFormId(panelName);
        }

        public static string[] GetMasterPanelNames()
        {
            var panels = ServiceLocator.Instance.GetService<IMasterPanelNamesAndIDs>();
            return panels == null ? new string[0] : panels.GetMasterPanelNames().ToArray();
        }

        public static FormId GetMasterPanelFormId(string panelName)
        {
            var panels = ServiceLocator.Instance.GetService<IMasterPanelNamesAndIDs>();
            return panels == null ? null : panels.GetMasterPanelFormId(panelName);
        }

        public static void DisplayPanel(FormId formId)
        {
            if (formId != null && TeltaNexApplication.IDisplayPanel != null)
                TeltaNexApplication.IDisplayPanel.DisplayPanel(formId);
        }
    }

    /// <summary>Shows a control's system functions in the property grid as a count.</summary>
    public class SystemFunctionConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var functions = value as List<SystemFunction>;
            if (destinationType == typeof(string))
            {
                int count = functions == null ? 0 : functions.Count;
                return count == 0 ? "(none)" : count + " system function(s)";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
