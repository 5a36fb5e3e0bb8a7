/*
 * Defines an attribute allowed only on fields, which tags a field with a control-port type and an
 * optional name/value pair. It also defines a small holder that pairs a unit string with a label.
 */
using System;


namespace Foundation
{
    [AttributeUsage(AttributeTargets.Field)]
    public class LondonControlPortAttribute : Attribute
    {
        public string CPType { get; private set; }
        public string SecondAttributeName { get; private set; }
        public string SecondAttributeValue { get; private set; }

        public LondonControlPortAttribute(string cpType)
        {
            CPType = cpType;
        }
        /// <summary>
        /// Chains to the one-argument constructor so CPType is set first; with that constructor
        /// alone, both second-attribute properties stay null.
        /// </summary>
        public LondonControlPortAttribute(string cpType, string secondAttributeName, string secondAttributeValue)
            : this(cpType)
        {
            this.SecondAttributeName = secondAttributeName;
            this.SecondAttributeValue = secondAttributeValue;
        }
    }

    public class StringData
    {
        public string UnitString, Label;

        public StringData(string unitString, string label)
        {
            UnitString = unitString;
            Label = label;
        }
    }

}
