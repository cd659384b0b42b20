/*
 * Wraps a list of EventModel records as a response body.
 */
using System.Collections.Generic;
using AccessControl.Models;

namespace AccessControl.ResponseTypes
{
    public class EventResponse
    {
        public List<EventModel> Events { get; set; }
    }
}
