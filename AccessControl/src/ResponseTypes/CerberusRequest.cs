/*
 * Carries a single resource identifier as a request body.
 */
namespace AccessControl.ResponseTypes
{
    public class CerberusRequest
    {

        public string ResourceID { get; set; }
    }
}
