/*
 * Checks a member's AccountDetails against field rules for each payment system, in two stages.
 * Validate first applies the SEPA rules for the given mode (BIC, IBAN, signature date). It then
 * dispatches on EftSystemId to one system-specific method that chains ValidateProperty calls with
 * &&, so checking stops at the first failing field. Each failing helper records an ErrorMessage
 * through CreateMessage, tagged with the id Validate stored in _eftSystemId, and returns false;
 * callers read the boolean result together with that property. UsingSepa separately works out
 * which SepaMode to pass in, from site configuration and the system's BIC/IBAN setting.
 */
using System;
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{
	/// <summary>
	/// Holds state per call in ErrorMessage and _eftSystemId, so a result reflects only the latest
	/// call on an instance, and concurrent calls on one instance would share these fields.
	/// </summary>
	public class AccountValidation
	{
		/// <summary>
		/// Disallowed fails on any non-empty string or non-null value. Required fails on an empty
		/// or null value and then checks limits. Optional checks limits only when a value is
		/// present. Disallowed never reads the limits, so length or range arguments passed with it
		/// have no effect.
		/// </summary>
		public enum FieldRequirements { Disallowed, Required, Optional }

		/// <summary>
		/// UsingSepa parses the SEPAMode configuration setting as an int and casts it to this type,
		/// so these numeric values must match the stored settings.
		/// </summary>
		public enum SepaMode { Off = 0, Test = 1, Live = 2 }

		/// <summary>
		/// ErrorMessage of most recent validation request.
		/// </summary>
		public ErrorMessage ErrorMessage { get; private set; }

		/// <summary>
		/// Copied from the account at the start of Validate and attached to every ErrorMessage.
		/// UsingSepa does not set it, so a message raised there carries the id from the previous
		/// Validate call, or 0 on a fresh instance.
		/// </summary>
		private int _eftSystemId;

		/// <summary>
		/// Replaces the previous error rather than adding to it, so the last failing check before a
		/// false return decides what callers see.
		/// </summary>
		private void CreateMessage(string fieldName, CustomErrorMessages reason)
		{
			ErrorMessage = new ErrorMessage(reason, fieldName, _eftSystemId);
		}

		/// <summary>
		/// String overload. Length limits apply only to non-empty values, and the numeric check
		/// then runs whatever the requirement. With Disallowed it is reached only for an empty
		/// value, which CheckForNumeric skips. Example: Required, max 8, min 8, numeric, value
		/// "1234567" fails with ValidationMinLength before digits are ever checked.
		/// </summary>
		private bool ValidateProperty(string name, string value, FieldRequirements requirements, int? maxLength, int? minLength, bool checkForNumeric)
		{
			switch (requirements)
			{
				case FieldRequirements.Disallowed:
					if (!String.IsNullOrEmpty(value))
					{
						CreateMessage(name, CustomErrorMessages.ValidationFieldProhibited);
						return false;
					}

					break;

				case FieldRequirements.Required:
					if (String.IsNullOrEmpty(value))
					{
						CreateMessage(name, CustomErrorMessages.ValidationFieldRequired);
						return false;
					}
					if (!CheckLength(value, name, maxLength, minLength))
					{
						return false;
					}

					break;

				case FieldRequirements.Optional:
					if (!String.IsNullOrEmpty(value))
					{
						if (!CheckLength(value, name, maxLength, minLength))
							return false;
					}
					break;
			}

			return CheckForNumeric(name, value, checkForNumeric);
		}

		/// <summary>
		/// A value counts as numeric when long.TryParse accepts it, so it must also fit in a long.
		/// Empty or null values pass, because presence is decided by the requirement checks.
		/// </summary>
		private bool CheckForNumeric(string name, string value, bool checkForNumeric)
		{
			if (checkForNumeric && !string.IsNullOrEmpty(value))
			{
				long int64Value = 0;
				if (!long.TryParse(value, out int64Value))
				{
					CreateMessage(name, CustomErrorMessages.NumericValueRequiredForField);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Limits are inclusive and a null limit skips that side. Example: with max 18 and min 6, a
		/// 5-character value fails ValidationMinLength and a 19-character value fails
		/// ValidationMaxLength. A null value passes both tests.
		/// </summary>
		private bool CheckLength(string value, string name, int? maxLength, int? minLength)
		{
			if (value != null && maxLength.HasValue && value.Length > maxLength)
			{
				CreateMessage(name, CustomErrorMessages.ValidationMaxLength);
				return false;
			}

			if (value != null && minLength.HasValue && value.Length < minLength)
			{
				CreateMessage(name, CustomErrorMessages.ValidationMinLength);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Overload for nullable value types such as DateTime, bool and enums, where presence means
		/// non-null. Optional adds nothing in the switch. The inclusive range check below applies
		/// to every non-null value whatever the requirement. Example: a range of false to true
		/// accepts either bool, while false to false would reject true with ValidationMaxValue.
		/// </summary>
		private bool ValidateProperty<T>(string name, T? value, FieldRequirements requirements, T allowedMin, T allowedMax)
			where T : struct, IComparable
		{
			switch (requirements)
			{
				case FieldRequirements.Disallowed:
					if (value != null)
					{
						CreateMessage(name, CustomErrorMessages.ValidationFieldProhibited);
						return false;
					}

					break;

				case FieldRequirements.Required:
					if (value == null)
					{
						CreateMessage(name, CustomErrorMessages.ValidationFieldRequired);
						return false;
					}
					break;

				case FieldRequirements.Optional:
					break;
			}

			// Max is tested before min, and each comparison boxes the value and compares it with
			// the boxed bound through IComparable.
			if (value != null)
			{
				if (((IComparable)value.Value).CompareTo(allowedMax) > 0)
				{
					CreateMessage(name, CustomErrorMessages.ValidationMaxValue);
					return false;
				}

				if (((IComparable)value.Value).CompareTo(allowedMin) < 0)
				{
					CreateMessage(name, CustomErrorMessages.ValidationMinValue);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Delegates the card check to LuhnCheckHelper. Callers place it after the length and
		/// numeric checks, so it only ever sees a string of 13 to 19 digits.
		/// </summary>
		private bool ValidateCreditCardNumber(string name, AccountDetails accountDetails)
		{
			if (LuhnCheckHelper.ValidateCreditCardNumber(accountDetails.CardNumber))
			{
				return true;
			}
			CreateMessage(name, CustomErrorMessages.InvalidCardNumber);
			return false;
		}

		/// <summary>
		/// Reports both failures under the field name "IBAN". The detail text from
		/// IBAN.ValidateIBAN is discarded and replaced by the generic InvalidInput reason.
		/// </summary>
		private bool ValidateIban(string iban)
		{
			if (string.IsNullOrEmpty(iban))
			{
				CreateMessage("IBAN", CustomErrorMessages.ValidationFieldRequired);
				return false;
			}

			string error;
			if (IBAN.ValidateIBAN(iban, out error))
				return true;

			CreateMessage("IBAN", CustomErrorMessages.InvalidInput);
			return false;
		}

		/// <summary>
		/// Rules for BacsAccessEuropeDd: account number exactly 8 digits, sort code 1 to 6 digits,
		/// reference 6 to 18 characters if given, NewInstruction and AuddisAction required, and all
		/// card fields and BankCode forbidden. The id guard throws if the method is reached for
		/// another system.
		/// </summary>
		private bool ValidateBacsDd(AccountDetails accountDetails)
		{
			if (accountDetails.EftSystemId != (int)EftSystem.BacsAccessEuropeDd)
				throw new Exception("Internal error");

			return ValidateProperty("AccountName", accountDetails.AccountName, FieldRequirements.Required, 25, null, false)
				&& ValidateProperty("AccountNumber", accountDetails.AccountNumber, FieldRequirements.Required, 8, 8, true)
				&& ValidateProperty("SortCode", accountDetails.SortCode, FieldRequirements.Required, 6, 1, true)
				&& ValidateProperty("NewInstruction", accountDetails.NewInstruction, FieldRequirements.Required, false, true)
				&& ValidateProperty("Reference", accountDetails.Reference, FieldRequirements.Optional, 18, 6, false)
				&& ValidateProperty("CardNumber", accountDetails.CardNumber, FieldRequirements.Disallowed, null, null, false)
				&& ValidateProperty("ExpiryDate", accountDetails.ExpiryDate, FieldRequirements.Disallowed, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("IssueNumber", accountDetails.IssueNumber, FieldRequirements.Disallowed, 0, 0)
				&& ValidateProperty("StartDate", accountDetails.StartDate, FieldRequirements.Disallowed, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("AuddisAction", accountDetails.AuddisAction, FieldRequirements.Required, AccountDetails.AuddisActions.NoAction, AccountDetails.AuddisActions.Required)
				&& ValidateProperty("BankCode", accountDetails.BankCode, FieldRequirements.Disallowed, null, null, true);
		}

		/// <summary>
		/// Rules for BacsAccessEuropeCc: card number required as 13 to 19 digits and then passed to
		/// the card check, expiry required, start date optional, and bank account fields forbidden.
		/// IssueNumber goes through the string overload as text, which holds it to at most two
		/// digits.
		/// </summary>
		private bool ValidateBacsCc(AccountDetails accountDetails)
		{
			if (accountDetails.EftSystemId != (int)EftSystem.BacsAccessEuropeCc)
				throw new Exception("Internal error");

			return ValidateProperty("AccountName", accountDetails.AccountName, FieldRequirements.Required, 32, 1, false)
				&& ValidateProperty("AccountNumber", accountDetails.AccountNumber, FieldRequirements.Disallowed, null, null, false)
				&& ValidateProperty("SortCode", accountDetails.SortCode, FieldRequirements.Disallowed, null, null, false)
				&& ValidateProperty("NewInstruction", accountDetails.NewInstruction, FieldRequirements.Disallowed, false, false)
				&& ValidateProperty("Reference", accountDetails.Reference, FieldRequirements.Optional, 12, 0, false)
				&& ValidateProperty("CardNumber", accountDetails.CardNumber, FieldRequirements.Required, 19, 13, true)
				&& ValidateCreditCardNumber("CardNumber", accountDetails)
				&& ValidateProperty("ExpiryDate", accountDetails.ExpiryDate, FieldRequirements.Required, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("IssueNumber", accountDetails.IssueNumber.ToString(), FieldRequirements.Optional, 2, 0, true)
				&& ValidateProperty("StartDate", accountDetails.StartDate, FieldRequirements.Optional, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("AuddisAction", accountDetails.AuddisAction, FieldRequirements.Disallowed, AccountDetails.AuddisActions.NoAction, AccountDetails.AuddisActions.Required)
				&& ValidateProperty("BankCode", accountDetails.BankCode, FieldRequirements.Disallowed, null, null, true);
		}

		/// <summary>
		/// Same shape as the BacsAccessEuropeDd rules, but the account number is 1 to 9 digits, the
		/// reference is at most 18 characters, and NewInstruction and AuddisAction are forbidden.
		/// </summary>
		private bool ValidateAustralianDd(AccountDetails accountDetails)
		{
			if (accountDetails.EftSystemId != (int)EftSystem.AustralianDd)
				throw new Exception("Internal error");

			return ValidateProperty("AccountName", accountDetails.AccountName, FieldRequirements.Required, 32, 1, false)
				&& ValidateProperty("AccountNumber", accountDetails.AccountNumber, FieldRequirements.Required, 9, 1, true)
				&& ValidateProperty("SortCode", accountDetails.SortCode, FieldRequirements.Required, 6, 1, true)
				&& ValidateProperty("NewInstruction", accountDetails.NewInstruction, FieldRequirements.Disallowed, false, false)
				&& ValidateProperty("Reference", accountDetails.Reference, FieldRequirements.Optional, 18, 0, false)
				&& ValidateProperty("CardNumber", accountDetails.CardNumber, FieldRequirements.Disallowed, null, null, false)
				&& ValidateProperty("ExpiryDate", accountDetails.ExpiryDate, FieldRequirements.Disallowed, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("IssueNumber", accountDetails.IssueNumber, FieldRequirements.Disallowed, 0, 0)
				&& ValidateProperty("StartDate", accountDetails.StartDate, FieldRequirements.Disallowed, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("AuddisAction", accountDetails.AuddisAction, FieldRequirements.Disallowed, AccountDetails.AuddisActions.NoAction, AccountDetails.AuddisActions.Required)
				&& ValidateProperty("BankCode", accountDetails.BankCode, FieldRequirements.Disallowed, null, null, true);
		}

		/// <summary>
		/// Card fields are checked first, so a bad card number is reported even when forbidden bank
		/// fields are also filled in. Unlike BacsAccessEuropeCc, Reference is forbidden here.
		/// </summary>
		private bool ValidateAusCc(AccountDetails accountDetails)
		{
			if (accountDetails.EftSystemId != (int)EftSystem.AustralianCc)
				throw new Exception("Internal error");

			return ValidateProperty("AccountName", accountDetails.AccountName, FieldRequirements.Required, 32, 1, false)
				&& ValidateProperty("CardNumber", accountDetails.CardNumber, FieldRequirements.Required, 19, 13, true)
				&& ValidateCreditCardNumber("CardNumber", accountDetails)
				&& ValidateProperty("ExpiryDate", accountDetails.ExpiryDate, FieldRequirements.Required, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("AccountNumber", accountDetails.AccountNumber, FieldRequirements.Disallowed, null, null, true)
				&& ValidateProperty("SortCode", accountDetails.SortCode, FieldRequirements.Disallowed, null, null, true)
				&& ValidateProperty("NewInstruction", accountDetails.NewInstruction, FieldRequirements.Disallowed, false, false)
				&& ValidateProperty("Reference", accountDetails.Reference, FieldRequirements.Disallowed, 0, 0, false)
				&& ValidateProperty("IssueNumber", accountDetails.IssueNumber, FieldRequirements.Disallowed, 0, 0)
				&& ValidateProperty("StartDate", accountDetails.StartDate, FieldRequirements.Disallowed, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("AuddisAction", accountDetails.AuddisAction, FieldRequirements.Disallowed, AccountDetails.AuddisActions.NoAction, AccountDetails.AuddisActions.Required)
				&& ValidateProperty("BankCode", accountDetails.BankCode, FieldRequirements.Disallowed, null, null, true);
		}

		/// <summary>
		/// Forbids every account and card field, so only Reference, optional and 1 to 50
		/// characters, may carry data. The limits passed with the Disallowed fields are never read.
		/// </summary>
		private bool ValidateSmartDebitDd(AccountDetails accountDetails)
		{
			if (accountDetails.EftSystemId != (int)EftSystem.SmartDebitDd)
				throw new Exception("Internal error");

			return ValidateProperty("AccountName", accountDetails.AccountName, FieldRequirements.Disallowed, 32, 1, false)
				&& ValidateProperty("CardNumber", accountDetails.CardNumber, FieldRequirements.Disallowed, 19, 13, true)
				&& ValidateProperty("ExpiryDate", accountDetails.ExpiryDate, FieldRequirements.Disallowed, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("AccountNumber", accountDetails.AccountNumber, FieldRequirements.Disallowed, null, null, true)
				&& ValidateProperty("SortCode", accountDetails.SortCode, FieldRequirements.Disallowed, null, null, true)
				&& ValidateProperty("NewInstruction", accountDetails.NewInstruction, FieldRequirements.Disallowed, false, false)
				&& ValidateProperty("Reference", accountDetails.Reference, FieldRequirements.Optional, 50, 1, false)
				&& ValidateProperty("IssueNumber", accountDetails.IssueNumber, FieldRequirements.Disallowed, 0, 0)
				&& ValidateProperty("StartDate", accountDetails.StartDate, FieldRequirements.Disallowed, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("AuddisAction", accountDetails.AuddisAction, FieldRequirements.Disallowed, AccountDetails.AuddisActions.NoAction, AccountDetails.AuddisActions.Required)
				&& ValidateProperty("BankCode", accountDetails.BankCode, FieldRequirements.Disallowed, null, null, true);
		}

		/// <summary>
		/// Identical to the SmartDebitDd rules except that Reference is required.
		/// </summary>
		private bool ValidateSmartDebitUpg(AccountDetails accountDetails)
		{
			if (accountDetails.EftSystemId != (int)EftSystem.SmartDebitUpg)
				throw new Exception("Internal error");

			return ValidateProperty("AccountName", accountDetails.AccountName, FieldRequirements.Disallowed, 32, 1, false)
				&& ValidateProperty("CardNumber", accountDetails.CardNumber, FieldRequirements.Disallowed, 19, 13, true)
				&& ValidateProperty("ExpiryDate", accountDetails.ExpiryDate, FieldRequirements.Disallowed, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("AccountNumber", accountDetails.AccountNumber, FieldRequirements.Disallowed, null, null, true)
				&& ValidateProperty("SortCode", accountDetails.SortCode, FieldRequirements.Disallowed, null, null, true)
				&& ValidateProperty("NewInstruction", accountDetails.NewInstruction, FieldRequirements.Disallowed, false, false)
				&& ValidateProperty("Reference", accountDetails.Reference, FieldRequirements.Required, 50, 1, false)
				&& ValidateProperty("IssueNumber", accountDetails.IssueNumber, FieldRequirements.Disallowed, 0, 0)
				&& ValidateProperty("StartDate", accountDetails.StartDate, FieldRequirements.Disallowed, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("AuddisAction", accountDetails.AuddisAction, FieldRequirements.Disallowed, AccountDetails.AuddisActions.NoAction, AccountDetails.AuddisActions.Required)
				&& ValidateProperty("BankCode", accountDetails.BankCode, FieldRequirements.Disallowed, null, null, true);
		}

		/// <summary>
		/// With SEPA off, BIC and IBAN must be empty and SignatureDate must be null. The date range
		/// is never used, because a non-null date fails as Disallowed before the range check and a
		/// null date skips it.
		/// </summary>
		private bool ValidateNonSepa(AccountDetails accountDetails)
		{
			return ValidateProperty("BIC", accountDetails.BIC, FieldRequirements.Disallowed, null, null, false)
				&& ValidateProperty("IBAN", accountDetails.IBAN, FieldRequirements.Disallowed, null, null, false)
				&& ValidateProperty("SignatureDate", accountDetails.SignatureDate, FieldRequirements.Disallowed, DateTime.MinValue, DateTime.Today);
		}

		/// <summary>
		/// BIC must be non-empty with no length limit, and IBAN must be present and pass
		/// IBAN.ValidateIBAN. SignatureDate must lie between the fixed lower bound and
		/// DateTime.Today, inclusive. Because Today is midnight, a signature dated tomorrow, or one
		/// with any later time today, compares greater and fails with ValidationMaxValue.
		/// </summary>
		private bool ValidateLiveSepa(AccountDetails accountDetails)
		{
			var ret = ValidateProperty("BIC", accountDetails.BIC, FieldRequirements.Required, null, null, false)
				&& ValidateIban(accountDetails.IBAN)
				&& ValidateProperty("SignatureDate", accountDetails.SignatureDate, FieldRequirements.Required, new DateTime(1901, 01, 01), DateTime.Today)
				&& ValidateProperty("NewInstruction", accountDetails.NewInstruction, FieldRequirements.Required, false, true)
				&& ValidateProperty("Reference", accountDetails.Reference, FieldRequirements.Optional, 50, 1, false);

			// The upper-casing below changes the caller's object and runs only after every check
			// has passed. Reaching it means BIC and IBAN are both non-empty.
			if (!ret)
				return false;

			// Make sure the BIC and IBAN are upper case.
			accountDetails.BIC = accountDetails.BIC.ToUpperInvariant();
			accountDetails.IBAN = accountDetails.IBAN.ToUpperInvariant();
			return true;
		}

		/// <summary>
		/// Runs the same checks as live mode, but BIC, SignatureDate and NewInstruction become
		/// optional. Any value that is given still has to meet the limits.
		/// </summary>
		private bool ValidateTestSepa(AccountDetails accountDetails)
		{
			var ret = ValidateProperty("BIC", accountDetails.BIC, FieldRequirements.Optional, null, null, false)
				&& ValidateProperty("SignatureDate", accountDetails.SignatureDate, FieldRequirements.Optional, new DateTime(1901, 01, 01), DateTime.Today)
				&& ValidateProperty("NewInstruction", accountDetails.NewInstruction, FieldRequirements.Optional, false, true)
				&& ValidateProperty("Reference", accountDetails.Reference, FieldRequirements.Optional, 50, 1, false);

			// IBAN is not required in test mode, and if provided then we still
			// want it to validate against the IBAN standard.
			if (!string.IsNullOrEmpty(accountDetails.IBAN))
			{
				// &= evaluates ValidateIban even when an earlier check has already failed. An
				// invalid IBAN then overwrites ErrorMessage and becomes the error that is
				// reported.
				ret &= ValidateIban(accountDetails.IBAN);
			}

			if (!ret)
				return false;

			// Make sure the BIC and IBAN are upper case.
			if (accountDetails.BIC != null)
				accountDetails.BIC = accountDetails.BIC.ToUpperInvariant();
			// These null checks are needed because BIC and IBAN may be absent in test mode.
			if (accountDetails.IBAN != null)
				accountDetails.IBAN = accountDetails.IBAN.ToUpperInvariant();
			return true;
		}

		/// <summary>
		/// Applies rules for AccountNumber, Reference and NewInstruction that depend on the mode,
		/// then shared rules: BankCode required as 1 to 8 digits, AccountName up to 27 characters,
		/// and card and sort code fields forbidden. Off: account number required, Reference and
		/// NewInstruction forbidden. Test: account number required, the other two optional. Live:
		/// account number optional, NewInstruction required.
		/// </summary>
		private bool ValidateGerman(AccountDetails accountDetails, SepaMode sepaMode)
		{
			if (accountDetails.EftSystemId != (int)EftSystem.German)
				throw new Exception("Internal error");

			// Stays false if sepaMode matches none of the three blocks, which makes the method
			// return false without setting ErrorMessage. Validate never reaches this point with
			// such a mode.
			var ret = false;

			if (sepaMode == SepaMode.Off)
			{
				ret = ValidateProperty("AccountNumber", accountDetails.AccountNumber, FieldRequirements.Required, 10, 1, true)
				      && ValidateProperty("Reference", accountDetails.Reference, FieldRequirements.Disallowed, 50, 1, false)
				      && ValidateProperty("NewInstruction", accountDetails.NewInstruction, FieldRequirements.Disallowed, false, true);
			}

			if (sepaMode == SepaMode.Test)
			{
				ret = ValidateProperty("AccountNumber", accountDetails.AccountNumber, FieldRequirements.Required, 10, 1, true)
				      && ValidateProperty("Reference", accountDetails.Reference, FieldRequirements.Optional, 50, 1, false)
				      && ValidateProperty("NewInstruction", accountDetails.NewInstruction, FieldRequirements.Optional, false, true);
			}

			if (sepaMode == SepaMode.Live)
			{
				ret = ValidateProperty("AccountNumber", accountDetails.AccountNumber, FieldRequirements.Optional, 10, 1, true)
				      && ValidateProperty("Reference", accountDetails.Reference, FieldRequirements.Optional, 50, 1, false)
				      && ValidateProperty("NewInstruction", accountDetails.NewInstruction, FieldRequirements.Required, false, true);
			}

			return ret
				&& ValidateProperty("BankCode", accountDetails.BankCode, FieldRequirements.Required, 8, 1, true)
				&& ValidateProperty("AccountName", accountDetails.AccountName, FieldRequirements.Required, 27, 1, false)
				&& ValidateProperty("CardNumber", accountDetails.CardNumber, FieldRequirements.Disallowed, null, null, true)
				&& ValidateProperty("ExpiryDate", accountDetails.ExpiryDate, FieldRequirements.Disallowed, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("SortCode", accountDetails.SortCode, FieldRequirements.Disallowed, null, null, true)
				&& ValidateProperty("IssueNumber", accountDetails.IssueNumber, FieldRequirements.Disallowed, 0, 0)
				&& ValidateProperty("StartDate", accountDetails.StartDate, FieldRequirements.Disallowed, DateTime.MinValue, DateTime.MaxValue)
				&& ValidateProperty("AuddisAction", accountDetails.AuddisAction, FieldRequirements.Disallowed, AccountDetails.AuddisActions.NoAction, AccountDetails.AuddisActions.Required);
		}

		/// <summary>
		/// Validate country level fields. On error the ErrorMessage property is set.
		/// </summary>
		/// <param name="accountDetails">Member's account details</param>
		/// <param name="sepaMode">SEPA mode in effect</param>
		/// <returns>True if valid, false if not</returns>
		public bool Validate(AccountDetails accountDetails, SepaMode sepaMode)
		{
			// Must be stored before any check runs, so that every ErrorMessage created below
			// carries this account's system id.
			_eftSystemId = accountDetails.EftSystemId;

			var ret = false;

			// SEPA rules run before the system rules. A sepaMode outside the three named values
			// leaves ret false, so the call returns false without creating a new ErrorMessage.
			if (sepaMode == SepaMode.Live)
				ret = ValidateLiveSepa(accountDetails);
			else if (sepaMode == SepaMode.Test)
				ret = ValidateTestSepa(accountDetails);
			else if (sepaMode == SepaMode.Off)
				ret = ValidateNonSepa(accountDetails);

			if (!ret)
				return false;

			// Each system method re-checks the id it expects and throws on a mismatch. An id not
			// listed here throws only after the SEPA checks have passed, and it is reported as an
			// exception rather than through ErrorMessage.
			switch (accountDetails.EftSystemId)
			{
			case (int)EftSystem.BacsAccessEuropeDd: return ValidateBacsDd(accountDetails);
			case (int)EftSystem.BacsAccessEuropeCc: return ValidateBacsCc(accountDetails);
			case (int)EftSystem.AustralianDd: return ValidateAustralianDd(accountDetails);
			case (int)EftSystem.AustralianCc: return ValidateAusCc(accountDetails);
			case (int)EftSystem.SmartDebitDd: return ValidateSmartDebitDd(accountDetails);
			case (int)EftSystem.SmartDebitUpg: return ValidateSmartDebitUpg(accountDetails);
			case (int)EftSystem.German: return ValidateGerman(accountDetails, sepaMode);
			default: throw new Exception("Unsupported EftSytemId.");
			}
		}

		/// <summary>
		/// Determine which (if any) SEPA mode should be enabled for the system/site in question.
		/// </summary>
		public SepaMode UsingSepa(int eftSystemId, string siteId, out bool valid)
		{
			// valid becomes false only when SEPA is configured for some site but siteId is empty.
			// Every other path, including each return of Off, leaves it true.
			valid = true;

			var configurations = new SystemConfigurations();
			// Looks at the SEPAMode value of every site. If all of them are "0", SEPA is off
			// everywhere and siteId is not even required.
			var anySepaSet = configurations.GetConfigurationsForAllSites("SEPAMode").Exists(c => c.Value != "0");

			if (!anySepaSet)
				return SepaMode.Off;

			// On failure this creates an ErrorMessage for SiteId, tagged with whatever
			// _eftSystemId holds from the last Validate call.
			if (!ValidateProperty("SiteId", siteId, FieldRequirements.Required, null, null, false))
			{
				valid = false;
				return SepaMode.Off;
			}

			var eftSystem = new EftSystemObject(eftSystemId);

			// Systems that don't show BIC/IBAN for members don't use SEPA.
			if (!eftSystem.ShowBicIbanForMember)
				return SepaMode.Off;

			// The value for this site is parsed as an int and cast without a range check, so "1"
			// gives Test and "2" gives Live. Text that int.Parse rejects, such as letters or an
			// empty string, throws and is caught as Off. A number outside the enum comes back as
			// an unnamed SepaMode, for which Validate returns false.
			var sepaString = configurations.GetConfigurationValue("SEPAMode", siteId);

			try
			{
				var sepa = int.Parse(sepaString);
				return (SepaMode)sepa;
			}

			catch
			{
				return SepaMode.Off;
			}
		}
	}
}
