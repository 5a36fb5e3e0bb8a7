using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Foundation.Interfaces;

namespace ModeManager
{
    /// <summary>
    /// How a mode binding sets its property: OR sets a bool that is true while any of the modes is
    /// active; VISIBILITY shows the element while any of the modes is active and hides it otherwise.
    /// </summary>
    public enum BindingType
    {
        OR,
        VISIBILITY
    }

    /// <summary>
    /// Keeps a UI property in step with the state machine's active modes. Each binding is applied
    /// at once and again whenever the active modes change; binding a target property again
    /// replaces its earlier binding.
    /// </summary>
    public class ModeBindingProvider
    {
        private readonly IStateMachine _stateMachine;
        private readonly List<ModeBinding> _bindings = new List<ModeBinding>();

        public ModeBindingProvider(IStateMachine stateMachine)
        {
            _stateMachine = stateMachine;
            _stateMachine.ActiveModes.CollectionChanged += OnActiveModesChanged;
        }

        /// <param name="invert">the property follows the opposite of the modes</param>
        /// <param name="includeSubmodes">a submode of one of the modes counts as that mode</param>
        /// <param name="keepSpaceWhenHidden">a hidden element keeps its place (Hidden rather than Collapsed)</param>
        public void SetBinding(DependencyObject target, DependencyProperty property, BindingType type, Enum[] modes,
            bool invert, bool includeSubmodes, bool keepSpaceWhenHidden)
        {
            var binding = new ModeBinding
            {
                Target = target,
                Property = property,
                Type = type,
                Modes = modes,
                Invert = invert,
                IncludeSubmodes = includeSubmodes,
                KeepSpaceWhenHidden = keepSpaceWhenHidden
            };

            lock (_bindings)
            {
                _bindings.RemoveAll(b => b.Target == target && b.Property == property);
                _bindings.Add(binding);
            }

            Apply(binding);
        }

        private void OnActiveModesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ModeBinding[] bindings;
            lock (_bindings)
            {
                bindings = _bindings.ToArray();
            }

            foreach (ModeBinding binding in bindings)
                Apply(binding);
        }

        private bool IsActive(ModeBinding binding)
        {
            return binding.Modes.Any(mode => _stateMachine.IsInMode(mode) ||
                (binding.IncludeSubmodes && _stateMachine.ActiveModes.ToArray().Any(active => _stateMachine.IsModeASubmode(active, mode))));
        }

        private void Apply(ModeBinding binding)
        {
            bool active = IsActive(binding) != binding.Invert;

            object value;
            if (binding.Type == BindingType.VISIBILITY)
                value = active ? Visibility.Visible : (binding.KeepSpaceWhenHidden ? Visibility.Hidden : Visibility.Collapsed);
            else
                value = active;

            if (binding.Target.CheckAccess())
                binding.Target.SetValue(binding.Property, value);
            else
                binding.Target.Dispatcher.BeginInvoke(new Action(() => binding.Target.SetValue(binding.Property, value)));
        }

        private class ModeBinding
        {
            public DependencyObject Target;
            public DependencyProperty Property;
            public BindingType Type;
            public Enum[] Modes;
            public bool Invert;
            public bool IncludeSubmodes;
            public bool KeepSpaceWhenHidden;
        }
    }
}
