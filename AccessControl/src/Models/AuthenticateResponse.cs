/*
 * Carries the result of a login: separate authentication and authorisation flags, the permitted
 * features, user and site display names, token values, the PC id and the user name. The class
 * holds properties only; nothing here fills or checks them.
 */
using System;
using System.Collections.Generic;

namespace AccessControl.Models
{
    public class AuthenticateResponse
    {
        public bool IsAuthenticated { get; set; }
        public bool IsAuthorised { get; set; }
        public bool IsGlobalSuperAdmin { get; set; }
        public List<Feature> PermittedFeatures { get; set; }
        public String AuthenticationErrorMessage { get; set; }
        public String FirstName { get; set; }
        public String LastName { get; set; }
        public String DisplayName { get; set; }
        public String CurrentSiteDescription { get; set; }
        public String AuthenticationToken { get; set; }
        public String PlaintTextToken { get; set; }
        public Int32 PcId { get; set; }
        public String UserName { get; set; }
    }
}
