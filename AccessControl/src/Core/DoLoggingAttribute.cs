/*
 * Writes an audit log line before each Web API action this filter decorates. The line holds the
 * client name and IP from the HTTP helper, a signature built from the controller, action and
 * argument values, and the query string. A failure while gathering or writing these is caught and
 * logged as an error.
 */
using System;
using System.Linq;
using System.Web.Http.Filters;

namespace AccessControl.Core
{
    public class DoLoggingAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
            // Created outside the try so that the catch block can use it to log the error.
            Helpers.LogHelper logHelper = new Helpers.LogHelper();
            try
            {
                Helpers.HttpHelper oHttpHelper = new Helpers.HttpHelper();
                string sClientName;
                string sClientIP = oHttpHelper.GetClientIpAddress(actionContext.Request, out sClientName);
                string sSignature = GetSignature(actionContext);
                string sQueryString = GetQueryString(actionContext);

                string sMessage = string.Format("\nClientName: {0}\nClientIP: {1}\nSignature: {2}\nQueryString: {3}\n", sClientName, sClientIP, sSignature, sQueryString);
                logHelper.Info.Log(sMessage);
            }
            catch (Exception ex)
            {
                string sMessage = string.Format("Error in OnActionExecuting logging audit info\n{0}\n", ex.Message);
                logHelper.Error.Log(sMessage);
            }

            // Reached even when logging throws, because the catch handles the exception.
            base.OnActionExecuting(actionContext);
        }

        private string GetSignature(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
            string[] aArgumentValues = actionContext.ActionArguments.Select(e => (e.Value == null) ? null : e.Value.ToString()).ToArray();
            string sControllerName = actionContext.ActionDescriptor.ControllerDescriptor.ControllerName;
            // The placeholders are reordered so that the controller name comes first, e.g. "Users
            // GetById(5)". Null arguments join as empty text.
            string sSignature = string.Format("{2} {0}({1})", actionContext.ActionDescriptor.ActionName, string.Join(", ", aArgumentValues), sControllerName);
            return sSignature;
        }

        private string GetQueryString(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
            string sQueryString = actionContext.Request.RequestUri.Query;
            // A non-empty Query starts with '?', so "?a=1&b=2" becomes "a=1, b=2".
            if (sQueryString.StartsWith("?")) { sQueryString = sQueryString.Substring(1); }
            sQueryString = sQueryString.Replace("&", ", ");
            return sQueryString;
        }
    }
}
