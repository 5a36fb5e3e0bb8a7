/*
 * Form kinds numbered from 0 in declared order; StdForm is the default.
 */
namespace Foundation
{
    public enum FormTypes
    {
        StdForm,
        Custom,
        FormSSV,
        Control,
        SIMPLE,
        NORMAL,
        Dockable,
        DEVICE_PANEL,
        BASIC_DEVICE_PANEL,
    }
}
