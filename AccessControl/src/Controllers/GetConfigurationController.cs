/*
 * Serves configuration. A posted entry point yields its door-open time and the site's welcome
 * message. A computer name yields that PC's qualifying serial-port settings. A site id yields the
 * Pelnorex and Kwik440 enable flags, or the Pelnorex service address together with reader
 * addresses for the access-control entry points. The ApplicationConfigHelper sits in a property
 * and is created on first use by whichever config action runs.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Configuration;
using System.Web.Http;
using AccessControl.Core;
using AccessControl.Helpers;
using AccessControl.ResponseTypes;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using Newtonsoft.Json.Linq;
using ComPort = AccessControl.ResponseTypes.ComPort;

namespace AccessControl.Controllers
{
    public class GetConfigurationController : ApiController
    {
        /// <summary>
        /// Filled lazily by the three site-setting actions through the null-coalescing assignment.
        /// </summary>
        private ApplicationConfigHelper _config { get;  set; }
        
        public GetConfigurationController()
        {
           
        }

        [ValidateAuthenticationToken("Get Configuration", "Application Access")]
        [DoLogging]
        [HttpPost]
        public HttpResponseMessage Post([FromBody]JToken value)
        {
            // A missing EntryPoint key becomes an empty string before the lookup.
            var nEntryPoint = GetToken(value, "EntryPoint");
            var response = new ConfigurationResponse();

            var helper = new MemberHelper();

            var entryPoint = helper.GetEntryPoint(nEntryPoint);

            if (entryPoint == null)
            {
                // Marks an unknown entry point with -1, which the formula below cannot produce
                // from a non-negative stored value.
                response.DoorOpenTime = -1;
            }
            else
            {
                // The stored value is halved and then 0.5 is added. For example, a stored 6 gives
                // 6 * 0.5 + 0.5 = 3.5, and a stored 0 gives 0.5.
                response.DoorOpenTime = (((decimal)entryPoint.Entrypoint.CrcDoorOpenTime) * (decimal).5) + (decimal).5;
            }
            
            // When no entry point was found, the null-conditional passes a null site id to
            // MessageHelper.
            var messageHelper = new MessageHelper(entryPoint?.Entrypoint.SiteId);
            response.WelcomeMessage = messageHelper.GetWelcomeMessage().Message;

            // create http response
             return Request.CreateResponse(HttpStatusCode.OK, response);
        }

        [HttpGet]
        [DoLogging]
        public HttpResponseMessage ComPorts(string computerName)
        {
            var pcDetails = new PcDetails();
            // Resolves the PC id from the computer name, then fetches the ports registered for the
            // Aotf application type.
            var pcId = pcDetails.GetPcId(computerName);
            var response = new ComPortRequest();
            var comPorts = pcDetails.GetCommPorts(pcId, ComPortApplicationTypes.Aotf.ToString());

            foreach (var comport in comPorts)
            {
                // Only smart-card swipe ports on KwikAccessBT140 devices are returned. Others are
                // silently dropped, so the list may be empty.
                if ((comport.SwipeType == ComPortSwipeTypes.SwipeSmartCard) && (comport.DeviceType == ComPortDeviceTypes.KwikAccessBT140))
                {
                    var item = new ComPort()
                    {
                        BaudRate = comport.BaudRate,
                        Databits = comport.Databits,
                        DevicePrefix = comport.DevicePrefix,
                        DeviceType = comport.DeviceType.ToString(),
                        Handshaking = ((Handshake)comport.Handshaking).ToString(),
                        Parity = ((Parity)comport.Parity).ToString(),
                        Port = comport.Port,
                        Stopbits = (int)comport.Stopbits,
                        BoardCount = comport.BoardCount
                    };

                    response.ComPorts.Add(item);
                }
            }

            return Request.CreateResponse(HttpStatusCode.OK, response);

        }


        [DoLogging]
        [HttpGet]
        public HttpResponseMessage PelnorexInvoked(string siteid)
        {
            _config = _config ?? new ApplicationConfigHelper();

            // Convert.ToBoolean turns a null setting into false and accepts "True" or "False" in
            // any casing.
            var result = Convert.ToBoolean(_config.GetPropertyValue("PelnorexAccess", "UsePelnorex", siteid));

            var response = Request.CreateResponse(HttpStatusCode.OK, new { result });
            return response;
        }

        [HttpGet]
        [DoLogging]
       public HttpResponseMessage ASPInvoked(string siteid)
        {
            _config = _config ?? new ApplicationConfigHelper();

            // Same conversion as the Pelnorex flag, but it reads the Kwik440Access section for the
            // ASP check.
            var result = Convert.ToBoolean(_config.GetPropertyValue("Kwik440Access", "UseKwik440", siteid));

            var response = Request.CreateResponse(HttpStatusCode.OK, new { result });
            return response;
        }

        [HttpGet]
        [DoLogging]
        public HttpResponseMessage PelnorexConfig(string siteid)
        {
            _config = _config ?? new ApplicationConfigHelper();

            var response = new PelnorexConfigResponse();

            // The site id chooses only the service address. The entry points below are fetched by
            // type, without regard to site.
            response.ServiceAddress = _config.GetPropertyValue("PelnorexAccess", "GATDirect", siteid);

            // Get the access control entry points

            var entryPoints = new EntryPoints();
            // Retrieves every entry point whose barrier device type is AccessControl.
            var eps = entryPoints.RetrieveByType(BarrierDevice.AccessControl);

            // Each entry point is reduced to its id and its Pelnorex reader address.
            response.EntryPoints = eps.Select(e => new PelnorexEntryPoint
            {
                Id = e.EntryPointId,
                Address = e.PelnorexReader
            }).ToList();


            return Request.CreateResponse(HttpStatusCode.OK, response);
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

    }
}
