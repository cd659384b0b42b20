/*
 * Configures Web API. Attribute routes are enabled first, then two conventional routes are added,
 * and JSON is made available to clients that ask for text/html.
 */
using System.Net.Http.Headers;
using System.Web.Http;

namespace AccessControl
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API configuration and services
            config.MapHttpAttributeRoutes();

            // Web API routes
            config.Routes.MapHttpRoute(
                name: "monitor",
                routeTemplate: "{controller}/{action}/{id}",
                defaults: new {id = RouteParameter.Optional }
                );

            // Two- and three-segment paths already match "monitor". This route therefore serves
            // single-segment paths such as a POST to ButtonPressed, where the action is picked by
            // HTTP verb.
            config.Routes.MapHttpRoute(
                name: "api",
                routeTemplate: "{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            // Browsers list text/html in their Accept header, so this lets them receive JSON
            // instead of XML.
            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
        }
    }
}
