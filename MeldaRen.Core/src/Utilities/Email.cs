using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.Utilities
{
    /// <summary>
    /// An e-mail that is itself the MailMessage it sends: the body can be filled from a template
    /// file whose placeholders are resolved from custom strings first, then from this class's
    /// public properties by name, case-insensitively.
    /// </summary>
    public class Email : MailMessage, IEmail
    {
        // constants 
        #region "Email Data"

        private const string DATA_NOT_FOUND = "Data Not Found";
        /// <summary>
        /// Matched with Regex.IsMatch and no anchors, so any string that merely contains an
        /// address-like run passes IsValid.
        /// </summary>
        public const string EMAIL_REG_EXPR = @"\w+([+.'-]\w+)*([-])*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
        /// <summary>
        /// Control characters from 0x01 to 0x1F, which covers tab, line feed and carriage return.
        /// </summary>
        private const string INVALID_ASCII_REGX = @"[\x01-\x1F]";
        private const string DEFAULT_FROM_ADDRESS = "support@mailer.example";
        private const string DEFAULT_TO_ADDRESS = "support@mailer.example";

        #endregion "Email Data"

        #region "Enum"

        /// <summary>
        /// Only the last error set is kept, so when both subject and content are empty, No_Content
        /// wins.
        /// </summary>
        public enum MailError
        {
            None = 0,
            No_RecipientsSpecified,
            No_SenderAddress,
            No_Subject,
            No_Content,
            SmtpException
        }

        #endregion "Enum"

        #region "Variables"

        private Member _Member;
        private SystemConfigurations _SiteConfigurations;
        private string _templatePath;
        private Dictionary<string, string> _customValues;
        private ErrorWeighting<MailError> _message;

        #endregion "Variables"

        #region "Properties"

        /// <summary>
        /// Gets or Sets the EmailMessage
        /// </summary>
        public ErrorWeighting<MailError> Message
        {
            get { return _message; }
            set { _message = value; }
        }

        /// <summary>
        /// Gets the Member Name
        /// </summary>
        public string MemberName
        {
            get
            {
                string name = string.Empty;
                if (_Member != null)
                {
                    // Any public property can be named as a placeholder, so every getter here must
                    // return a non-null value or template filling throws on ToString.
                    name = _Member.GetFullName(false);
                }
                return name;
            }
        }

        /// <summary>
        /// Gets the Member Id
        /// </summary>
        public string MemberId
        {
            get
            {
                string id = string.Empty;
                if (_Member != null)
                {
                    id = _Member.MemberId.ToString();
                }
                return id;
            }
        }

        /// <summary>
        /// Gets the Site PhoneNumber
        /// </summary>
        public string SitePhoneNumber
        {
            get
            {
                string number = string.Empty;
                if (_SiteConfigurations != null)
                {
                    number = _SiteConfigurations.GetValueFromID("SiteTelephoneNumber");
                }
                return number;
            }
        }

        /// <summary>
        /// Gets the Site Address
        /// </summary>
        public string SiteEmailAddress
        {
            get
            {
                string address = string.Empty;
                if (_SiteConfigurations != null)
                {
                    address = _SiteConfigurations.GetValueFromID("WebReturnEmailAddress");
                }
                return address;
            }
        }

        /// <summary>
        /// gets the fax number
        /// </summary>
        public string SiteFaxNumber
        {
            get
            {
                string fax = string.Empty;
                if (_SiteConfigurations != null)
                {
                    fax = _SiteConfigurations.GetValueFromID("SiteFaxNumber");
                }
                return fax;
            }
        }

        /// <summary>
        /// Gets the Database Name
        /// </summary>
        public string DatabaseName
        {
            get
            {
                string dbname = string.Empty;
                if (_SiteConfigurations != null)
                {
                    dbname = _SiteConfigurations.GetValueFromID("databasename");
                }
                return dbname;
            }
        }

        /// <summary>
        /// Gets the Site Address
        /// </summary>
        public string SiteAddress
        {
            get
            {
                string address = string.Empty;
                if (_SiteConfigurations != null)
                {
                    address = _SiteConfigurations.GetValueFromID("SiteAddress");
                }
                return address;
            }
        }

        /// <summary>
        /// gets the Long date
        /// </summary>
        public string LongDate
        {
            // Uses the thread's current culture at the time the template is filled.
            get { return DateTime.Now.ToLongDateString(); }
        }

        /// <summary>
        /// gets the time 
        /// </summary>
        public string Time
        {
            get { return DateTime.Now.ToString("HH:mm"); }
        }

        /// <summary>
        /// gets the Long date with the 2nd language
        /// </summary>
        public string LongDate2ndLang
        {
            // Swaps the thread culture and restores it, because ToLongDateString has no overload
            // taking a culture; if the swap throws, the restore is skipped.
            get
            {
                // An invalid culture name throws here, and so does the placeholder fill that reads
                // this property.
                CultureInfo culture = new CultureInfo(_SecondLanguageCulture);
                CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = culture;
                string longDate = DateTime.Now.ToLongDateString();
                Thread.CurrentThread.CurrentCulture = currentCulture;

                return longDate;
            }
        }

        /// <summary>
        /// gets the time with the 2nd language
        /// </summary>
        public string Time2ndLang
        {
            get { return DateTime.Now.ToString("HH:mm", new CultureInfo(_SecondLanguageCulture)); }
        }

        /// <summary>
        /// Falls back to en-GB unless a constructor that takes a culture sets it; a null culture
        /// from EmailRequest overwrites this and makes the two 2ndLang properties throw.
        /// </summary>
        private string _SecondLanguageCulture = "en-GB";

        #endregion "Properties"

        #region "Constructors"

        /// <summary>
        /// Constructor
        /// </summary>
        public Email()
        {
        }

        /// <summary>
        /// Constructor for setting basic Site and member information
        /// </summary>
        /// <param name="siteId">site id</param>
        /// <param name="memberId">  member id</param>
        /// <param name="emailSubject"> email subject</param>
        /// <param name="templatePathWithFileName"> template form path with filename </param>
        public Email(string siteId, int memberId, string emailSubject, string templatePathWithFileName)
            : base(DEFAULT_FROM_ADDRESS, DEFAULT_TO_ADDRESS)
        {
            // The base constructor needs a valid recipient, so the default is added and then
            // removed here; To is empty when the member has no primary e-mail.
            To.Clear();
            _Member = new Member(memberId);
            _SiteConfigurations = new SystemConfigurations(siteId);

            // Unlike the other member constructors, the address is not checked with IsValid, so a
            // malformed one makes To.Add throw.
            if (!string.IsNullOrEmpty(_Member.GetPrimaryEmail())) To.Add(_Member.GetPrimaryEmail());

            string fromEmailAddress = _SiteConfigurations.GetValueFromID("WebReturnEmailAddress");
            if (!string.IsNullOrEmpty(fromEmailAddress))
            {
                From = new MailAddress(fromEmailAddress);
            }
            else
            {
                // A site with no return address cannot build a member e-mail at all.
                throw new Exception("Missing From email address");
            }
            _templatePath = templatePathWithFileName;
            Subject = emailSubject;
            _customValues = new Dictionary<string, string>();
            _message = new ErrorWeighting<MailError>();
        }

        /// <summary>
        /// Constructor for setting basic Site and member information
        /// </summary>
        /// <param name="SiteConfigurations">Site Configuration Object</param>
        /// <param name="memberId">Member Id</param>
        /// <param name="emailSubject">Email Subject</param>
        /// <param name="templatePathWithFileName">Template path</param>
        public Email(SystemConfigurations SiteConfigurations, int memberId, string emailSubject, string templatePathWithFileName)
            : base(DEFAULT_FROM_ADDRESS, DEFAULT_TO_ADDRESS)
        {
            To.Clear();
            _Member = new Member(memberId);
            _SiteConfigurations = SiteConfigurations;
            _templatePath = templatePathWithFileName;
            _customValues = new Dictionary<string, string>();
            _message = new ErrorWeighting<MailError>();

            string mail = _Member.GetPrimaryEmail();
            // An invalid member address is skipped silently, and sending then fails with
            // No_RecipientsSpecified.
            if (!string.IsNullOrEmpty(mail) && IsValid(mail))
            {
                To.Add(mail);
            }
            string fromEmailAddress = _SiteConfigurations.GetValueFromID("WebReturnEmailAddress");

            if (!string.IsNullOrEmpty(fromEmailAddress))
            {
                From = new MailAddress(fromEmailAddress);
            }
            else
            {
                throw new Exception("Missing From email address");
            }
            Subject = emailSubject;
        }

        /// <summary>
        /// Constructor for setting basic Site and member information
        /// </summary>
        /// <param name="SiteConfigurations">Site Configuration Object</param>
        /// <param name="memberId">Member Id</param>
        /// <param name="emailSubject">Email Subject</param>
        /// <param name="templatePathWithFileName">template path</param>
        /// <param name="secondLanguageCulture">tempalte 2nd language culture</param>
        public Email(SystemConfigurations SiteConfigurations, int memberId, string emailSubject, string templatePathWithFileName, string secondLanguageCulture)
            : base(DEFAULT_FROM_ADDRESS, DEFAULT_TO_ADDRESS)
        {
            To.Clear();
            _SecondLanguageCulture = secondLanguageCulture;
            _Member = new Member(memberId);
            _SiteConfigurations = SiteConfigurations;
            _templatePath = templatePathWithFileName;
            _customValues = new Dictionary<string, string>();
            _message = new ErrorWeighting<MailError>();

            string mail = _Member.GetPrimaryEmail();
            if (!string.IsNullOrEmpty(mail) && IsValid(mail))
            {
                To.Add(mail);
            }
            string fromEmailAddress = _SiteConfigurations.GetValueFromID("WebReturnEmailAddress");

            if (!string.IsNullOrEmpty(fromEmailAddress))
            {
                From = new MailAddress(fromEmailAddress);
            }
            else
            {
                throw new Exception("Missing From email address");
            }
            Subject = emailSubject;
        }

        /// <summary>
        /// where we can build an email for the very generic case, where we override : sys config , 2 lang , and possibly list of
        //  other extra receivers emails
        /// </summary>
        /// <param name="request"></param>
        public Email(EmailRequest request)
            : base(DEFAULT_FROM_ADDRESS, DEFAULT_TO_ADDRESS)
        {
            To.Clear();
            _SecondLanguageCulture = request.SecondLanguageCulture;
            _Member = new Member(request.MemberId);
            _SiteConfigurations = request.SiteConfigurations;
            _templatePath = request.TemplatePathWithFileName;

            _customValues = new Dictionary<string, string>();
            _message = new ErrorWeighting<MailError>();

            string mail = _Member.GetPrimaryEmail();
            if (!string.IsNullOrEmpty(mail) && IsValid(mail))
            {
                To.Add(mail);
            }

            // Extra receivers without an address are skipped; a malformed address makes To.Add throw
            // and the constructor fails.
            if (request.ExtraReceiversIDs != null && request.ExtraReceiversIDs.Count > 0)
            {
                foreach (int receiverID in request.ExtraReceiversIDs)
                {
                    Member receiver = new Member(receiverID);
                    string receiverMail = receiver.GetPrimaryEmail();
                    if (!string.IsNullOrEmpty(receiverMail)) To.Add(receiverMail);
                }
            }

            string fromEmailAddress = _SiteConfigurations.GetValueFromID("WebReturnEmailAddress");
            if (string.IsNullOrEmpty(fromEmailAddress))
            {
                throw new Exception("Missing From email address");
            }
            From = new MailAddress(fromEmailAddress);

            // This constructor only sets the two fields that hold template state; the custom
            // values and message are created before any recipient lookup.
            Subject = request.EmailSubject;
        }

        /// <summary>
        /// constructor for sending email
        /// </summary>
        /// <param name="fromAddress">From Email Address</param>
        /// <param name="toAddress">To Email Address</param>
        /// <param name="subject">Subject</param>
        /// <param name="templatePathWithFileName">Template Path</param>
        public Email(string fromAddress, string toAddress, string subject, string templatePathWithFileName)
            : base(fromAddress, toAddress)
        {
            // Recipient and sender are taken as given; MailMessage throws on a malformed address.
            Subject = subject;
            _templatePath = templatePathWithFileName;
            _customValues = new Dictionary<string, string>();
            _message = new ErrorWeighting<MailError>();
        }

        /// <summary>
        /// constructor for sending email
        /// </summary>
        /// <param name="fromAddress">From Email Address</param>
        /// <param name="toAddress">To Email Address</param>
        /// <param name="subject">Subject</param>
        /// <param name="templatePathWithFileName">Template Path</param>
        /// <param name="emailbody">Email Body</param>
        public Email(string fromAddress, string toAddress, string subject, string templatePathWithFileName, string emailbody)
            : base(fromAddress, toAddress)
        {
            // No template path is kept, so the overload that reads the template leaves this body
            // as it is.
            Subject = subject;
            Body = emailbody;
            _customValues = new Dictionary<string, string>();
            _message = new ErrorWeighting<MailError>();
        }

        #endregion "Constructors"

        #region "IEmail Members"

        /// <summary>
        /// Sends the email
        /// </summary>
        /// <returns></returns>
        public bool SendEmail()
        {
            // Port 0 and an empty host mean the SmtpClient keeps its configured defaults,
            // typically from the mailSettings section.
            return SendEmail(0, String.Empty, true, String.Empty, String.Empty);
        }

        /// <summary>
        /// Overloaded Send Email method
        /// </summary>
        /// <param name="port">SMTP Port Number</param>
        /// <param name="host">SMTP Host Name</param>
        /// <param name="useDefaultCredentials">Is Default credentials to be used</param>
        /// <param name="userName">Username</param>
        /// <param name="password">Password</param>
        /// <param name="subject">Message Subject</param>
        /// <param name="content">Message Content</param>
        /// <param name="toEmail">To email address</param>
        /// <param name="fromEmail">From email address</param>
        /// <param name="enableSSL"></param>
        /// <param name="deliveryMethod">Delivery Method</param>
        /// <returns></returns>
        public bool SendEmail(int port, string host, bool useDefaultCredentials, string userName, string password, string subject, string content, string toEmail, string fromEmail, bool enableSSL, SmtpDeliveryMethod deliveryMethod)
        {
            return SendEmail(port, host, useDefaultCredentials, userName, password, subject, content, toEmail, fromEmail, enableSSL, deliveryMethod, null, String.Empty);
        }

        /// <summary>
        /// Overloaded Send Email method
        /// </summary>
        /// <param name="port">SMTP Port Number</param>
        /// <param name="host">SMTP Host Name</param>
        /// <param name="useDefaultCredentials">Is Default credentials to be used</param>
        /// <param name="userName">Username</param>
        /// <param name="password">Password</param>
        /// <param name="subject">Message Subject</param>
        /// <param name="content">Message Content</param>
        /// <param name="toEmail">To email address</param>
        /// <param name="fromEmail">From email address</param>
        /// <param name="enableSSL"></param>
        /// <param name="deliveryMethod">Delivery Method</param>
        /// <param name="htmlContent">Html Content</param>
        /// <returns></returns>
        public bool SendEmail(int port, string host, bool useDefaultCredentials, string userName, string password, string subject, string content, string toEmail, string fromEmail, bool enableSSL, SmtpDeliveryMethod deliveryMethod, string htmlContent)
        {
            return SendEmail(port, host, useDefaultCredentials, userName, password, subject, content, toEmail, fromEmail, enableSSL, deliveryMethod, htmlContent, String.Empty);
        }

        /// <summary>
        /// Overloaded Send Email method
        /// </summary>
        /// <param name="port">SMTP Port Number</param>
        /// <param name="host">SMTP Host Name</param>
        /// <param name="useDefaultCredentials">Is Default credentials to be used</param>
        /// <param name="userName">Username</param>
        /// <param name="password">Password</param>
        /// <param name="subject">Message Subject</param>
        /// <param name="content">Message Content</param>
        /// <param name="toEmail">To email address</param>
        /// <param name="fromEmail">From email address</param>
        /// <param name="enableSSL"></param>
        /// <param name="deliveryMethod">Delivery Method</param>
        /// <param name="htmlContent">Html Content</param>
        /// <param name="pickupDirectory">Pickup Directrory</param>
        /// <returns></returns>
        public bool SendEmail(int port, string host, bool useDefaultCredentials, string userName, string password, string subject, string content, string toEmail, string fromEmail, bool enableSSL, SmtpDeliveryMethod deliveryMethod, string htmlContent, String directoryLocation)
        {
            // Sends a separate message built from the arguments; this instance's To, From, Subject
            // and Body are not used.
            bool result = false;

            //create new error message if required...
            Message = Message ?? new ErrorWeighting<MailError>();

            // Subject and content checks only record a warning; the mail is still sent, and the
            // later warning overwrites the earlier one.
            if (!String.IsNullOrEmpty(toEmail))
            {
                if (fromEmail != null && !String.IsNullOrEmpty(fromEmail))
                {
                    if (String.IsNullOrEmpty(subject))
                    {
                        _message.Error = MailError.No_Subject;
                        _message.ErrorWeight = ErrorWeights.Warning;
                    }
                    if (String.IsNullOrEmpty(content))
                    {
                        _message.Error = MailError.No_Content;
                        _message.ErrorWeight = ErrorWeights.Warning;
                    }

                    SmtpClient mailClient = new SmtpClient();
                    if (port != 0) mailClient.Port = port;
                    if (!String.IsNullOrEmpty(host)) mailClient.Host = host;
                    // UseDefaultCredentials is applied only when both port and host are given, but
                    // Credentials is replaced whenever it is false, so explicit credentials win
                    // either way.
                    if ((port != 0) && !String.IsNullOrEmpty(host))
                        mailClient.UseDefaultCredentials = useDefaultCredentials;
                    if (!useDefaultCredentials)
                    {
                        mailClient.Credentials = new NetworkCredential(userName, password);
                    }
                    mailClient.EnableSsl = enableSSL;
                    mailClient.DeliveryMethod = deliveryMethod;
                    // in case of pickup SMTP Delivery method then we have to set the directory...
                    if (mailClient.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory &&
                        !string.IsNullOrEmpty(directoryLocation))
                    {
                        mailClient.PickupDirectoryLocation = directoryLocation;
                    }
                    try
                    {
                        MailMessage mailMessage = new MailMessage(
                            fromEmail, toEmail, subject, content);
                        // HTML content replaces the plain content rather than being added as an
                        // alternate view.
                        if (!String.IsNullOrEmpty(htmlContent))
                        {
                            mailMessage.Body = htmlContent;
                            mailMessage.BodyEncoding = Encoding.UTF8;
                            mailMessage.IsBodyHtml = true;
                        }

                        mailClient.Send(mailMessage);
                        result = true;
                    }
                    catch (SmtpException sex)
                    {
                        _message.Error = MailError.SmtpException;
                        _message.ErrorWeight = ErrorWeights.Error;
                        ErrorMessage = sex.Message;
                        result = false;
                    }
                }
                else
                {
                    _message.Error = MailError.No_SenderAddress;
                    _message.ErrorWeight = ErrorWeights.Error;
                }
            }
            else
            {
                _message.Error = MailError.No_RecipientsSpecified;
                _message.ErrorWeight = ErrorWeights.Error;
            }
            return result;
        }

        /// <summary>
        /// To get the body of the email message.
        /// </summary>
        /// <returns></returns>
        public string GetBodyToSend()
        {
            // Reads and fills the template, using the HTML placeholder syntax for an .html file.
            bool isHtml = false;
            string template = GetTemplate(out isHtml);
            return replacePlaceHolders(template, isHtml);
        }

        /// <summary>
        /// Overloaded Send Email method
        /// </summary>
        /// <param name="port">SMTP Port Number</param>
        /// <param name="host">SMTP Host Name</param>
        /// <param name="useDefaultCredentials">Is Default credentials to be used</param>
        /// <param name="userName">Username</param>
        /// <param name="password">Password</param>
        /// <returns></returns>
        public bool SendEmail(int port, string host, bool useDefaultCredentials, string userName, string password)
        {
            return SendEmail(port, host, useDefaultCredentials, userName, password, SmtpDeliveryMethod.Network, false, String.Empty);
        }

        /// <summary>
        /// Overloaded Send Email method
        /// </summary>
        /// <param name="port">SMTP Port Number</param>
        /// <param name="host">SMTP Host Name</param>
        /// <param name="useDefaultCredentials">Is Default credentials to be used</param>
        /// <param name="userName">Username</param>
        /// <param name="password">Password</param>
        /// <param name="deliveryMethod">Delivery Method</param>
        /// <param name="enableSSL"></param>
        /// <param name="pickupDirectory">Pickup Directory</param>
        /// <returns></returns>
        public bool SendEmail(int port, string host, bool useDefaultCredentials, string userName, string password, SmtpDeliveryMethod deliveryMethod, bool enableSSL, String directoryLocation)
        {
            // Fills the body from the template before validation, so an empty or unreadable
            // template leaves Body empty, which only yields a warning.
            bool result;

            if (!String.IsNullOrEmpty(_templatePath) && !String.IsNullOrEmpty(_templatePath.Trim()))
            {
                /* get html template */
                bool isHtml = false;
                // Reading the template rewrites _templatePath, so later calls reuse the resolved
                // path.
                Body = replacePlaceHolders(GetTemplate(out isHtml), isHtml);
                /* set email mode to be html if contents are html*/
                if (isHtml)
                {
                    BodyEncoding = Encoding.UTF8;
                    IsBodyHtml = true;
                }
            }

            result = false;
            //create new error message if required...
            Message = Message ?? new ErrorWeighting<MailError>();
            if (To.Count > 0)
            {
                if (From != null && !String.IsNullOrEmpty(From.Address))
                {
                    if (String.IsNullOrEmpty(Subject))
                    {
                        _message.Error = MailError.No_Subject;
                        _message.ErrorWeight = ErrorWeights.Warning;
                    }
                    if (String.IsNullOrEmpty(Body))
                    {
                        _message.Error = MailError.No_Content;
                        _message.ErrorWeight = ErrorWeights.Warning;
                    }

                    SmtpClient mailClient = new SmtpClient();
                    if (port != 0) mailClient.Port = port;
                    if (!String.IsNullOrEmpty(host)) mailClient.Host = host;
                    if ((port != 0) && !String.IsNullOrEmpty(host))
                        mailClient.UseDefaultCredentials = useDefaultCredentials;
                    if (!useDefaultCredentials)
                    {
                        mailClient.Credentials = new NetworkCredential(userName, password);
                    }
                    mailClient.DeliveryMethod = deliveryMethod;
                    mailClient.EnableSsl = enableSSL;
                    // in case of pickup SMTP Delivery method then we have to set the directory...
                    if (mailClient.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory &&
                        !string.IsNullOrEmpty(directoryLocation))
                    {
                        mailClient.PickupDirectoryLocation = directoryLocation;
                    }
                    try
                    {
                        mailClient.Send(this);
                        result = true;
                    }
                    catch (SmtpException)
                    {
                        _message.Error = MailError.SmtpException;
                        _message.ErrorWeight = ErrorWeights.Error;
                        throw;
                    }
                }
                else
                {
                    _message.Error = MailError.No_SenderAddress;
                    _message.ErrorWeight = ErrorWeights.Error;
                }
            }
            else
            {
                _message.Error = MailError.No_RecipientsSpecified;
                _message.ErrorWeight = ErrorWeights.Error;
            }
            return result;
        }

        /// <summary>
        /// Method used to Add Custom String
        /// </summary>
        /// <param name="settingName">Setting Name</param>
        /// <param name="customString">Custom String</param>
        public void AddCustomString(string settingName, string customString)
        {
            if (_customValues != null)
            {
                // Later values replace earlier ones for the same name.
                if (_customValues.ContainsKey(settingName))
                {
                    _customValues.Remove(settingName);
                }

                _customValues.Add(settingName, customString);
            }
        }

        /// <summary>
        /// Method used to set the Member
        /// </summary>
        /// <param name="memberID">Member Id</param>
        public void SetMember(int memberID)
        {
            _Member = new Member(memberID);
        }

        /// <summary>
        /// Method used to set the site configurations
        /// </summary>
        /// <param name="siteID">Site Id</param>
        public void SetSiteConfiguraion(string siteID)
        {
            _SiteConfigurations = new SystemConfigurations(siteID);
        }

        /// <summary>
        /// validate if this is a valid email address
        /// </summary>
        /// <param name="emailToCheck"></param>
        /// <returns></returns>
        public static bool IsValid(string emailToCheck)
        {
            if (string.IsNullOrEmpty(emailToCheck))
            {
                return false;
            }
            else
                return Regex.IsMatch(emailToCheck, EMAIL_REG_EXPR);
        }

        /// <summary>
        ///Removes invalid-ASCII characters including;
        ///Control characters, line feeds, carriage returns
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public static string RemoveInvalidAsciiCharacters(string email)
        {
            Regex objAlphaPattern = new Regex(INVALID_ASCII_REGX);
            return objAlphaPattern.Replace(email, string.Empty);
        }

        /// <summary>
        /// An invalid address is logged and dropped rather than thrown.
        /// </summary>
        public void AddRecipient(string emailAddress)
        {
            try
            {
                To.Add(emailAddress);
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in Email.AddRecipient", ex);
            }
        }

        #endregion "IEmail Members"

        #region "Private Methods"

        /// <summary>
        /// Method used to get Custom String
        /// </summary>
        /// <param name="settingName">Setting Name</param>
        /// <returns></returns>
        private string GetCustomString(string settingName)
        {
            string customString = string.Empty;

            // Keys are compared case-sensitively, while the property fallback ignores case.
            if (_customValues != null && _customValues.ContainsKey(settingName))
            {
                _customValues.TryGetValue(settingName, out customString);
            }

            return customString;
        }

        /// <summary>
        /// Method used to get the HTML Template
        /// </summary>
        /// <returns></returns>
        private string GetTemplate()
        {
            bool isHTMLDummy = false;
            return GetTemplate(out isHTMLDummy);
        }

        /// <summary>
        /// Method for reading the email template...
        /// </summary>
        /// <param name="isHTML">If the template is of type HTML</param>
        /// <returns></returns>
        private string GetTemplate(out bool isHTML)
        {
            string result = "";
            isHTML = false;
            // more generic replacement rather than having paths of the form : LogFiles + "EmailTemplates\Achievement.txt",
            // you can now have : "<Base>\EmailTemplates\Achievement.txt"
            if (_templatePath.ToUpper().Contains("<BASE>"))
            {
                int indexFound = _templatePath.ToUpper().IndexOf("<BASE>");
                _templatePath = _templatePath.Remove(indexFound, "<BASE>".Length).Insert(indexFound, AppDomain.CurrentDomain.BaseDirectory);
            }

            if (_templatePath.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase))
            {
                //try with .html extension
                string htmlFilename = _templatePath.ToLower().Replace(".txt", ".html");
                if (File.Exists(htmlFilename))
                {
                    // we have HTML equivalent, use HTML
                    _templatePath = htmlFilename;
                }
            }

            if (_templatePath.EndsWith(".html", StringComparison.InvariantCultureIgnoreCase))
            {
                isHTML = true;
            }

            // Only IOException is caught; a missing folder or missing file gives an empty string,
            // but a null or invalid path throws.
            try
            {
                using (StreamReader reader = new StreamReader(_templatePath))
                {
                    result = reader.ReadToEnd();
                }
            }
            catch (IOException ex)
            {
                AppException.LogError("Error occured in GetTemplate in the Email Utility", ex);
            }
            return result;
        }

        /// <summary>
        /// Text templates use &lt;Name&gt; placeholders and HTML templates use [Name], so HTML tags
        /// are not taken for placeholders. Unknown names become "Data Not Found"; for example, with
        /// a custom value Code=42, "Hi [Code] [Foo]" becomes "Hi 42 Data Not Found".
        /// </summary>
        private string replacePlaceHolders(string message, bool isHTML = false)
        {
            string result = message;
            // Initialize the strings to use for variables depending on the format...
            String pattern = "(<.*?>)";
            String ltChar = "<";
            String gtChar = ">";
            // Normally, the pattern and special chars are for wrapping entities with <UserName></UserName> tags...
            // In HTML the syntax we pick is [UserName]...
            if (isHTML)
            {
                pattern = @"(\[.*?\])";
                ltChar = "[";
                gtChar = "]";
            }

            // Matches are taken from the original text and replaced in the result, so a
            // replacement value that itself looks like a placeholder is not expanded again; every
            // copy of a repeated placeholder is replaced on its first match.
            MatchCollection matchedResults = Regex.Matches(message, pattern);
            foreach (Match match in matchedResults)
            {
                string tempResult = String.Empty;
                tempResult = match.Value.Replace(ltChar, "");
                tempResult = tempResult.Replace(gtChar, "");

                string replaceWith = string.Empty;
                bool replace = false;
                //step 1: get the 'placeholder' contents
                if (_customValues.ContainsKey(tempResult))
                {
                    replaceWith = GetCustomString(tempResult);
                    replace = true;
                }
                else
                {
                    // Property names come from the runtime type, so subclasses add placeholders;
                    // the Message property returns an object, and MemberName or DatabaseName fill
                    // from member or site data only when those are set.
                    PropertyInfo[] propInfo = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
                    foreach (PropertyInfo p in propInfo)
                    {
                        if (p.Name.ToLower() == tempResult.ToLower())
                        {
                            // A property that returns null throws a NullReferenceException here
                            // and aborts the send.
                            replaceWith = p.GetValue(this, null).ToString();
                            replace = true;
                        }
                    }
                }

                // step2: Replace the placeholders...
                if (replace)
                {
                    result = result.Replace(match.Value, replaceWith);
                }
                else
                {
                    result = result.Replace(match.Value, DATA_NOT_FOUND);
                }
            }
            return result;
        }

        public static string GetResourceString(string KeyName, CultureInfo cultureInfo)
        {
            // Throws outside an ASP.NET request and returns null when the key is missing from the
            // "general" resource.
            return (string)HttpContext.GetGlobalResourceObject("general", KeyName, cultureInfo);
        }

        #endregion "Private Methods"

        #region Properties - implementing the IEmail interface

        string _errorMessage;
        // Error message
        public string ErrorMessage
        {
            // Falls back to the enum name of the last recorded error, so "None" means nothing was
            // recorded.
            get { return (string.IsNullOrEmpty(_errorMessage)) ? _message.Error.ToString() : _errorMessage; }
            set { _errorMessage = value; }
        }

        #endregion Properties - implementing the IEmail interface
    }
}
