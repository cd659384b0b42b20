namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// To allow the DataManager can go different record sets, e.g. First, Previous, Next and Last
    /// </summary>
    public enum NavigationMode
    {
        /// <summary>
        /// Named in the order they move through records: first, back, forward, last.
        /// </summary>
        First = 0,
        Previous = 1,
        Next = 2,
        Last = 3
    }
}
