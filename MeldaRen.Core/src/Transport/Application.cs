/*
 * Describes an application, its type and version, and the configuration areas that belong to it.
 * It is a data contract, so each property is serialized through its DataMember attribute.
 * Description, type and version start as empty strings, and the constructor gives a new instance
 * an empty configuration list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using MeldaRen.Core.Buisness;

namespace MeldaRen.Core.Transport
{
    [DataContract]
    public class Application
    {
        /// <summary>
        /// Unlike the other string fields this one has no empty-string default, so Id is null until
        /// it is set.
        /// </summary>
        private string _id;
        private string _description = string.Empty;
        private string _applicationType = string.Empty;
        private string _version = string.Empty;

        private List<AppConfiguration> _applicationConfigurations;

        public Application()
        {
            _applicationConfigurations = new List<AppConfiguration>();
        }

        [DataMember]
        public List<AppConfiguration> ApplicationConfigurations
        {
            get { return _applicationConfigurations; }
            set { _applicationConfigurations = value; }
        }

        [DataMember]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [DataMember]
        public string ApplicationType
        {
            get { return _applicationType; }
            set { _applicationType = value; }
        }

        [DataMember]
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
    }
}
