using System.Collections.Generic;
using System.Windows.Media;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// The rack being built or edited: the name it is saved under, its device slots in rack order
    /// and its image. A rack template is made from it.
    /// </summary>
    public interface IRackBuilder
    {
        string TemplateName { get; }
        IList<IRackBuilderSlot> RackSlots { get; }
        ImageSource RackImage { get; }
    }
}
