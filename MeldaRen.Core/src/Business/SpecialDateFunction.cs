using System;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.Business
{
	/// <summary>
	/// SpecialDateFunction, represents the structure that defining
	/// the formula that is to be used to recalculate a resource's
	/// end date.
	/// </summary>
	public class SpecialDateFunction : BaseBusinessObject
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public SpecialDateFunction() { }

		/// <summary>
		/// Indicates if any added days should consider month endings
		/// </summary>
		public bool RealDays { get; set; }

		/// <summary>
		/// Indicates if any added months should consider month endings and days
		/// So Billing Start Date 31/01 +1 (Months) would give 28th Feb and not 03rd March.
		/// </summary>
		public bool RealMonths { get; set; }

		/// <summary>
		/// Represents any days that need to be added to the current date.
		/// </summary>
		public int Days { get; set; }

		/// <summary>
		/// Represents any months that need to be added to the current date.
		/// </summary>
		public int Months { get; set; }

		/// <summary>
		/// Represents any years that need to be added to the current date.
		/// </summary>
		public int Years { get; set; }

		/// <summary>
		/// Returns the object in string format.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Writes the pipe-separated form "RealDays|RealMonths|Days|Months|Years" that TryParse
			// reads back. For example, RealMonths with 1 month gives "0|1|0|1|0".
			return string.Format("{0}|{1}|{2}|{3}|{4}",
				(RealDays ? "1" : "0"),
				(RealMonths ? "1" : "0"),
				Days.ToString(),
				Months.ToString(),
				Years.ToString());
		}

		/// <summary>
		/// Parses a formula string into a SpecialDateFunction object.
		/// </summary>
		/// <param name="Formula">string, the fomula to parse.</param>
		/// <param name="specialDateFunction">SpecialDateFunction, reference to the object to which
		/// the fomula should be parsed to.</param>
		/// <returns>bool, true if the parse was successful, false if it failed.</returns>
		public static bool TryParse(string Formula, out SpecialDateFunction specialDateFunction)
		{
			bool success = false;

			specialDateFunction = null;

			if (!string.IsNullOrEmpty(Formula))
			{
				try
				{
					// Empty entries are removed, so "1||0|0|0|0" yields five parts and does not
					// fail the count check.
					string[] splitString = Formula.Split(
						new char[] { '|' },
						StringSplitOptions.RemoveEmptyEntries
					);
					// Any other number of parts returns false without logging. specialDateFunction
					// stays null.
					if (splitString.Length == 5)
					{
						specialDateFunction = new SpecialDateFunction();
						// Any flag text other than "1" is read as false.
						specialDateFunction.RealDays = (splitString[0] == "1" ? true : false);
						specialDateFunction.RealMonths = (splitString[1] == "1" ? true : false);
						// A number that cannot be read throws here. The catch logs it and returns
						// false, but the half-built object is still assigned to the out parameter.
						specialDateFunction.Days = Convert.ToInt32(splitString[2]);
						specialDateFunction.Months = Convert.ToInt32(splitString[3]);
						specialDateFunction.Years = Convert.ToInt32(splitString[4]);

						success = true;
					}
				}
				catch (Exception e)
				{
					AppException.LogError("Error in SpecialDateFunction.TryParse", e);
					success = false;
				}
			}

			return success;
		}
	}
}
