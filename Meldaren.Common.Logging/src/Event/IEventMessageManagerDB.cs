/*
 * Declares the same two operations as IEventMessageManager, saving an event message and finding an
 * application by name, as a separate interface.
 */
using Meldaren.Common.Logging.Interfaces;
using Meldaren.Common.Logging.Constants;
using Meldaren.Common.Logging.DataAccess;
using Meldaren.Common.Logging;
using System.Data.SqlClient;
using PetaPoco;

namespace Meldaren.Common.Logging.Event
{
    public interface IEventMessageManagerDB
    {
        void SaveEventMessage(EventMessage eventMessage);
        Application GetApplicationByName(string applicationName);
    }
}
