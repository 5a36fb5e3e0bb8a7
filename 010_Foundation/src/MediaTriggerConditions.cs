/*
 * Comparison conditions whose Description holds the operator symbol, e.g. NotEqualTo is "!=".
 */
using System.ComponentModel;

namespace Foundation
{
    public enum MediaTriggerConditions
    {
        [Description("=")]EqualTo,
        [Description(">")]GreaterThan,
        [Description("<")]LessThan,
        [Description("!=")]NotEqualTo
    }
}
