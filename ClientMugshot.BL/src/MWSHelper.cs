using System;
using System.ServiceModel;
using ClientMugshot.BL.MWS.Member;

namespace ClientMugshot.BL
{
    /// <summary>
    /// Calls the member web service (SOAP) at the configured URL; every call carries the
    /// configured user, password and application name in its AuthHeader.
    /// </summary>
    public class MWSHelper : IMWSHelper
    {
        /// <summary>
        /// The member's names ("first names last name"), or null when the service knows no such member.
        /// </summary>
        public string GetMemberById(string memberID, MugshotConfig config)
        {
            Member member = Call(config, client => client.RetrieveMember(CreateAuthHeader(config), int.Parse(memberID)));

            if (member == null || member.Id == 0)
            {
                return null;
            }

            return (member.FirstNames + " " + member.LastName).Trim();
        }

        public void AddMemberPicture(string memberID, string base64EncodedImage, MugshotConfig config)
        {
            Call(config, client =>
            {
                client.AddPicture(CreateAuthHeader(config), int.Parse(memberID), base64EncodedImage);
                return true;
            });
        }

        private static AuthHeader CreateAuthHeader(MugshotConfig config)
        {
            return new AuthHeader { Username = config.MwsUserId, Password = config.MwsPassword, AppName = config.MwsAppName };
        }

        /// <summary>
        /// Runs one call on a client for the configured address, closing it afterwards (aborting
        /// it when the call failed).
        /// </summary>
        private static T Call<T>(MugshotConfig config, Func<MembersSoapClient, T> call)
        {
            var address = new Uri(config.MwsUrl);
            var binding = new BasicHttpBinding(address.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue
            };
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            var client = new MembersSoapClient(binding, new EndpointAddress(address));

            try
            {
                T result = call(client);
                client.Close();
                return result;
            }
            catch
            {
                client.Abort();
                throw;
            }
        }
    }
}
