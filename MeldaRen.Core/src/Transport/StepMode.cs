/*
 * None is -1, so a default value of 0 matches no named step.
 */
namespace MeldaRen.Core.Transport
{
    public enum StepMode
    {
        None = -1,
        Add = 1,
        Edit = 2,
        Review = 3
    }
}
