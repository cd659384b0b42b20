/*
 * Accepts a POST whose JSON body carries CardId, EntryPoint, ControllerType and debug, guarded by
 * the ValidateAuthenticationToken attribute. ControllerType "ASP" or "Pelnorex" picks the matching
 * handler, and any other value gets 501. When a handler returns null, the reply is 404 naming the
 * card. Otherwise the reply is 200 with the handler's response plus an authentication token added
 * by HttpHelper. The debug path exists only for ASP and returns its output without adding a token.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;
using AccessControl.Core;
using AccessControl.Handlers;
using AccessControl.Helpers;
using Newtonsoft.Json.Linq;

namespace AccessControl.Controllers
{
    public class ValidateController : ApiController
    {
        [DoLogging]
        [ValidateAuthenticationToken("Check Member Allowed Entry", "Turnstile")]
        [HttpPost]
        public HttpResponseMessage Post([FromBody]JToken value)
        {
            string cardId = GetToken(value, "CardId");
            string entryPoint = GetToken(value, "EntryPoint");
            string controllerType = GetToken(value, "ControllerType");
            
            bool debug = false;
            // A missing or non-boolean debug field leaves debug false, because TryParse sets its
            // out value to false on failure.
            bool.TryParse(GetToken(value, "debug"), out debug);

            //Two controller types are supported currently
            switch (controllerType)
            {
                case "ASP":
                    return HandleASPController(cardId, entryPoint, debug);

                case "Pelnorex":
                    return HandlePelnorexController(cardId, entryPoint);

                default:
                    return this.Request.CreateErrorResponse(HttpStatusCode.NotImplemented, "ControllerType not implemented");
            }
        }

        private HttpResponseMessage HandleASPController(string cardId, string entryPoint, bool debug)
        {
            var handler = new ASPHandler();

            // The debug branch returns before Validate runs and does not add an authentication
            // token.
            if (debug)
            {
                var debugResponse = handler.Debug(cardId, entryPoint);
                return Request.CreateResponse(HttpStatusCode.OK, debugResponse);
            }

            var response = handler.Validate(cardId, entryPoint);

            if (response == null)
            {
                return Request.CreateErrorResponse(HttpStatusCode.NotFound, "Card ID not found - " + cardId);
            }

            HttpResponseMessage message = Request.CreateResponse(HttpStatusCode.OK, response);

            HttpHelper httpHelper = new HttpHelper();
            httpHelper.AddAuthenticationToken(message);

            return message;
        }

        private HttpResponseMessage HandlePelnorexController(string cardId, string entryPoint)
        {
            var handler = new PelnorexHandler();

            var response = handler.Validate(cardId, entryPoint);

            if (response == null)
            {
                return Request.CreateErrorResponse(HttpStatusCode.NotFound, "Card ID not found - " + cardId);
            }

            HttpResponseMessage message = Request.CreateResponse(HttpStatusCode.OK, response);

            HttpHelper httpHelper = new HttpHelper();
            httpHelper.AddAuthenticationToken(message);

            return message;
        }

        private string GetToken(JToken value, string token)
        {
            // Missing keys become empty strings, so a body without ControllerType falls into the
            // 501 branch instead of throwing.
            return value[token] != null ? value[token].ToString() : "";
        }
    }
}
