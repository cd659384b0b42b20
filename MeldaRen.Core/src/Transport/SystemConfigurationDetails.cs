namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// One configuration value, keyed by configuration id and site. The value is held as text, and
    /// callers convert it.
    /// </summary>
    public class SystemConfigurationDetails
    {
        /// <summary>
        /// Gets or sets the SystemConfigurationID of the System Configuration
        /// </summary>
        public string SystemConfigurationId { get; set; }
        /// <summary>
        /// Gets or sets the SiteID of the System Configuration
        /// </summary>
        public string SiteID { get; set; }
        /// <summary>
        /// Gets or sets the Value of the System Configuration
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Gets or sets the DataState of the System Configuration
        /// </summary>
        public DataState DataState { get; set; }
    }
}
