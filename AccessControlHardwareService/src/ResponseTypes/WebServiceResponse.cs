/*
 * Holds the reply fields that Validate parses. Heartbeat returns it empty, and a failed Validate
 * leaves OpenDoor false.
 */
namespace AccessControlHardwareService.ResponseTypes
{
    public class WebServiceResponse
    {
        public string CardId { get; set; }
        public bool OpenDoor { get; set; }
        public decimal DoorOpenTime { get; set; }
        public string EntryPoint { get; set; }
        public string FullName { get; set; }
        public string Reason { get; set; }
        public string Message { get; set; }
    }
}
