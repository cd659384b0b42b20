namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// No explicit values, so Male_Restriction is 0 and also the default. Adding or reordering
    /// members changes the stored numbers.
    /// </summary>
    public enum RestrictGender : byte 
    {
        Male_Restriction,

        Female_Restriction,

        No_Restriction,

        /// <summary>
        /// Open to all genders: the same as No_Restriction.
        /// </summary>
        All = No_Restriction
    }
}
