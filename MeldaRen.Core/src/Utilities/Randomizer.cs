/*
 * Builds 18-character random strings from one shared cryptographic generator: 12 letters
 * alternating upper and lower case, starting upper, then two digits from 10 to 98 and four from
 * 1000 to 9998.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace MeldaRen.Core.Utilities
{
    public class Randomizer
    {
        private static readonly RandomNumberGenerator generator = RandomNumberGenerator.Create();

        public static string GetRandonString()
        {
            string str = RandomString(12) + RandomNumber(10, 99).ToString() + RandomNumber(1000, 9999);
            return str;
        }

        private static string RandomString(int size)
        {
            StringBuilder builder = new StringBuilder();
            char ch;
            for (int i = 0; i < size; i++)
            {
                if (i % 2 == 0)
                    ch = Convert.ToChar(RandomNumber(65, 91)); //Capitals
                else
                    ch = Convert.ToChar(RandomNumber(97, 123)); //Small

                builder.Append(ch);
            }
            return builder.ToString();
        }

        private static int RandomNumber(int min, int max)
        {
            if (max <= min)
                return min;
            byte[] bytes = new byte[4];
            generator.GetBytes(bytes);
            uint value = BitConverter.ToUInt32(bytes, 0);
            // Maps four random bytes into the range min to max, with max excluded; an empty or
            // inverted range returns min.
            return min + (int)(value % (uint)(max - min));
        }
    }
}
