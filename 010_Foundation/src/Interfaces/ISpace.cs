/*
 * Declares eight spacing commands, four horizontal and four vertical: make equal, increase,
 * decrease and concatenate.
 */
namespace Foundation.Interfaces
{
    public interface ISpace
    {
        void MakeHorizontalSpacingEqualCommand();
        void IncreaseHorizontalSpacingCommand();
        void DecreaseHorizontalSpacingCommand();
        void ConcatenateHorizontalSpacingCommand();
        void MakeVerticalSpacingEqualCommand();
        void IncreaseVerticalSpacingCommand();
        void DecreaseVerticalSpacingCommand();
        void ConcatenateVerticalSpacingCommand();
    }
}
