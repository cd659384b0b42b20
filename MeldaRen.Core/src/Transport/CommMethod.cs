namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Communication Method of the device
    /// </summary>    
    public enum CommMethod
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 is not a named method.
        /// </summary>
        RS232 = 1,
        TCPIP = 2,
        USB = 3,
        Bespoke = 4,
    }
}
