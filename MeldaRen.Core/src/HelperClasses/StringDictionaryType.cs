/*
 * A serializable enum whose values start at 1, so 0 has no name.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace MeldaRen.Core.HelperClasses
{
    [Serializable]
    public enum StringDictionaryType
    {
        Email = 1,
        DDI = 2
    }
}
