/*
 * Returns a single Application in a data contract, and the constructor stores whatever it is
 * given, including null.
 */
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class ApplicationsByNameResponse
    {
        [DataMember] public Application Application { get; set; }

        public ApplicationsByNameResponse(Application application)
        {
            Application = application;
        }
    }
}
