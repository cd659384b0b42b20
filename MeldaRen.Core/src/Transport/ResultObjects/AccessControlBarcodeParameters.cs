/*
 * Groups a site, a set of entry points and a date range for an access-control barcode, with a slot
 * for its result.
 */
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class AccessControlBarcodeParameters
    {
        public string SiteId { get; set; }
        public List<string> EntryPointIds { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public AccessControlBarcodeParametersResult Result { get; set; }

        public AccessControlBarcodeParameters()
        {
            // The list starts empty, so callers can add ids without a null check.
            this.EntryPointIds = new List<string>();
        }
    }
}
