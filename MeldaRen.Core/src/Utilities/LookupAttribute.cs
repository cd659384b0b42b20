/*
 * Marks a property with one name, given to the constructor and read back through Name. The usage
 * settings allow it on properties only, and once per property.
 */
using System;

namespace MeldaRen.Core.Utilities
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class LookupAttribute : Attribute
    {

        #region Members: Variables, Enums
        public string _name = "";
        #endregion


        #region Members: Properties, Indexers
        public string Name
        {
            get
            {
                return _name;
            }
        }

        #endregion



        #region Members: Constructors, Initializers
        public LookupAttribute(string name)
        {
            _name = name;
        }
        #endregion



    }
}
