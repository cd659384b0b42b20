/*
 * Declares lookups of configuration values by category and property key, optionally scoped to a
 * site, plus a settable application identifier.
 */
using AccessControl.Models;
using System.Net.Http;
using Newtonsoft.Json;

namespace AccessControl.Helpers
{
    public interface IApplicationConfigHelper
    {
        string GetPropertyValue(string category, string propertyKey);

        string AppID { get; set; }

        string GetPropertyValue(string category, string propertyKey, string siteId);

        string GetSystemConfiguration(string siteId, string propertyKey);

    }

}
