namespace Meldaren.Leisure.Security.Entities.Base
{
    /// <summary>
    /// Defines the different types visibility in the apps.
    /// </summary>
    public enum FeatureType
    {
        /// <summary>
        /// Static features
        /// </summary>
        Static = 1,
        /// <summary>
        /// Dynamic features
        /// </summary>
        Dynamic
    }
}
