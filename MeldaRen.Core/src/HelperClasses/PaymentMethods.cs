/*
 * Resolves a site's payment method string by trying sources in order: the app's first configured
 * settings entry (site match, else its first property), then the "WebPaymentMethod" system
 * setting, then "DefaultPaymentMethod", then "CASH". From the system-config steps on, "0" counts
 * as unset.
 */
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Data.BaseObjects;
using System.Data.SqlClient;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.HelperClasses
{
	/// <summary>Entity helper class which is used for (generic) lookup purposes</summary>
	public sealed class PaymentMethods : BaseDataObject
	{
        public static string GetMWSPaymentMethod(string siteID,string appId)
        {
            SystemConfigurations paymentSystemConfig = new SystemConfigurations();
            AppConfigHelper appHelper = new AppConfigHelper();
            var mwsPaymentMethod = string.Empty;
            // Only the first returned settings entry is read; a null or empty list leaves the
            // value empty.
            var mwsPaymentMethodSettingsInfo = appHelper.GetListOfWebConfigValues("MWSPaymentMethod", "MWSPaymentMethodSettings", appId, default(int?));
            if (mwsPaymentMethodSettingsInfo != null && mwsPaymentMethodSettingsInfo.Count > 0)
            {
                var mwsAppConfigurationProperties = mwsPaymentMethodSettingsInfo[0].AppConfigurationProperties;
                // A site match with an empty value also falls through to the first-property
                // fallback.
                mwsPaymentMethod = mwsAppConfigurationProperties.FirstOrDefault(e => e.SiteId == siteID) == null ? string.Empty : mwsAppConfigurationProperties.FirstOrDefault(e => e.SiteId == siteID).PropertyValue;
                if (string.IsNullOrEmpty(mwsPaymentMethod) && mwsAppConfigurationProperties.Count > 0)
                {
                    mwsPaymentMethod = mwsAppConfigurationProperties[0].PropertyValue; // If no value for this site, use the first configured value.
                }
            }

            // An app value of "0" skips this lookup and goes straight to DefaultPaymentMethod.
            if (string.IsNullOrEmpty(mwsPaymentMethod))
            {
                mwsPaymentMethod = paymentSystemConfig.GetConfigurationValue("WebPaymentMethod", siteID);
            }

            if (mwsPaymentMethod == "0" || string.IsNullOrEmpty(mwsPaymentMethod))
            {
                mwsPaymentMethod = paymentSystemConfig.GetConfigurationValue("DefaultPaymentMethod", siteID);  // get mws payment method from system config for particular store if APP value is not assigned for that store.
            }

            if (mwsPaymentMethod == "0" || string.IsNullOrEmpty(mwsPaymentMethod))
            {
                // This last fallback means the method never returns null or empty.
                mwsPaymentMethod = "CASH";
            }

            return mwsPaymentMethod;
        }
    }
}
