/*
 * Describes a category group with a string id, a description and the id of its parent group;
 * ParentGroupID links each group to its parent.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{

    public class CategoryGroup
    {
        #region Properties
        public String Id { get; set; }
        
        public String Description { get; set; }

        public String ParentGroupID { get; set; }
        #endregion

        #region CTOR
        /// <summary>
        /// Default ctor
        /// </summary>
        public CategoryGroup()
        {
        }
        #endregion

    }
}
