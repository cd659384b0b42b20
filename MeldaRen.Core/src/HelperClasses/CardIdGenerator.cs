using System;
using System.Configuration;

using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// The HelperClasses.CardIdGenerator enables to user to request a new, unique Card Id.
    /// 
    /// The process to generate the Id is determined by the card type selected and an 
    /// appropriate process executed
    /// </summary>
    public class CardIdGenerator
    {
        /// <summary>
        /// Get the next unique card Id for the specified card type
        /// </summary>
        /// <param name="cardIdType">The type of card Id required</param>
        /// <param name="memberId">The new MemberId for building the PlusIds from</param>
        /// <param name="birthDate">The Members date of birth for building PlusIds containing a birthdate.</param>
        /// <returns></returns>
        public string GetUniqueCardId(CardIdType cardIdType, int memberId, DateTime birthDate)
        {
            // Card types without a case fall through to null, so callers must handle a null id.
            switch (cardIdType)
            {
                case CardIdType.Plus2:
                    return GetPlus2CardId(memberId);
                case CardIdType.Fingerprint:
                    return GetFingerprintCardId(memberId);
            }

            return null;
        }

        /// <summary>
        /// To generate a CardId made of the database prefix followed by the Member's Id
        /// </summary>
        /// <param name="memberId">The Member's (new) Id</param>
        /// <returns></returns>
        internal string GetPlus2CardId(int memberId)
        {
            // A zero or negative member id gives null instead of an id built from an invalid
            // number.
            if (memberId > 0)
            {
                string dbPrefix = GetDatabasePrefix();

                // Example: prefix "ABC" and member 42 give "ABC42"; there is no padding or
                // separator, so uniqueness rests on the prefix and the member id together.
                string plusId1 = String.Format("{0}{1}", dbPrefix, memberId);
                return plusId1;
            }

            return null;
        }

        private string GetDatabasePrefix()
        {
            // Get the Database Prefix, defined as a configuration entry.
            AppSettingsReader settings = new AppSettingsReader();
            // This throws if the "databasename" app setting is missing rather than returning null.
            string databasePrefix = (string)settings.GetValue("databasename", typeof(string));
            return databasePrefix;
        }

        /// <summary>
        /// To get the Card Id to suit Fingerprint Scanner building Card Ids of a maximum of 5 digits
        /// </summary>
        /// <param name="memberId">The Members Id</param>
        /// <returns></returns>
        internal string GetFingerprintCardId(int memberId)
        {
            // The range 1 to 65535 keeps ids at five digits or fewer; the member id is not used in
            // this value.
            int nextId = GetNextIntegerCardId(1, 65535);
 
            // Return the next useable card id - formatted as a plain number no more than 5 digits long (x65535)
            if (nextId > 0)
            {
                return nextId.ToString();
            }

            return null;
        }

        /// <summary>
        /// To get the next Id to use to generate a unique Card Id for the Fingerprint Business Logic
        /// </summary>
        /// <param name="minValue">The Card Id minimum valid value (all card ids must be greater than this minimum value)</param>
        /// <param name="maxValue">The Card Id maximum valid value (all card ids must be less than this maximum value)</param>
        /// <returns></returns>
        internal int GetNextIntegerCardId(int minValue, int maxValue)
        {
            Members obj = new Members();          
            return obj.GetNextUnusedCardId(minValue, maxValue);
        }
    }
}
