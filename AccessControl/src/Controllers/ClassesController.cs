/*
 * Exposes class data under the Classes route prefix. It lists resource products for a site and
 * lists classes for a resource product. It also records whether a member attended a booking. Each
 * action builds its own ClassesHelper and wraps the helper's result in a response type.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;
using AccessControl.Core;
using AccessControl.Helpers;
using AccessControl.ResponseTypes;
using MeldaRen.Core.Constants;

namespace AccessControl.Controllers
{
    [CamelCaseControllerConfig]
    [RoutePrefix("Classes")]
    public class ClassesController : ApiController
    {
        /// <summary>
        /// The site id comes straight from the URL segment and is passed to the helper as a string.
        /// </summary>
        [Route("GetResourceProducts/{siteId}")]
        [DoLogging]
        [HttpGet]
        public HttpResponseMessage GetResourceProducts(string siteId)
        {
            var helper = new ClassesHelper();
            var result = helper.GetResourceProducts(siteId);
            var response = new ResourceProductsResponse { ResourceProducts = result };
            return Request.CreateResponse(HttpStatusCode.OK, response);

        }

        /// <summary>
        /// The last two segments are optional: Classes/GetClasses/abc/5 binds picture to false and
        /// selectedClass to null. Adding /true/xyz sets both.
        /// </summary>
        [Route("GetClasses/{resourceProductId}/{selectedBookingId}/{picture?}/{selectedClass?}")]
        [HttpGet]
        public HttpResponseMessage GetClasses(string resourceProductId, int selectedBookingId, bool picture = false, string selectedClass = null)
        {
            var helper = new ClassesHelper();
            // The helper takes its arguments in a different order from the action's, with the
            // booking id last.
            var result = helper.GetClasses(resourceProductId, picture, selectedClass, selectedBookingId);
            var response = new ClassesResponse{Classes = result};
            return Request.CreateResponse(HttpStatusCode.OK, response);
        }

        /// <summary>
        /// Attendance is changed through a GET. The response is a bare 200 with no body.
        /// </summary>
        [HttpGet]
        [Route("Attend/{bookingId}/{memberId}/{attended}")]
        public HttpResponseMessage Attend(int bookingId, int memberId, bool attended)
        {
            var helper = new ClassesHelper();
            helper.RecordAttendance(bookingId, memberId, attended);
            return Request.CreateResponse(HttpStatusCode.OK);
        }
    }

}
