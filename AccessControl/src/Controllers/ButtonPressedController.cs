/*
 * Handles a posted button press. It reads the card id, entry point and button id from the JSON
 * body and passes them to ButtonHandler.HandleClick. The boolean result goes back in a
 * ValueResponse, and HttpHelper adds an authentication token to the outgoing message.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;
using AccessControl.Core;
using AccessControl.Handlers;
using AccessControl.Helpers;
using AccessControl.Models;
using AccessControl.ResponseTypes;
using Newtonsoft.Json.Linq;

namespace AccessControl.Controllers
{
    public class ButtonPressedController : ApiController
    {
        [DoLogging]
        [ValidateAuthenticationToken("Check Member Allowed Entry", "Turnstile")]
        [HttpPost]
        public HttpResponseMessage Post([FromBody]JToken value)
        {
            var handler = new ButtonHandler();
            var result = handler.HandleClick(GetToken(value, "CardId"), GetToken(value, "EntryPoint"), GetTokenInt(value, "ButtonId"));

            HttpResponseMessage message = Request.CreateResponse(HttpStatusCode.OK, new ValueResponse<bool>(result));

            HttpHelper httpHelper = new HttpHelper();
            httpHelper.AddAuthenticationToken(message);

            return message;
        }

        /// <summary>
        /// A missing key yields an empty string rather than null, so HandleClick always gets a
        /// non-null card id and entry point.
        /// </summary>
        private string GetToken(JToken value, string token)
        {
            if (value[token] != null)
                return value[token].ToString();
            return "";
        }

        /// <summary>
        /// A missing key yields 0. A present but non-numeric value makes Convert.ToInt32 throw a
        /// FormatException.
        /// </summary>
        private int GetTokenInt(JToken value, string token)
        {
            if (value[token] != null)
                return System.Convert.ToInt32(value[token].ToString());
            return 0;
        }
    }
}
