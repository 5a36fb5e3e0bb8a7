namespace TELTANEX.VALRIBEX.Controls
{
    using System;

    /// <summary>The name a control class shows in the panel designer's toolbox.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ToolboxNameAttribute : Attribute
    {
        private readonly string _name;

        public ToolboxNameAttribute(string name)
        {
            _name = name;
        }

        public string GetName()
        {
            return _name;
        }
    }

    /// <summary>The place of a control class in the panel designer's toolbox.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ToolboxOrderAttribute : Attribute
    {
        public ToolboxOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }

    /// <summary>Marks a class as a control-panel widget.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TeltaNexControlAttribute : Attribute
    {
    }

    /// <summary>Marks a control-panel widget that is a graph.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TeltaNexGraphAttribute : Attribute
    {
    }

    /// <summary>Marks a control-panel widget that holds other widgets.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TeltaNexContainerAttribute : Attribute
    {
    }

    /// <summary>Marks a widget that is not shown at run time.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TeltaNexInvisibleControlAttribute : Attribute
    {
    }

    /// <summary>The property grid is refreshed when this property changes.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TeltaNexRefreshPropertyGridOnChangedAttribute : Attribute
    {
    }

    /// <summary>A property kept only to read older panel files; it names the property that replaced it.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TeltaNexObsoleteAttribute : Attribute
    {
        public TeltaNexObsoleteAttribute()
        {
        }

        public TeltaNexObsoleteAttribute(string replacement)
        {
            Replacement = replacement;
        }

        public string Replacement { get; }
    }

    /// <summary>The default value of a property, as the text the property grid shows.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TeltaNexDefaultValueStringAttribute : Attribute
    {
        public TeltaNexDefaultValueStringAttribute()
        {
        }

        public TeltaNexDefaultValueStringAttribute(string value)
        {
            Value = value;
        }

        /// <summary>allowsNone: the property may also be left without a value.</summary>
        public TeltaNexDefaultValueStringAttribute(string value, bool allowsNone)
        {
            Value = value;
            AllowsNone = allowsNone;
        }

        public string Value { get; }
        public bool AllowsNone { get; }
    }

    /// <summary>Whether "paste visual properties" copies this property to another control.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TeltaNexCopyPastePropertyAttribute : Attribute
    {
        public TeltaNexCopyPastePropertyAttribute(bool copy)
        {
            Copy = copy;
        }

        public TeltaNexCopyPastePropertyAttribute(bool copy, bool sameTypeOnly)
        {
            Copy = copy;
            SameTypeOnly = sameTypeOnly;
        }

        /// <summary>Copied only between controls whose property has this type.</summary>
        public TeltaNexCopyPastePropertyAttribute(Type type)
        {
            Copy = true;
            Type = type;
        }

        public bool Copy { get; }

        public bool SameTypeOnly { get; }

        public Type Type { get; }
    }

    /// <summary>The kind of value a property takes, as an example for whoever sets it from outside.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExampleValueAttribute : Attribute
    {
        public ExampleValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
