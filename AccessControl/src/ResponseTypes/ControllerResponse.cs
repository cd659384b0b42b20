/*
 * Common fields of controller replies: card, entry point, whether to open the door and for how
 * long, plus name, reason and a message with its timeout.
 */
using System;

namespace AccessControl.ResponseTypes
{
    public abstract class ControllerResponse
    {
        public string CardId { get; set; }
        public Boolean OpenDoor { get; set; }
        public Decimal DoorOpenTime { get; set; }
        public string EntryPoint { get; set; }
        public string FullName { get; set; }
        public string Reason { get; set; }
        public string Message { get; set; }
        public Int32 MessageTimeout { get; set; }
    }
}
