/*
 * Backs an access monitor. It reports the newest event id and lists events, heartbeats, sites and
 * entry points, optionally filtered by site. It serves member pictures as base64, either whole or
 * as a resized JPEG thumbnail. It records heartbeats posted for entry points and handles
 * overrides: it checks them through MonitorHelper.CanOverride and writes an override record
 * followed by an event. Overloads without a site id pass null to their site-aware versions. Every
 * action builds its own helpers, and the controller keeps no fields.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using AccessControl.Core;
using AccessControl.Helpers;
using AccessControl.Models;
using AccessControl.ResponseTypes;
using MeldaRen.Core.Buisness.EntryPoint;
using Newtonsoft.Json.Linq;

namespace AccessControl.Controllers
{
    [CamelCaseControllerConfig]
    public class MonitorController : ApiController
    {
        /// <summary>
        /// Returns the highest event id so a client can poll for anything newer.
        /// </summary>
        public HttpResponseMessage GetLatest()
        {
            try
            {
                var monitorHelper = new MonitorHelper();
                var id = monitorHelper.GetHighestId();
                return Request.CreateResponse(HttpStatusCode.OK, new { id });
            }
            catch (Exception e)
            {
                var error = string.Format("Error in GetLatest \n{0}\n", e.Message);
                var log = new LogHelper();
                log.Error.Log(error);
                // Throwing HttpResponseException makes Web API send this 500 with the exception
                // message as plain-text content, after the error has been logged.
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(e.Message)
                });
            }
        }

        /// <summary>
        /// Reached through the conventional {controller}/{action}/{id} route; the id is treated as
        /// the event id with no site filter.
        /// </summary>
        [ValidateAuthenticationToken("View Access Monitor", "Access Module Use")]
        public HttpResponseMessage GetEvents(int id)
        {
            return GetEvents(null, id);
        }

        [ValidateAuthenticationToken("View Access Monitor", "Access Module Use")]
        [HttpGet]
        [Route("Monitor/GetEvents/{siteId}/{eventId}")]
        public HttpResponseMessage GetEvents(string siteId, int eventid)
        {
            var monitorHelper = new MonitorHelper();
            var result = monitorHelper.GetEvents(eventid, siteId);
            var response = new EventResponse {Events = result};
            return Request.CreateResponse(HttpStatusCode.OK, response);
        }

        [ValidateAuthenticationToken("View Access Monitor", "Access Module Use")]
        public HttpResponseMessage GetPicture(int id)
        {
            var memberHelper = new MemberHelper();
            var bytes = memberHelper.GetMemberPicture(id);
            string stringBytes = null;
            // A null or empty picture leaves Picture null in the model instead of an empty base64
            // string.
            if (bytes != null && bytes.Length > 0)
                stringBytes = Convert.ToBase64String(bytes, 0, bytes.Length);

            var model = new PictureModel {MemberId = id, Picture = stringBytes};

            return Request.CreateResponse(HttpStatusCode.OK, model);
        }

        [ValidateAuthenticationToken("View Access Monitor", "Access Module Use")]
        [Route("Monitor/GetThumbnail/{Id}/{width}/{height}")]
        public HttpResponseMessage GetThumbnail(int id, int width, int height)
        {
            var memberHelper = new MemberHelper();
            var bytes = memberHelper.GetMemberPicture(id);
            string stringBytes = null;
            if (bytes != null && bytes.Length > 0)
            {
                using (var memoryStream = new MemoryStream(bytes))
                {
                    using (var image = Image.FromStream(memoryStream))
                    using (var thumbnail = ResizeImage(image, width, height))
                    using (var thumbnailStream = new MemoryStream())
                    {
                        thumbnail.Save(thumbnailStream, ImageFormat.Jpeg);
                        // MemoryStream.ToArray still works after Close, so reading the JPEG bytes
                        // after closing is valid.
                        thumbnailStream.Close();
                        bytes = thumbnailStream.ToArray();
                    }
                }

                // At this point bytes holds the thumbnail, not the original picture.
                stringBytes = Convert.ToBase64String(bytes, 0, bytes.Length);
            }

            var model = new PictureModel { MemberId = id, Picture = stringBytes };

            return Request.CreateResponse(HttpStatusCode.OK, model);
        }

        /// <summary>
        /// Keeps the aspect ratio by fixing only one side. Landscape images take maxWidth, so
        /// 800x600 into 200x200 gives 200x150. Portrait and square images take maxHeight, so
        /// 600x800 into 100x100 gives 75x100. The derived side is truncated by the int cast.
        /// </summary>
        private static Bitmap ResizeImage(Image image, int maxWidth, int maxHeight)
        {
            int newWidth;
            int newHeight;
            if (image.Width > image.Height)
            {
                newWidth = maxWidth;
                newHeight = (int)(((double)image.Height / image.Width) * maxWidth);
            }
            else
            {
                newHeight = maxHeight;
                newWidth = (int)(((double)image.Width / image.Height) * maxHeight);
            }

            var rectangle = new Rectangle(0, 0, newWidth, newHeight);
            var bitmap = new Bitmap(newWidth, newHeight);
            // Copies the source DPI so the thumbnail keeps the same physical scale metadata.
            bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var g = Graphics.FromImage(bitmap))
            {
                // SourceCopy writes pixels, alpha included, straight into the fresh bitmap instead
                // of blending them with it.
                g.CompositingMode = CompositingMode.SourceCopy;
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;

                using (var wrapMode = new ImageAttributes())
                {
                    // TileFlipXY mirrors the source at its edges, so interpolation near the border
                    // samples real pixels and does not fade the outer rows.
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    g.DrawImage(image, rectangle, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }
            // The caller owns the returned bitmap and must dispose it; GetThumbnail does so with a
            // using block.
            return bitmap;
        }
        public HttpResponseMessage GetHeartbeats()
        {
            return GetHeartbeats(null);
        }

        [Route("Monitor/GetHeartbeats/{siteId}")]
        public HttpResponseMessage GetHeartbeats(string siteId)
        {
            var response = new HeartbeatsResponse();
            var monitorHelper = new MonitorHelper();
            response.Heartbeats = monitorHelper.GetHeartbeats(siteId);
            return Request.CreateResponse(HttpStatusCode.OK, response);
        }

        /// <summary>
        /// Expects an EntryPoints array in the body. Each element is looked up by its text, and a
        /// heartbeat is written only for entry points that resolve. Unknown ones are skipped
        /// without error.
        /// </summary>
        [HttpPost]
        [ValidateAuthenticationToken("Record Heartbeat", "Heartbeat")]
        public HttpResponseMessage Heartbeat([FromBody]JToken value)
        {
            var heratbeatHelper = new MonitorHelper();
            var memberHelper = new MemberHelper();
            if (value["EntryPoints"] != null)
            {
                // send the ids of the entry points for this PC to the database
                foreach (var ep in value["EntryPoints"])
                {
                    var entryPointStr = ep.ToString();
                    var entryPoint = memberHelper.GetEntryPoint(entryPointStr);
                    if (entryPoint != null)
                        heratbeatHelper.WriteHeartbeat(entryPoint.Entrypoint.EntryPointId);
                }
            }

            // The plain OK reply carries an authentication token like the button-press response
            // does.
            var response = Request.CreateResponse(HttpStatusCode.OK, "OK");
            var tokenHelper = new HttpHelper();
            tokenHelper.AddAuthenticationToken(response);
            return response;
        }

        [ValidateAuthenticationToken("View Access Monitor", "Access Module Use")]
        [DoLogging]
        [HttpPost]
        public HttpResponseMessage RequestOverride([FromBody] JToken value)
        {
            var memberId = 0;
            // TryParse leaves memberId at 0 for missing or non-numeric input. No override is then
            // written, but the call still returns 200.
            int.TryParse(GetToken(value, "memberId"), out memberId);
            if (memberId > 0)
            {
                var model = new OverrideModel
                {
                    MemberId = memberId,
                    UserId = GetToken(value, "userId")
                };
                var helper = new MonitorHelper();
                // The override record is written first, then an event with TypeInd 1 logs who
                // overrode and why.
                helper.WriteOverride(model);

                // Write an event to tell Meldaren that an override has taken place
                var memberHelper = new MemberHelper();
                var member = memberHelper.GetMember(memberId);
                var eventModel = new EventModel
                {
                    MemberId = memberId,
                    EntryPoint = GetToken(value, "entryPoint"),
                    TypeInd = 1,
                    Response = string.Format("{0}: {1}", GetToken(value, "userId"), GetToken(value, "reason"))
                };
                helper.WriteEvent(eventModel);
            }
            return Request.CreateResponse(HttpStatusCode.OK);
        }

        [ValidateAuthenticationToken("View Access Monitor", "Access Module Use")]
        [DoLogging]
        [HttpGet]
        public HttpResponseMessage Sites()
        {
            var helper = new MemberHelper();
            var result = helper.GetSites();
            return Request.CreateResponse(HttpStatusCode.OK, result);
        }

        [ValidateAuthenticationToken("View Access Monitor", "Access Module Use")]
        [DoLogging]
        [HttpGet]
        public HttpResponseMessage EntryPoints()
        {
            return EntryPoints(null);
        }

        [ValidateAuthenticationToken("View Access Monitor", "Access Module Use")]
        [DoLogging]
        [HttpGet]
        [Route("Monitor/entrypoints/{siteId}")]
        public HttpResponseMessage EntryPoints(string siteId)
        {
            var helper = new MemberHelper();
            var result = helper.GetEntryPoints(siteId);
            return Request.CreateResponse(HttpStatusCode.OK, result);
        }

        [ValidateAuthenticationToken("View Access Monitor", "Access Module Use")]
        [HttpPost]
        [DoLogging]
        public HttpResponseMessage CanOverride([FromBody] JToken value)
        {
            var memberId = 0;
            int.TryParse(GetToken(value, "memberId"), out memberId);
            if (memberId > 0)
            {
                var memberHelper = new MemberHelper();
                var entryPoint = memberHelper.GetEntryPoint(GetToken(value, "entryPoint"));
                var helper = new MonitorHelper();
                var result = helper.CanOverride(memberId, entryPoint.Entrypoint.SiteId, entryPoint);
                return Request.CreateResponse(HttpStatusCode.OK, new { result = result});
            }
            return Request.CreateResponse(HttpStatusCode.OK, new { result = false });
        }

        /// <summary>
        /// Returns an empty string when the key is absent, which the TryParse calls above turn into
        /// 0.
        /// </summary>
        private string GetToken(JToken value, string token)
        {
            if (value[token] != null)
                return value[token].ToString();
            return "";
        }
    }
}
