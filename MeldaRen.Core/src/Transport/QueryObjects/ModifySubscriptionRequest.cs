/*
 * Carries a change to a member subscription's renewal stop and earliest end dates, with the acting
 * user, site and PC.
 */
using System;
using System.Runtime.Serialization;
using MeldaRen.Core.Transport.QueryObjects.Base;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.Transport.QueryObjects
{
  /// <summary>
  /// DataContractSerializer serializes only the members marked DataMember, so a new property needs
  /// that attribute to be sent.
  /// </summary>
  [DataContract]
  public class ModifySubscriptionRequest
  {
    [DataMember]
    public int MemberId { get; set; }
    [DataMember]
    public int SubcriptionRef { get; set; }
    [DataMember]
    public DateTime? RenewalStopDate { get; set; }
    [DataMember]
    public DateTime? EarliestEndDate { get; set; }
    [DataMember]
    public string UserId { get; set; }
    [DataMember]
    public string SiteId { get; set; }
    [DataMember]
    public int PcId { get; set; }
  }
}
