/*
 * Parses the installing version reported by UtilityHelper into a System.Version; if TryParse
 * fails, it leaves null, so the response carries a null VersionNumber.
 */
using System.Web.Http;
using AccessControl.Core;
using AccessControl.Helpers;
using AccessControl.Models;

namespace AccessControl.Controllers
{
    [CamelCaseControllerConfig]
    public class UtilsController : ApiController
    {
        [DoLogging]
        [HttpGet]
        public VersionResponse Version()
        {
            UtilityHelper utilityHelper = new UtilityHelper();
            
            System.Version.TryParse(utilityHelper.GetInstallingVersion(), out System.Version installedVerison);
            return new VersionResponse { VersionNumber = installedVerison};
        }
    }
}
