namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// A product's ResourceInd read as a number: 0 is a product that is not a resource.
    /// </summary>
    public enum ProductResource
    {
        NOT_RESOURCE = 0
    }
}
