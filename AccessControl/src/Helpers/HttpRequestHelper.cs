/*
 * Reads two optional custom headers from the ASP.NET context behind a Web API request.
 * DbConnectionIndex is read as an int that defaults to 0, and MeldarenProfiler as a bool. Both
 * fall back to their defaults when the request is null, not hosted under ASP.NET, or missing the
 * header.
 */
using System.Web;
using System.Net.Http;

namespace AccessControl.Helpers
{
    internal class HttpRequestHelper
    {
        /// <summary>
        /// Request header names looked up through HttpContextWrapper.Request.Headers.
        /// </summary>
        const string DBCONNECTIONINDEX = "DbConnectionIndex";
        const string MELDARENPROFILER = "MeldarenProfiler";

        /// <summary>
        /// "2" gives 2 and a missing or empty header gives 0. int.Parse throws FormatException for
        /// text such as "abc" and OverflowException beyond the int range. Negative values are
        /// returned as they are.
        /// </summary>
        internal int GetDbConnectionIndex(HttpRequestMessage httpRequestMessage)
        {

            int dbConnectionIndex = 0;

            // The MS_HttpContext property is only found when the request carries an
            // HttpContextWrapper in that entry.
            if (httpRequestMessage != null && httpRequestMessage.Properties.ContainsKey("MS_HttpContext"))
            {
                var ctx = httpRequestMessage.Properties["MS_HttpContext"] as HttpContextWrapper;
                if (ctx != null)
                {
                    var rHeaders = ctx.Request.Headers;
                    var cri = rHeaders.Get(DBCONNECTIONINDEX);
                    if (!string.IsNullOrEmpty(cri))
                    {
                        return int.Parse(cri);
                    }
                }
            }

            return dbConnectionIndex;
        }

        /// <summary>
        /// Same lookup as GetDbConnectionIndex for the MeldarenProfiler header, defaulting to false.
        /// bool.Parse accepts only "true" or "false" in any case, and throws on anything else, such
        /// as "1".
        /// </summary>
        internal bool GetUseSupportSqlProfilerApplicationName(HttpRequestMessage httpRequestMessage)
        {

            bool useProfiler = false;

            if (httpRequestMessage != null && httpRequestMessage.Properties.ContainsKey("MS_HttpContext"))
            {
                var ctx = httpRequestMessage.Properties["MS_HttpContext"] as HttpContextWrapper;
                if (ctx != null)
                {
                    var rHeaders = ctx.Request.Headers;
                    var cri = rHeaders.Get(MELDARENPROFILER);
                    if (!string.IsNullOrEmpty(cri))
                    {
                        return bool.Parse(cri);
                    }
                }
            }

            return useProfiler;
        }
    }
}
