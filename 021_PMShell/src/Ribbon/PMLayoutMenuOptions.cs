/*
 * Lists the entries of the ribbon's Align and Space menus, each carrying its menu text in a
 * Description attribute.
 */
using System.ComponentModel;

namespace PMShell.Ribbon.ViewModels
{
    /// <summary>
    /// The items of the ribbon's Align and Space menus.
    /// </summary>
    public enum PMLayoutMenuOptions
    {
        /// <summary>
        /// Six alignment entries come first, then four horizontal spacing entries and four vertical
        /// spacing entries. The underlying values run from zero in declaration order, so inserting
        /// a member shifts the number of every member after it.
        /// </summary>
        [Description("Align Lefts")] AlignLefts,
        [Description("Align Centers")] AlignHorizontalCenters,
        [Description("Align Rights")] AlignRights,
        [Description("Align Tops")] AlignTops,
        [Description("Align Middles")] AlignVerticalCenters,
        [Description("Align Bottoms")] AlignBottoms,
        [Description("Increase Horizontal Spacing")] IncreaseHorizontalSpacing,
        [Description("Decrease Horizontal Spacing")] DecreaseHorizontalSpacing,
        [Description("Make Horizontal Spacing Equal")] MakeHorizontalSpacingEqual,
        [Description("Remove Horizontal Spacing")] RemoveHorizontalSpacing,
        [Description("Increase Vertical Spacing")] IncreaseVerticalSpacing,
        [Description("Decrease Vertical Spacing")] DecreaseVerticalSpacing,
        [Description("Make Vertical Spacing Equal")] MakeVerticalSpacingEqual,
        [Description("Remove Vertical Spacing")] RemoveVerticalSpacing,
    }
}
