/*
 * Checks a card number with the Luhn checksum. Spaces are removed, every second digit counting
 * back from the rightmost is doubled, and all the digits of the resulting text are summed. The
 * number passes when that sum is a multiple of ten.
 */
using System;

namespace MeldaRen.Core.HelperClasses
{
   
    public class LuhnCheckHelper
    {
        public static bool ValidateCreditCardNumber(string number) 
        {
            // Null or empty input throws instead of returning false. Any character other than a
            // digit or space, such as a dash, makes int.Parse throw FormatException.
            if (String.IsNullOrEmpty(number))
                throw new ArgumentNullException("Number");

            number = number.Replace(" ", String.Empty);
            string concatedNumber = GetConcatenatedNumber(GetIndividualDigits(number));
            int total = GetTotal(GetIndividualDigits(concatedNumber));
            int luhndigit = GetLuhnDigit(total);
            return luhndigit == 0;
        }

        private static int GetLuhnDigit(int total)
        {
            return total % 10;
        }

        /// <summary>
        /// Walks from the last digit leftwards in pairs, prepending each digit as is and the one
        /// before it doubled. For example, digits 7 and 9 become "149" (7*2=14, then 9). The caller
        /// splits this back into digits, so 1+4+9=14, and 14 % 10 = 4 fails the check.
        /// </summary>
        private static string GetConcatenatedNumber(int[] digits) 
        {
            int maxrows = digits.Length - 1; 

            string values = String.Empty; 

	        for(int row = maxrows; row > -1; row--) 
            { 
		        values = digits[row]+ values; 
		        if(row > 0) 
                { 
			        row--; 
			        values = (digits[row]*2) + values; 
		        } 
            }

            return values;
        }

        private static int GetTotal(int[] digits)
        {
            int digitCount = digits.Length; 
            int total = 0; 
            for(int l = 0;l < digitCount; l++) 
                total += digits[l];

            return total;
        }

        private static int[] GetIndividualDigits(string number)
        {
            int[] digits = new int[number.Length];

            for(int i = number.Length, x = 0; x < i; x++) 
	            digits[x] = int.Parse(number.Substring(x, 1));

            return digits;
        }
    }
}
