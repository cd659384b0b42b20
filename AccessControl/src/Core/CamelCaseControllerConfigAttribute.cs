/*
 * Web API calls Initialize once for each controller type carrying this attribute. It swaps that
 * controller's JSON formatter for a new one whose contract resolver writes property names in
 * camelCase, while controllers without the attribute keep the global formatters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Formatting;
using System.Web.Http;
using System.Web.Http.Controllers;
using Newtonsoft.Json.Serialization;

namespace AccessControl.Core
{

    public class CamelCaseControllerConfigAttribute : Attribute, IControllerConfiguration
    {
        public void Initialize(HttpControllerSettings controllerSettings, HttpControllerDescriptor controllerDescriptor)
        {
            // Single throws if the settings hold zero or several JSON formatters. The replacement
            // is added at the end of the list, not in the removed one's position.
            JsonMediaTypeFormatter jsonFormatter =
               controllerSettings.Formatters.OfType<JsonMediaTypeFormatter>().Single()
               as JsonMediaTypeFormatter;
            controllerSettings.Formatters.Remove(jsonFormatter);
            jsonFormatter =
                new JsonMediaTypeFormatter
                {
                    SerializerSettings =
                       { ContractResolver = new CamelCasePropertyNamesContractResolver() }
                };
            controllerSettings.Formatters.Add(jsonFormatter);
        }
    }
}
