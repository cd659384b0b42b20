/*
 * Sealed response returning a list of product names, beside the members inherited from
 * BaseResponseObject.
 */
using System.Collections.Generic;
using MeldaRen.Core.Business;
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public sealed class GetProductGroupsByProductsResponse : BaseResponseObject
    {
        public List<ProductName> Products { get; set; }
    }

}
