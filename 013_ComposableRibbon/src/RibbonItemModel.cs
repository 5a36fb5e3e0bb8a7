/*
 * Wraps a view model member and its RibbonCompositionAttribute. Most properties are read straight
 * from the attribute or the member each time they are accessed. Sub-items are wrapped into action
 * routers once, in the constructor. DataContext can be set afterwards and is left out of equality,
 * so one equal item can serve any view model of the same type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Foundation;
using Foundation.Interfaces;
using Infragistics.Windows.Ribbon;

namespace ComposableRibbon
{
    /// <summary>
    /// One ribbon tool as a view model member's RibbonCompositionAttribute describes it. Two items
    /// are equal when they come from the same member of the same declaring type with the same
    /// content, so view models of one type share their tools.
    /// </summary>
    public class RibbonItemModel : IRibbonItemModel
    {
        /// <summary>
        /// The attribute is held rather than copied, so every property backed by the attribute
        /// reads it again on each access.
        /// </summary>
        private readonly RibbonCompositionAttribute _attribute;

        public RibbonItemModel(object viewModel, MemberInfo member, RibbonCompositionAttribute attribute, IActionRouterFactory actionRouterFactory)
        {
            Member = member;
            _attribute = attribute;
            DataContext = viewModel;
            // For a property member, the cast gives null, so the factory receives a null method.
            // The sub-items are bound to the view model passed in here, not to a DataContext set
            // later.
            SubItems = actionRouterFactory.WrapSubItemsInActionRouter(attribute.SubItems, viewModel, member as MethodInfo);
        }

        public MemberInfo Member { get; private set; }

        /// <summary>
        /// Because it is settable and excluded from Equals and GetHashCode, reassigning it never
        /// changes the item's identity.
        /// </summary>
        public object DataContext { get; set; }

        public string Content { get { return _attribute.Content; } }
        public RibbonGroups Group { get { return _attribute.Group; } }
        public MemberTypes MemberType { get { return Member.MemberType; } }
        public string Name { get { return Member.Name; } }
        public int Order { get { return _attribute.Order; } }
        public bool IsInApplicationMenu { get { return _attribute.IsInApplicationMenu; } }
        public DependencyProperty PropertyToBind { get { return _attribute.PropertyToBind; } }
        public List<Enum> ModesToBindTo { get { return _attribute.ModesToBindTo; } }
        public DependencyProperty SecondaryPropertyToBind { get { return _attribute.SecondaryPropertyToBind; } }
        public List<Enum> SecondaryModesToBindTo { get { return _attribute.SecondaryModesToBindTo; } }
        public DependencyProperty TertiaryPropertyToBind { get { return _attribute.TertiaryPropertyToBind; } }
        public List<Enum> TertiaryModesToBindTo { get { return _attribute.TertiaryModesToBindTo; } }
        public RibbonToolSizingMode Size { get { return _attribute.Size; } }
        public ISubItemActionRouter[] SubItems { get; private set; }
        /// <summary>
        /// A null Tabs value on the attribute becomes an empty array, so callers can enumerate the
        /// result without checking for null.
        /// </summary>
        public RibbonTabs[] Tabs { get { return _attribute.Tabs ?? new RibbonTabs[0]; } }
        public ToolType ToolType { get { return _attribute.ToolType; } }
        public string ImagePath { get { return _attribute.ImagePath; } }
        public Type DeclaringType { get { return Member.DeclaringType; } }

        public Type PropertyType
        {
            get
            {
                var property = Member as PropertyInfo;
                // For a method member this is null.
                return property != null ? property.PropertyType : null;
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as RibbonItemModel;
            // MemberType is compared here but not hashed. That keeps the hash consistent, because
            // equal items still give the same hash inputs.
            return other != null && other.DeclaringType == DeclaringType && other.MemberType == MemberType &&
                   other.Name == Name && other.Content == Content;
        }

        public override int GetHashCode()
        {
            // A null Content is hashed as an empty string, so an item with no content gets the
            // same hash as one with empty content. A null DeclaringType contributes 0.
            return (DeclaringType == null ? 0 : DeclaringType.GetHashCode()) ^ Name.GetHashCode() ^ (Content ?? string.Empty).GetHashCode();
        }
    }
}
