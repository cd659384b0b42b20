/*
 * Nests correspondence categories and child groups recursively through the Categories and Groups
 * arrays.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [DataContract]
    public class CorrespondenceCategoryGroup
    {
        #region Properties
        [DataMember]
        public CorrespondenceCategory[] Categories { get; set; }

        /// <summary>
        /// Id and Description carry no DataMember, so the data contract serializer writes only the
        /// Categories and Groups arrays.
        /// </summary>
        public String Id { get; set; }
        
        public String Description { get; set; }

        [DataMember]
        public CorrespondenceCategoryGroup[] Groups { get; set; }
        #endregion

        #region CTOR
        /// <summary>
        /// default ctor
        /// </summary>
        public CorrespondenceCategoryGroup ()
	    {
	    }
        #endregion
    }
}
