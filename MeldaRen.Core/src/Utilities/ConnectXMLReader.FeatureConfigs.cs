using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Utilities
{
    /// <summary>
    /// The readers of the feature config files. Each file holds one section element named after it
    /// (e.g. WaitingListConfig) with add elements (key, value), as appSettings does; every add
    /// becomes a configuration property of the application in the section's category and area.
    /// </summary>
    public partial class ConnectXMLReader
    {
        private void ReadWaitingListConfig(string targetDirectory, FileInfo fileInfo)
        {
            ReadSettingsConfig(targetDirectory, fileInfo, "WaitingListConfig", Categories.Bookings, Areas.WaitingLists);
        }

        private void ReadSubscriptionRenewConfig(string targetDirectory, FileInfo fileInfo)
        {
            ReadSettingsConfig(targetDirectory, fileInfo, "SubscriptionRenewConfig", Categories.SubscriptionSettings, Areas.Subscriptions);
        }

        private void ReadProfileFieldDescriptions(string targetDirectory, FileInfo fileInfo)
        {
            ReadSettingsConfig(targetDirectory, fileInfo, "ScreenProfileFieldDescriptions", Categories.MemberSettings, Areas.MemberCaptureSettings);
        }

        private void ReadRegistrationDefaults(string targetDirectory, FileInfo fileInfo)
        {
            ReadSettingsConfig(targetDirectory, fileInfo, "RegistrationDefaults", Categories.RegistrationSettings, Areas.AWSRegistration);
        }

        private void ReadPartyBookingConfig(string targetDirectory, FileInfo fileInfo)
        {
            ReadSettingsConfig(targetDirectory, fileInfo, "PartyBookingConfig", Categories.BookingSettings, "PartyBookings");
        }

        private void ReadLinkedActivitiesConfig(string targetDirectory, FileInfo fileInfo)
        {
            ReadSettingsConfig(targetDirectory, fileInfo, "LinkedActivitiesConfig", Categories.BookingSettings, "LinkedActivities");
        }

        private void ReadCourseBookingConfig(string targetDirectory, FileInfo fileInfo)
        {
            ReadSettingsConfig(targetDirectory, fileInfo, "CourseBookingConfig", Categories.BookingSettings, "CourseBookings");
        }

        /// <summary>
        /// Loads the file as found in targetDirectory, creates the area when the application has
        /// none of that category and name yet, and inserts one property (group 1, all sites) per add
        /// element of the section. An add element without a key is skipped; one without a value is
        /// stored with an empty value.
        /// </summary>
        private void ReadSettingsConfig(string targetDirectory, FileInfo fileInfo, string sectionName, string category, string areaName)
        {
            string configFilePath = Path.Combine(targetDirectory, fileInfo.Name);
            XmlDocument doc = new XmlDocument();
            // As in ReadBookingRestrictionConfig, no external DTD or entity is fetched.
            doc.XmlResolver = null;
            doc.Load(configFilePath);

            XmlNode sectionNode = doc.SelectSingleNode("//" + sectionName);
            if (sectionNode == null)
                throw new InvalidOperationException(sectionName + " section not found in config file.");

            ApplicationConfigurations applicationConfigurations = new ApplicationConfigurations();
            Application application = PrepareApplication();
            bool hasArea = application.ApplicationConfigurations != null
                           && application.ApplicationConfigurations.Any(a => string.Equals(a.Category, category, StringComparison.OrdinalIgnoreCase)
                                                                             && string.Equals(a.Name, areaName, StringComparison.OrdinalIgnoreCase));
            if (!hasArea)
            {
                applicationConfigurations.InsertAppConfiguration(_applicationId, 0, areaName, 0, category);
                application = applicationConfigurations.GetApplicationDetails(_applicationId);
            }

            List<AppConfigurationProperty> appConfigurationProperties = new List<AppConfigurationProperty>();
            foreach (XmlNode addNode in sectionNode.SelectNodes("add"))
            {
                XmlAttribute key = addNode.Attributes["key"];
                if (key == null || string.IsNullOrEmpty(key.Value))
                    continue;

                XmlAttribute value = addNode.Attributes["value"];
                appConfigurationProperties.Add(PrepareConfigurationProperty(application, category, areaName, 1, key.Value, value == null ? string.Empty : value.Value));
            }

            applicationConfigurations.InsertAppConfigurationProperties(appConfigurationProperties);
        }
    }
}
