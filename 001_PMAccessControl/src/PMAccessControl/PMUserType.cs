/*
 * Lists user roles with display labels; FohEngineer and Administrator are aliases sharing values 1
 * and 0 with FoHEngineer and SystemEngineer.
 */
using System.ComponentModel;
namespace PMAccessControl
{
    public enum PMUserType
    {
        [Description("Venue (System Engineer)")]
        SystemEngineer,
        [Description("Front Of House Engineer")]
        FoHEngineer,
        [Description("Guest #1")]
        Guest1,
        [Description("Guest #2")]
        Guest2,
        [Description("None")]
        None,
        [Description("Front Of House Engineer")]
        FohEngineer = FoHEngineer,
        [Description("Venue (System Engineer)")]
        Administrator = SystemEngineer
    }
}
