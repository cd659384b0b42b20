namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// Values are implicit (SubType 0 to Permitted_Product 4). New members belong at the end so
    /// stored values keep their meaning.
    /// </summary>
    public enum RestrictionType 
    {
        SubType,
        /// <summary>
        /// an integer attribute which references a facility resource product
        /// </summary>
        Permitted_Resource_Product, 
        Status, 
        /// <summary>
        /// a string attribute holding a facility siteid
        /// </summary>
        Permitted_Site, 
        /// <summary>
        /// an integer attribute holding a product id
        /// </summary>
        Permitted_Product 
    }
}
