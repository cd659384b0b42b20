/*
 * Returns, with status 200, the installing version string from UtilityHelper wrapped in a
 * ValueResponse; unlike the Version action in UtilsController, the string is passed through
 * without parsing.
 */
using AccessControl.Core;
using AccessControl.Helpers;
using AccessControl.Models;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace AccessControl.Controllers
{

    public class VersionController : ApiController
    {
        [DoLogging]
        public HttpResponseMessage Get()
        {
            var utilityHelper = new UtilityHelper();
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.OK, new ValueResponse<string>(utilityHelper.GetInstallingVersion()));
            return response;
        }
    }
}
