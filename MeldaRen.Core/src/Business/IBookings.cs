namespace MeldaRen.Core.Business
{
	using System;
	using System.Collections.Generic;
	using MeldaRen.Core.Transport.ResultObjects;
	using MeldaRen.Core.Data.BaseObjects;

	/// <summary>
	/// Implicit values are Price 0, Resource 1 and DensityResource 2, so inserting a member
	/// renumbers the ones after it.
	/// </summary>
	public enum BookingResourceType
	{
		Price,
		Resource,
		DensityResource
	}

	/// <summary>
	/// Interface for accessing booking sheet data from Business Objects.
	/// </summary>
	public interface IBookings : IBaseDataObject
	{
		// returns only one invoice with a list of bookings in it (does not itemize invoice (SaleInvoice.cs)
		List<MemberBasketItems> GetMyBookingsWithInvoiceDetail(
				int memberId,
				DateTime from, DateTime to,
				string name,
				string contactInfo,
				DateTime? bookingDate,
				int bookingReference,
				string siteId);
	}
}
