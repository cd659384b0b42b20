/*
 * Represents a configurable user field and computes dates from the formula stored in a date
 * field's DefaultValue. Field data comes from the data layer, either through SetDetails or by id,
 * and options are fetched lazily on first read. CalculateSpecialDate loads the field by id and
 * hands it to DoSpecialDateCalculation. That method validates the type and formula, parses it with
 * SpecialDateFunction.TryParse, then applies years, months and days in that order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;

using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Data;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Constants;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.Business
{
	/// <summary>
	/// Actual UserField Business Object - Used for CRUD operations on UserField
	/// </summary>
	[XmlType("userField")]
	public class UserField : BaseBusinessObject, IUserField
	{
		/// <summary>
		/// Null until UserFieldOptions is first read; acts as the cache for the lazy load.
		/// </summary>
		private List<UserFieldOptions> _UserFieldOptions;

		public string Description { get; set; }

		[XmlIgnore]
		public string DescriptionSecondLanguage { get; set; }        

        public int UserFieldId { get; set; }

		public UserFieldTypeInd TypeInd { get; set; }

		public UserFieldTypeInd DefaultTypeInd { get; set; }

		/// <summary>
		/// For date fields this holds the special-date formula: five pipe-separated parts
		/// (real-days flag, real-months flag, days, months, years), e.g. 0|0|5|1|0.
		/// </summary>
		public string DefaultValue { get; set; }

		public int SortOrder { get; set; }

		public List<UserFieldOptions> UserFieldOptions
		{
			get
			{
				// A null result from the data layer leaves the cache empty, so the next read
				// queries again.
				if (_UserFieldOptions == null)
				{
					MeldaRen.Core.Data.UserFields _UserField = new MeldaRen.Core.Data.UserFields();
					_UserFieldOptions = _UserField.GetUserFieldOptions(this.UserFieldId);
				}
				return _UserFieldOptions;
			}
		}

		public UserField()
			: base()
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="details"></param>
        public UserField(UserFieldDetails details)
            : base()
		{
			SetDetails(details);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="details"></param>
		public void SetDetails(UserFieldDetails details)
        {
            // DescriptionSecondLanguage and the options are not copied; options load on demand
            // from UserFieldId.
            this.Description = details.Description;
			this.UserFieldId = details.UserFieldId;
			this.TypeInd = details.TypeInd;
			this.DefaultTypeInd = details.DefaultTypeInd;
			this.DefaultValue = details.DefaultValue;
			this.SortOrder = details.SortOrder;
			this.DataState = details.DataState;
            
		}

        /// <summary>
        /// Uses only its argument, not this instance, so callers create a bare UserField just to
        /// call it.
        /// </summary>
        public UserField GetUserFieldWithOptions(int userFieldId)
        {
            MeldaRen.Core.Data.UserFields _UserField = new MeldaRen.Core.Data.UserFields();
            UserField _Details = _UserField.GetUserFieldById(userFieldId);
            
            return _Details;
        }


		/// <summary>
		/// Retrieves the New Date based on the formula within the UserField.
		/// Please Note that these Formulas can only be applied against a UserField
		/// of TypeInd Date.
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public CalculateSpecialDateResponse CalculateSpecialDate(CalculateSpecialDateRequest request)
		{
			// Zero counts as unspecified; a nonzero id that the data layer resolves to null is
			// rejected in DoSpecialDateCalculation.
			if (request.UserFieldId == 0)
			{
				throw new ArgumentException("UserFieldId is not specified");
			}

			//Retrieve the user field and hence special date formula
			CalculateSpecialDateResponse calculateSpecialDateResponse;

			Data.UserFields userFieldDAL = new MeldaRen.Core.Data.UserFields();
				UserField userField = userFieldDAL.GetUserFieldById(request.UserFieldId);
			
			
				DateTime calculatedDate = DoSpecialDateCalculation(userField, request.ActualDate);

				calculateSpecialDateResponse = new CalculateSpecialDateResponse();
				{
					calculateSpecialDateResponse.CalculatedDate = calculatedDate;
				};
			



			return calculateSpecialDateResponse;
		}


		public DateTime DoSpecialDateCalculation(UserField userField, DateTime requestDate)
		{
			if (userField == null)
			{
				throw new ArgumentException("UserField with provided UserField Id doesnot exists");
			}
			if (userField.TypeInd != UserFieldTypeInd.Date)
			{
				throw new ArgumentException("UserField with provided UserField Id is not of Date Type");
			}
			if (string.IsNullOrEmpty(userField.DefaultValue))
			{
				throw new ArgumentException("UserField with provided UserField Id has no Special Date Function Defined");
			}

			SpecialDateFunction specialDateFunction;

            
			// Each step below builds on the previous result: years first, then months, then days.
			DateTime calculatedDate = requestDate;
            string userDefaultValue = userField.DefaultValue;

            bool tryParse = SpecialDateFunction.TryParse(userDefaultValue, out specialDateFunction);
            if (tryParse == true)
            {

                // Range checks run only after a successful parse; any out-of-range part throws
                // ArgumentException.
                if (specialDateFunction.Years > 99 || specialDateFunction.Years < -99)
        {
                    throw new ArgumentException(string.Format(@"UserField has invalid value for Years '{0}' - it must be between -99 and 99", specialDateFunction.Years));
            }
                if (specialDateFunction.Months > 12 || specialDateFunction.Months < -12)
				{
                    throw new ArgumentException(string.Format(@"UserField has invalid value for Months '{0}' - it must be between -12 and 12", specialDateFunction.Months));
				}
                if (specialDateFunction.Days > 31 || specialDateFunction.Days < -31)
                    {
                    throw new ArgumentException(string.Format(@"UserField has invalid value for Days '{0}' - it must be between -31 and 31", specialDateFunction.Days));
                    }

                calculatedDate = calculatedDate.AddYears(Convert.ToInt32(specialDateFunction.Years));

                if (specialDateFunction.RealMonths && specialDateFunction.Months > 0)
                {
                    // Here the Months value is used as the month number within the current year,
                    // keeping the current day, built through DateHelper.GetSafeDateTime.
                    calculatedDate = DateHelper.GetSafeDateTime(calculatedDate.Year, Convert.ToInt32(specialDateFunction.Months), calculatedDate.Day);
                }
                else
                {
                    // AddMonths clamps the day: 31 Jan plus 1 month gives 28 Feb, or 29 Feb in a
                    // leap year. This path also handles zero or negative Months.
                    calculatedDate = calculatedDate.AddMonths(Convert.ToInt32(specialDateFunction.Months));
                }
                

                if (specialDateFunction.RealDays && specialDateFunction.Days > 0)
                {
                    // Sets the day of month to Days within the current month instead of adding it.
                    calculatedDate = DateHelper.GetSafeDateTime(calculatedDate.Year, calculatedDate.Month, Convert.ToInt32(specialDateFunction.Days));
                }
                else if (specialDateFunction.RealDays && specialDateFunction.Days < 0)                
                {
                    //Calculate last day of current month
                    DateTime tempCalcDate = new DateTime(calculatedDate.Year, calculatedDate.Month, 1);
                    // Negative Days only selects the month end, whatever its size, and drops the
                    // time of day: 10 Feb 2024 → 1 Mar 2024 → 29 Feb 2024.
                    tempCalcDate = tempCalcDate.AddMonths(1);
                    calculatedDate = tempCalcDate.AddDays(-1);
                }
                else
                {
                    // Plain addition, e.g. Days -3 on 10 Mar gives 7 Mar; also the path when
                    // RealDays is set and Days is zero.
                    calculatedDate = calculatedDate.AddDays((double)Convert.ToInt32(specialDateFunction.Days));
                }
                return calculatedDate;
            }
            else
            {
                // A parse failure, including a formula without exactly five non-empty parts,
                // surfaces as a general Exception carrying the formula text.
                throw new Exception(string.Format("Calculation Failed. Formula : {0}", userDefaultValue));
            }
		}
	}
}
