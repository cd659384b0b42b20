using System;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants.Members;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Service
{
    //This class implements the 2 login methods that we defined in the app, they have the JOB of calling the local bit
    //and get the stuff back, and return it AS IS to whoever called them. the ILoginInfo and interfaces are defined in 
    // another namespace.
    public class Login : MeldaRen.Core.Interfaces.IloginService
    {
        /// <summary>
        /// Replaced on every call, so it holds the member from the latest check only.
        /// </summary>
        public Member Member { get; set; }

        // this function is called with an Id, and a validation (Pass, or PIN
        public ILoginInfo CheckLogin(string siteId, string identification, string validation)
        {
            //get the information.
            SystemConfigurations sysConfig = new SystemConfigurations(siteId, new string[] { "WebValidationType", "WebIdentificationType" });
            
            //chck first if the validation type of password is valid..
            int validationValueRead;
            string webValidationType = sysConfig.GetValueFromID("WebValidationType");
            // Bad configuration throws instead of returning a login result.
            if (!int.TryParse(webValidationType, out validationValueRead))
            {
                throw new Exception(string.Format("Error in configuration. Connect's Member Validation Type for site {0} is '{1}' which is not valid.", siteId, webValidationType));
            }
            // The cast goes through byte, so outside a checked context only the low byte survives,
            // e.g. 258 becomes 2, and nothing checks that the result names a defined type.
            ValidationType validationType = (ValidationType)(byte)validationValueRead;

            // does this site use secure password?
            MemberFacingConfig memberFacingConfig = new MemberFacingConfig();

            // Secure password overrides whatever the site configured, but only after the
            // configured value has parsed, so a bad setting still throws.
            if (memberFacingConfig.IsSecurePasswordSet())
            {
                validationType = Constants.Members.ValidationType.SecurePassword;
            }

            //now check to make sure the identitifcation type is valid.
            int identificationTypeValue;
            string webIdentificationType = sysConfig.GetValueFromID("WebIdentificationType");
            if (!int.TryParse(webIdentificationType, out identificationTypeValue))
            {
                throw new Exception(string.Format("Error in configuration. Connect's Member Identification Type for site {0} is '{1}' which is not valid.", siteId, webIdentificationType));
            }
            // Same byte cast as the validation type, e.g. 257 becomes 1.
            IdentificationType identificationType = (IdentificationType)(byte)identificationTypeValue;

            //instantiate the member
            this.Member = new Member(validationType, identificationType);

            //run the code to check for the member..
            LoginInfo loginInfo = Member.CheckMemberLogin(identification, validation, siteId, true, true);
            return loginInfo;
        }

        // this function is called when we need to check with a token. the token is IN the object..
        public ILoginInfo CheckLoginWithToken(string token)
        {
            //define the return result.
            LoginInfo returnResult = new LoginInfo();

            // decrypt the string
            Token createdToken = new Token();
            createdToken.Value = token;
            createdToken.Status = Token.TokenResultStatus.Encrypted;
            
            // try and parse - if it works, it must be as we encrypted it. BUT THAT doesnt meant that it IS valid
            if (!createdToken.Parse())
            {
                // Undecryptable, expired and surname-mismatched tokens all return GeneralFailure,
                // so the caller cannot tell them apart.
                returnResult.Result = MeldaRen.Core.Constants.LoginResult.GeneralFailure;
                return returnResult;
            }

            // the token datetime must be within the validity period.
            if ((DateTime.Now - createdToken.TokenDateTime).TotalMinutes > createdToken.ValidityMins)
            {
                // Age is measured in local time; with ValidityMins of 30, a token 30.5 minutes old
                // fails and one exactly 30 minutes old passes.
                returnResult.Result = MeldaRen.Core.Constants.LoginResult.GeneralFailure;
                return returnResult;
            }

            // get the member info..
            this.Member = new Member(createdToken.MemberID);

            // check member lastname matches..
            if (!this.Member.LastName.Equals(createdToken.MemberLastName, StringComparison.InvariantCultureIgnoreCase))
            {
                // The surname compare ignores case, so "smith" matches "Smith".
                returnResult.Result = MeldaRen.Core.Constants.LoginResult.GeneralFailure;
                return returnResult;
            }

            // Check for the age consent as well.

            if (this.Member.IsParentalConsentRequired(Member.BirthDate))
            {
                // The consent case returns NotMatched with the flag set and no MemberID.
                returnResult.IsParentalConsentRequired = true;
                returnResult.Result = MeldaRen.Core.Constants.LoginResult.NotMatched;
                return returnResult;

            }


            // if we get this far the member is valid.
            returnResult.MemberID = Member.MemberId;

            // we got it
            returnResult.Result = MeldaRen.Core.Constants.LoginResult.Success;
            return returnResult;
        }

    }
}
