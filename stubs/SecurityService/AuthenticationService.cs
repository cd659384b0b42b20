// Security service stand-in (see Program.cs): AuthenticationService.svc.
using System;
using System.Data.SqlClient;
using System.ServiceModel;
using Meldaren.Leisure.Security.Entities;
using Meldaren.Security.Client.Common.AuthenticationService;
using DbCrypto = EncryptionManager.Crypto;
using DbCryptoAlgorithm = EncryptionManager.CryptoAlgorithmTypeEnum;

namespace SecurityServiceStandIn
{
    /// <summary>
    /// 019's authentication contract, with the one operation the installers (013's own copy of the contract) ask
    /// besides: AuthenticateDbCredentials, as 013 declares it.
    /// </summary>
    [ServiceContract(Name = "IAuthenticationService", Namespace = "http://tempuri.org/")]
    public interface IAuthenticationServiceHost : IAuthenticationService
    {
        [OperationContract(Action = "http://tempuri.org/IAuthenticationService/AuthenticateDbCredentials", ReplyAction = "http://tempuri.org/IAuthenticationService/AuthenticateDbCredentials")]
        Guid? AuthenticateDbCredentials(string appName, string dbprefix, string dbserver, string dbuser, string dbpass);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class AuthenticationService : IAuthenticationServiceHost
    {
        readonly SecurityStore _store;

        public AuthenticationService(SecurityStore store)
        {
            _store = store;
        }

        public LoginResult Login(UserCredentials credentials)
        {
            LoginResponse response;
            lock (_store)
                response = _store.SignIn(credentials.UserName, credentials.Password, null, true);
            return new LoginResult
            {
                AuthToken = response.AuthToken,
                LoggedInUser = response.LoggedInUser,
                Message = response.Message,
                Status = response.IsAuthenticated ? ResultStatus.Success : ResultStatus.Failure,
            };
        }

        /// <summary>A request with a token has the token checked; one without signs in with its user name and password.</summary>
        public LoginResponse AuthenticateRequest(LoginRequest loginRequest)
        {
            lock (_store)
            {
                if (loginRequest.AuthToken.HasValue)
                    return _store.CheckToken(loginRequest.AuthToken.Value, loginRequest.ApplicationName, loginRequest.IgnoreAppNameForPermission);
                return _store.SignIn(loginRequest.UserName, loginRequest.Password, loginRequest.ApplicationName, loginRequest.IgnoreAppNameForPermission);
            }
        }

        public LoginWithDetailsResponse AuthenticateRequestWithDetails(LoginRequest loginRequest)
        {
            return new LoginWithDetailsResponse(AuthenticateRequest(loginRequest));
        }

        /// <summary>Logout: the token's session ends; false when there was none.</summary>
        public bool ClearCache(Guid authToken)
        {
            lock (_store)
                return _store.Logout(authToken);
        }

        /// <summary>
        /// Database credentials (the password encrypted as 012 sends it, with 005's Rijndael) that open a
        /// connection to the named SQL Server give a session of the admin user; any others give null.
        /// </summary>
        public Guid? AuthenticateDbCredentials(string appName, string dbprefix, string dbserver, string dbuser, string dbpass)
        {
            try
            {
                var connection = new SqlConnectionStringBuilder
                {
                    DataSource = dbserver,
                    UserID = dbuser,
                    Password = DbCrypto.Decryptor(dbpass, DbCryptoAlgorithm.Rijndael),
                    ConnectTimeout = 15,
                };
                using (var sql = new SqlConnection(connection.ConnectionString))
                    sql.Open();
            }
            catch (Exception)
            {
                return null;
            }
            lock (_store)
                return _store.OpenAdminSession();
        }
    }
}
