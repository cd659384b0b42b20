/*
 * Declares reads of application records and their configuration properties: one property by area,
 * key, group, application and category, or a list by application, area and category.
 */
using System.Collections.Generic;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{
	public interface IApplicationConfiguration : IBaseDataObject
	{
		AppConfigurationProperty GetAppConfigurationProperty(string areaName, string propertyKey, int propertyGroup, string appId, string appCategory);

		Application GetApplicationInfo(string applicationId);

		List<AppConfigurationProperty> GetApplicationProperties(string applicationId, string areaName, string category);

		Application GetApplicationDetails(string applicationId);

	}
}
