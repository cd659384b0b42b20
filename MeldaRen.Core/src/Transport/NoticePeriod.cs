namespace MeldaRen.Core.Transport
{
    using MeldaRen.Core.Buisness;

    /// <summary>
    /// Starts as NotSet so a new period does not pass IsExists until a type is set.
    /// </summary>
    public class NoticePeriod
    {
        public NoticePeriod()
        {
            // set the type as not set by default to avoid any problems
            this.DurationType = NoticeDurationType.NotSet;
        }
        
        public int Duration { get; set; }

        public NoticeDurationType DurationType { get; set; }

        /// <summary>
        /// Zero duration counts as existing, e.g. Duration 0 with a set type returns true; a
        /// negative duration or NotSet returns false.
        /// </summary>
        public bool IsExists()
        {
            return Duration >= 0 && DurationType != NoticeDurationType.NotSet;
        }
    }
}
