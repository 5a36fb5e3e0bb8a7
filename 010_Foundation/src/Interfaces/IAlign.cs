/*
 * Commands for aligning to the grid, aligning left, right, top, bottom or to horizontal and
 * vertical centers, and centering horizontally or vertically.
 */
namespace Foundation.Interfaces
{
    public interface IAlign
    {
        void AlignToGridCommand();
        void AlignLeftCommand();
        void AlignHorizontalCenterCommand();
        void AlignRightCommand();
        void AlignTopCommand();
        void AlignVerticalCenterCommand();
        void AlignBottomCommand();
        void CenterHorizontallyCommand();
        void CenterVerticallyCommand();
    }
}
