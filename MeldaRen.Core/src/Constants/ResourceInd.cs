namespace MeldaRen.Core.Constants
{    
    /// <summary>
    /// Stored in a byte, so values are limited to 0-255. No (0) is the default for an unset field.
    /// </summary>
    public enum ResourceInd : byte
    {
        No = 0,
        /// <summary>
        /// Non-steppable facility resource usage
        /// </summary>
        Standard_Resource = 1,
        /// <summary>
        /// Steppable/scannable facility resource usage
        /// </summary>
        Density_Resource = 2
    };
}
