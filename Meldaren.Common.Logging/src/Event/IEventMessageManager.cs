/*
 * Contract for saving an event message and finding an application by name.
 */
namespace Meldaren.Common.Logging.Event
{
    public interface IEventMessageManager
    {
        void SaveEventMessage(EventMessage eventMessage);
        Application GetApplicationByName(string applicationName);
    }
}
