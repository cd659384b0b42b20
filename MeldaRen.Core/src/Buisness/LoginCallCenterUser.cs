/*
 * Asks the system-database data object whether the identification and validation pair belongs to a
 * call center user, and reports the answer as Success or CallCenterLoginFailure in a new
 * LoginInfo.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Transport.ResultObjects;


namespace MeldaRen.Core.Buisness
{
    public class LoginCallCenterUser : BaseBusinessObject
    {
        public ILoginInfo CheckIfCallCenterUser(string identificationID, string validationID)
        {
            bool returnMessage = false;
            LoginInfo loginInfo = new LoginInfo();
            var loginCallCenterUser = new Data.LoginCallCenterUser(Data.BaseObjects.BaseDataObject.DatabasePrefix.System);
            // Only the boolean is used, so any false answer from the data layer becomes
            // CallCenterLoginFailure.
            returnMessage = loginCallCenterUser.IsCallCenterUser(identificationID, validationID);

            if (returnMessage)
                loginInfo.Result = LoginResult.Success;
            else
                loginInfo.Result = LoginResult.CallCenterLoginFailure;

            return loginInfo;
        }
    }
}
