namespace MeldaRen.Core.Utilities
{
    /// <summary>
    /// Separate from MeldaRen.Core.Properties.Settings, which holds the connection string.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// This function is currently hard coded
        /// </summary>
        public static int GetWebPCID() 
        {
            return 11000;
        }
    }
}
