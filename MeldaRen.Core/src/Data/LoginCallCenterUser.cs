using System;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Member Detail DataBase Access class
    /// </summary>
    class LoginCallCenterUser : BaseDataObject
    {
        /// <summary>
        /// Constructor for initializing the connection parameter and database name for the member login database 
        /// </summary>
        public LoginCallCenterUser()
            : base()
        {

        }

        /// <summary>
        /// Constructor for initializing the connection parameter and database name for the passed database 
        /// </summary>
        /// <param name="databasePrefixName"></param>
        public LoginCallCenterUser(DatabasePrefix databasePrefixName)
            : base(databasePrefixName)
        {

        }

        /// <summary>
        /// Check if it is call center user.
        /// </summary>
        /// <param name="identificationID"></param>
        /// <param name="validationID"></param>
        /// <returns></returns>
        public bool IsCallCenterUser(string identificationID, string validationID)
        {
            // Parameters are not reset first, so values from an earlier call on this object may
            // also be sent.
            SetInputParameter("@IdentifierVal", SqlDbType.NVarChar, identificationID);
            SetInputParameter("@ValidatorVal", SqlDbType.NVarChar, validationID);

            // A NULL or DBNull scalar converts to false, so no result row means not a call-centre
            // user.
            bool isCallCenterUser = Convert.ToBoolean(ExecuteScalar("GCUSP_CallCenterUserLogin"));
            return isCallCenterUser;
        }
    }
}
