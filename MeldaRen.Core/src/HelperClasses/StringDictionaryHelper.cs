/*
 * Stores and reads key/value string pairs filed under a reference number and a
 * StringDictionaryType through WebPayment_Confirmation_StringList. Saving encrypts each non-empty
 * value with Crypto.Encryptor before writing. Reading decrypts each non-empty stored value, then
 * builds either a StringDictionary or an ordered list from the rows. Both readers skip rows with a
 * null key and keep only the first row for each key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.Specialized;
using MeldaRen.Core.Data;
using EncryptionManager;

namespace MeldaRen.Core.HelperClasses
{
    public class StringDictionaryHelper : IStringDictionaryHelper
    {
        #region Public Methods

        /// <summary>
        /// Opens one store in _wcsl for the whole loop, then disposes and clears it afterwards.
        /// SaveItem relies on that field, so it works only while a Save call is running.
        /// </summary>
        public void Save(int reference, StringDictionaryType type, StringDictionary dictionary)
        {
            _wcsl = new WebPayment_Confirmation_StringList();
            foreach (string key in dictionary.Keys)
            {
                SaveItem(reference, type, key, dictionary[key]);
            }
            _wcsl.Dispose();
            _wcsl = null;
        }


        public void Save(int reference, StringDictionaryType type, List<KeyValuePair<string, string>> dictionary)
        {
            _wcsl = new WebPayment_Confirmation_StringList();
            foreach (KeyValuePair<string, string> item in dictionary)
            {
                SaveItem(reference, type, item.Key, item.Value);
            }
            _wcsl.Dispose();
            _wcsl = null;
        }

        public StringDictionary RetrieveDictionary(int reference, StringDictionaryType type)
        {
            StringDictionary dictionary = new StringDictionary();

            DataTable itemTable = RetrieveItems(reference, type);

            foreach (DataRow row in itemTable.Rows)
            {
                if (!row.IsNull("key"))
                {
                    string key = Convert.ToString(row["key"]);
                    string value = null;

                    if (!row.IsNull("value"))
                    {
                        value = Convert.ToString(row["value"]);
                    }

                    // StringDictionary keys ignore case, so rows "Code" and "code" keep just the
                    // first. RetrieveList below compares keys exactly and would keep both.
                    if (!dictionary.ContainsKey(key))
                    {
                        dictionary.Add(key, value);
                    }
                }
            }

            return dictionary;
        }


        public List<KeyValuePair<string, string>> RetrieveList(int reference, StringDictionaryType type)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();

            DataTable itemTable = RetrieveItems(reference, type);

            foreach (DataRow row in itemTable.Rows)
            {
                if (!row.IsNull("key"))
                {
                    string key = Convert.ToString(row["key"]);
                    string value = null;

                    if (!row.IsNull("value"))
                    {
                        value = Convert.ToString(row["value"]);
                    }

                    if (!list.Exists(a => a.Key == key))
                    {
                        list.Add(new KeyValuePair<string, string>(key, value));
                    }
                }
            }

            return list;
        }
        #endregion

        #region Private Methods

        private void SaveItem(int reference, StringDictionaryType type, string key, string value)
        {
            // Null or empty values are written unencrypted as they are, which matches the read
            // side skipping decryption for empty values.
            if (!string.IsNullOrEmpty(value))
            {
                value = Crypto.Encryptor(value, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
            }
            _wcsl.SaveItem(reference, (int)type, key, value);
        }

        private DataTable RetrieveItems(int reference, StringDictionaryType type)
        {
            // Values are decrypted in place in the returned table, before either reader copies
            // them out.
            using (WebPayment_Confirmation_StringList wcsl = new WebPayment_Confirmation_StringList())
            {
                DataTable itemTable = wcsl.RetrieveItems(reference, (int)type);
                foreach (DataRow row in itemTable.Rows)
                {
                    if (!string.IsNullOrEmpty(Convert.ToString(row["Value"])))
                    {
                        row["Value"] = Crypto.Decryptor(row["Value"].ToString(), CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
                    }
                }

                return itemTable;
            }
        }

        #endregion

        #region Private Variables


        /// <summary>
        /// Set only for the duration of a Save call, and null otherwise.
        /// </summary>
        private WebPayment_Confirmation_StringList _wcsl = null;
        #endregion
    }
}
