/*
 * Declares storage of string key/value sets under an int reference and a StringDictionaryType, in
 * either StringDictionary or list form.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace MeldaRen.Core.HelperClasses
{
    public interface IStringDictionaryHelper
    {
        /// <summary>
        /// A list of pairs can hold repeated keys in order, while StringDictionary keys are unique
        /// and stored in lower case.
        /// </summary>
        void Save(int reference, StringDictionaryType type, StringDictionary dictionary);

        void Save(int reference, StringDictionaryType type, List<KeyValuePair<string, string>> dictionary);

        StringDictionary RetrieveDictionary(int reference, StringDictionaryType type);

        List<KeyValuePair<string, string>> RetrieveList(int reference, StringDictionaryType type);
    }
}
