/*
 * Declares the contract for checking a member's entry over a start and end time. Overloads add a
 * facing type, a booking or activity flag, an unpaid basket flag and a site id override. Alongside
 * the checks it exposes read-only Responses and EntryStatus and two settable ignore lists.
 */
#region Namespaces

using System;
using MeldaRen.Core.Constants;

#endregion

namespace MeldaRen.Core.Buisness.EntryPoint
{
	/// <summary>
	/// Values 0 and 1 are set explicitly, so stored numbers keep their meaning if members are
	/// reordered.
	/// </summary>
	public enum SystemTypes
	{
		FrontOfHouse = 0,
		Web = 1
	}

	/// <summary>
	/// The Interface for EntryPoints
	/// </summary>
	public interface IEntryPoints
	{
		#region Properties

		InfringementResponses Responses { get; }

		EntrypointResponse EntryStatus { get; }

		/// <summary>
		/// Settable, unlike the two result properties above, so a caller can hand in restriction
		/// and infringement ignore lists before checking.
		/// </summary>
		RestrictionIgnores RestrictionIgnoreList { get; set; }

		InfringementIgnores InfringementIgnoreList { get; set; }

		#endregion Properties

		#region Methods

		bool CheckEntryPoint(Member member, DateTime spanStartDateTime, DateTime spanEndDateTime, bool doFullCheck);

		bool CheckEntryPoint(
			Member member,
			DateTime spanStartDateTime,
			DateTime spanEndDateTime,
			bool doFullCheck,
			ApplicationFacingType facing);

		bool CheckEntryPoint(
			Member member,
			DateTime spanStartDateTime,
			DateTime spanEndDateTime,
			bool doFullCheck,
			bool isForBookingOrActivity);

		bool CheckEntryPoint(
			Member member,
			DateTime spanStartDateTime,
			DateTime spanEndDateTime,
			bool doFullCheck,
			bool isForBookingOrActivity,
			ApplicationFacingType facing);

		bool CheckEntryPoint(
			Member member,
			DateTime spanStartDateTime,
			DateTime spanEndDateTime,
			bool doFullCheck,
			bool isForBookingOrActivity,
			ApplicationFacingType facing,
			bool infringeOnUnpaidSalesInBasket);

		/// <summary>
		/// The fullest overload; each shorter one drops trailing parameters, down to the four
		/// shared by all.
		/// </summary>
		bool CheckEntryPoint(
			Member member,
			DateTime spanStartDateTime,
			DateTime spanEndDateTime,
			bool doFullCheck,
			bool isForBookingOrActivity,
			ApplicationFacingType facing,
			bool infringeOnUnpaidSalesInBasket,
			string siteIdOverride);

		#endregion Methods
	}
}
