// Member web service stand-in: the maker's member web service (SOAP 1.1) can't be had here, so this small
// server takes the call the mugshot program makes, AddPicture, on 127.0.0.1. It checks the AuthHeader
// (user, password, application name) against its own settings and keeps the picture, decoded from its
// base64 text, as <memberID>.jpg in its pictures folder, where it can be looked at. A wrong AuthHeader,
// a member ID below 1, text that is not base64 or an operation it does not offer gets a SOAP fault.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace MemberWebServiceStandIn
{
    public class PictureService
    {
        public const string ServiceNamespace = "http://www.meldarenmrm.com/memberwebservice/";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Mws = ServiceNamespace;

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _user, _password, _appName;

        /// <param name="prefix">The address it answers on, e.g. http://127.0.0.1:14380/</param>
        public PictureService(string prefix, string picturesFolder, string user, string password, string appName)
        {
            _listener.Prefixes.Add(prefix);
            PicturesFolder = picturesFolder;
            _user = user;
            _password = password;
            _appName = appName;
        }

        public string PicturesFolder { get; private set; }

        public void Start()
        {
            Directory.CreateDirectory(PicturesFolder);
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        public void Stop()
        {
            _listener.Close();
        }

        /// <summary>Where the picture of the member is kept.</summary>
        public string PicturePath(int memberId)
        {
            return Path.Combine(PicturesFolder, memberId + ".jpg");
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return; // stopped
            }

            string reply;
            int status = 200;
            try
            {
                XDocument request;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    request = XDocument.Load(reader);
                reply = Answer(request);
            }
            catch (Exception ex)
            {
                status = 500;
                reply = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body",
                    new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message))))).ToString();
                Console.WriteLine("fault: " + ex.Message);
            }

            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Answer(XDocument request)
        {
            XElement body = request.Root.Element(Soap + "Body");
            XElement call = body == null ? null : body.Elements().FirstOrDefault();
            if (call == null)
                throw new InvalidOperationException("The request has no SOAP body.");
            if (call.Name != Mws + "AddPicture")
                throw new InvalidOperationException("The stand-in does not offer " + call.Name.LocalName + ".");

            XElement header = request.Root.Element(Soap + "Header");
            XElement auth = header == null ? null : header.Element(Mws + "AuthHeader");
            if (auth == null || (string)auth.Element(Mws + "Username") != _user || (string)auth.Element(Mws + "Password") != _password
                || (string)auth.Element(Mws + "AppName") != _appName)
                throw new UnauthorizedAccessException("The AuthHeader does not name a user of the member web service.");

            int memberId = (int)call.Element(Mws + "memberID");
            if (memberId < 1)
                throw new ArgumentException("Non-Members are not supported for the operation");
            byte[] picture = Convert.FromBase64String((string)call.Element(Mws + "base64EncodedImage") ?? "");
            if (picture.Length == 0)
                throw new ArgumentException("The picture is empty.");

            File.WriteAllBytes(PicturePath(memberId), picture);
            Console.WriteLine("AddPicture: member {0}, {1} bytes, kept as {2}", memberId, picture.Length, PicturePath(memberId));

            return new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body", new XElement(Mws + "AddPictureResponse")))).ToString();
        }
    }
}
