using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MeldaRen.Core.HelperClasses
{
    public class IBAN
    {
        private string CountryCode
        {
            get;
            set;
        }
        private string BIC
        {
            get;
            set;
        }
        private string SortCode
        {
            get;
            set;
        }
        private string AccountNumber
        {
            get;
            set;
        }
        private string CheckDigit
        {
            get;
            set;
        }

        private string CreateIBANString()
        {
            return CountryCode.ToUpper() + CheckDigit + BIC + SortCode + AccountNumber;
        }

        /// <summary>
        /// Checks are made in a fixed order: characters, prefix shape, banned check digits, country
        /// descriptor, length, country structure and then mod 97. The first failure sets errMsg and
        /// returns false. A null iban throws from Regex.Replace rather than returning false.
        /// </summary>
        public static bool ValidateIBAN(string iban, out string errMsg)
        {
            errMsg = "";
            //Remove spaces and force to uppercase
            iban = Regex.Replace(iban, "[ ]", "").ToUpper();

            // The IBAN can only contain word characters

            if (Regex.IsMatch(iban, @"\W"))
            {
                errMsg = "The IBAN contains illegal characters - only A-Z and 0-9 are valid for an IBAN";
                return false;
            }
            // The IBAN should always start two upper case letters followed by two numbers
            else if (!Regex.IsMatch(iban, @"^\D\D\d\d.+"))
            {
                errMsg = "The format of the IBAN is incorrect - an IBAN should start with a country code and two digits";
                return false;
            }
            // If check digits are 00,01 or 99 then the IBAN is invalid
            else if (Regex.IsMatch(iban, @"^\D\D00.+|^\D\D01.+|^\D\D99.+"))
            {
                errMsg = "The check digits of the IBAN are incorrect - the check digits cannot be 00, 01 or 99";
                return false;
            }

            string countryCode = iban.Substring(0, 2);
            var ibanDescriptor = IBANDescriptor.GetIBANDescriptor(countryCode);

            if (ibanDescriptor == null)
            {
                errMsg = $"An IBAN descriptor for country {countryCode} is not avaliable";
                return false;
            }

            // Each country has a specified IBAN length - does the value given match with it?
            if (iban.Length != ibanDescriptor.Length)
            {
                errMsg = $"The IBAN for country {countryCode} needs to be {ibanDescriptor.Length} characters long";
                return false;
            }
            // The IBAN needs to accord with the structure specified by the country
            else if (!Regex.IsMatch(iban.Remove(0, 4), ibanDescriptor.RegexStructure))
            {
                errMsg = "The country specific structure of the IBAN is incorrect";
                return false;
            }

            //Calculate remainder
            {
                string sDigit;
                int checksum;

                // create a new string, with the the original country code and check digits at the end, remove any non-word characters,
                // move the first four characters to the end and convert the relevant characters to decimal representation
                sDigit = iban.ToUpper().Substring(4) + iban.Substring(0, 4);

                // Each letter maps to two digits by subtracting 55 from its character code, so A
                // becomes 10 and Z becomes 35. Only letters and digits can reach this point,
                // because the \W check above rejects everything else.
                sDigit = Regex.Replace(sDigit, @"\D", m => (m.Value[0] - 55).ToString());

                // Modulo the result based on 97
                checksum = 0;
                // The number is reduced in chunks of seven digits so that no intermediate value
                // overflows an int. The running remainder is below 97, so it adds at most two
                // digits, and a chunk value stays under 999,999,999.
                while (sDigit.Length >= 7)
                {
                    checksum = int.Parse(checksum + sDigit.Substring(0, 7)) % 97;
                    sDigit = sDigit.Substring(7);
                }
                // Whatever is left over is under seven digits and is folded in the same way. An
                // IBAN whose rearranged digits give a remainder of exactly 1 passes.
                checksum = int.Parse(checksum + sDigit) % 97;
                //If the result is '1' then the IBAN passes the Mod 97 test
                if (checksum != 1)
                {
                    errMsg = "The IBAN is invalid - please check that is has been entered correctly";
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The mod 97 remainder is taken with the check digits set to 00, and 98 minus that
        /// remainder is returned. The result is between 1 and 98. For example, a remainder of 35
        /// gives 63.
        /// </summary>
        private static int GenerateCheckDigit(string countryCode, string bic, string sortCode, string accountNumber)
        {
            //Factor in the BIC, sort code and account number in order to create a unique IBAN
            IBAN iban = new IBAN { CountryCode = countryCode, BIC = bic, SortCode = sortCode, AccountNumber = accountNumber, CheckDigit = "00" }; //set the CD to 00 otherwise we wouldn't be able to create a valid string!
            string s = iban.CreateIBANString();

            string sDigit;
            int checksum;

            // create a new string, with the the original country code and check digits at the end, remove any non-word characters,
            // move the first four characters to the end and convert the relevant characters to decimal representation
            sDigit = s.ToUpper().Substring(4) + s.Substring(0, 4);

            sDigit = Regex.Replace(sDigit, @"\D", m => (m.Value[0] - 55).ToString());

            // Modulo the result based on 97
            checksum = 0;
            while (sDigit.Length >= 7)
            {
                checksum = int.Parse(checksum + sDigit.Substring(0, 7)) % 97;
                sDigit = sDigit.Substring(7);
            }
            checksum = int.Parse(checksum + sDigit) % 97;

            // The caller pads results below 10 to two digits. For example, 7 becomes "07".
            return (98 - checksum);
        }

        /// <summary>
        /// The arguments are checked before anything is built. The IBAN is the upper-cased country
        /// code, then the two check digits, then the BIC prefix, the sort code and the account
        /// number. The total length is not checked against the descriptor.
        /// </summary>
        public static string GenerateIBAN(string countryCode, string bic, string sortCode, string accountNumber)
        {
            if (String.IsNullOrEmpty(countryCode))
                throw new ArgumentNullException("Country Code");

            IBANDescriptor desc = IBANDescriptor.GetIBANDescriptor(countryCode);

            if (desc == null)
                throw new ArgumentOutOfRangeException($"Invalid country code '{ countryCode }'");

            // A country that does not require a BIC accepts an empty one, and in that case nothing
            // is inserted between the check digits and the sort code.
            if (String.IsNullOrEmpty(bic) && desc.BICIsMandatory)
                throw new ArgumentNullException("BIC");

            if (String.IsNullOrEmpty(sortCode))
                throw new ArgumentNullException("Sort Code");

            if (String.IsNullOrEmpty(accountNumber))
                throw new ArgumentNullException("Account Number");

            if (!Regex.IsMatch(sortCode, @"^[0-9]+$"))
                throw new ArgumentException("Sort Code contains invalid characters - only numbers are allowed");

            if (!Regex.IsMatch(accountNumber, @"^[0-9]+$"))
                throw new ArgumentException("Account Number contains invalid characters - only numbers are allowed");

            // BIC may have characters
            if (!String.IsNullOrEmpty(bic))
                if (!Regex.IsMatch(bic, @"^[a-zA-Z0-9]+$"))
                    throw new ArgumentException("BIC contains invalid characters - only numbers and letters are allowed");

            // Generate check digit
            int iCheckDigit = 0;
            string sCheckDigit = string.Empty;

            string tmpBic = "";
            if (!String.IsNullOrEmpty(bic))
                tmpBic = bic.Substring(0, desc.BICDigits); //grab the country specific number of leading BIC characters

            string iban;

            try
            {
                // Calculate the check digit
                iCheckDigit = GenerateCheckDigit(countryCode, tmpBic, sortCode, accountNumber);
                // The check digit is always written as two characters.
                sCheckDigit = iCheckDigit > 9 ? iCheckDigit.ToString() : $"0{iCheckDigit.ToString()}";
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            // Return the IBAN!!!!
            iban = countryCode.ToUpper() + sCheckDigit + tmpBic + sortCode + accountNumber;
            return iban;
        }
        /// <summary>
        /// Format IBAN string to add spaces after every four characters
        /// </summary>
        /// <param name="iban"></param>
        /// <returns></returns>
        public static string FormatIBANString(string iban)
        {
            string result = "";
            foreach (var character in iban)
            {
                // A space goes before every fifth character of the output. At output lengths 4, 9,
                // 14 and so on, (length + 1) % 5 is 0, which splits the string into groups of
                // four. For example, "GB82WEST" becomes "GB82 WEST".
                result = $"{result}{((!String.IsNullOrEmpty(result) && ((result.Length + 1) % 5) == 0) ? " " : "")}{character.ToString()}";
            }

            return result;
        }

        public class IBANDescriptor
        {
            public string CountryCode;
            public int Length;
            public string RegexStructure;
            public bool IsSEPA;
            public int BICDigits;
            public string Sample;
            public bool BICIsMandatory;

            public IBANDescriptor(string countryCode, int length, string regX, bool isSEPA, int bicDigits, bool bicIsMandatory)
            {
                CountryCode = countryCode;
                Length = length;
                RegexStructure = regX;
                IsSEPA = isSEPA;
                BICDigits = bicDigits;
                BICIsMandatory = bicIsMandatory;
            }

            /// <summary>
            /// Returns null for any country not listed here, and callers treat null as an
            /// unsupported country. The match is case-insensitive. A new instance is built on every
            /// call.
            /// </summary>
            public static IBANDescriptor GetIBANDescriptor(string countryCode)
            {
                IBANDescriptor descriptor = null;

                // A null countryCode throws here, because ToUpper is called on it.
                switch (countryCode.ToUpper())
                {
                    case "GB":
                        descriptor = new IBANDescriptor("GB", 22, @"[A-Z]{4}\d{14}", false, 4, true);
                        break;
                    case "DE":
                        descriptor = new IBANDescriptor("DE", 22, @"\d{8}[a-zA-Z0-9]{10}", true, 8, false);
                        break;
                    case "IE":
                        descriptor = new IBANDescriptor("IE", 22, @"[A-Z]{4}\d{14}", false, 4, true);
                        break;
                    case "NL":
                        descriptor = new IBANDescriptor("NL", 18, @"[A-Z]{4}\d{10}", false, 4, true);
                        break;
                    case "DK":
                        descriptor = new IBANDescriptor("DK", 18, @"\d{14}", false, 4, true);
                        break;
                    case "FR":
                        descriptor = new IBANDescriptor("FR", 27, @"\d{10}[a-zA-Z0-9]{11}\d{2}", false, 4, true);
                        break;
                    case "GI":
                        descriptor = new IBANDescriptor("GI", 23, @"[A-Z]{4}[a-zA-Z0-9]{15}", false, 4, true);
                        break;
                    case "GR":
                        descriptor = new IBANDescriptor("GR", 27, @"\d{7}[a-zA-Z0-9]{16}", false, 4, true);
                        break;
                    case "IT":
                        descriptor = new IBANDescriptor("IT", 27, @"[A-Z]{1}\d{10}[a-zA-Z0-9]{12}", false, 4, true);
                        break;
                    case "LI":
                        descriptor = new IBANDescriptor("LI", 21, @"\d{5}[a-zA-Z0-9]{12}", false, 4, true);
                        break;
                    case "LT":
                        descriptor = new IBANDescriptor("LT", 20, @"\d{16}", false, 4, true);
                        break;
                    case "LU":
                        descriptor = new IBANDescriptor("LU", 20, @"\d{3}[a-zA-Z0-9]{13}", false, 4, true);
                        break;
                    case "MT":
                        descriptor = new IBANDescriptor("MT", 31, @"[A-Z]{4}\d{5}[a-zA-Z0-9]{18}", false, 4, true);
                        break;
                    case "MC":
                        descriptor = new IBANDescriptor("MC", 27, @"\d{10}[a-zA-Z0-9]{11}\d{2}", false, 4, true);
                        break;
                    case "ES":
                        descriptor = new IBANDescriptor("ES", 24, @"\d{20}", false, 4, true);
                        break;
                    case "CH":
                        descriptor = new IBANDescriptor("CH", 21, @"\d{5}[a-zA-Z0-9]{12}", false, 4, true);
                        break;
                    case "BE":
                        descriptor = new IBANDescriptor("BE", 16, @"\d{12}", false, 4, true);
                        break;
                }

                return descriptor;
            }
        }
    }
}
