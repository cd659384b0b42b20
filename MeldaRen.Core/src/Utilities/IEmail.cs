/*
 * Contract for sending one email through SMTP settings passed in on each call. Every overload
 * repeats the previous one's parameters and appends one more, first HTML content and then a
 * directory location, and each returns a bool. ErrorMessage is a settable string alongside these
 * results.
 */
using System.Net.Mail;

namespace MeldaRen.Core.Utilities
{
    public interface IEmail
    {
        string ErrorMessage { get; set; }

        bool SendEmail(int port, string host, bool useDefaultCredentials, string userName, string password, string subject, string content, string toEmail, string fromEmail, bool enableSSL, SmtpDeliveryMethod deliveryMethod);

        bool SendEmail(int port, string host, bool useDefaultCredentials, string userName, string password, string subject, string content, string toEmail, string fromEmail, bool enableSSL, SmtpDeliveryMethod deliveryMethod, string htmlContent);

        bool SendEmail(int port, string host, bool useDefaultCredentials, string userName, string password, string subject, string content, string toEmail, string fromEmail, bool enableSSL, SmtpDeliveryMethod deliveryMethod, string htmlContent, string directoryLocation);
    }
}
