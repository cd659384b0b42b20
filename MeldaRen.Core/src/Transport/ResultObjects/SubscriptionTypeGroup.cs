/*
 * Data-contract pair of a group id and description, listed in a subscription type's
 * SubscriptionTypeGroups.
 */
using System;
using System.Runtime.Serialization;


namespace MeldaRen.Core.Transport.ResultObjects
{
	[Serializable]
	[DataContract]
	public class SubscriptionTypeGroup
	{
		[DataMember]
		public String ID { get; set; }
		[DataMember]
		public String Description { get; set; }
	}
}
