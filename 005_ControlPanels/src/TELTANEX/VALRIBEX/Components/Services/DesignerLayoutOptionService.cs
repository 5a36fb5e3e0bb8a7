using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms.Design;

namespace TELTANEX.VALRIBEX.Components.Services
{
    /// <summary>
    /// The grid and snap settings of the panel designer (grid size, grid shown, snap to grid,
    /// snap lines), taken from the user's custom panel preferences. It holds them itself: Mono's
    /// DesignerOptions keeps none.
    /// </summary>
    public class LayoutDesignerOptions : DesignerOptions
    {
        public override Size GridSize { get; set; }

        public override bool ShowGrid { get; set; }

        public override bool SnapToGrid { get; set; }

        public override bool UseSnapLines { get; set; }
    }

    /// <summary>
    /// Hands the panel designer's layout options to the design surface, under the option page
    /// ("WindowsFormsDesigner", "General") where the Windows Forms designers look them up.
    /// </summary>
    public class DesignerLayoutOptionService : DesignerOptionService
    {
        private readonly LayoutDesignerOptions _options;

        public DesignerLayoutOptionService(LayoutDesignerOptions options)
        {
            _options = options;
        }

        protected override void PopulateOptionCollection(DesignerOptionCollection options)
        {
            if (options.Parent == null)
            {
                DesignerOptionCollection designer = CreateOptionCollection(options, "WindowsFormsDesigner", null);
                CreateOptionCollection(designer, "General", _options);
            }
        }
    }
}
