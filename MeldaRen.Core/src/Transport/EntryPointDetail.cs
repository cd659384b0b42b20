/*
 * Summarises an entry point by its id, description, site, type, swipe reader prefix and profile,
 * and renders all six as one labelled line.
 */
using System;

using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport
{
    public class EntryPointDetail
    {
        public string Id { get; set; }
        public string Description { get; set; }
        
        public string SiteId { get; set; }
        public string SwipeReaderPrefix { get; set; }
        public EntryPointType Type { get; set; }
        public string ProfileId { get; set; }

        public override string ToString()
        {
            // string.Format writes null arguments as empty text, so a missing field shows as a
            // blank value after its label.
            return string.Format("Id: {0}, Description: {1}, SiteId: {2}, Type: {3}, SwipeReaderPrefix: {4}, ProfileId: {5}", this.Id, this.Description, this.SiteId, this.Type.ToString(), this.SwipeReaderPrefix, this.ProfileId);
        }
    }
}
