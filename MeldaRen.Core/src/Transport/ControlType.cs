/*
 * Input control kinds; None is 0, the default for an unassigned field of this type.
 */
namespace MeldaRen.Core.Transport
{
    public enum ControlType
    {
        None = 0,
        SingleLineText = 1,
        MultiLineText = 2,
        SingleSelectList = 3,
        SingleSelectModalList = 4,
        MultiSelectModalList = 5,
        SwitchButton = 6
    }
}
