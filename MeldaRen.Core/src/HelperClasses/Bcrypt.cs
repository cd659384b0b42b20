/*
 * Derives a password hash with PBKDF2 (Rfc2898DeriveBytes, 10,000 iterations, 20-byte output) and
 * returns it Base64-encoded with its salt. A new hash gets a fresh random 16-byte salt. To check a
 * password, rehash it with the stored Base64 salt through the string overload and compare the two
 * strings.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Meldaren.Core.HelperClasses
{
    public class Bcrypt
    {
        public class PasswordHashResult
        {
            public string Hash { get; set; }
            public string Salt { get; set; }
        }
        private const int Iterations = 10000; // Must be at least 10,000

        public static PasswordHashResult HashPassword(string password)
        {

            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            byte[] salt = new byte[128 / 8];
            rng.GetBytes(salt);

            var hash = HashPassword(password, salt);
            return new PasswordHashResult()
                   {
                       Salt = Convert.ToBase64String(salt),
                       Hash = hash
                   };
        }

        public static string HashPassword(string password, string salt)
        {
            var saltBytes = Convert.FromBase64String(salt);
            return HashPassword(password, saltBytes);
        }

        private static string HashPassword(string password, byte[] salt)
        {
            var pbkdf2 = new Rfc2898DeriveBytes(password, salt);
            pbkdf2.IterationCount = Iterations;

            // 20 bytes encode to a 28-character Base64 string.
            var hash = pbkdf2.GetBytes(20);

            // Return base64 string
            return Convert.ToBase64String(hash);
        }
    }

}
