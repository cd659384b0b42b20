namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// The form in which system data is returned; None asks for the plain data.
    /// </summary>
    public enum OutputType
    {
        None = 0
    }
}
