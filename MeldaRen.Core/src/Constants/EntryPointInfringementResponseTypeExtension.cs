/*
 * Two extension methods turn entry-point response enum values into display labels through switch
 * statements. Any value without a case, including an integer cast to the enum, falls to the empty
 * default and yields an empty string rather than throwing.
 */
namespace MeldaRen.Core.Constants
{
    public static class EntrypointResponseExtension
    {
        public static string GetString(this EntrypointResponse responseType)
        {
            // Starts empty so an unmatched value returns "" through the default branch.
            string response = "";
            switch (responseType)
            {
                case EntrypointResponse.None:
                    response = "None";
                    break;
                case EntrypointResponse.AllowEntry:
                    response = "Allow Entry";
                    break;
                // The label for ChargeInfringment is "Infringement Price Level", not a rewording
                // of the member name.
                case EntrypointResponse.ChargeInfringment:
                    response = "Infringement Price Level";
                    break;
                case EntrypointResponse.DenyEntry:
                    response = "Deny Entry";
                    break;
                default: break;
            }
            return response;
        }
    }

    /// <summary>
    /// Labels for EntrypointInfringementResponseType values, following the same empty-string
    /// default pattern as the class above.
    /// </summary>
    public static class EntryPointInfringementResponseTypeExtension
    {
        public static string GetString(this EntrypointInfringementResponseType responseType)
        {
            string response = "";
            switch (responseType)
            {
                case EntrypointInfringementResponseType.InvalidEntryTime:
                    response = "Invalid Entry Time";
                    break;
                // Labels say "Membership" where member names say Subscription, as for
                // NoPermittedSubscription and NoEntryPointSubscription below.
                case EntrypointInfringementResponseType.NoCurrentEntryPointSubscription:
                    response = "Membership Not In Date";
                    break;
                case EntrypointInfringementResponseType.UnpaidSales:
                    response = "Unpaid Sales";
                    break;
                case EntrypointInfringementResponseType.StatusRestriction:
                    response = "Status Restriction";
                    break;
                case EntrypointInfringementResponseType.ReceptionMessages:
                    response = "Reception Messages";
                    break;
                case EntrypointInfringementResponseType.PrimaryLinkUnpaidSales:
                    response = "Primary Link Unpaid Sales";
                    break;
                case EntrypointInfringementResponseType.OfficeMessages:
                    response = "Office Messages";
                    break;
                case EntrypointInfringementResponseType.NoPermittedSubscription:
                    response = "No Permitted Membership";
                    break;
                case EntrypointInfringementResponseType.NoPermittedSite:
                    response = "No Permitted Site";
                    break;
                case EntrypointInfringementResponseType.NoPermittedResource:
                    response = "No Permitted Resource";
                    break;
                case EntrypointInfringementResponseType.NoPermittedProduct:
                    response = "No Permitted Product";
                    break;
                case EntrypointInfringementResponseType.NoEntryPointSubscription:
                    response = "No Entry Point Membership";
                    break;
                default: break;
            }
            return response;
        }
    }
}
