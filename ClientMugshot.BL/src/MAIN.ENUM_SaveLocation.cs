/*
 * Image storage targets. ConfigManager persists the member's integer value, with File as 0.
 */
namespace ClientMugshot.BL
{
    public enum SaveLocation
    {
        File,
        Database,
        MWS,
        WCF
    }
}
