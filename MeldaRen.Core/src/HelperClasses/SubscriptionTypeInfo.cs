/*
 * Provides a serializable view of a subscription type, with a method that loads archivable types
 * from the data layer and copies them into this shape. The method builds a Subscriptions data
 * object through its parameterless constructor and takes its list of SubscriptionType. It copies
 * each entry into a new SubscriptionTypeInfo, keeping the list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.ResultObjects;
using System.ServiceModel.Description;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.HelperClasses
{
    [DataContract()]
    public class SubscriptionTypeInfo
    {
        [DataMember()]
        public string SubTypeId { get; set; }
        [DataMember()]
        public string Description { get; set; }
        [DataMember()]
        public string SecondLanguageDescription { get; set; }
        [DataMember()]
        public bool ProRataInd { get; set; }
        [DataMember()]
        public string WebComments { get; set; }
        [DataMember()]
        public Int32 Instalments { get; set; }
        [DataMember()]
        public int Duration { get; set; }
        [DataMember()]
        public Constants.Subscriptions.DurationType DurationType { get; set; }
        [DataMember()]
        public string PaymentMethodId { get; set; }
        [DataMember()]
        public string PaymentMethodDescription { get; set; }
        [DataMember()]
        public decimal Price{ get; set; }

        /// <summary>
        /// Returns the full recordset of archivable member types from the current database
        /// </summary>
        /// <returns>List of Archivable Subscription Types</returns>
        public List<SubscriptionTypeInfo> GetAllArchivableSubscriptionTypes()
        {

            MeldaRen.Core.Data.Subscriptions subscriptionTypes = new Core.Data.Subscriptions();

            List<SubscriptionType> list = subscriptionTypes.GetAllArchivableSubscriptionTypes();

            List<SubscriptionTypeInfo> Types = new List<SubscriptionTypeInfo>();

            foreach (SubscriptionType t in list)
            {
                // SecondLanguageDescription, PaymentMethodDescription and Price are not copied, so
                // every returned item has null, null and 0 for them.
                SubscriptionTypeInfo newType = new SubscriptionTypeInfo();
                newType.SubTypeId = t.SubTypeId;
                newType.Description = t.Description;
                newType.ProRataInd = t.ProRataInd;
                newType.WebComments = t.WebComments;
                newType.Instalments = t.Instalments;
                newType.Duration = t.Duration;
                newType.DurationType = t.DurationType;
                newType.PaymentMethodId = t.PaymentMethodId;
                Types.Add(newType);
            }
            // An empty source list gives an empty, non-null result.
            return Types;
        }
    }



}
