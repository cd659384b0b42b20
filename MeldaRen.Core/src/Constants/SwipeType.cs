namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// Byte enum with implicit values from MembersAndProduct (0) to Kiosk (5). Only append new
    /// members so stored values keep their meaning.
    /// </summary>
    public enum SwipeType : byte
    {
        /// <summary>
        /// Device IOs Usage/Density, SOAP agents.
        /// </summary>
        MembersAndProduct,      
        Lockerman,
        /// <summary>
        /// Device Interface Activity and Class Has SwipeFor field that affects swipe window
        /// </summary>
        Bookings,               
        Callplus,
        /// <summary>
        /// connect
        /// </summary>
        Connect,
        /// <summary>
        /// Kiosk
        /// </summary>
        Kiosk       
    }
}
