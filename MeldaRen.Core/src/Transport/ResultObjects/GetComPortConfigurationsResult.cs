namespace MeldaRen.Core.Transport.ResultObjects
{
    public enum ComPortApplicationTypes
    {
        /// <summary>
        /// 0 means no application.
        /// </summary>
        None = 0,
        FrontOfHouse = 1,
        Plus2 = 2,
        Access = 3,
        /// <summary>
        /// The access control hardware service; its ports are the AotfComPort sections.
        /// </summary>
        Aotf = 4
    }

    public enum ComPortDeviceTypes
    {
        /// <summary>
        /// The values have gaps (1, 6, 8, 10). They must match numbers stored elsewhere, so they
        /// cannot be renumbered.
        /// </summary>
        None = 0,
        FrontOfHouseSwipeReader = 1,
        CustomerDisplayUnit = 6,        
        CashDrawer = 8,
        Kwik440 = 10,      
        KwikAccessBT140 = 11,
    }

    public enum ComPortSwipeTypes
    {
        /// <summary>
        /// Mirrors the first three EntryPointType values, which are 0 to 2.
        /// </summary>
        MemberProduct = 0,
        LockerMan = 1,
        Booking = 2,
        /// <summary>
        /// A smart card read by an access control reader.
        /// </summary>
        SwipeSmartCard = 3
    }
}
