/*
 * No is 0 and the default value; Yes is 1.
 */
namespace Foundation.Interfaces
{
    public enum YesOrNo
    {
        No,
        Yes,
    }
}
