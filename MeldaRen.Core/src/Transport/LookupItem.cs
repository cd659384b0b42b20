using MeldaRen.Core.Interfaces;
using System.Runtime.Serialization;	//// used by contracts.
using MeldaRen.Core.Transport;	// used for data transfer objects.
using MeldaRen.Core.Constants;


namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Id and text pair for one entry in a lookup list. Id is a string, so non-numeric keys work
    /// too.
    /// </summary>
    public class LookupItem
    {
        public string Id { get; set; }
        public string Description { get; set; }
    }
}
