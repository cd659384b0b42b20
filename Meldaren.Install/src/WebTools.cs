using System;
using System.Collections;
using System.DirectoryServices;

namespace Meldaren.Install
{
    /// <summary>
    /// Reads IIS site settings through the metabase directory provider and logs each result through
    /// a CustomActionLogger.
    /// </summary>
    public class WebTools
    {
        /// <summary>
        /// Gets the URL from website.
        /// </summary>
        /// <param name="webSite">The web site.</param>
        /// <returns>
        /// A <see cref="string" />
        /// </returns>
        public static string GetUrlFromWebsite(string webSite)
        {
            // Expects webSite in the form GetWebsiteFromPath returns, such as "W3SVC/1", appended
            // to the metabase root.
            ILogger logger = new CustomActionLogger();

            DirectoryEntry oRoot = new DirectoryEntry("IIS://LocalHost/" + webSite);
            string host = "";
            string scheme = "http://";
            string port = "";

            // Any metabase or parsing failure leaves host empty, so the result falls back to
            // localhost with the scheme chosen so far.
            try
            {
                ////Look for a standard HTTPS binding.
                if (port.Length == 0 && oRoot.Properties["SecureBindings"].Count > 0)
                {
                    scheme = "https://";
                    // Only the first secure binding is read, and it takes precedence over any
                    // plain binding.
                    port = oRoot.Properties["SecureBindings"][0].ToString();
                }
                ////Otherwise, look for other bindings (http, ftp, etc).
                else if (oRoot.Properties["ServerBindings"].Count > 0)
                {
                    port = oRoot.Properties["ServerBindings"][0].ToString();
                }

                if (port.Length > 0)
                {
                    ////Parse out the port number.
                    string[] bindingParts = port.Split(':');

                    ////Binding details are never empty.  But validate them, just the same.
                    ////The second value - the port number - should always be present.
                    if (bindingParts.Length >= 1)
                    {
                        // A binding with no colon throws here and is swallowed, so the URL becomes
                        // plain localhost.
                        port = bindingParts[1];
                    }

                    ////(:80 & :443) Ports are suppressed, others are not::PORT
                    if (port == "80" || port == "443")
                    {
                        port = "";
                    }
                    else
                    {
                        port = ":" + port;
                    }

                    ////It's usually best to do a reverse DNS here to get a hostname entry if
                    ////it exists, but we won't do it this time.  If the user is using
                    ////advanced binding, then it's likely not a hostname.  Just get the IP.
                    if (bindingParts.Length >= 2)
                    {
                        // A binding with only one colon throws here, leaving host empty and
                        // falling back to localhost while keeping the port.
                        host = bindingParts[2];
                    }

                    ////If we didn't get a third value, the 2nd is the hostname/IP
                    if (host.Length == 0)
                    {
                        host = bindingParts[0];
                    }
                }
            }
            catch (Exception)
            {
                ////Intentionally left blank.
            }

            ////If the host is empty, we're dealing with a fatal IIS error.
            ////Localhost is valid 99.9% of the time.
            if (host.Length == 0)
            {
                host = "localhost";
            }

            // Avoids prefixing a scheme twice if the host text already carries one.
            if (!host.Contains("://"))
            {
                host = scheme + host;
            }

            logger.LogMessage(string.Format("URL for website \"{0}\" has been configured as \"{1}\"", webSite, host + port));

            return host + port;
        }

        /// <summary>
        /// Gets the website from path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        /// A <see cref="string" />
        /// </returns>
        public static string GetWebsiteFromPath(string path)
        {
            ILogger logger = new CustomActionLogger();

            // Default id used when no site matches or the metabase cannot be read.
            string webSiteId = "1";

            try
            {
                ////Connect to the IIS metabase using the built-in
                ////LDAP provider.
                DirectoryEntry localMachine = new DirectoryEntry("IIS://localhost/w3svc");

                ////Enumerate all web sites...
                IEnumerator enumerator = localMachine.Children.GetEnumerator();
                // The finally disposes the enumerator even when break or an exception leaves the
                // loop early.
                try
                {
                    while (enumerator.MoveNext())
                    {
                        DirectoryEntry webSiteEntry = (DirectoryEntry)enumerator.Current;

                        ////The object must be of type "IIsWebServer" to count.
                        if (webSiteEntry.SchemaClassName == "IIsWebServer")
                        {
                            ////Parse the role path
                            DirectoryEntry vrEntry = new DirectoryEntry("IIS://LocalHost/w3svc/" + webSiteEntry.Name + "/root");

                            ////Compare case insensitive the virtual role path to the requested path
                            if (vrEntry.Properties["path"].Value.ToString().ToLower() == path.ToLower())
                            {
                                //// Found the one we're looking for so set it and stop
                                webSiteId = webSiteEntry.Name;
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    var disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                ////Intentionally left blank.
            }

            // This prefix makes the value usable both in the metabase path below and by
            // GetUrlFromWebsite.
            webSiteId = "W3SVC/" + webSiteId;
            string serverComment = "localhost";

            try
            {
                DirectoryEntry oRoot = new DirectoryEntry("IIS://LocalHost/" + webSiteId);
                // ServerComment is only the site's display name for the log; the fallback
                // "localhost" shows when it cannot be read.
                serverComment = oRoot.Properties["ServerComment"].Value.ToString();
            }
            catch (Exception)
            {
                ////Intentionally left blank.
            }

            logger.LogMessage(string.Format("Website for folder \"{0}\" has been configured as \"{1}\" ({2})", path, webSiteId, serverComment));

            return webSiteId;
        }
    }
}
