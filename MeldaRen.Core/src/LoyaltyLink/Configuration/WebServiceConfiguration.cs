/*
 * Loads an application's stored configuration entries into typed members and writes edited members
 * back as configuration properties. Entries are found by category and name, and their properties
 * by key, PropertyGroup, AreaId and sometimes SiteId, with every key compared after ToLower.
 * GetAllConfiguration reads through the injected IAppConfigHelper and runs one Get helper per
 * section to fill a fresh instance. SetAllSettings and SetSettingsSection load the application
 * through Buisness.ApplicationConfigurations and let Set helpers update or create property objects
 * from a passed instance. They send the collected list in one UpdateAppConfigurationProperties
 * call and then call ClearCache on the helper, so they need the helper-taking constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Web.Services.Protocols;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.LoyaltyLink.Configuration
{
    /// <summary>
    /// Serves both as the serializable data holder exposed through the properties at the end of the
    /// class and as the code that loads and saves those properties. In the Get helpers, the
    /// parameter named app is the WebServiceConfiguration being filled and application is the
    /// loaded Transport.Application. In the Set helpers, ws is the instance whose values are
    /// written out. The two sides mirror each other, so a value written by a Set helper must stay
    /// in a form its Get helper can parse back.
    /// </summary>
    [Serializable]
    public class WebServiceConfiguration
    {
        /// <summary>
        /// Backs PcId. On load it is parsed from the first property of the PCIDSettings/PCID entry,
        /// and on save it is written back to that same first slot as a decimal string.
        /// </summary>
        private int _pcid;
        private IP[] _allowedIPs;
        /// <summary>
        /// Stays 0 after loading when the BookingSettings/FutureBookingDays entry is missing or has
        /// no properties, because the Get helper then skips the assignment.
        /// </summary>
        private int _futureBookingDays;
        /// <summary>
        /// Holds the raw site list text exactly as stored. Loading sets it to an empty string when
        /// the SiteSettings/SiteList entry has no properties, rather than leaving it null.
        /// </summary>
        private string _siteList;
        /// <summary>
        /// Filled by GetSettingCollection, which sizes the array to the section's property count
        /// and fills it group by group. Slots for properties whose PropertyGroup is not in 1..max
        /// therefore stay null.
        /// </summary>
        private Transport.ResultObjects.Setting[] _settings;
        private EventLog _eventLog;
        private memberRecordAccess _memberRetrieveAccess;
        private MemberEditRecordAccess _memberEditAccess;
        private memberRecordCreateRequiredParts _memberCreateRequiredParts;
        private MaxLength _maxLength;
        /// <summary>
        /// Unlike the neighbouring objects, this one is always assigned by
        /// GetMaxLengthExceptionSetting, which falls back to Truncate when no matching value is
        /// stored.
        /// </summary>
        private LengthException _lengthException;
        /// <summary>
        /// Loads as false when the SubscriptionSettings/AllowNegativeUsageCount entry has no
        /// properties. It is saved through bool.ToString, which gives "True" or "False", and
        /// Boolean.Parse reads either back.
        /// </summary>
        private bool _allowNegativeUsageCount;
        /// <summary>
        /// Source of the reads in GetSettingsConfiguration and GetAllConfiguration, and target of
        /// ClearCache after each save. It stays null when the parameterless constructor is used.
        /// </summary>
        private IAppConfigHelper _appConfigHelper;
        /// <summary>
        /// Rows of the BookableActivities child entry. When saving, array position k maps to
        /// PropertyGroup k+1, so the array order must match the group numbering that loading
        /// produced.
        /// </summary>
        private BookableActivities[] _allBookableActivities;
        /// <summary>
        /// Rows of the BookingConfigInfo child entry. Position i maps to PropertyGroup i+1, and
        /// each row also carries the site id that the save lookups filter on.
        /// </summary>
        private BookingConfigInfo[] _allBookingConfigs;
        /// <summary>
        /// One entry per PropertyGroup of the AllowedLoginAttempts section. Each pairs an attempt
        /// limit with a site id and the entry's AreaId.
        /// </summary>
        private LoginAttempt[] _loginAttempt;
        /// <summary>
        /// appid and username pairs from the GeneralSettings/UserLogins section. Position i is
        /// saved to PropertyGroup i+1.
        /// </summary>
        private LoginSettings[] _allLoginSettings;
        /// <summary>
        /// GetAllConfiguration passes the helper stored here on to the instance it creates, so a
        /// loaded instance can itself load again and complete a save, including the ClearCache
        /// call.
        /// </summary>
        public WebServiceConfiguration(IAppConfigHelper appConfigHelper)
        {
            _appConfigHelper = appConfigHelper;
        }

        /// <summary>
        /// Parameterless form, which XmlSerializer needs to deserialize. An instance made this way
        /// can carry data, but its load methods throw NullReferenceException on the null helper,
        /// and its save methods throw at ClearCache after the update has already been sent.
        /// </summary>
        public WebServiceConfiguration()
        {
        }

        #region GetSectionConfiguration
        /// <summary>
        /// Returns the GeneralSettings/Settings properties as flat name and value pairs, one per
        /// stored property in stored order. Unlike GetSettingCollection, it applies no group
        /// ordering and leaves no null slots. It uses the unqualified Setting type with Name and
        /// Value, not the Transport.ResultObjects.Setting with StringValue that the Settings
        /// property holds.
        /// </summary>
        public Setting[] GetSettingsConfiguration(string applicationId)
        {
            // Reads through the same helper whose ClearCache the save methods call after writing.
            Transport.Application app = _appConfigHelper.GetAppConfigurations(applicationId);

            // Both sides are lowercased, so a stored category "generalsettings" or a name
            // "SETTINGS" still matches. If several entries match, FirstOrDefault keeps only the
            // first.
            Transport.AppConfiguration ac = app.ApplicationConfigurations.Where(
                c => c.Category.ToLower() == "GeneralSettings".ToLower() && c.Name.ToLower() == "Settings".ToLower()).FirstOrDefault();

            // A missing section yields a zero-length array rather than null. For example, a
            // section with three properties gives an array of three, filled in the loop below.
            Setting[] settings = new Setting[ac != null ? ac.AppConfigurationProperties.Count : 0];
            if (ac != null)
            {
                for (int i = 0; i < ac.AppConfigurationProperties.Count; i++)
                {
                    Setting info = new Setting();
                    // Every property is copied as-is, whatever its PropertyGroup, AreaId or
                    // SiteId, so entries scoped to different areas or sites sit side by side in
                    // the result.
                    info.Name = ac.AppConfigurationProperties[i].PropertyKey;
                    info.Value = ac.AppConfigurationProperties[i].PropertyValue;
                    settings[i] = info;
                }
            }


            return settings;
        }


        /// <summary>
        /// Shared entry lookup. It returns the first entry whose category and name match
        /// case-insensitively, or null when none does. Some callers test for null, while others
        /// dereference the result at once and therefore require the entry to exist.
        /// </summary>
        private Transport.AppConfiguration GetAppConfiguration(Transport.Application app, string category, string area)
        {
            Transport.AppConfiguration ac =
                            app.ApplicationConfigurations.Where(c => c.Category.ToLower() == category.ToLower() &&
                c.Name.ToLower() == area.ToLower()).FirstOrDefault();
            return ac;

        }

        /// <summary>
        /// Finds a property by key, compared case-insensitively, and by exact PropertyGroup and
        /// AreaId, ignoring SiteId. It returns null when nothing matches. The save loops call it
        /// with group k+1 and the AreaId carried on the incoming row.
        /// </summary>
        private Transport.AppConfigurationProperty GetAppConfigurationProperty(Transport.AppConfiguration setting, string propertyKey, int propertyGroup, int areaId)
        {
            Transport.AppConfigurationProperty acp =
                setting.AppConfigurationProperties.Where(a => a.PropertyKey.ToLower() == propertyKey.ToLower() &&
                    a.PropertyGroup == propertyGroup && a.AreaId == areaId).FirstOrDefault();
            return acp;
        }


        /// <summary>
        /// Same as the overload above, but it also requires SiteId to equal siteId through string
        /// equality. That comparison is case-sensitive, and a null siteId matches only properties
        /// whose SiteId is null.
        /// </summary>
        private Transport.AppConfigurationProperty GetAppConfigurationProperty(Transport.AppConfiguration setting, string propertyKey, int propertyGroup, int areaId, string siteId)
        {
            Transport.AppConfigurationProperty acp =
                setting.AppConfigurationProperties.Where(a => a.PropertyKey.ToLower() == propertyKey.ToLower() &&
                    a.PropertyGroup == propertyGroup && a.AreaId == areaId && a.SiteId == siteId).FirstOrDefault();
            return acp;
        }

        /// <summary>
        /// Writes a single-valued section. The first existing property receives the value. When the
        /// entry has no property list, or an empty one, a one-element list is created. Either way
        /// AppConfigurationProperties[0] exists afterwards, which is what the callers add to their
        /// change list. config must not be null.
        /// </summary>
        private void SetProperty(Transport.AppConfiguration config, string propertyValue)
        {
            // Only index 0 is overwritten, so any further properties stored under the same entry
            // keep their old values and are not queued for update.
            if (config.AppConfigurationProperties != null && config.AppConfigurationProperties.Count > 0)
                config.AppConfigurationProperties[0].PropertyValue = propertyValue;
            else
            {
                // The created property has only PropertyValue set. Its key, group, area and site
                // keep their type defaults, and the new list replaces any null list on the entry.
                Transport.AppConfigurationProperty acp = new Transport.AppConfigurationProperty();
                acp.PropertyValue = propertyValue;
                config.AppConfigurationProperties = new List<Transport.AppConfigurationProperty>();
                config.AppConfigurationProperties.Add(acp);
            }
        }
        #endregion

        #region SetSectionConfiguration
        /// <summary>
        /// Saves only the Settings section of ws. It reloads the application details through
        /// Buisness.ApplicationConfigurations rather than through the helper, edits matching
        /// property objects in place, and sends them in one update. It always returns true; any
        /// failure surfaces as an exception instead.
        /// </summary>
        public Boolean SetSettingsSection(WebServiceConfiguration ws, string applicationId)
        {
            List<Transport.AppConfigurationProperty> propertiesToChange = new List<Transport.AppConfigurationProperty>();
            Buisness.ApplicationConfigurations ac = new Buisness.ApplicationConfigurations();
            Transport.Application app = ac.GetApplicationDetails(applicationId);
            // Collects only the properties whose keys match incoming setting names. An empty
            // ws.Settings array therefore leads to an update call with an empty list.
            SetSettingsCollection(app, ws, propertiesToChange);
            ac.UpdateAppConfigurationProperties(propertiesToChange);
            // ClearCache runs only after the update call returns. If the update throws, the
            // helper's cache is left untouched.
            _appConfigHelper.ClearCache();
            return true;

        }
        /// <summary>
        /// Saves every editable section of ws in one batch. Each section step either changes
        /// property objects loaded here or creates new ones, and appends them to
        /// propertiesToChange. Nothing is sent until the single UpdateAppConfigurationProperties
        /// call near the end, so an exception in any step means no update call is made.
        /// </summary>
        public bool SetAllSettings(WebServiceConfiguration ws, string applicationId)
        {
            List<Transport.AppConfigurationProperty> propertiesToChange = new List<Transport.AppConfigurationProperty>();
            Buisness.ApplicationConfigurations ac = new Buisness.ApplicationConfigurations();
            Transport.Application app = ac.GetApplicationDetails(applicationId);
            // Single-valued sections go first. Each requires its entry to exist, because the
            // helpers hand the lookup result straight to SetProperty.
            SetPcIdConfiguration(app, ws, propertiesToChange);
            SetFutureBookingDayConfiguration(app, ws, propertiesToChange);
            SetSiteListConfiguration(app, ws, propertiesToChange);

            // The parent entry is only used for its AreaId. That AreaId is read inside the next
            // query's filter, so the parent must exist whenever the application has any entries to
            // filter.
            Transport.AppConfiguration bookableActivity = GetAppConfiguration(app, "BookingSettings", "AllBookableActivities");
            //set allbookable activities now
            Transport.AppConfiguration allBookableActivities = app.ApplicationConfigurations.Where(c => c.Category.ToLower() == "BookingSettings".ToLower() && c.ParentArea == bookableActivity.AreaId && c.Name.ToLower() == "BookableActivities".ToLower()).FirstOrDefault();
            // count is the highest PropertyGroup already stored and stays 0 when the child has no
            // properties. Example: stored groups 1 and 2 and three incoming rows. Positions 0 and
            // 1 reuse found properties, and position 2 gets new properties in group 3.
            int count = 0;
            if (allBookableActivities != null && allBookableActivities.AppConfigurationProperties.Count > 0)
                count = allBookableActivities.AppConfigurationProperties.Select(acp => acp.PropertyGroup).Max();

            // Count() on a null array throws ArgumentNullException, so ws.AllBookableActivities
            // must be set, even if empty, before calling.
            int numOfAllBookableActivities = ws.AllBookableActivities.Count();
            if (numOfAllBookableActivities > 0)
            {
                for (int k = 0; k < numOfAllBookableActivities; k++)
                {
                    // The AreaId comes from the incoming row and goes through int.Parse, which
                    // throws FormatException on non-numeric text. Rows produced by
                    // GetBookableActivitySetting carry the child entry's AreaId, so a
                    // loaded-then-saved instance finds its own properties.
                    Transport.AppConfigurationProperty appNameProperty = GetAppConfigurationProperty(
                        allBookableActivities, "AppName", k + 1, int.Parse(ws.AllBookableActivities[k].AreaId));

                    // k > count - 1 means the position lies past the highest stored group. The
                    // lookup result is then replaced by a new property keyed to the child entry's
                    // AreaId. For positions within range, the found property is used, so that
                    // group must already have this key.
                    if (k > count - 1)
                    {
                        appNameProperty = new Transport.AppConfigurationProperty();
                        appNameProperty.PropertyKey = "AppName";
                        appNameProperty.PropertyGroup = k + 1;
                        appNameProperty.AreaId = allBookableActivities.AreaId;
                    }
                    // Values are copied as strings without checks. Stored rows beyond the incoming
                    // array's length are never visited, so they stay as they are.
                    appNameProperty.PropertyValue = ws.AllBookableActivities[k].AppName;

                    Transport.AppConfigurationProperty groupProperty = GetAppConfigurationProperty(
                        allBookableActivities, "BookableActivityGroupIds", k + 1, int.Parse(ws.AllBookableActivities[k].AreaId));
                    if (k > count - 1)
                    {
                        groupProperty = new Transport.AppConfigurationProperty();
                        groupProperty.PropertyKey = "BookableActivityGroupIds";
                        groupProperty.PropertyGroup = k + 1;
                        groupProperty.AreaId = allBookableActivities.AreaId;
                    }
                    groupProperty.PropertyValue = ws.AllBookableActivities[k].BookableActivityGroupIds;

                    Transport.AppConfigurationProperty idsProperty = GetAppConfigurationProperty(
                        allBookableActivities, "BookableActivityIds", k + 1, int.Parse(ws.AllBookableActivities[k].AreaId));
                    if (k > count - 1)
                    {
                        idsProperty = new Transport.AppConfigurationProperty();
                        idsProperty.PropertyKey = "BookableActivityIds";
                        idsProperty.PropertyGroup = k + 1;
                        idsProperty.AreaId = allBookableActivities.AreaId;
                    }
                    idsProperty.PropertyValue = ws.AllBookableActivities[k].BookableActivityIds;

                    // Three properties are queued per incoming row, in the order AppName, group
                    // ids, activity ids.
                    propertiesToChange.Add(appNameProperty);
                    propertiesToChange.Add(groupProperty);
                    propertiesToChange.Add(idsProperty);
                }

            }
            // The remaining sections append to the same list. Their order here fixes the order of
            // properties in the batch sent at the end.
            SetAllowNegativeUsageConfiguration(app, ws, propertiesToChange);
            SetSettingsCollection(app, ws, propertiesToChange);
            SetMaxLengthConfiguration(app, ws, propertiesToChange); 
            SetLengthExceptionConfiguration(app, ws, propertiesToChange);
            SetEventLogConfiguration(app, ws, propertiesToChange);
            SetWaitingListsConfiguration(app,ws,propertiesToChange);

            SetRetrieveAccessConfiguration(app, ws, propertiesToChange);
            SetMemberEditAccessConfiguration(app, ws, propertiesToChange);
            // MemberCreateRequiredParts is handled inline instead of in a helper. It requires
            // ws.memberCreateRequiredParts to be set whenever the entry has properties, because
            // each matching key reads a flag from it.
            Transport.AppConfiguration memberRequiredParts = GetAppConfiguration(app, "MemberSettings", "MemberCreateRequiredParts");
            if (memberRequiredParts != null)
                if (memberRequiredParts.AppConfigurationProperties.Count > 0)
                {
                    foreach (Transport.AppConfigurationProperty cp in memberRequiredParts.AppConfigurationProperties)
                    {
                        // Flags are written as "True" or "False", which Boolean.Parse in
                        // GetMemberRequiredPartSetting reads back. Keys are compared after ToLower
                        // on both sides.
                        if (cp.PropertyKey.ToLower() == "homeContactDetails".ToLower())
                            cp.PropertyValue = ws.memberCreateRequiredParts.homeContactDetails ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "otherDetails".ToLower())
                            cp.PropertyValue = ws.memberCreateRequiredParts.otherDetails ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "userFields".ToLower())
                            cp.PropertyValue = ws.memberCreateRequiredParts.userFields ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "workContactDetails".ToLower())
                            cp.PropertyValue = ws.memberCreateRequiredParts.workContactDetails ? "True" : "False";

                        // Every property of the entry is queued, including keys that matched none
                        // of the four checks. Those are sent with their loaded values unchanged.
                        propertiesToChange.Add(cp);
                    }

                }

            Transport.AppConfiguration allBookingConfigurations = GetAppConfiguration(app, "BookingSettings", "BookingConfigurations");
            // As with bookable activities, the rows sit in a child entry named BookingConfigInfo
            // under the BookingConfigurations parent. The parent must exist, because its AreaId is
            // read in this filter.
            Transport.AppConfiguration allBookingConfigurationsGroup = app.ApplicationConfigurations.Where(c => c.Category.ToLower() == "BookingSettings".ToLower() && c.ParentArea == allBookingConfigurations.AreaId && c.Name.ToLower() == "BookingConfigInfo".ToLower()).FirstOrDefault();
            // This is the highest PropertyGroup of the child BookingConfigInfo configuration,
            // which the rows are read from and written to.
            int highestBookingGroup = 0;
            // Example: stored groups 1, 2 and 3 give highestBookingGroup 3. An incoming array of
            // four then creates new properties only for position 3, in group 4.
            if (allBookingConfigurationsGroup != null && allBookingConfigurationsGroup.AppConfigurationProperties.Count > 0)
                highestBookingGroup = allBookingConfigurationsGroup.AppConfigurationProperties.Select(acp => acp.PropertyGroup).Max();

            // ws.AllBookingConfigInfos must be non-null, or Count() throws ArgumentNullException.
            int numOfBookingConfiguration = ws.AllBookingConfigInfos.Count();
            if (numOfBookingConfiguration > 0)
            {
                for (int i = 0; i < numOfBookingConfiguration; i++)
                {
                    // Booking rows vary by site, so the lookup also needs the site id of the
                    // incoming entry at the same position.
                    Transport.AppConfigurationProperty bookingCutOffPeriodProperty = GetAppConfigurationProperty(
                        allBookingConfigurationsGroup, "BookingsCutOffPeriod", i + 1, int.Parse(ws.AllBookingConfigInfos[i].AreaId), ws.AllBookingConfigInfos[i].SiteId);

                    // All five lookups for a position use the same group i+1, the same parsed
                    // AreaId and the same site id. An existing row therefore matches only when its
                    // stored SiteId equals the incoming one.
                    Transport.AppConfigurationProperty bookingsCutOffTypeProperty = GetAppConfigurationProperty(
                        allBookingConfigurationsGroup, "BookingsCutOffType", i + 1, int.Parse(ws.AllBookingConfigInfos[i].AreaId), ws.AllBookingConfigInfos[i].SiteId);

                    Transport.AppConfigurationProperty cancellationCutOffPeriodProperty = GetAppConfigurationProperty(
                        allBookingConfigurationsGroup, "CancellationCutOffPeriod", i + 1, int.Parse(ws.AllBookingConfigInfos[i].AreaId), ws.AllBookingConfigInfos[i].SiteId);

                    Transport.AppConfigurationProperty moveCutOffPeriodProperty = GetAppConfigurationProperty(
                        allBookingConfigurationsGroup, "MoveCutOffPeriod", i + 1, int.Parse(ws.AllBookingConfigInfos[i].AreaId), ws.AllBookingConfigInfos[i].SiteId);

                    // The key "siteID" also matches a stored "SiteId", because
                    // GetAppConfigurationProperty lowercases both sides.
                    Transport.AppConfigurationProperty siteIdProperty = GetAppConfigurationProperty(
                        allBookingConfigurationsGroup, "siteID", i + 1, int.Parse(ws.AllBookingConfigInfos[i].AreaId), ws.AllBookingConfigInfos[i].SiteId);


                    // Past the highest stored group, each key gets a fresh property in group i+1
                    // under the child entry's AreaId. The same test is repeated before every key,
                    // so all five rows of a position are either all new or all looked up.
                    if (i > highestBookingGroup - 1)
                    {
                        bookingCutOffPeriodProperty = new Transport.AppConfigurationProperty();
                        bookingCutOffPeriodProperty.PropertyKey = "BookingsCutOffPeriod";
                        bookingCutOffPeriodProperty.PropertyGroup = i + 1;
                        bookingCutOffPeriodProperty.AreaId = allBookingConfigurationsGroup.AreaId;
                    }
                    bookingCutOffPeriodProperty.PropertyValue = ws.AllBookingConfigInfos[i].BookingsCutOffPeriod;
                    // SiteId is assigned on both paths. For a found property it equals the value
                    // that the lookup already filtered on.
                    bookingCutOffPeriodProperty.SiteId = ws.AllBookingConfigInfos[i].SiteId;

                    if (i > highestBookingGroup - 1)
                    {
                        bookingsCutOffTypeProperty = new Transport.AppConfigurationProperty();
                        bookingsCutOffTypeProperty.PropertyKey = "BookingsCutOffType";
                        bookingsCutOffTypeProperty.PropertyGroup = i + 1;
                        bookingsCutOffTypeProperty.AreaId = allBookingConfigurationsGroup.AreaId;
                    }
                    bookingsCutOffTypeProperty.PropertyValue = ws.AllBookingConfigInfos[i].BookingsCutOffType;
                    bookingsCutOffTypeProperty.SiteId = ws.AllBookingConfigInfos[i].SiteId;

                    if (i > highestBookingGroup - 1)
                    {
                        cancellationCutOffPeriodProperty = new Transport.AppConfigurationProperty();
                        cancellationCutOffPeriodProperty.PropertyKey = "CancellationCutOffPeriod";
                        cancellationCutOffPeriodProperty.PropertyGroup = i + 1;
                        cancellationCutOffPeriodProperty.AreaId = allBookingConfigurationsGroup.AreaId;
                    }
                    cancellationCutOffPeriodProperty.PropertyValue = ws.AllBookingConfigInfos[i].CancellationCutOffPeriod;
                    cancellationCutOffPeriodProperty.SiteId = ws.AllBookingConfigInfos[i].SiteId;

                    if (i > highestBookingGroup - 1)
                    {
                        moveCutOffPeriodProperty = new Transport.AppConfigurationProperty();
                        moveCutOffPeriodProperty.PropertyKey = "MoveCutOffPeriod";
                        moveCutOffPeriodProperty.PropertyGroup = i + 1;
                        moveCutOffPeriodProperty.AreaId = allBookingConfigurationsGroup.AreaId;
                    }
                    moveCutOffPeriodProperty.PropertyValue = ws.AllBookingConfigInfos[i].MoveCutOffPeriod;
                    moveCutOffPeriodProperty.SiteId = ws.AllBookingConfigInfos[i].SiteId;

                    
                    if (i > highestBookingGroup - 1)
                    {
                        siteIdProperty = new Transport.AppConfigurationProperty();
                        siteIdProperty.PropertyKey = "siteID";
                        siteIdProperty.PropertyGroup = i + 1;
                        siteIdProperty.AreaId = allBookingConfigurationsGroup.AreaId;
                        siteIdProperty.SiteId = ws.AllBookingConfigInfos[i].SiteId;
                    }
                    // The siteID row stores the site id as its value as well as in its SiteId
                    // field. GetBookingConfigurationSetting reads the value, not the field.
                    siteIdProperty.PropertyValue = ws.AllBookingConfigInfos[i].SiteId;


                    // Five properties are queued per incoming row. Stored rows past the incoming
                    // array's length are left as they are.
                    propertiesToChange.Add(bookingCutOffPeriodProperty);
                    propertiesToChange.Add(bookingsCutOffTypeProperty);
                    propertiesToChange.Add(cancellationCutOffPeriodProperty);
                    propertiesToChange.Add(moveCutOffPeriodProperty);
                    propertiesToChange.Add(siteIdProperty);
                }

            }
            // Unlike the booking rows, login-attempt rows sit directly in the AllowedLoginAttempts
            // entry, with no parent and child split.
            Transport.AppConfiguration allowedLoginAttempts = GetAppConfiguration(app, "GeneralSettings", "AllowedLoginAttempts");
            int numOfAllowedLoginAttempts = 0;
            // This takes the highest stored PropertyGroup, or 0 when there are none. Positions at
            // or beyond it receive new properties below.
            if (allowedLoginAttempts != null && allowedLoginAttempts.AppConfigurationProperties.Count > 0)
                numOfAllowedLoginAttempts = allowedLoginAttempts.AppConfigurationProperties.Select(acp => acp.PropertyGroup).Max();

            // ws.AllowedLoginAttemptsPerSite must be non-null, or Count() throws
            // ArgumentNullException.
            int numOfAllowedLoginAttemptsPerSite = ws.AllowedLoginAttemptsPerSite.Count();
            if (numOfAllowedLoginAttemptsPerSite > 0)
            {
                for (int i = 0; i < numOfAllowedLoginAttemptsPerSite; i++)
                {
                    // The per-site lookup takes its site id from the incoming entry at position
                    // i.
                    Transport.AppConfigurationProperty loginAttemptProperty = GetAppConfigurationProperty(
                        allowedLoginAttempts, "AllowedLoginAttempts", i + 1, int.Parse(ws.AllowedLoginAttemptsPerSite[i].AreaId), ws.AllowedLoginAttemptsPerSite[i].SiteId);

                    // The site-id row is looked up with the incoming site id as a filter, so it is
                    // found only when its stored SiteId field already holds that id.
                    Transport.AppConfigurationProperty siteIdProperty = GetAppConfigurationProperty(
                        allowedLoginAttempts, "siteID", i + 1, int.Parse(ws.AllowedLoginAttemptsPerSite[i].AreaId), ws.AllowedLoginAttemptsPerSite[i].SiteId);


                    // Positions past the highest stored group get new properties under the
                    // section's own AreaId, with group i+1 and the incoming site id.
                    if (i > numOfAllowedLoginAttempts - 1)
                    {
                        loginAttemptProperty = new Transport.AppConfigurationProperty();
                        loginAttemptProperty.PropertyKey = "AllowedLoginAttempts";
                        loginAttemptProperty.PropertyGroup = i + 1;
                        loginAttemptProperty.AreaId = allowedLoginAttempts.AreaId;
                        loginAttemptProperty.SiteId = ws.AllowedLoginAttemptsPerSite[i].SiteId;
                    }
                    // The limit is stored as its decimal string. GetAllowedLoginAttemptSetting
                    // reads it back with int.Parse.
                    loginAttemptProperty.PropertyValue = ws.AllowedLoginAttemptsPerSite[i].AllowedLoginAttempts.ToString();
                    loginAttemptProperty.SiteId = ws.AllowedLoginAttemptsPerSite[i].SiteId;

                    
                    if (i > numOfAllowedLoginAttempts - 1)
                    {
                        siteIdProperty = new Transport.AppConfigurationProperty();
                        // New rows are keyed "SiteId" while lookups use "siteID". Both resolve to
                        // the same key because every lookup and reader lowercases before
                        // comparing.
                        siteIdProperty.PropertyKey = "SiteId";
                        siteIdProperty.PropertyGroup = i + 1;
                        siteIdProperty.AreaId = allowedLoginAttempts.AreaId;
                        siteIdProperty.SiteId = ws.AllowedLoginAttemptsPerSite[i].SiteId;
                    }
                    // The site id is stored both as the value and in the SiteId field. On load,
                    // which one is used depends on the property's CanVaryBySite flag.
                    siteIdProperty.PropertyValue = ws.AllowedLoginAttemptsPerSite[i].SiteId;
                    siteIdProperty.SiteId = ws.AllowedLoginAttemptsPerSite[i].SiteId;

                    // Two properties are queued per incoming row: the limit first, then the site
                    // id.
                    propertiesToChange.Add(loginAttemptProperty);
                    propertiesToChange.Add(siteIdProperty);
                }

            }
            //Login Settings
            Transport.AppConfiguration allLoginSettings = GetAppConfiguration(app, "GeneralSettings", "UserLogins");
            // This is the highest stored PropertyGroup in GeneralSettings/UserLogins, or 0. It
            // decides which positions below reuse stored properties and which get new ones.
            int numOfLoginSettingProperties = 0;
            if (allLoginSettings != null && allLoginSettings.AppConfigurationProperties.Count > 0)
                numOfLoginSettingProperties = allLoginSettings.AppConfigurationProperties.Select(acp => acp.PropertyGroup).Max();

            int numOfAppIds = 0;
            // Unlike the other arrays, a null AllLoginSettings is allowed here and simply writes
            // no login rows.
            if (ws.AllLoginSettings != null)
                numOfAppIds = ws.AllLoginSettings.Count();
            if (numOfAppIds > 0)
            {
                for (int i = 0; i < numOfAppIds; i++)
                {
                    // The lookup is not filtered by site. It uses group i+1 and the AreaId carried
                    // on the incoming row, which GetLoginSettings filled from the stored
                    // properties.
                    Transport.AppConfigurationProperty appIdProperty = GetAppConfigurationProperty(
                        allLoginSettings, "appid", i + 1, int.Parse(ws.AllLoginSettings[i].AreaId));


                    Transport.AppConfigurationProperty userNameProperty = GetAppConfigurationProperty(
                        allLoginSettings, "username", i + 1, int.Parse(ws.AllLoginSettings[i].AreaId));


                    // Positions past the highest stored group get new appid and username
                    // properties in group i+1 under the UserLogins entry's AreaId.
                    if (i > numOfLoginSettingProperties - 1)
                    {
                        appIdProperty = new Transport.AppConfigurationProperty();
                        appIdProperty.PropertyKey = "appid";
                        appIdProperty.PropertyGroup = i + 1;
                        appIdProperty.AreaId = allLoginSettings.AreaId;
                    }
                    appIdProperty.PropertyValue = ws.AllLoginSettings[i].AppId;

                    if (i > numOfLoginSettingProperties - 1)
                    {
                        userNameProperty = new Transport.AppConfigurationProperty();
                        userNameProperty.PropertyKey = "username";
                        userNameProperty.PropertyGroup = i + 1;
                        userNameProperty.AreaId = allLoginSettings.AreaId;
                    }
                    userNameProperty.PropertyValue = ws.AllLoginSettings[i].UserName;

                    propertiesToChange.Add(appIdProperty);
                    propertiesToChange.Add(userNameProperty);
                }

            }
            // One update call carries every collected property. The cache is then cleared, and
            // true is returned whenever no exception was thrown.
            ac.UpdateAppConfigurationProperties(propertiesToChange);
            _appConfigHelper.ClearCache();
            return true;
        }

        /// <summary>
        /// Skipped entirely when ws.WaitingLists is null, so a loaded instance whose section was
        /// missing saves nothing for it. Otherwise the entry must exist. The bool is written as
        /// "True" or "False", which GetWaitingListsSetting parses back.
        /// </summary>
        private void SetWaitingListsConfiguration(Transport.Application application, WebServiceConfiguration ws, List<Transport.AppConfigurationProperty> propertiesToChange)
        {
            Transport.AppConfiguration waitingLists = GetAppConfiguration(application, "GeneralSettings", "WaitingLists");
            if (ws.WaitingLists != null)
            {
                SetProperty(waitingLists, ws.WaitingLists.Enabled.ToString());
                propertiesToChange.Add(waitingLists.AppConfigurationProperties[0]);
            }
        }

        /// <summary>
        /// Maps each stored edit-access key to the matching flag on ws.memberEditAccess as "True"
        /// or "False". This set of keys includes hotlistCard, which the retrieve-access helper
        /// lacks. Every property in the entry is queued, matched or not, and ws.memberEditAccess
        /// must be set when the entry has properties.
        /// </summary>
        private void SetMemberEditAccessConfiguration(Transport.Application application, WebServiceConfiguration ws, List<Transport.AppConfigurationProperty> propertiesToChange)
        {
            Transport.AppConfiguration memberEditAccess = GetAppConfiguration(application, "MemberSettings", "MemberEditAccess");
            if (memberEditAccess != null)
                if (memberEditAccess.AppConfigurationProperties.Count > 0)
                {
                    foreach (Transport.AppConfigurationProperty cp in memberEditAccess.AppConfigurationProperties)
                    {
                        if (cp.PropertyKey.ToLower() == "connectAndKioskDetails".ToLower())
                            cp.PropertyValue = ws.memberEditAccess.connectAndKioskDetails ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "corporateDetails".ToLower())
                            cp.PropertyValue = ws.memberEditAccess.corporateDetails ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "history".ToLower())
                            cp.PropertyValue = ws.memberEditAccess.history ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "homeContactDetails".ToLower())
                            cp.PropertyValue = ws.memberEditAccess.homeContactDetails ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "hotlistCard".ToLower())
                            cp.PropertyValue = ws.memberEditAccess.hotlistCard ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "main".ToLower())
                            cp.PropertyValue = ws.memberEditAccess.main ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "membersPreferences".ToLower())
                            cp.PropertyValue = ws.memberEditAccess.membersPreferences ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "otherDetails".ToLower())
                            cp.PropertyValue = ws.memberEditAccess.otherDetails ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "userFields".ToLower())
                            cp.PropertyValue = ws.memberEditAccess.userFields ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "workContactDetails".ToLower())
                            cp.PropertyValue = ws.memberEditAccess.workContactDetails ? "True" : "False";
                        propertiesToChange.Add(cp);
                    }
                }
        }

        /// <summary>
        /// Same pattern as the edit-access helper, reading ws.memberRetrieveAccess and covering
        /// nine keys without hotlistCard. A missing or empty entry queues nothing.
        /// </summary>
        private void SetRetrieveAccessConfiguration(Transport.Application application, WebServiceConfiguration ws, List<Transport.AppConfigurationProperty> propertiesToChange)
        {
            Transport.AppConfiguration retrieveAccess = GetAppConfiguration(application, "MemberSettings", "MemberRetrieveAccess");
            if (retrieveAccess != null)
            {
                if (retrieveAccess.AppConfigurationProperties.Count > 0)
                {
                    foreach (Transport.AppConfigurationProperty cp in retrieveAccess.AppConfigurationProperties)
                    {
                        if (cp.PropertyKey.ToLower() == "connectAndKioskDetails".ToLower())
                            cp.PropertyValue = ws.memberRetrieveAccess.connectAndKioskDetails ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "corporateDetails".ToLower())
                            cp.PropertyValue = ws.memberRetrieveAccess.corporateDetails ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "history".ToLower())
                            cp.PropertyValue = ws.memberRetrieveAccess.history ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "homeContactDetails".ToLower())
                            cp.PropertyValue = ws.memberRetrieveAccess.homeContactDetails ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "main".ToLower())
                            cp.PropertyValue = ws.memberRetrieveAccess.main ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "membersPreferences".ToLower())
                            cp.PropertyValue = ws.memberRetrieveAccess.membersPreferences ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "otherDetails".ToLower())
                            cp.PropertyValue = ws.memberRetrieveAccess.otherDetails ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "userFields".ToLower())
                            cp.PropertyValue = ws.memberRetrieveAccess.userFields ? "True" : "False";
                        if (cp.PropertyKey.ToLower() == "workContactDetails".ToLower())
                            cp.PropertyValue = ws.memberRetrieveAccess.workContactDetails ? "True" : "False";
                        propertiesToChange.Add(cp);
                    }
                }
            }
        }

        /// <summary>
        /// eventID and userID are written with ToString, and siteID is written as the raw string.
        /// On load, eventID goes back through Int16.Parse, so stored values outside -32768..32767
        /// fail to load with OverflowException.
        /// </summary>
        private void SetEventLogConfiguration(Transport.Application application, WebServiceConfiguration ws, List<Transport.AppConfigurationProperty> propertiesToChange)
        {
            Transport.AppConfiguration eventLog = GetAppConfiguration(application, "GeneralSettings", "EventLog");
            if (eventLog != null)
                if (eventLog.AppConfigurationProperties.Count > 0)
                {
                    foreach (Transport.AppConfigurationProperty cp in eventLog.AppConfigurationProperties)
                    {
                        if (cp.PropertyKey.ToLower() == "eventID".ToLower())
                            cp.PropertyValue = ws.eventLog.eventID.ToString();
                        if (cp.PropertyKey.ToLower() == "siteID".ToLower())
                            cp.PropertyValue = ws.eventLog.siteID;
                        if (cp.PropertyKey.ToLower() == "userID".ToLower())
                            cp.PropertyValue = ws.eventLog.userID.ToString();
                        propertiesToChange.Add(cp);
                    }
                }
        }

        /// <summary>
        /// Requires the GeneralSettings/LengthException entry to hold a property keyed
        /// LengthException in group 1 under the entry's own AreaId. Only the Exception mode writes
        /// "Exception"; every other mode writes "Truncate". That matches the load side, where
        /// anything other than the exact text "Exception" reads as Truncate.
        /// </summary>
        private void SetLengthExceptionConfiguration(Transport.Application application, WebServiceConfiguration ws, List<Transport.AppConfigurationProperty> propertiesToChange)
        {
            Transport.AppConfiguration lengthException = GetAppConfiguration(application, "GeneralSettings", "LengthException");
            Transport.AppConfigurationProperty acpLengthException = GetAppConfigurationProperty(lengthException, "LengthException", 1, lengthException.AreaId);
            if (ws.LengthException.mode == LengthExceptionType.Exception)
                acpLengthException.PropertyValue = "Exception";
            else acpLengthException.PropertyValue = "Truncate";

            propertiesToChange.Add(acpLengthException);
        }

        /// <summary>
        /// The MaxLength entry must exist, because its property list is iterated without a null
        /// check. Each stored key receives the matching integer from ws.MaxLength as a decimal
        /// string. Every property is queued, so keys with no matching field are sent unchanged.
        /// </summary>
        private void SetMaxLengthConfiguration(Transport.Application application, WebServiceConfiguration ws, List<Transport.AppConfigurationProperty> propertiesToChange)
        {
            Transport.AppConfiguration maxLength = GetAppConfiguration(application, "GeneralSettings", "MaxLength");
            foreach (Transport.AppConfigurationProperty cp in maxLength.AppConfigurationProperties)
            {
                // Keys are compared lowercased, so the mixed spellings below, such as homeproperty
                // against workProperty, each match their stored key whatever its case.
                if (cp.PropertyKey.ToLower() == "cardID".ToLower()) cp.PropertyValue = ws.MaxLength.cardID.ToString();
                if (cp.PropertyKey.ToLower() == "firstNames".ToLower()) cp.PropertyValue = ws.MaxLength.firstNames.ToString();
                if (cp.PropertyKey.ToLower() == "homeCountry".ToLower()) cp.PropertyValue = ws.MaxLength.homeCountry.ToString();
                if (cp.PropertyKey.ToLower() == "homeEmail".ToLower()) cp.PropertyValue = ws.MaxLength.homeEmail.ToString();
                if (cp.PropertyKey.ToLower() == "homeFax".ToLower()) cp.PropertyValue = ws.MaxLength.homeFax.ToString();
                if (cp.PropertyKey.ToLower() == "homeLocality".ToLower()) cp.PropertyValue = ws.MaxLength.homeLocality.ToString();
                if (cp.PropertyKey.ToLower() == "homePostcode".ToLower()) cp.PropertyValue = ws.MaxLength.homePostcode.ToString();
                if (cp.PropertyKey.ToLower() == "homeproperty".ToLower()) cp.PropertyValue = ws.MaxLength.homeproperty.ToString();
                if (cp.PropertyKey.ToLower() == "homeRegion".ToLower()) cp.PropertyValue = ws.MaxLength.homeRegion.ToString();
                if (cp.PropertyKey.ToLower() == "homeStreet".ToLower()) cp.PropertyValue = ws.MaxLength.homeStreet.ToString();
                if (cp.PropertyKey.ToLower() == "homeTelephone".ToLower()) cp.PropertyValue = ws.MaxLength.homeTelephone.ToString();
                if (cp.PropertyKey.ToLower() == "homeTelephoneTAPI".ToLower()) cp.PropertyValue = ws.MaxLength.homeTelephoneTAPI.ToString();
                if (cp.PropertyKey.ToLower() == "homeTown".ToLower()) cp.PropertyValue = ws.MaxLength.homeTown.ToString();
                if (cp.PropertyKey.ToLower() == "inheritCCWorkAddress".ToLower()) cp.PropertyValue = ws.MaxLength.inheritCCWorkAddress.ToString();
                if (cp.PropertyKey.ToLower() == "inheritHomeAddress".ToLower()) cp.PropertyValue = ws.MaxLength.inheritHomeAddress.ToString();
                if (cp.PropertyKey.ToLower() == "inheritWorkAddress".ToLower()) cp.PropertyValue = ws.MaxLength.inheritWorkAddress.ToString();
                if (cp.PropertyKey.ToLower() == "lastName".ToLower()) cp.PropertyValue = ws.MaxLength.lastName.ToString();
                if (cp.PropertyKey.ToLower() == "loginID".ToLower()) cp.PropertyValue = ws.MaxLength.loginID.ToString();
                if (cp.PropertyKey.ToLower() == "mobileTelephone".ToLower()) cp.PropertyValue = ws.MaxLength.mobileTelephone.ToString();
                if (cp.PropertyKey.ToLower() == "mobileTelephoneTAPI".ToLower()) cp.PropertyValue = ws.MaxLength.mobileTelephoneTAPI.ToString();
                if (cp.PropertyKey.ToLower() == "password".ToLower()) cp.PropertyValue = ws.MaxLength.password.ToString();
                if (cp.PropertyKey.ToLower() == "preferredLockerID".ToLower()) cp.PropertyValue = ws.MaxLength.preferredLockerID.ToString();
                if (cp.PropertyKey.ToLower() == "priceLevelID".ToLower()) cp.PropertyValue = ws.MaxLength.priceLevelID.ToString();
                if (cp.PropertyKey.ToLower() == "salutation".ToLower()) cp.PropertyValue = ws.MaxLength.salutation.ToString();
                if (cp.PropertyKey.ToLower() == "siteID".ToLower()) cp.PropertyValue = ws.MaxLength.siteID.ToString();
                if (cp.PropertyKey.ToLower() == "statusID".ToLower()) cp.PropertyValue = ws.MaxLength.statusID.ToString();
                if (cp.PropertyKey.ToLower() == "titleID".ToLower()) cp.PropertyValue = ws.MaxLength.titleID.ToString();
                if (cp.PropertyKey.ToLower() == "userID".ToLower()) cp.PropertyValue = ws.MaxLength.userID.ToString();
                if (cp.PropertyKey.ToLower() == "workCompany".ToLower()) cp.PropertyValue = ws.MaxLength.workCompany.ToString();
                if (cp.PropertyKey.ToLower() == "workCountry".ToLower()) cp.PropertyValue = ws.MaxLength.workCountry.ToString();
                if (cp.PropertyKey.ToLower() == "workDepartment".ToLower()) cp.PropertyValue = ws.MaxLength.workDepartment.ToString();
                if (cp.PropertyKey.ToLower() == "workEmail".ToLower()) cp.PropertyValue = ws.MaxLength.workEmail.ToString();
                if (cp.PropertyKey.ToLower() == "workFax".ToLower()) cp.PropertyValue = ws.MaxLength.workFax.ToString();
                if (cp.PropertyKey.ToLower() == "workJobTitle".ToLower()) cp.PropertyValue = ws.MaxLength.workJobTitle.ToString();
                if (cp.PropertyKey.ToLower() == "workLocality".ToLower()) cp.PropertyValue = ws.MaxLength.workLocality.ToString();
                if (cp.PropertyKey.ToLower() == "workPostcode".ToLower()) cp.PropertyValue = ws.MaxLength.workPostcode.ToString();
                if (cp.PropertyKey.ToLower() == "workProperty".ToLower()) cp.PropertyValue = ws.MaxLength.workProperty.ToString();
                if (cp.PropertyKey.ToLower() == "workRegion".ToLower()) cp.PropertyValue = ws.MaxLength.workRegion.ToString();
                if (cp.PropertyKey.ToLower() == "workStreet".ToLower()) cp.PropertyValue = ws.MaxLength.workStreet.ToString();
                if (cp.PropertyKey.ToLower() == "workTelephone".ToLower()) cp.PropertyValue = ws.MaxLength.workTelephone.ToString();
                if (cp.PropertyKey.ToLower() == "workTelephoneExtension".ToLower()) cp.PropertyValue = ws.MaxLength.workTelephoneExtension.ToString();
                if (cp.PropertyKey.ToLower() == "workTelephoneTAPI".ToLower()) cp.PropertyValue = ws.MaxLength.workTelephoneTAPI.ToString();
                if (cp.PropertyKey.ToLower() == "workTown".ToLower()) cp.PropertyValue = ws.MaxLength.workTown.ToString();

                propertiesToChange.Add(cp);
            }
        }

        /// <summary>
        /// Needs the SubscriptionSettings/AllowNegativeUsageCount entry to exist. SetProperty then
        /// guarantees the index 0 that is read on the next line.
        /// </summary>
        private void SetAllowNegativeUsageConfiguration(Transport.Application application, WebServiceConfiguration ws, List<Transport.AppConfigurationProperty> propertiesToChange)
        {
            Transport.AppConfiguration allowNegativeUsageCount = GetAppConfiguration(application, "SubscriptionSettings", "AllowNegativeUsageCount");
            SetProperty(allowNegativeUsageCount, ws.AllowNegativeUsageCount.ToString());
            propertiesToChange.Add(allowNegativeUsageCount.AppConfigurationProperties[0]);
        }

        /// <summary>
        /// Writes ws.SiteList verbatim. A null SiteList is stored as a null value.
        /// </summary>
        private void SetSiteListConfiguration(Transport.Application application, WebServiceConfiguration ws, List<Transport.AppConfigurationProperty> propertiesToChange)
        {
            Transport.AppConfiguration siteList = GetAppConfiguration(application, "SiteSettings", "SiteList");
            SetProperty(siteList, ws.SiteList);
            propertiesToChange.Add(siteList.AppConfigurationProperties[0]);
        }

        /// <summary>
        /// Writes FutureBookingDays as a decimal string, which GetFutureBookingDaySetting reads
        /// back with int.Parse.
        /// </summary>
        private void SetFutureBookingDayConfiguration(Transport.Application application, WebServiceConfiguration ws, List<Transport.AppConfigurationProperty> propertiesToChange)
        {
            Transport.AppConfiguration futureBookingDay = GetAppConfiguration(application, "BookingSettings", "FutureBookingDays");
            SetProperty(futureBookingDay, ws.FutureBookingDays.ToString());
            propertiesToChange.Add(futureBookingDay.AppConfigurationProperties[0]);
        }

        /// <summary>
        /// Writes PcId as a decimal string into the first PCIDSettings/PCID property, which
        /// GetPcIdSettings parses back with int.Parse.
        /// </summary>
        private void SetPcIdConfiguration(Transport.Application application, WebServiceConfiguration ws, List<Transport.AppConfigurationProperty> propertiesToChange)
        {
            Transport.AppConfiguration pcid = GetAppConfiguration(application, "PCIDSettings", "PCID");
            SetProperty(pcid, ws.PcId.ToString());
            propertiesToChange.Add(pcid.AppConfigurationProperties[0]);
        }

        /// <summary>
        /// Only five known keys stored in group 1 under the Settings entry's own AreaId can be
        /// saved. For each incoming setting, any of those five whose key equals its Name
        /// case-insensitively takes its StringValue and is queued. Example: Name "clubdescription"
        /// with value "X" updates and queues only ClubDescription, while names outside the five are
        /// ignored. The entry and ws.Settings must both be non-null.
        /// </summary>
        private void SetSettingsCollection(Transport.Application application, WebServiceConfiguration ws, List<Transport.AppConfigurationProperty> propertiesToChange)
        {
            Transport.AppConfiguration settings = GetAppConfiguration(application, "GeneralSettings", "Settings");
            int numOfSettings = ws.Settings.Count();
            for (int i = 0; i < numOfSettings; i++)
            {
                // The five lookups are repeated on every pass and return the same objects each
                // time. A name that appears twice in ws.Settings therefore sets the same property
                // twice, the last value wins, and the property is queued twice.
                Transport.AppConfigurationProperty acp = GetAppConfigurationProperty(settings, "ClubDescription", 1, settings.AreaId);
                if (acp != null)
                    if (acp.PropertyKey.ToLower() == ws.Settings[i].Name.ToLower())
                    {
                        acp.PropertyValue = ws.Settings[i].StringValue;
                        propertiesToChange.Add(acp);
                    }

                Transport.AppConfigurationProperty acpFacebookAppName = GetAppConfigurationProperty(settings, "FacebookAppName", 1, settings.AreaId);
                if (acpFacebookAppName != null)
                    if (acpFacebookAppName.PropertyKey.ToLower() == ws.Settings[i].Name.ToLower())
                    {
                        acpFacebookAppName.PropertyValue = ws.Settings[i].StringValue;
                        propertiesToChange.Add(acpFacebookAppName);
                    }

                Transport.AppConfigurationProperty acpPassword = GetAppConfigurationProperty(settings, "FacebookPassword", 1, settings.AreaId);
                if (acpPassword != null)
                    if (acpPassword.PropertyKey.ToLower() == ws.Settings[i].Name.ToLower())
                    {
                        acpPassword.PropertyValue = ws.Settings[i].StringValue;
                        propertiesToChange.Add(acpPassword);
                    }

                Transport.AppConfigurationProperty acpFutureBookingDays = GetAppConfigurationProperty(settings, "FutureBookingDays", 1, settings.AreaId);
                if (acpFutureBookingDays != null)
                    if (acpFutureBookingDays.PropertyKey.ToLower() == ws.Settings[i].Name.ToLower())
                    {
                        acpFutureBookingDays.PropertyValue = ws.Settings[i].StringValue;
                        propertiesToChange.Add(acpFutureBookingDays);
                    }

                Transport.AppConfigurationProperty acpReturnUsageOnCancel = GetAppConfigurationProperty(settings, "ReturnUsageOnCancel", 1, settings.AreaId);
                if (acpReturnUsageOnCancel != null)
                    if (acpReturnUsageOnCancel.PropertyKey.ToLower() == ws.Settings[i].Name.ToLower())
                    {
                        acpReturnUsageOnCancel.PropertyValue = ws.Settings[i].StringValue;
                        propertiesToChange.Add(acpReturnUsageOnCancel);
                    }

            }
        }
        #endregion

        #region GetAllConfiguration
        /// <summary>
        /// Builds a new instance sharing this instance's helper and fills it section by section
        /// from one application read. Sections whose Get helper does not null-check, such as
        /// SiteList, AllowNegativeUsageCount and LengthException, must exist, and stored values
        /// must parse as their target types.
        /// </summary>
        public WebServiceConfiguration GetAllConfiguration(string applicationId)
        {

            try
            {
                WebServiceConfiguration WSConfig = new WebServiceConfiguration(_appConfigHelper);
                Transport.Application app = _appConfigHelper.GetAppConfigurations(applicationId);

                // Each helper writes only its own members of WSConfig, so the order of these calls
                // does not affect the result. Parental-consent values come last and come from a
                // separate helper rather than from app.
                GetPcIdSettings(app, WSConfig);
                GetFutureBookingDaySetting(app, WSConfig);
                GetSiteListSetting(app, WSConfig);
                GetBookableActivitySetting(app, WSConfig);
                GetAllowNegativeUsageCountSetting(app, WSConfig);
                GetSettingCollection(app, WSConfig);
                GetMaxLengthSetting(app, WSConfig);
                GetMaxLengthExceptionSetting(app, WSConfig);
                GetEventLogSetting(app, WSConfig);
                GetWaitingListsSetting(app, WSConfig);
                GetMemberRetrieveAccessSetting(app, WSConfig);
                GetMemberEditAccessSetting(app, WSConfig);
                GetMemberRequiredPartSetting(app, WSConfig);
                GetBookingConfigurationSetting(app, WSConfig);
                GetAllowedLoginAttemptSetting(app, WSConfig);
                GetLoginSettings(app, WSConfig);
                GetParentalConsentSettings(app, WSConfig);

                return WSConfig;

            }
            catch (Exception ex)
            {
                // Any failure surfaces as a plain System.Exception with the same message and with
                // the caught exception's InnerException attached as its inner exception.
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
            }

        }

        /// <summary>
        /// Ignores the loaded application. Both values come from HelperClasses.MemberFacingConfig.
        /// No save method writes ParentalConsentLists back, so edits to it are not persisted by
        /// this class.
        /// </summary>
        private void GetParentalConsentSettings(Transport.Application application, WebServiceConfiguration app)
        {

            var parentConfig = new HelperClasses.MemberFacingConfig();

            
            // A fresh ParentalConcent is assigned on every load, so ParentalConsentLists is never
            // null after GetAllConfiguration completes.
            app.ParentalConsentLists = new ParentalConcent 
                { 
                  ParentalConsentRequirementActivated = parentConfig.RequireParentalConsent(),
                  MaxAgeRequiringConsent = parentConfig.ParentalConsentMaxAge()
                };
           

        }

        /// <summary>
        /// WaitingLists stays null when the entry is missing or empty. SetWaitingListsConfiguration
        /// then skips the section, so the round trip is consistent.
        /// </summary>
        private void GetWaitingListsSetting(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration waitingLists = GetAppConfiguration(application, "GeneralSettings", "WaitingLists");

            if (waitingLists != null && waitingLists.AppConfigurationProperties.Count > 0)
            {
                app.WaitingLists = new WaitingLists();
                // Boolean.Parse accepts "True" or "False" in any letter case and throws
                // FormatException on anything else, such as "1" or an empty value.
                app.WaitingLists.Enabled = Boolean.Parse(waitingLists.AppConfigurationProperties[0].PropertyValue);
            }

        }

        /// <summary>
        /// Builds one LoginAttempt per PropertyGroup, from the highest group down to 1, and stores
        /// group g at index g-1. The array length is the highest group. Example: groups 1 and 3
        /// give length 3, and index 1 holds an empty LoginAttempt because no property carries group
        /// 2.
        /// </summary>
        private void GetAllowedLoginAttemptSetting(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration loginAttempts = GetAppConfiguration(application, "GeneralSettings", "AllowedLoginAttempts");
            if (loginAttempts != null)
            {
                if (loginAttempts.AppConfigurationProperties.Count > 0)
                {
                    int count = 0;
                    count = loginAttempts.AppConfigurationProperties.Select(ac => ac.PropertyGroup).Max();
                    // The array is created only after the null and empty checks, so
                    // AllowedLoginAttemptsPerSite stays null when the section has no properties.
                    LoginAttempt[] appConfigInfo = new LoginAttempt[count];

                    while (count > 0)
                    {
                        LoginAttempt info = new LoginAttempt();
                        // Every stored property is scanned for each group, so the work grows as
                        // groups times properties.
                        foreach (Transport.AppConfigurationProperty cp in loginAttempts.AppConfigurationProperties)
                        {
                            if (cp.PropertyGroup == count)
                            {
                                if (cp.PropertyKey.ToLower() == "AllowedLoginAttempts".ToLower())
                                {
                                    info.AllowedLoginAttempts = int.Parse(cp.PropertyValue);
                                    // When the limit property can vary by site, its own SiteId
                                    // field supplies the site id. Otherwise the site id comes from
                                    // a separate SiteId-keyed property whose CanVaryBySite is
                                    // false.
                                    if (cp.CanVaryBySite)
                                    {
                                        info.SiteId = cp.SiteId;
                                    }
                                }
                                if (cp.PropertyKey.ToLower() == "SiteId".ToLower() && !cp.CanVaryBySite)
                                {
                                    info.SiteId = cp.PropertyValue;
                                }
                                // AreaId is overwritten by each property in the group, so the last
                                // matching property's AreaId is the one kept.
                                info.AreaId = cp.AreaId.ToString();
                            }
                        }
                        appConfigInfo[count - 1] = info;

                        count--;
                    }
                    app.AllowedLoginAttemptsPerSite = appConfigInfo;
                }
            }
        }

        /// <summary>
        /// Requires both the BookingConfigurations parent and its BookingConfigInfo child. It stays
        /// silent and leaves AllBookingConfigInfos unchanged when either is missing or the child
        /// has no properties.
        /// </summary>
        private void GetBookingConfigurationSetting(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration allBookingConfigurations = GetAppConfiguration(application, "BookingSettings", "BookingConfigurations");
            if (allBookingConfigurations != null)
            {
                Transport.AppConfiguration allBookingConfigurationKey = application.ApplicationConfigurations.Where(c => c.Category.ToLower() == "BookingSettings".ToLower() && c.ParentArea == allBookingConfigurations.AreaId && c.Name.ToLower() == "BookingConfigInfo".ToLower()).FirstOrDefault();
                if (allBookingConfigurationKey != null)
                    if (allBookingConfigurationKey.AppConfigurationProperties.Count > 0)
                    {
                        int count = 0;
                        // The array length is the highest PropertyGroup, and group g is stored at
                        // index g-1. Groups missing between 1 and max leave empty
                        // BookingConfigInfo objects in their slots.
                        count = allBookingConfigurationKey.AppConfigurationProperties.Select(ac => ac.PropertyGroup).Max();
                        BookingConfigInfo[] appConfigInfo = new BookingConfigInfo[count];

                        while (count > 0)
                        {
                            BookingConfigInfo info = new BookingConfigInfo();
                            foreach (Transport.AppConfigurationProperty cp in allBookingConfigurationKey.AppConfigurationProperties)
                            {
                                if (cp.PropertyGroup == count)
                                {
                                    if (cp.PropertyKey.ToLower() == "BookingsCutOffPeriod".ToLower())
                                    {
                                        info.BookingsCutOffPeriod = cp.PropertyValue;
                                    }

                                    if (cp.PropertyKey.ToLower() == "BookingsCutOffType".ToLower())
                                    {
                                        info.BookingsCutOffType = cp.PropertyValue;
                                    }

                                    if (cp.PropertyKey.ToLower() == "CancellationCutOffPeriod".ToLower())
                                    {
                                        info.CancellationCutOffPeriod = cp.PropertyValue;
                                    }

                                    if (cp.PropertyKey.ToLower() == "MoveCutOffPeriod".ToLower())
                                    {
                                        info.MoveCutOffPeriod = cp.PropertyValue;
                                    }

                                    // Unlike the login-attempt reader, the site id here always
                                    // comes from the SiteId-keyed property's value, regardless of
                                    // CanVaryBySite. "siteID" rows match because of the ToLower
                                    // comparison.
                                    if (cp.PropertyKey.ToLower() == "SiteId".ToLower())
                                    {
                                        info.SiteId = cp.PropertyValue;
                                    }

                                    info.AreaId = cp.AreaId.ToString();
                                }
                            }
                            appConfigInfo[count - 1] = info;

                            count--;
                        }
                        app.AllBookingConfigInfos = appConfigInfo;
                    }
            }
        }

        /// <summary>
        /// Builds the required-parts flags from the MemberCreateRequiredParts entry. Flags whose
        /// key is not stored keep the default false. Stored values must be "True" or "False" in any
        /// case, or Boolean.Parse throws FormatException.
        /// </summary>
        private void GetMemberRequiredPartSetting(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration memberRequiredParts = GetAppConfiguration(application, "MemberSettings", "MemberCreateRequiredParts");
            if (memberRequiredParts != null)
                if (memberRequiredParts.AppConfigurationProperties.Count > 0)
                {
                    memberRecordCreateRequiredParts rp = new memberRecordCreateRequiredParts();
                    foreach (Transport.AppConfigurationProperty cp in memberRequiredParts.AppConfigurationProperties)
                    {
                        if (cp.PropertyKey.ToLower() == "homeContactDetails".ToLower())
                            rp.homeContactDetails = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "otherDetails".ToLower())
                            rp.otherDetails = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "userFields".ToLower())
                            rp.userFields = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "workContactDetails".ToLower())
                            rp.workContactDetails = Boolean.Parse(cp.PropertyValue);
                    }
                    app.memberCreateRequiredParts = rp;
                }
        }

        /// <summary>
        /// Builds the edit-access flags, ten keys including hotlistCard. Unmatched stored keys are
        /// ignored, and absent keys leave their flag false. The object is assigned only when the
        /// entry has properties.
        /// </summary>
        private void GetMemberEditAccessSetting(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration memberEditAccess = GetAppConfiguration(application, "MemberSettings", "MemberEditAccess");
            if (memberEditAccess != null)
                if (memberEditAccess.AppConfigurationProperties.Count > 0)
                {
                    MemberEditRecordAccess ea = new MemberEditRecordAccess();
                    foreach (Transport.AppConfigurationProperty cp in memberEditAccess.AppConfigurationProperties)
                    {
                        if (cp.PropertyKey.ToLower() == "connectAndKioskDetails".ToLower())
                            ea.connectAndKioskDetails = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "corporateDetails".ToLower())
                            ea.corporateDetails = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "history".ToLower())
                            ea.history = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "homeContactDetails".ToLower())
                            ea.homeContactDetails = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "hotlistCard".ToLower())
                            ea.hotlistCard = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "main".ToLower())
                            ea.main = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "membersPreferences".ToLower())
                            ea.membersPreferences = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "otherDetails".ToLower())
                            ea.otherDetails = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "userFields".ToLower())
                            ea.userFields = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "workContactDetails".ToLower())
                            ea.workContactDetails = Boolean.Parse(cp.PropertyValue);
                    }
                    app.memberEditAccess = ea;
                }
        }

        /// <summary>
        /// Builds the retrieve-access flags from nine keys. The entry has no hotlistCard key, and
        /// stored values go through Boolean.Parse.
        /// </summary>
        private void GetMemberRetrieveAccessSetting(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration retrieveAccess = GetAppConfiguration(application, "MemberSettings", "MemberRetrieveAccess");
            if (retrieveAccess != null)
                if (retrieveAccess.AppConfigurationProperties.Count > 0)
                {
                    memberRecordAccess ra = new memberRecordAccess();
                    foreach (Transport.AppConfigurationProperty cp in retrieveAccess.AppConfigurationProperties)
                    {
                        if (cp.PropertyKey.ToLower() == "connectAndKioskDetails".ToLower())
                            ra.connectAndKioskDetails = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "corporateDetails".ToLower())
                            ra.corporateDetails = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "history".ToLower())
                            ra.history = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "homeContactDetails".ToLower())
                            ra.homeContactDetails = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "main".ToLower())
                            ra.main = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "membersPreferences".ToLower())
                            ra.membersPreferences = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "otherDetails".ToLower())
                            ra.otherDetails = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "userFields".ToLower())
                            ra.userFields = Boolean.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "workContactDetails".ToLower())
                            ra.workContactDetails = Boolean.Parse(cp.PropertyValue);
                    }
                    app.memberRetrieveAccess = ra;
                }
        }

        /// <summary>
        /// eventID is parsed as a 16-bit integer and userID as a 32-bit integer, while siteID is
        /// kept as text. Keys not present leave the EventLog object's defaults.
        /// </summary>
        private void GetEventLogSetting(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration eventLog = GetAppConfiguration(application, "GeneralSettings", "EventLog");
            if (eventLog != null)
                if (eventLog.AppConfigurationProperties.Count > 0)
                {
                    EventLog elog = new EventLog();
                    foreach (Transport.AppConfigurationProperty cp in eventLog.AppConfigurationProperties)
                    {
                        if (cp.PropertyKey.ToLower() == "eventID".ToLower())
                            elog.eventID = Int16.Parse(cp.PropertyValue);
                        if (cp.PropertyKey.ToLower() == "siteID".ToLower())
                            elog.siteID = cp.PropertyValue;
                        if (cp.PropertyKey.ToLower() == "userID".ToLower())
                            elog.userID = int.Parse(cp.PropertyValue);
                    }
                    app.eventLog = elog;
                }
        }

        /// <summary>
        /// Dereferences the entry without a null check, so GeneralSettings/LengthException must
        /// exist. The comparison with "Exception" is exact and case-sensitive: "exception" or an
        /// empty list both give Truncate.
        /// </summary>
        private void GetMaxLengthExceptionSetting(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration lengthException = GetAppConfiguration(application, "GeneralSettings", "LengthException");
            LengthException le = new LengthException();
            le.mode = (lengthException.AppConfigurationProperties != null && lengthException.AppConfigurationProperties.Count > 0 && lengthException.AppConfigurationProperties[0].PropertyValue == "Exception") ? LengthExceptionType.Exception : LengthExceptionType.Truncate;
            app.LengthException = le;
        }

        /// <summary>
        /// Reads each known field length from the MaxLength entry with int.Parse. Fields whose key
        /// is not stored keep their default. A non-numeric value throws FormatException and aborts
        /// the whole GetAllConfiguration call.
        /// </summary>
        private void GetMaxLengthSetting(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration maxLength = GetAppConfiguration(application, "GeneralSettings", "MaxLength");
            if (maxLength != null)
                if (maxLength.AppConfigurationProperties.Count > 0)
                {
                    MaxLength ml = new MaxLength();
                    foreach (Transport.AppConfigurationProperty cp in maxLength.AppConfigurationProperties)
                    {
                        if (cp.PropertyKey.ToLower() == "cardID".ToLower()) ml.cardID = GetMaxLengthFromProperties(cp, "cardID");
                        if (cp.PropertyKey.ToLower() == "firstNames".ToLower()) ml.firstNames = GetMaxLengthFromProperties(cp, "firstNames");
                        if (cp.PropertyKey.ToLower() == "homeCountry".ToLower()) ml.homeCountry = GetMaxLengthFromProperties(cp, "homeCountry");
                        if (cp.PropertyKey.ToLower() == "homeEmail".ToLower()) ml.homeEmail = GetMaxLengthFromProperties(cp, "homeEmail");
                        if (cp.PropertyKey.ToLower() == "homeFax".ToLower()) ml.homeFax = GetMaxLengthFromProperties(cp, "homeFax");
                        if (cp.PropertyKey.ToLower() == "homeLocality".ToLower()) ml.homeLocality = GetMaxLengthFromProperties(cp, "homeLocality");
                        if (cp.PropertyKey.ToLower() == "homePostcode".ToLower()) ml.homePostcode = GetMaxLengthFromProperties(cp, "homePostcode");
                        if (cp.PropertyKey.ToLower() == "homeproperty".ToLower()) ml.homeproperty = GetMaxLengthFromProperties(cp, "homeproperty");
                        if (cp.PropertyKey.ToLower() == "homeRegion".ToLower()) ml.homeRegion = GetMaxLengthFromProperties(cp, "homeRegion");
                        if (cp.PropertyKey.ToLower() == "homeStreet".ToLower()) ml.homeStreet = GetMaxLengthFromProperties(cp, "homeStreet");
                        if (cp.PropertyKey.ToLower() == "homeTelephone".ToLower()) ml.homeTelephone = GetMaxLengthFromProperties(cp, "homeTelephone");
                        if (cp.PropertyKey.ToLower() == "homeTelephoneTAPI".ToLower()) ml.homeTelephoneTAPI = GetMaxLengthFromProperties(cp, "homeTelephoneTAPI");
                        if (cp.PropertyKey.ToLower() == "homeTown".ToLower()) ml.homeTown = GetMaxLengthFromProperties(cp, "homeTown");
                        if (cp.PropertyKey.ToLower() == "inheritCCWorkAddress".ToLower()) ml.inheritCCWorkAddress = GetMaxLengthFromProperties(cp, "inheritCCWorkAddress");
                        if (cp.PropertyKey.ToLower() == "inheritHomeAddress".ToLower()) ml.inheritHomeAddress = GetMaxLengthFromProperties(cp, "inheritHomeAddress");
                        if (cp.PropertyKey.ToLower() == "inheritWorkAddress".ToLower()) ml.inheritWorkAddress = GetMaxLengthFromProperties(cp, "inheritWorkAddress");
                        if (cp.PropertyKey.ToLower() == "lastName".ToLower()) ml.lastName = GetMaxLengthFromProperties(cp, "lastName");
                        if (cp.PropertyKey.ToLower() == "loginID".ToLower()) ml.loginID = GetMaxLengthFromProperties(cp, "loginID");
                        if (cp.PropertyKey.ToLower() == "mobileTelephone".ToLower()) ml.mobileTelephone = GetMaxLengthFromProperties(cp, "mobileTelephone");
                        if (cp.PropertyKey.ToLower() == "mobileTelephoneTAPI".ToLower()) ml.mobileTelephoneTAPI = GetMaxLengthFromProperties(cp, "mobileTelephoneTAPI");
                        if (cp.PropertyKey.ToLower() == "password".ToLower()) ml.password = GetMaxLengthFromProperties(cp, "password");
                        if (cp.PropertyKey.ToLower() == "preferredLockerID".ToLower()) ml.preferredLockerID = GetMaxLengthFromProperties(cp, "preferredLockerID");
                        if (cp.PropertyKey.ToLower() == "priceLevelID".ToLower()) ml.priceLevelID = GetMaxLengthFromProperties(cp, "priceLevelID");
                        if (cp.PropertyKey.ToLower() == "salutation".ToLower()) ml.salutation = GetMaxLengthFromProperties(cp, "salutation");
                        if (cp.PropertyKey.ToLower() == "siteID".ToLower()) ml.siteID = GetMaxLengthFromProperties(cp, "siteID");
                        if (cp.PropertyKey.ToLower() == "statusID".ToLower()) ml.statusID = GetMaxLengthFromProperties(cp, "statusID");
                        if (cp.PropertyKey.ToLower() == "titleID".ToLower()) ml.titleID = GetMaxLengthFromProperties(cp, "titleID");
                        if (cp.PropertyKey.ToLower() == "userID".ToLower()) ml.userID = GetMaxLengthFromProperties(cp, "userID");
                        if (cp.PropertyKey.ToLower() == "workCompany".ToLower()) ml.workCompany = GetMaxLengthFromProperties(cp, "workCompany");
                        if (cp.PropertyKey.ToLower() == "workCountry".ToLower()) ml.workCountry = GetMaxLengthFromProperties(cp, "workCountry");
                        if (cp.PropertyKey.ToLower() == "workDepartment".ToLower()) ml.workDepartment = GetMaxLengthFromProperties(cp, "workDepartment");
                        if (cp.PropertyKey.ToLower() == "workEmail".ToLower()) ml.workEmail = GetMaxLengthFromProperties(cp, "workEmail");
                        if (cp.PropertyKey.ToLower() == "workFax".ToLower()) ml.workFax = GetMaxLengthFromProperties(cp, "workFax");
                        if (cp.PropertyKey.ToLower() == "workJobTitle".ToLower()) ml.workJobTitle = GetMaxLengthFromProperties(cp, "workJobTitle");
                        if (cp.PropertyKey.ToLower() == "workLocality".ToLower()) ml.workLocality = GetMaxLengthFromProperties(cp, "workLocality");
                        if (cp.PropertyKey.ToLower() == "workPostcode".ToLower()) ml.workPostcode = GetMaxLengthFromProperties(cp, "workPostcode");
                        if (cp.PropertyKey.ToLower() == "workProperty".ToLower()) ml.workProperty = GetMaxLengthFromProperties(cp, "workProperty");
                        if (cp.PropertyKey.ToLower() == "workRegion".ToLower()) ml.workRegion = GetMaxLengthFromProperties(cp, "workRegion");
                        if (cp.PropertyKey.ToLower() == "workStreet".ToLower()) ml.workStreet = GetMaxLengthFromProperties(cp, "workStreet");
                        if (cp.PropertyKey.ToLower() == "workTelephone".ToLower()) ml.workTelephone = GetMaxLengthFromProperties(cp, "workTelephone");
                        if (cp.PropertyKey.ToLower() == "workTelephoneExtension".ToLower()) ml.workTelephoneExtension = GetMaxLengthFromProperties(cp, "workTelephoneExtension");
                        if (cp.PropertyKey.ToLower() == "workTelephoneTAPI".ToLower()) ml.workTelephoneTAPI = GetMaxLengthFromProperties(cp, "workTelephoneTAPI");
                        if (cp.PropertyKey.ToLower() == "workTown".ToLower()) ml.workTown = GetMaxLengthFromProperties(cp, "workTown");
                    }
                    app.MaxLength = ml;
                }
        }

        /// <summary>
        /// Flattens the Settings properties into an array ordered by descending PropertyGroup,
        /// keeping stored order within a group. Example: properties in groups 1, 2, 1 give count 2
        /// and an array of three. The group-2 property lands in slot 0 and the two group-1
        /// properties in slots 1 and 2.
        /// </summary>
        private void GetSettingCollection(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration settings = GetAppConfiguration(application, "GeneralSettings", "Settings");
            int count = 0;  // a counnter to get the number of  settings there are in the collection.
            int j = 0;  //  A counter to increment the settings array.  Removes empty entries.
            if (settings != null)
                if (settings.AppConfigurationProperties.Count > 0)
                {
                    // Only groups 1..max are visited, so properties with group 0 or below are
                    // never copied and their slots at the end of the array stay null.
                    count = settings.AppConfigurationProperties.Select(ac => ac.PropertyGroup).Max();
                    Transport.ResultObjects.Setting[] appSettings = new Transport.ResultObjects.Setting[settings.AppConfigurationProperties.Count()];

                    while (count > 0)
                    {
                        foreach (Transport.AppConfigurationProperty cp in settings.AppConfigurationProperties)
                        {
                            if (cp.PropertyGroup == count)
                            {
                                Transport.ResultObjects.Setting setting = new Transport.ResultObjects.Setting();
                                setting.Name = cp.PropertyKey;
                                setting.StringValue = cp.PropertyValue;
                                appSettings[j] = setting;
                                j++;
                            }
                        }
                        count--;
                    }
                    app.Settings = appSettings;
                }
        }

        /// <summary>
        /// Requires the SubscriptionSettings/AllowNegativeUsageCount entry to exist. An empty or
        /// null property list yields false, and a stored value other than "True" or "False" in any
        /// case throws FormatException.
        /// </summary>
        private void GetAllowNegativeUsageCountSetting(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration allowNegativeUsageCount = GetAppConfiguration(application, "SubscriptionSettings", "AllowNegativeUsageCount");
            app.AllowNegativeUsageCount = (allowNegativeUsageCount.AppConfigurationProperties != null && allowNegativeUsageCount.AppConfigurationProperties.Count > 0) ?
                Boolean.Parse(allowNegativeUsageCount.AppConfigurationProperties[0].PropertyValue) : false;
        }

        /// <summary>
        /// Reads the BookableActivities child of the AllBookableActivities parent into one
        /// BookableActivities per group, placing group g at index g-1. A missing parent or child
        /// leaves AllBookableActivities unchanged.
        /// </summary>
        private void GetBookableActivitySetting(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration allBookableActivities = GetAppConfiguration(application, "BookingSettings", "AllBookableActivities");
            if (allBookableActivities != null)
            {
                Transport.AppConfiguration allBookableActivitiesKey = application.ApplicationConfigurations.Where(c => c.Category.ToLower() == "BookingSettings".ToLower() && c.ParentArea == allBookableActivities.AreaId && c.Name.ToLower() == "BookableActivities".ToLower()).FirstOrDefault();
                if (allBookableActivitiesKey != null)
                    if (allBookableActivitiesKey.AppConfigurationProperties.Count > 0)
                    {
                        int count = 0;
                        count = allBookableActivitiesKey.AppConfigurationProperties.Select(ac => ac.PropertyGroup).Max();
                        // The length is the number of AppName properties while indexing uses the
                        // highest group. Groups are therefore expected to run 1..n with exactly
                        // one AppName each. AppName rows in groups 1 and 3 give length 2, and
                        // group 3 then writes index 2, which throws IndexOutOfRangeException.
                        BookableActivities[] appConfigInfo = new BookableActivities[allBookableActivitiesKey.AppConfigurationProperties.Where(c=>c.PropertyKey.ToLower()=="AppName".ToLower()).Count()];

                        while (count > 0)
                        {
                            BookableActivities info = new BookableActivities();
                            foreach (Transport.AppConfigurationProperty cp in allBookableActivitiesKey.AppConfigurationProperties)
                            {
                                if (cp.PropertyGroup == count)
                                {
                                    #region Set value based on 
                                    if (cp.PropertyKey.ToLower() == "AppName".ToLower())
                                    {
                                        info.AppName = cp.PropertyValue;
                                    }

                                    if (cp.PropertyKey.ToLower() == "BookableActivityGroupIds".ToLower())
                                    {
                                        info.BookableActivityGroupIds = cp.PropertyValue;
                                    }

                                    if (cp.PropertyKey.ToLower() == "BookableActivityIds".ToLower())
                                    {
                                        info.BookableActivityIds = cp.PropertyValue;
                                    }

                                    // The child entry's AreaId is recorded on each row. The save
                                    // loop parses it back to find these same properties.
                                    info.AreaId = cp.AreaId.ToString();
                                    #endregion
                                }
                            }
                            appConfigInfo[count - 1] = info;

                            count--;
                        }
                        app.AllBookableActivities = appConfigInfo;
                    }
            }
        }

        /// <summary>
        /// The SiteSettings/SiteList entry must exist. Only the first property's value is used, and
        /// an empty or null property list gives an empty string.
        /// </summary>
        private void GetSiteListSetting(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration siteList = GetAppConfiguration(application, "SiteSettings", "SiteList");
             app.SiteList = (siteList.AppConfigurationProperties != null && siteList.AppConfigurationProperties.Count > 0) ?
                 siteList.AppConfigurationProperties[0].PropertyValue : "";
        }

        /// <summary>
        /// Leaves FutureBookingDays unchanged when the entry is missing or empty. Otherwise the
        /// first property must parse as an int.
        /// </summary>
        private void GetFutureBookingDaySetting(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration futureBookingDays = GetAppConfiguration(application, "BookingSettings", "FutureBookingDays");
            if (futureBookingDays != null)
                if (futureBookingDays.AppConfigurationProperties.Count > 0)
                {
                    app.FutureBookingDays = int.Parse(futureBookingDays.AppConfigurationProperties[0].PropertyValue);
                }
        }

        /// <summary>
        /// Leaves PcId unchanged when the entry is missing or empty. Otherwise the first property's
        /// value goes through int.Parse.
        /// </summary>
        private void GetPcIdSettings(Transport.Application application, WebServiceConfiguration app)
        {
            Transport.AppConfiguration pCID = GetAppConfiguration(application, "PCIDSettings", "PCID");
            if (pCID != null)
                if (pCID.AppConfigurationProperties.Count > 0)
                {
                    app.PcId = int.Parse(pCID.AppConfigurationProperties[0].PropertyValue);
                }
                
        }

        /// <summary>
        /// Returns the property's value as an int when its key matches fieldName
        /// case-insensitively, and 0 otherwise. GetMaxLengthSetting calls it only after the same
        /// key check has passed, so from there the 0 branch is not taken.
        /// </summary>
        private int GetMaxLengthFromProperties(Transport.AppConfigurationProperty appConfigurationProperty, string fieldName)
        {
            if (appConfigurationProperty.PropertyKey.ToLower() == fieldName.ToLower())
            {
                return int.Parse(appConfigurationProperty.PropertyValue);
            }
            return 0;
        }

        /// <summary>
        /// Reads appid and username pairs from GeneralSettings/UserLogins. The second query selects
        /// the first entry in that category and name with the same AreaId, which is the entry
        /// already found.
        /// </summary>
        private void GetLoginSettings(Transport.Application application, WebServiceConfiguration app)
        {

            Transport.AppConfiguration allLoginSettings = GetAppConfiguration(application, "GeneralSettings", "UserLogins");
            if (allLoginSettings != null)
            {
                Transport.AppConfiguration allLoginSettingsKey = application.ApplicationConfigurations.Where(
                    c => c.Category.ToLower() == "GeneralSettings".ToLower() && c.AreaId == allLoginSettings.AreaId 
                        && c.Name.ToLower() == "UserLogins".ToLower()).FirstOrDefault();

                if (allLoginSettingsKey != null)

                    if (allLoginSettingsKey.AppConfigurationProperties.Count > 0)
                    {
                        int count = 0;

                        // Sized by the number of appid properties. Groups are read from that count
                        // down to 1, so properties in groups above the appid count are never read.
                        // Example: two appid rows in groups 1 and 2 fill indexes 1 and 0.
                        LoginSettings[] appSettingsInfo = new LoginSettings[allLoginSettingsKey.AppConfigurationProperties.Where(
                    c => c.PropertyKey.ToLower() == "appid".ToLower()).Count()];

                        count = appSettingsInfo.Length;

                        while (count > 0)
                        {
                            LoginSettings info = new LoginSettings();
                            foreach (Transport.AppConfigurationProperty cp in allLoginSettingsKey.AppConfigurationProperties)
                            {
                                if (cp.PropertyGroup == count)
                                {
                                    if (cp.PropertyKey.ToLower() == "appid".ToLower())
                                    {
                                        info.AppId = cp.PropertyValue;
                                    }

                                    if (cp.PropertyKey.ToLower() == "username".ToLower())
                                    {
                                        info.UserName = cp.PropertyValue;
                                    }

                                    info.AreaId = cp.AreaId.ToString();
                                }
                            }
                            appSettingsInfo[count - 1] = info;

                            count--;
                        }
                        app.AllLoginSettings = appSettingsInfo;
                    }
            }
        }
        #endregion
    

        #region Pubic Variable
        /// <summary>
        /// Serialized as an element named PCID rather than PcId.
        /// </summary>
        [XmlElement("PCID", typeof(int))]
        public int PcId
        {
            get { return _pcid; }
            set { _pcid = value; }
        }

        [XmlElement("FutureBookingDays", typeof(int))]
        public int FutureBookingDays
        {
            get { return _futureBookingDays; }
            set { _futureBookingDays = value; }
        }

        [XmlElement("AllowNegativeUsageCount", typeof(bool))]
        public bool AllowNegativeUsageCount
        {
            get { return _allowNegativeUsageCount; }
            set { _allowNegativeUsageCount = value; }
        }

        /// <summary>
        /// Because XmlElement is applied to an array, each item is serialized as its own allowedIP
        /// element directly under the parent, with no wrapping element.
        /// </summary>
        [XmlElement("allowedIP", typeof(IP[]))]
        public IP[] allowedIP
        {
            get { return _allowedIPs; }
            set { _allowedIPs = value; }
        }

        /// <summary>
        /// Carries no XML attribute, so it serializes under its property name.
        /// </summary>
        public string SiteList
        {
            get { return _siteList; }
            set { _siteList = value; }
        }

        /// <summary>
        /// Serialized as a Settings wrapper element containing one Setting element per entry. Null
        /// slots left by GetSettingCollection produce no item element.
        /// </summary>
        [XmlArray("Settings")]
        [XmlArrayItem("Setting")]
        public Transport.ResultObjects.Setting[] Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        public MaxLength MaxLength
        {
            get { return _maxLength; }
            set { _maxLength = value; }
        }

        public LengthException LengthException
        {
            get { return _lengthException; }
            set { _lengthException = value; }
        }

        public EventLog eventLog
        {
            get { return _eventLog; }
            set { _eventLog = value; }
        }

        public memberRecordAccess memberRetrieveAccess
        {
            get { return _memberRetrieveAccess; }
            set { _memberRetrieveAccess = value; }
        }

        public MemberEditRecordAccess memberEditAccess
        {
            get { return _memberEditAccess; }
            set { _memberEditAccess = value; }
        }

        public memberRecordCreateRequiredParts memberCreateRequiredParts
        {
            get { return _memberCreateRequiredParts; }
            set { _memberCreateRequiredParts = value; }
        }

        [XmlArray("AllBookableActivities")]
        [XmlArrayItem("BookableActivities")]
        public BookableActivities[] AllBookableActivities
        {
            get { return _allBookableActivities; }
            set { _allBookableActivities = value; }
        }

        /// <summary>
        /// The array element is AllBookingConfigInfos, and each item is named BookingConfigInfos
        /// even though it holds a single BookingConfigInfo.
        /// </summary>
        [XmlArray("AllBookingConfigInfos")]
        [XmlArrayItem("BookingConfigInfos")]
        public BookingConfigInfo[] AllBookingConfigInfos
        {
            get { return _allBookingConfigs; }
            set { _allBookingConfigs = value; }
        }

        /// <summary>
        /// The XML wrapper name LoginAttemptsAllowed differs from the property name, so serialized
        /// data must use LoginAttemptsAllowed and LoginAttempt.
        /// </summary>
        [XmlArray("LoginAttemptsAllowed")]
        [XmlArrayItem("LoginAttempt")]
        public LoginAttempt[] AllowedLoginAttemptsPerSite
        {
            get { return _loginAttempt; }
            set { _loginAttempt = value; }
        }

        /// <summary>
        /// The wrapper and its items share the name AllLoginSettings.
        /// </summary>
        [XmlArray("AllLoginSettings")]
        [XmlArrayItem("AllLoginSettings")]
        public LoginSettings[] AllLoginSettings
        {
            get { return _allLoginSettings; }
            set { _allLoginSettings = value; }
        }
        #endregion

        /// <summary>
        /// Null unless the WaitingLists entry has properties at load time. A null value makes
        /// SetAllSettings skip that section.
        /// </summary>
        public WaitingLists WaitingLists     {   get;    set;      }

        /// <summary>
        /// Filled on every GetAllConfiguration call from MemberFacingConfig and never written back
        /// by the save methods.
        /// </summary>
        public ParentalConcent ParentalConsentLists { get; set; }
    }
}
