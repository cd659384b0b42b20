// Stand-in for IIS administration (Microsoft.Web.Administration), which no registry serves and which needs IIS.
// Only what the installer custom actions call: sites with their bindings, application pools with their
// scheduled recycle times, and CommitChanges. The state is kept, as IIS keeps it, in an applicationHost.config
// file (same elements: system.applicationHost/sites/site/bindings/binding and
// system.applicationHost/applicationPools/add/recycling/periodicRestart/schedule/add); its path is taken from
// the APPLICATIONHOST_CONFIG environment variable, else <CommonApplicationData>/inetsrv/config/applicationHost.config.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// Reads IIS's applicationHost.config into one XmlDocument at construction, throwing
    /// FileNotFoundException when the file is missing. Sites and ApplicationPools build fresh
    /// wrapper objects over elements of that same document on every call. Changes made through a
    /// Schedule or ScheduleCollection therefore alter the shared document, and they reach the disk
    /// only when CommitChanges saves it over the same path. ConfigElement.Child appends any element
    /// it does not find, so just reading a section, a site's bindings or a pool's schedule adds
    /// empty elements, and the next CommitChanges writes them out too.
    /// </summary>
    public sealed class ServerManager : IDisposable
    {
        private readonly string path;
        private readonly XmlDocument document = new XmlDocument();

        public ServerManager()
        {
            path = Environment.GetEnvironmentVariable("APPLICATIONHOST_CONFIG");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "inetsrv", "config", "applicationHost.config");
            }
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("IIS configuration not found (set APPLICATIONHOST_CONFIG)", path);
            }
            document.Load(path);
        }

        public SiteCollection Sites
        {
            get { return new SiteCollection(Section("sites")); }
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get { return new ApplicationPoolCollection(Section("applicationPools")); }
        }

        public void CommitChanges()
        {
            document.Save(path);
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike the real ServerManager, which releases its
        /// configuration objects; the loaded document stays with the instance.
        /// </summary>
        public void Dispose()
        {
        }

        private XmlElement Section(string name)
        {
            XmlElement host = ConfigElement.Child(document.DocumentElement, "system.applicationHost");
            return ConfigElement.Child(host, name);
        }
    }

    public sealed class SiteCollection : IEnumerable<Site>
    {
        private readonly XmlElement element;

        internal SiteCollection(XmlElement element)
        {
            this.element = element;
        }

        public IEnumerator<Site> GetEnumerator()
        {
            foreach (XmlElement site in element.SelectNodes("site"))
            {
                yield return new Site(site);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class Site
    {
        private readonly XmlElement element;

        internal Site(XmlElement element)
        {
            this.element = element;
        }

        public string Name
        {
            get { return element.GetAttribute("name"); }
        }

        public IEnumerable<Binding> Bindings
        {
            get
            {
                foreach (XmlElement binding in ConfigElement.Child(element, "bindings").SelectNodes("binding"))
                {
                    yield return new Binding(binding);
                }
            }
        }
    }

    public sealed class Binding
    {
        private readonly XmlElement element;

        internal Binding(XmlElement element)
        {
            this.element = element;
        }

        public string Protocol
        {
            get { return element.GetAttribute("protocol"); }
        }

        /// <summary>
        /// From bindingInformation "address:port:host" ("*" for any address); null for protocols other
        /// than http and https.
        /// </summary>
        public IPEndPoint EndPoint
        {
            get
            {
                if (Protocol != "http" && Protocol != "https")
                {
                    return null;
                }
                string[] parts = element.GetAttribute("bindingInformation").Split(':');
                IPAddress address = parts[0] == "*" || parts[0].Length == 0 ? IPAddress.Any : IPAddress.Parse(parts[0]);
                return new IPEndPoint(address, int.Parse(parts[1], CultureInfo.InvariantCulture));
            }
        }
    }

    public sealed class ApplicationPoolCollection
    {
        private readonly XmlElement element;

        internal ApplicationPoolCollection(XmlElement element)
        {
            this.element = element;
        }

        /// <summary>
        /// Null when no pool has that name.
        /// </summary>
        public ApplicationPool this[string name]
        {
            get
            {
                foreach (XmlElement pool in element.SelectNodes("add"))
                {
                    if (pool.GetAttribute("name") == name)
                    {
                        return new ApplicationPool(pool);
                    }
                }
                return null;
            }
        }
    }

    public sealed class ApplicationPool
    {
        private readonly XmlElement element;

        internal ApplicationPool(XmlElement element)
        {
            this.element = element;
        }

        public ApplicationPoolRecycling Recycling
        {
            get { return new ApplicationPoolRecycling(ConfigElement.Child(element, "recycling")); }
        }
    }

    public sealed class ApplicationPoolRecycling
    {
        private readonly XmlElement element;

        internal ApplicationPoolRecycling(XmlElement element)
        {
            this.element = element;
        }

        public ApplicationPoolPeriodicRestart PeriodicRestart
        {
            get { return new ApplicationPoolPeriodicRestart(ConfigElement.Child(element, "periodicRestart")); }
        }
    }

    public sealed class ApplicationPoolPeriodicRestart
    {
        private readonly XmlElement element;

        internal ApplicationPoolPeriodicRestart(XmlElement element)
        {
            this.element = element;
        }

        public ScheduleCollection Schedule
        {
            get { return new ScheduleCollection(ConfigElement.Child(element, "schedule")); }
        }
    }

    public sealed class ScheduleCollection
    {
        private readonly XmlElement element;

        internal ScheduleCollection(XmlElement element)
        {
            this.element = element;
        }

        public void Clear()
        {
            element.RemoveAll();
        }

        public Schedule CreateElement(string elementTagName)
        {
            return new Schedule(element.OwnerDocument.CreateElement(elementTagName));
        }

        public Schedule Add(Schedule schedule)
        {
            element.AppendChild(schedule.Element);
            return schedule;
        }
    }

    public sealed class Schedule
    {
        internal Schedule(XmlElement element)
        {
            Element = element;
        }

        internal XmlElement Element { get; private set; }

        public TimeSpan Time
        {
            get { return TimeSpan.Parse(Element.GetAttribute("value"), CultureInfo.InvariantCulture); }
            set { Element.SetAttribute("value", value.ToString("c", CultureInfo.InvariantCulture)); }
        }
    }

    internal static class ConfigElement
    {
        /// <summary>
        /// The named child element, added when missing (IIS writes sections and their elements on demand).
        /// </summary>
        internal static XmlElement Child(XmlElement parent, string name)
        {
            XmlElement child = parent[name];
            if (child == null)
            {
                child = parent.OwnerDocument.CreateElement(name);
                parent.AppendChild(child);
            }
            return child;
        }
    }
}
