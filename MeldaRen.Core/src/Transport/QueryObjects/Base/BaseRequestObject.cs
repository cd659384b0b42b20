using MeldaRen.Core.Errors;

namespace MeldaRen.Core.Transport.QueryObjects.Base
{
    /// <summary>
    /// Every "request" object should extend this class
    /// </summary>
    public abstract class BaseRequestObject
    {
        /// <summary>
        /// Called by the facade to ensure that the query does not have any invalid query parameters
        /// </summary>
        /// <param name="errorMessage">outut an optional error message that csn be returned to the user</param>
        /// <returns>returns TRUE if there a no faults or FALSE if there are</returns>
        public abstract bool ValidateRequestParameters(out ErrorMessage errorMessage);
    }
}
