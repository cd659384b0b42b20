/*
 * Holds an activity group's id, its descriptions in two languages, and separate comment texts for
 * kiosk and web display. Each property reads and writes its own private field directly.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Serializable marks the type for runtime serialization, which captures the private fields
    /// rather than the properties.
    /// </summary>
    [Serializable]
	public class ActivityGroup
	{
		private string _id;
		private string _description;
        private string _secondLanguageDescription;
        private string _kioskComments;
        private string _webComments;

        public string ID
		{
			get { return _id; }
			set { _id = value; }
		}

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string SecondLanguageDescription
        {
            get { return _secondLanguageDescription; }
            set { _secondLanguageDescription = value; }
        }

        public string KioskComments
        {
            get { return _kioskComments; }
            set { _kioskComments = value; }
        }

        public string WebComments
        {
            get { return _webComments; }
            set { _webComments = value; }
        }

        public ActivityGroup(string id, string description)
        {
            this._id = id;
            this._description = description;
        }

        /// <summary>
        /// Leaves every field null so that a serializer or a caller can fill the properties
        /// afterwards.
        /// </summary>
        public ActivityGroup()
        {
        }
	}
}
