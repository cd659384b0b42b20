using System.Net.Http;
using System.Web.Http;
using AccessControl.Handlers;
using AccessControl.Helpers;
using AccessControl.Models;
using AccessControl.ResponseTypes;
using Newtonsoft.Json.Linq;

namespace AccessControl.Controllers
{
    public class ButtonPressedController : ApiController
    {

        private string GetToken(JToken value, string token)
        {
            if (value[token] != null)
                return value[token].ToString();
            return "";
        }

        private int GetTokenInt(JToken value, string token)
        {
            if (value[token] != null)
                return System.Convert.ToInt32(value[token].ToString());
            return 0;
        }
    }
}
