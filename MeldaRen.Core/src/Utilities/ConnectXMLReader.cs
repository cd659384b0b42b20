/*
 * Scans a directory for XML configuration files and hands each recognised file to a reader chosen
 * by its lower-cased name. For the connect config it makes sure an Application record exists for
 * the configured id, creating it if needed. If the record has no configurations, the reader seeds
 * six GeneralSettings areas. On a fresh install it then turns every appSettings add entry into a
 * configuration property under the DatabasSettings area and inserts them through
 * ApplicationConfigurations. The booking-restriction reader checks that its sections exist and
 * walks each Activity element's attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Utilities
{
    public partial class ConnectXMLReader
    {
        public Application application;
        /// <summary>
        /// Keys every lookup and insert made through ApplicationConfigurations.
        /// </summary>
        private string _applicationId;
        /// <summary>
        /// Passed to InsertApplication when no record exists for the application id.
        /// </summary>
        private string _versionId;
        private bool _freshInstall;

        public ConnectXMLReader(string applicationId,string versionId, bool freshInstall)
        {
            _applicationId = applicationId;
            _versionId = versionId;
            _freshInstall = freshInstall;
        }

        /// <summary>
        /// GetFiles searches only the top level of the directory, not subdirectories. Files whose
        /// names match none of the constants are skipped. Each matched reader rebuilds its own path
        /// and loads the file itself.
        /// </summary>
        public void ReadConfiguration (string targetDirectory)
        {
            DirectoryInfo project = new DirectoryInfo(targetDirectory);
            FileInfo[] fileInfos = project.GetFiles("*.xml");
            foreach (var fileInfo in fileInfos)
            {
                
                // Lower-casing makes the match case-insensitive against the lower-case constants,
                // so ConnectConfig.XML is handled the same as connectconfig.xml.
                switch (fileInfo.Name.ToLower())
                {
                    case WAITINGLISTCONFIG:
                        ReadWaitingListConfig(targetDirectory, fileInfo);
                        break;
                    case SUBSCRIPTIONRENEWCONFIG:
                        ReadSubscriptionRenewConfig(targetDirectory, fileInfo);
                        break;
                    case SCREENPROFILEFIELDDESCRIPTIONS:
                        ReadProfileFieldDescriptions(targetDirectory, fileInfo);
                        break;
                    case REGISTRATIONDEFAULTS:
                        ReadRegistrationDefaults(targetDirectory, fileInfo);
                        break;
                    case PARTYBOOKINGCONFIG:
                        ReadPartyBookingConfig(targetDirectory, fileInfo);
                        break;
                    case LINKEDACTIVITIESCONFIG:
                        ReadLinkedActivitiesConfig(targetDirectory, fileInfo);
                        break;
                    case COURSEBOOKINGCONFIG:
                        ReadCourseBookingConfig(targetDirectory, fileInfo);
                        break;
                    // The fresh-install value passed to the constructor is used here.
                    case CONNECTCONFIG:
                        ReadConnectConfig(targetDirectory, fileInfo,_freshInstall);
                        break;
                    case BOOKINGRESTRICTIONCONFIG:
                        ReadBookingRestrictionConfig(targetDirectory, fileInfo);
                        break;
                }
            }
        }

        private void ReadBookingRestrictionConfig(string targetDirectory, FileInfo fileInfo)
        {
            // The path is rebuilt from targetDirectory plus the constant name rather than from the
            // FileInfo passed in.
            fileInfo = new FileInfo(BOOKINGRESTRICTIONCONFIG);
            string bookingRestrictionConfigFilePath = Path.Combine(targetDirectory, fileInfo.Name);
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities referenced by the
            // file.
            doc.XmlResolver = null;
            doc.Load(bookingRestrictionConfigFilePath);

            // If the document has no BookingRestrictionConfig element, this throws
            // InvalidOperationException.
            XmlNode bookingRestrictionXmlNode =
                doc.SelectSingleNode("//BookingRestrictionConfig");

            if (bookingRestrictionXmlNode == null)
                throw new InvalidOperationException("BookingRestrictionConfig section not found in config file.");
            var configuration = new AppConfiguration();

            // The leading // makes this XPath search the whole document from its root, not only
            // under the node found above. The same holds for the Activity query below.
            XmlNode activitiesNode = bookingRestrictionXmlNode.SelectSingleNode("//Activities");
            if (activitiesNode == null)
                throw new InvalidOperationException("activitiesNode section not found in config file.");

            XmlNodeList activityNode = activitiesNode.SelectNodes("//Activity");

            if (activityNode == null)
                throw new InvalidOperationException("activityNode section not found in config file.");

            foreach (XmlNode attr in activityNode)
            {
                XmlAttributeCollection collection = attr.Attributes;
                // Visits every attribute of every Activity element, in document order.
                foreach (XmlAttribute attribute in collection)
                {
                    string name = attribute.Name;
                    var value = attribute.Value;
                }
            }
        }

        private void ReadConnectConfig (string targetDirectory, FileInfo fileInfo, bool freshInstall)
        {
            fileInfo = new FileInfo(CONNECTCONFIG);
            string connectConfigFilePath = Path.Combine(targetDirectory, fileInfo.Name);
            XmlReader connectConfigReader = XmlReader.Create(connectConfigFilePath);
            XmlDocument doc = new XmlDocument();
            doc.Load(connectConfigReader);
            Application application = null;
            // After this call the application exists and has its GeneralSettings areas. GetAreaId
            // depends on those areas when properties are built.
            application = PrepareApplication();
            List<AppConfigurationProperty> appConfigurationProperties = new List<AppConfigurationProperty>();

            // On a fresh install, every appSettings key becomes a property. Otherwise the list
            // stays empty, and the insert below receives no properties.
            if (!freshInstall)
            {
                PrepareConfigurationProperty(application, "GeneralSettings", "DatabasSettings", 1, "DatabaseName", string.Empty);
            }
            else
            {
                appConfigurationProperties = GenerateGeneralSettingsConfigProperties(doc, application);
            }

            ApplicationConfigurations applicationConfigurations = new ApplicationConfigurations();
            applicationConfigurations.InsertAppConfigurationProperties(appConfigurationProperties);
        }

        /// <summary>
        /// First looks up the application and inserts it if absent. It then fetches again, so a
        /// freshly inserted record is the one checked for configurations. If the insert leaves no
        /// record, the Count check below throws NullReferenceException. The final fetch returns the
        /// application including any areas just seeded.
        /// </summary>
        private Application PrepareApplication()
        {
            ApplicationConfigurations applicationConfigurations = new ApplicationConfigurations();
            Application application = applicationConfigurations.GetApplicationDetails(_applicationId);

            if (application == null)
            {
                applicationConfigurations.InsertApplication(_applicationId, "Connect application", "Connect", _versionId);
            }
            application = applicationConfigurations.GetApplicationDetails(_applicationId);

            if (application.ApplicationConfigurations == null
                || application.ApplicationConfigurations.Count == 0)
            {
                AddGeneralSettingsCategoryAreas(applicationConfigurations);
            }

            return applicationConfigurations.GetApplicationDetails(_applicationId);
        }

        private void AddGeneralSettingsCategoryAreas(ApplicationConfigurations applicationConfigurations)
        {
            // Each area name must match, character for character, the areaName later passed to
            // GetAreaId. The connect config properties use DatabasSettings.
            applicationConfigurations.InsertAppConfiguration(_applicationId, 0, "DatabasSettings", 0, "GeneralSettings");
            applicationConfigurations.InsertAppConfiguration(_applicationId, 0, "DisplayOptions", 0, "GeneralSettings");
            applicationConfigurations.InsertAppConfiguration(_applicationId, 0, "EmailSettings", 0, "GeneralSettings");
            applicationConfigurations.InsertAppConfiguration(_applicationId, 0, "GeneralSettingsBookings", 0, "GeneralSettings");
            applicationConfigurations.InsertAppConfiguration(_applicationId, 0, "GoogleAnalytics", 0, "GeneralSettings");
            applicationConfigurations.InsertAppConfiguration(_applicationId, 0, "SiteSettings", 0, "GeneralSettings");
        }

        /// <summary>
        /// Returns an empty list when the document has no root element. Otherwise an appSettings
        /// element is required, since the node found here is used directly.
        /// </summary>
        private List<AppConfigurationProperty> GenerateGeneralSettingsConfigProperties(XmlDocument xDoc, Application application)
        {
            List<AppConfigurationProperty> appConfigurationPropertyList = new List<AppConfigurationProperty>();
            if (xDoc.DocumentElement != null)
            {
                XmlNode appSettingsNode = xDoc.SelectSingleNode("//appSettings");
                var keys = GenerateKeys(appSettingsNode);

                foreach (var item in keys)
                {
                    // The key is placed inside the XPath, and the leading // searches the whole
                    // document. A duplicated key therefore resolves to its first add element each
                    // time. It also produces one property per occurrence.
                    XmlNode addNode = appSettingsNode.SelectSingleNode(string.Format("//add[@key='{0}']", item));
                    if (addNode != null)
                    {
                        // Each matched add element must carry a value attribute. For example, key
                        // databasename with value Club becomes PropertyKey databasename,
                        // PropertyValue Club, group 1.
                        var value = addNode.Attributes["value"].Value;
                        AppConfigurationProperty appConfigurationProperty = PrepareConfigurationProperty(application, "GeneralSettings", "DatabasSettings", 1, item, value);
                        appConfigurationPropertyList.Add(appConfigurationProperty);
                    }
                }
            }

            return appConfigurationPropertyList;
        }

        /// <summary>
        /// Collects the key attribute of every add element in the document, in document order,
        /// keeping duplicates. Attribute names are compared case-insensitively, so Key and KEY both
        /// count. Elements without a key attribute add nothing.
        /// </summary>
        private List<string> GenerateKeys(XmlNode appSettingsNode)
        {
            List<string> keys = new List<string>();
            var xmlNodeList = appSettingsNode.SelectNodes("//add");
            if (xmlNodeList == null)
                throw new InvalidOperationException("add section not found in config file.");

            foreach (XmlNode attr in xmlNodeList)
            {
                XmlAttributeCollection collection = attr.Attributes;
                foreach (XmlAttribute attribute in collection)
                {
                    if(attribute.Name.ToLower() == "key")
                    {
                        var value = attribute.Value;
                        keys.Add(value);
                        // Stops at the first key-named attribute, so each add element contributes
                        // at most one key.
                        break;
                    }
                }
            }

            return keys;
        }

        /// <summary>
        /// The area id comes from the application's own areas via GetAreaId, so the application
        /// must already hold the named category and area. SiteId is left as an empty string.
        /// </summary>
        private AppConfigurationProperty PrepareConfigurationProperty(Application application, string category, string areaName, int propertyGroup, string propertyKey, string propertyValue)
        {
            return new AppConfigurationProperty
                   {
                       AreaId = application.GetAreaId(category, areaName),
                       SiteId = string.Empty,
                       PropertyKey = propertyKey,
                       PropertyGroup = propertyGroup,
                       PropertyValue = propertyValue
                   };
        }

        /// <summary>
        /// Kept lower-case because ReadConfiguration compares them against lower-cased file names.
        /// </summary>
        public const string WAITINGLISTCONFIG = "waitinglistconfig.xml";
        public const string SUBSCRIPTIONRENEWCONFIG = "subscriptionrenewconfig.xml";
        public const string SCREENPROFILEFIELDDESCRIPTIONS = "screenprofilefielddescriptions.xml";
        public const string REGISTRATIONDEFAULTS = "registrationdefaults.xml";
        public const string PARTYBOOKINGCONFIG = "partybookingconfig.xml";
        public const string LINKEDACTIVITIESCONFIG = "linkedactivitiesconfig.xml";
        public const string COURSEBOOKINGCONFIG = "coursebookingconfig.xml";
        public const string CONNECTCONFIG = "connectconfig.xml";
        public const string BOOKINGRESTRICTIONCONFIG = "bookingrestrictionconfig.xml";
    }
}
