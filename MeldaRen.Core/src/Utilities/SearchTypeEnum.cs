namespace MeldaRen.Core.Utilities
{
    /// <summary>
    /// What a member is looked up by.
    /// </summary>
    public enum SearchTypeEnum
    {
        Member = 0,
        Card = 1
    }
}
