namespace MeldaRen.Core.Transport
{
    public enum RelationTypes
    {
        /// <summary>
        /// -1 asks for no relations at all.
        /// </summary>
        None = -1,
        /// <summary>
        /// 0 means all relation types.
        /// </summary>
        All = 0,
        MemberLinks = 1,
        CorporateLinks = 2
    }
}
