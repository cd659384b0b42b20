/*
 * Data contract for one correspondence category; only Id and Description are data members.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [DataContract]
    public class CorrespondenceCategory
    {
        #region Properties
        [DataMember]
        public String Id { get; set; }

        [DataMember]
        public String Description { get; set; }

        /// <summary>
        /// XmlIgnore leaves this out of XML serialization, and with no DataMember the data contract
        /// serializer skips it as well, so neither serializer writes the group id.
        /// </summary>
        [XmlIgnore]
        public String CorrespondenceCategoryGroupID { get; set; }
        #endregion

        #region CTOR
        /// <summary>
        /// Default ctor
        /// </summary>
        public CorrespondenceCategory()
        {
        }
        #endregion
    }
}
