/*
 * Adds to BookingDetails an int duplicates flag, an Info string and a BookedDateTime.
 */
using System;

using MeldaRen.Core.Constants;
using MeldaRen.Core.Business;
namespace MeldaRen.Core.Transport
{
    public class ViewBookings : BookingDetails
    {
        public int WebFreeSearchReturnDuplicatesInd { get; set; }
        public string Info { get; set; }
        public DateTime BookedDateTime { get; set; }
    }
}
