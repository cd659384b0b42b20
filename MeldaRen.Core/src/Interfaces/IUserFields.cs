namespace MeldaRen.Core.Interfaces
{
    /// <summary>
    /// The list of all user fields, loaded when it is made.
    /// </summary>
    public interface IUserFields
    {
    }
}
