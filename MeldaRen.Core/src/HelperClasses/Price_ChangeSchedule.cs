/*
 * Defines data contracts that carry scheduled tax-code and price changes for products across a
 * service boundary. ScheduledChange holds old and new tax codes, minimum and maximum product
 * values, a description and a change date. PendingChanges holds one product's change.
 * PendingChangesList is a serializable wrapper whose indexer, Add, Remove and Count all act on its
 * PendingChanges list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MeldaRen.Core.HelperClasses
{
    [DataContractAttribute()]
    public class ScheduledChange
    {
        [DataMember()]
       public string OldTaxCode { get; set; }
        [DataMember()]
       public string NewTaxCode { get; set; }
        [DataMember()]
       public string MinProduct { get; set; }
        [DataMember()]
       public string MaxProduct { get; set; }
        [DataMember()]
       public string ChangeDescription { get; set; }
        [DataMember()] 
       public DateTime PriceChangeDate { get; set; }
    }

    [DataContractAttribute()]
    public class PendingChanges
    {
        [DataMember()]
        public string ProductId { get; set; }
        [DataMember()]
        public string ProductDescription { get; set; }
        [DataMember()]
        public string OldTaxCodeID { get; set; }
        [DataMember()]
        public string NewTaxCodeID { get; set; }
        [DataMember()]
        public Double Price { get; set; }
        [DataMember()]
        public Double PriceChange { get; set; }
        [DataMember()]
        public DateTime PriceChangeDate { get; set; }
    }

    [DataContractAttribute()]
    [KnownType(typeof(PendingChanges))]
    public class PendingChangesList
    {
        /// <summary>
        /// The list is created here so Add and the indexer work on an instance built in code;
        /// DataContractSerializer does not run constructors, so a deserialized instance holds
        /// whatever list was serialized.
        /// </summary>
        public PendingChangesList()
        {
            PendingChanges = new List<PendingChanges>();
        }

        [DataMember()]
        public List<PendingChanges> PendingChanges { get; set; }

        /// <summary>
        /// ProductCount and TotalRows are plain values set by callers; nothing here keeps them
        /// equal to Count.
        /// </summary>
        [DataMember()]
        public int ProductCount { get; set; }

        [DataMember()]
        public bool TaxChange { get; set; }

        [DataMember()]
        public bool PriceChange { get; set; }

        [DataMember()]
        public int TotalRows { get; set; }

        /// <summary>
        /// Indexes the list directly, so an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public PendingChanges this[int idx]
        {
            get { return this.PendingChanges[idx]; }
            set { this.PendingChanges[idx] = value; }
        }
        public void Add(PendingChanges item)
        {
            this.PendingChanges.Add(item);
        }

        public void Remove(PendingChanges item)
        {
            this.PendingChanges.Remove(item);
        }

        public int Count
        {
            get { return this.PendingChanges.Count; }
        }
    }
}
