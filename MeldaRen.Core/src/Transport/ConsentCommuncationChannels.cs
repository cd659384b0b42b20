/*
 * Plain data holders for consent capture and lookups. A wrapper batches several consent entries
 * for one member, together with the PcId and UserId that submit them. The channel and agency
 * classes carry lookup rows with IDs, codes and display names.
 */
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport
{
    public class ConsentDetailsWrapper
    {
        /// <summary>
        /// Null until assigned, so readers must check before iterating.
        /// </summary>
        public List<ConsentDetails> Consents { get; set; }
        public int MemberId { get; set; }
        public int PcId { get; set; }
        public string UserId { get; set; }
    }

    public class ConsentDetails
    {
        public string CampaignId { get; set; }
        public string ChannelId { get; set; }
        public string GuardianName { get; set; }
        public DateTime CaptureDate { get; set; }        
        /// <summary>
        /// Nullable, so a consent with no expiry is null here rather than DateTime.MinValue.
        /// </summary>
        public DateTime? ExpiryDate { get; set; }
    }
  
    public class CommunicationChannels
    {
        public int Id { get; set; }
        public string Channel { get; set; }
        public string ChannelName { get; set; }
    }
    public class CommunicationAgencies
    {
        public int Id { get; set; }
        public string Agency { get; set; }
        public string AgencyName { get; set; }
        public string AgencyDescription { get; set; }
        public DateTime? AgencyExpiryDate { get; set; }
        public string Category { get; set; }
        public string CategoryName { get; set; }
        public bool isActive { get; set; }
        public bool isHidden { get; set; }
    }
}
