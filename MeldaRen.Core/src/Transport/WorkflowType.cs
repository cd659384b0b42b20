/*
 * None is -1 and the six workflows are 1 to 6, so the default value 0 matches no named workflow.
 */
namespace MeldaRen.Core.Transport
{
    public enum WorkflowType
    {
        None = -1,
        NewMember = 1,
        ExistingMember = 2,
        AddMembership = 3,
        CancelMembership = 4,
        FreezeContact = 5,
        EditContact = 6
    }
}
