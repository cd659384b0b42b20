/*
 * Answers a GET carrying a resource id with whatever CerberusHandler.GetCurrentClass returns for
 * it. It also holds two private readers that pull a string or an integer out of a JSON body.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;
using AccessControl.Core;
using AccessControl.Handlers;
using AccessControl.Helpers;
using AccessControl.ResponseTypes;
using Newtonsoft.Json.Linq;

namespace AccessControl.Controllers
{
    public class CerberusController : ApiController
    {
        [DoLogging]
        public HttpResponseMessage Get(string resourceId)
        {
            var handler = new CerberusHandler();
            var response = handler.GetCurrentClass(resourceId);
            // Passing the media type picks the JSON formatter directly and skips content
            // negotiation.
            return Request.CreateResponse(HttpStatusCode.OK, response, "application/json");
        }

        /// <summary>
        /// Returns an empty string when the key is absent.
        /// </summary>
        private string GetToken(JToken value, string token)
        {
            if (value[token] != null)
                return value[token].ToString();
            return "";
        }

        /// <summary>
        /// Returns 0 when the key is absent. Non-numeric text makes Convert.ToInt32 throw.
        /// </summary>
        private int GetTokenInt(JToken value, string token)
        {
            if (value[token] != null)
                return System.Convert.ToInt32(value[token].ToString());
            return 0;
        }
    }
}
