/*
 * Contract for turning an exception into ExceptionData or an XML string.
 */
using System;

namespace Meldaren.Common.Logging.Event
{
    public interface IExceptionDataManager
    {
        string ConvertExceptionToXml(Exception exception);
        ExceptionData GetExceptionData(Exception exception);
    }
}
