/*
 * Serializable data contracts that describe what to archive. Each contract has an ID and a name.
 * The configuration, member and transaction contracts add an Olderthen cut-off date, and the
 * configuration one also carries product, subscription type and price level ID strings.
 * ArchiveData itself declares no members.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using MeldaRen.Core.Data;


namespace MeldaRen.Core.HelperClasses
{
    public class ArchiveData
    {
    }

    /// <summary>
    /// Every property is a DataMember, so all of them travel when the object is serialized. The ID
    /// lists are held as single strings.
    /// </summary>
    [DataContract]
    public class ArchiveConfiguration
    {
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public ConfigurationData Name { get; set; }

        [DataMember]
        public DateTime Olderthen { get; set; }

        [DataMember]
        public string ProductIds { get; set; }
        [DataMember]
        public string SubscriptionTypeIds { get; set; }
        [DataMember]
        public string PriceLevelIds { get; set; }
    }

    /// <summary>
    /// Status is plain text, unlike the typed Name.
    /// </summary>
    [DataContract]
    public class ArchiveMember
    {
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public MemberData Name { get; set; }
        [DataMember]
        public string Status { get; set; }
        [DataMember]
        public DateTime Olderthen { get; set; }
    }

    [DataContract]
    public class ArchiveSite
    {
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public string Name { get; set; }
    }

    [DataContract]
    public class ArchiveTransaction
    {
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public TransactionData Name { get; set; }
        [DataMember]
        public DateTime Olderthen { get; set; }
    }
}
