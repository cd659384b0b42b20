/*
 * A message that can log itself and render itself as text.
 */
namespace Meldaren.Common.Logging.Interfaces
{
    public interface IMessage
    {
        void LogMessage();
        string MessageToString();
    }
}
