using System.ComponentModel;
using Foundation;
using Foundation.Attributes;

namespace ControlPanels
{
    /// <summary>
    /// Defines all options available for the layout category
    /// of the edit menu.
    /// </summary>
    public enum LayoutMenuOptions
    {
        /// <summary>
        /// Align to grid.
        /// </summary>
        [Description("Align To Grid")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Align To Grid.png")]
        AlignToGrid = 0,

        /// <summary>
        /// Align lefts.
        /// </summary>
        [Description("Align Lefts")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Align Lefts.png")]
        AlignLefts = 1,

        /// <summary>
        /// Align horizontal centers.
        /// </summary>
        [Description("Align Horizontal Centers")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Align Horizontal Centers.png")]
        AlignHorizontalCenters = 2,

        /// <summary>
        /// Align rights.
        /// </summary>
        [Description("Align Rights")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Align Rights.png")]
        AlignRights = 3,

        /// <summary>
        /// Align tops.
        /// </summary>
        [Description("Align Tops")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Align Tops.png")]
        AlignTops = 4,

        /// <summary>
        /// Align vertical centers.
        /// </summary>
        [Description("Align Vertical Centers")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Align Vertical Centers.png")]
        AlignVerticalCenters = 5,

        /// <summary>
        /// Align bottoms.
        /// </summary>
        [Description("Align Bottoms")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Align Bottoms.png")]
        AlignBottoms = 6,

        /// <summary>
        /// Center horizontally.
        /// </summary>
        [Description("Center Horizontally")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Center Horizontally.png")]
        CenterHorizontally = 7,

        /// <summary>
        /// Center vertically.
        /// </summary>
        [Description("Center Vertically")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Center Vertically.png")]
        CenterVertically = 8,

        /// <summary>
        /// Size to grid.
        /// </summary>
        [Description("Size To Grid")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Size To Grid.png")]
        SizeToGrid = 9,

        /// <summary>
        /// Make same width.
        /// </summary>
        [Description("Make Same Width")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Make Same Width.png")]
        MakeSameWidth = 10,

        /// <summary>
        /// Make same height.
        /// </summary>
        [Description("Make Same Height")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Make Same Height.png")]
        MakeSameHeight = 11,

        /// <summary>
        /// Make same size.
        /// </summary>
        [Description("Make Same Size")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Make Same Size.png")]
        MakeSameSize = 12,

        /// <summary>
        /// Make horizontal spacing equal.
        /// </summary>
        [Description("Make Horizontal Spacing Equal")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Make Horizontal Spacing Equal.png")]
        MakeHorizontalSpacingEqual = 13,

        /// <summary>
        /// Increase horizontal spacing.
        /// </summary>
        [Description("Increase Horizontal Spacing")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Increase Horizontal Spacing.png")]
        IncreaseHorizontalSpacing = 14,

        /// <summary>
        /// Decrease horizontal spacing.
        /// </summary>
        [Description("Decrease Horizontal Spacing")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Decrease Horizontal Spacing.png")]
        DecreaseHorizontalSpacing = 15,

        /// <summary>
        /// Remove horizontal spacing.
        /// </summary>
        [Description("Remove Horizontal Spacing")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Remove Horizontal Spacing.png")]
        RemoveHorizontalSpacing = 16,

        /// <summary>
        /// Make vertical spacing.
        /// </summary>
        [Description("Make Vertical Spacing Equal")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Make Vertical Spacing Equal.png")]
        MakeVerticalSpacingEqual = 17,

        /// <summary>
        /// Increase vertical spacing.
        /// </summary>
        [Description("Increase Vertical Spacing")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Increase Vertical Spacing.png")]
        IncreaseVerticalSpacing = 18,

        /// <summary>
        /// Decrease vertical spacing.
        /// </summary>
        [Description("Decrease Vertical Spacing")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Decrease Vertical Spacing.png")]
        DecreaseVerticalSpacing = 19,

        /// <summary>
        /// Remove vertical spacing.
        /// </summary>
        [Description("Remove Vertical Spacing")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Remove Vertical Spacing.png")]
        RemoveVerticalSpacing = 20,

        /// <summary>
        /// Send to back.
        /// </summary>
        [Description("Send To Back")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Send To Back.png")]
        SendToBack = 21,

        /// <summary>
        /// Bring to front.
        /// </summary>
        [Description("Bring To Front")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Bring To Front.png")]
        BringToFront = 22
    }
}
