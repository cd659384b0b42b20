/*
 * Serves Web API endpoints under Till that read, filter, create, modify, copy and delete tills,
 * and list till item types and site groups. Each helper-backed action lazily creates a TillHelper
 * (second argument true) from AppId, DbConnectionIndex and the profiler flag unless Helper is
 * already set. It stores the helper in Helper, so later calls on the same controller instance
 * reuse it. The save-style actions copy site, PC id and user name from the request into controller
 * properties only when supplied, then replace a null site or user with an empty string. A failure
 * inside a try block becomes an HTTP 500 whose body is the exception message, except
 * ApplicationException in GetTillDetail, which gets a fixed text.
 */
using AccessControl.Core;
using AccessControl.Helpers;
using AccessControl.Models;
using AccessControl.Requests;
using AccessControl.ResponseTypes;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Description;
using System.Net.Http;
using System.Net;

namespace AccessControl.Controllers
{
    [CamelCaseControllerConfig]
    [RoutePrefix("Till")]
    public class TillController : ApiController
    {
        public string AppId { get; set; }
        public bool UseCache { get; set; }
        /// <summary>
        /// These are plain properties that this class never fills from headers, so unless a caller
        /// sets them they are 0 and false when the helper is built.
        /// </summary>
        public int DbConnectionIndex { get; set; }

        public bool UseSupportSqlProfilerApplicationName { get; set; }
        /// <summary>
        /// PCId, SiteId and UserName are passed into helper calls. Within this class only SaveTill,
        /// AddTill and SaveAsTill assign them, from the request body.
        /// </summary>
        public short PCId { get; set; }
        public string SiteId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Shared by every action; once created it is kept for the rest of this controller
        /// instance's life.
        /// </summary>
        internal ITillHelper Helper { get; set; }

        public TillController()
        {
            try
            {
                AppId = ConfigurationManager.AppSettings["appid"].ToString();
                // If appid or useCache is missing, or useCache is not a valid boolean, the catch
                // sets UseCache to false. AppId keeps whatever was assigned before the failure,
                // which is null if appid itself was missing.
                UseCache = Convert.ToBoolean(ConfigurationManager.AppSettings["useCache"].ToString());
            }
            catch
            {
                UseCache = false;
            }
        }

        [Route("TillDetail/tillId/{tillId}/IsConfig/{isConfig}/DeviceType/{deviceType}")]
        [DoLogging]
        [ValidateAuthenticationToken]
        [HttpGet]
        public TillResponse GetTillDetail(int tillId, bool isConfig, string deviceType)
        {
            try
            {
                Helper = Helper ?? new TillHelper(AppId, true, DbConnectionIndex, UseSupportSqlProfilerApplicationName);
                // Passes an empty till name alongside the numeric id, with the controller's
                // current site, user and PC id context.
                return Helper.GetTillDetail(tillId, string.Empty, SiteId, UserName, PCId, isConfig, deviceType);
            }
            catch (ApplicationException)
            {
                // ApplicationException from the helper gets a fixed message instead of its own
                // text. This catch has to stay before the general Exception catch, since C#
                // rejects a specific catch placed after a general one.
                var response = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content =
                        new StringContent("Till not available for current site or current device type")
                };
                throw new HttpResponseException(response);
            }
            catch (Exception ex)
            {
                var response = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(ex.Message)
                };
                throw new HttpResponseException(response);
            }
        }

        [Route("TillDetail/device/{deviceType}")]
        [DoLogging]
        [ValidateAuthenticationToken]
        [HttpGet]
        public TillResponse GetBaseTillDetail(string deviceType)
        {
            try
            {
                Helper = Helper ?? new TillHelper(AppId, true, DbConnectionIndex, UseSupportSqlProfilerApplicationName);
                string tillName = string.Empty;
                tillName = "MonitorBase"; // Can't use resource strings because this is before they are loaded                
                // Requests the till named MonitorBase with id -1 and a null site, always with the
                // config flag true and the device type "desktop".
                return Helper.GetTillDetail(-1, tillName, null, UserName, PCId, true, "desktop");
            }
            catch (Exception ex)
            {
                var response = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(ex.Message)
                };
                throw new HttpResponseException(response);
            }
        }

        [Route("Tills/deviceTypeID/{deviceType}/siteId/{siteId}")]
        [DoLogging]
        [ValidateAuthenticationToken]
        [HttpGet]
        public List<Till> GetTills(int deviceType, string siteId)
        {
            try
            {
                Helper = Helper ?? new TillHelper(AppId, true, DbConnectionIndex, UseSupportSqlProfilerApplicationName);
                // The helper takes the site first and the device type second, the reverse of the
                // route order.
                return Helper.GetTills(siteId, deviceType);
            }
            catch (Exception ex)
            {
                var response = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(ex.Message)
                };
                throw new HttpResponseException(response);
            }
        }

        [Route("siteGroupId/{siteGroupId}/deviceName/{deviceName}/description/{description}")]
        [DoLogging]
        [ValidateAuthenticationToken]
        [HttpGet]
        public List<Till> FilterTills(string siteGroupId, string deviceName, string description)
        {
            try
            {
                Helper = Helper ?? new TillHelper(AppId, true, DbConnectionIndex, UseSupportSqlProfilerApplicationName);
                // A route segment of "-1" means no filter and becomes an empty string. For
                // example, siteGroupId -1, deviceName POS and description -1 send ("", "POS", "")
                // to the helper.
                siteGroupId = siteGroupId == "-1" ? string.Empty : siteGroupId;
                deviceName = deviceName == "-1" ? string.Empty : deviceName;
                description = description == "-1" ? string.Empty : description;
                // The helper's results are sorted by description before being returned.
                return Helper.FilterTills(siteGroupId, deviceName, description).OrderBy(x => x.Description).ToList();
            }
            catch (Exception ex)
            {
                var response = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(ex.Message)
                };
                throw new HttpResponseException(response);
            }
        }

        [Route("modify")]
        [ValidateAuthenticationToken]
        [DoLogging]
        [HttpPost]
        public TillResponse SaveTill(TillRequest request)
        {
            try
            {
                Helper = Helper ?? new TillHelper(AppId, true, DbConnectionIndex, UseSupportSqlProfilerApplicationName);

                // An empty Site keeps the current SiteId. A null Site differs from "", so it is
                // assigned here and then turned into "" by the null check below.
                if (request.Site != "")
                {
                    SiteId = request.Site;
                }

                // A PCID of 0 or below keeps the controller's existing PCId, which is 0 unless set
                // elsewhere.
                if (request.PCID > 0)
                {
                    PCId = request.PCID;
                }

                if (request.UserName != "")
                {
                    UserName = request.UserName;
                }

                // These null defaults run after the request values are merged, so Save here never
                // receives a null site or user name.
                if (SiteId == null)
                {
                    SiteId = "";
                }
                if (UserName == null)
                {
                    UserName = "";
                }

                // The third argument is true for this modify route; AddTill makes the same call
                // with false.
                return Helper.Save(request.Till, request.TillItemDetails, true, SiteId, PCId, UserName);
            }
            catch (Exception ex)
            {
                var response = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(ex.Message)
                };
                throw new HttpResponseException(response);
            }
        }

        [Route("add")]
        [ValidateAuthenticationToken]
        [DoLogging]
        [HttpPost]
        public TillResponse AddTill(TillRequest request)
        {
            try
            {
                Helper = Helper ?? new TillHelper(AppId, true, DbConnectionIndex, UseSupportSqlProfilerApplicationName);

                if (request.Site != "")
                {
                    SiteId = request.Site;
                }

                if (request.PCID > 0)
                {
                    PCId = request.PCID;
                }

                if (request.UserName != "")
                {
                    UserName = request.UserName;
                }

                if (SiteId == null)
                {
                    SiteId = "";
                }
                if (UserName == null)
                {
                    UserName = "";
                }

                // Identical merging to SaveTill; only the false flag passed to Save differs.
                return Helper.Save(request.Till, request.TillItemDetails, false, SiteId, PCId, UserName);
            }
            catch (Exception ex)
            {
                var response = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(ex.Message)
                };
                throw new HttpResponseException(response);
            }
        }

        [Route("saveAs")]
        [ValidateAuthenticationToken]
        [DoLogging]
        [HttpPost]
        public TillResponse SaveAsTill(TillRequest request)
        {
            try
            {
                Helper = Helper ?? new TillHelper(AppId, true, DbConnectionIndex, UseSupportSqlProfilerApplicationName);

                if (request.Site != "")
                {
                    SiteId = request.Site;
                }

                if (request.PCID > 0)
                {
                    PCId = request.PCID;
                }

                if (request.UserName != "")
                {
                    UserName = request.UserName;
                }

                if (SiteId == null)
                {
                    SiteId = "";
                }
                if (UserName == null)
                {
                    UserName = "";
                }

                // SaveAs receives the parent till name instead of the item details, with the same
                // merged site, PC id and user.
                return Helper.SaveAs(request.Till, request.ParentTillName, SiteId, PCId, UserName);
            }
            catch (Exception ex)
            {
                var response = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(ex.Message)
                };
                throw new HttpResponseException(response);
            }
        }

        [Route("tillItemTypes")]
        [ValidateAuthenticationToken]
        [DoLogging]
        [HttpGet]
        public List<TillItemType> GetTillItemTypes()
        {
            try
            {
                Helper = Helper ?? new TillHelper(AppId, true, DbConnectionIndex, UseSupportSqlProfilerApplicationName);
                return Helper.GetTillItemTypes();
            }
            catch (Exception ex)
            {
                var response = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(ex.Message)
                };
                throw new HttpResponseException(response);
            }
        }

        [Route("delete/tillId/{tillId}/userId/{userId}")]
        [ValidateAuthenticationToken]
        [DoLogging]
        [HttpPost]
        public bool DeleteTill(int tillId, string userId)
        {
            try
            {
                Helper = Helper ?? new TillHelper(AppId, true, DbConnectionIndex, UseSupportSqlProfilerApplicationName);

                // Only SiteId is defaulted here; the user id comes from the route rather than the
                // UserName property.
                if (SiteId == null)
                {
                    SiteId = "";
                }

                return Helper.Delete(tillId, SiteId, PCId, userId);
            }
            catch (Exception ex)
            {
                var response = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(ex.Message)
                };
                throw new HttpResponseException(response);
            }
        }


        [Route("isTillAlreadyExist/tillName/{tillName}")]
        [ValidateAuthenticationToken]
        [DoLogging]
        [HttpPost]
        public Boolean IsTillAlreadyExist(string tillName)
        {
            try
            {
                Helper = Helper ?? new TillHelper(AppId, true, DbConnectionIndex, UseSupportSqlProfilerApplicationName);
                // Returns the helper's answer for the given name unchanged, even though the route
                // uses POST.
                return Helper.IsTillAlreadyExist(tillName);
            }
            catch (Exception ex)
            {
                var response = new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(ex.Message)
                };
                throw new HttpResponseException(response);
            }
        }

        /// <summary>
        /// Global service to retrieve a list of SiteGroups
        /// </summary>
        /// <returns>List of site groups</returns>
        [Route("siteGroups")]
        [ValidateAuthenticationToken]
        [DoLogging]
        [HttpGet]
        public List<SiteGroup> GetSiteGroups()
        {
            // Returns a fixed list of three groups without touching the helper or any database.
            return new List<SiteGroup>
            {
                new SiteGroup{Id = "ALL", Description = "All Sites"},
                new SiteGroup{Id = "COMBI", Description = "Combined Group"},
                new SiteGroup{Id = "OTHER", Description = "Other Site Group"}
            };
        }
    }
}
