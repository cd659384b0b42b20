using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
	/// <summary>
	/// Request to book one activity for a member at one or more start times.
	/// </summary>
	public class MakeBookingRequest
	{
		public int MemberId { get; set; }
		public string ActivityId { get; set; }
		/// <summary>
		/// One booking per listed start time.
		/// </summary>
		public List<DateTime> StartDateTimes { get; set; }
		public string[] ProductIds { get; set; }
		public List<DetailActivity> ActivityDetails { get; set; }
		public string UserId { get; set; }
		public string EntryPointId { get; set; }
		public string SiteId { get; set; }
		public short PcId { get; set; }
		public string PaymentMethodId { get; set; }
		public int LocationInd { get; set; }
		public string Location { get; set; }
		/// <summary>
		/// Decimal, so money values are stored without rounding.
		/// </summary>
		public decimal AmountDifference { get; set; }

        /// <summary>
        /// Initialised explicitly to false.
        /// </summary>
        public bool IsBookOnly { get; set; } = false;

        /// <summary>
        /// This field specifies whether booking price needs to be added into action cart or not. True if needs to add.
        /// </summary>
        public bool AddItemInBasket { get; set; }

        /// <summary>
        /// Name of the member to    be displayed on call centre as a contact info of a member.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Contact info of member to be displayed on call centre as a contact info of a member.
        /// </summary>
        public string ContactInfo { get; set; }

        /// <summary>
        /// Shallow copy. StartDateTimes, ProductIds and ActivityDetails stay shared, so a change to
        /// one of those collections shows through both objects.
        /// </summary>
        public MakeBookingRequest CreateCopy()
        {
            MakeBookingRequest copy = new MakeBookingRequest();

            copy.MemberId = this.MemberId;
            copy.ActivityId = this.ActivityId;
            copy.StartDateTimes = this.StartDateTimes;
            copy.ProductIds = this.ProductIds;
            copy.ActivityDetails = this.ActivityDetails;
            copy.UserId = this.UserId;
            copy.EntryPointId = this.EntryPointId;
            copy.SiteId = this.SiteId;
            copy.PcId = this.PcId;
            copy.PaymentMethodId = this.PaymentMethodId;
            copy.LocationInd = this.LocationInd;
            copy.Location = this.Location;
            copy.AmountDifference = this.AmountDifference;
            copy.IsBookOnly = this.IsBookOnly;
            copy.AddItemInBasket = this.AddItemInBasket;

            copy.DisplayName = this.DisplayName;
            copy.ContactInfo = this.ContactInfo;

            return copy;
        }
	}
}
