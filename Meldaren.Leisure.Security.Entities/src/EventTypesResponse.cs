/*
 * Wraps a list of EventType objects in a data contract, and the constructor keeps the caller's
 * list reference, so later changes to that list show through.
 */
using Meldaren.Leisure.Security.Entities;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class EventTypesResponse
    {
        [DataMember] public List<EventType> EventTypes { get; set; }

        public EventTypesResponse(List<EventType> eventTypes)
        {
            EventTypes = eventTypes;
        }
    }
}
