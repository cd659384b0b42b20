/*
 * Bracketed placeholder tokens that subclasses such as the email template set inherit.
 */
namespace MeldaRen.Core.Constants
{
    public class CommonPlaceHolders
    {
        public const string OnlineBookingURL = "[OnlineBookingURL]";

        public const string Token = "[Token]";
    }
}
