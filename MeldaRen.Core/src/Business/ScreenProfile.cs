/*
 * Holds one field's placement within a screen profile: field, status, section, sort order and
 * descriptions, optionally with a user-field definition. Instances are filled from a
 * ScreenProfileDetails record. The two-argument constructor also records the user-field link. When
 * the record marks the field as a user field, it loads that field by id through
 * UserField.GetUserFieldWithOptions. Both detail setters mark the object Loaded. The two
 * Get...Profile methods ignore this instance and build a ScreenProfiles list from the data layer.
 */
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Data;

using MeldaRen.Core.Interfaces;
using System.Xml.Serialization;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Business
{
	public class ScreenProfile : BaseBusinessObject, IScreenProfile
    {
		/// <summary>
		/// Public backing fields behind the properties below; SetDetails writes these directly
		/// rather than through the properties.
		/// </summary>
		public string _ProfileDescription;
		public int _FieldID;
		public FieldStatus _FieldStatus;
		public string _ProfileId;
		public int _SectionID;
		public int _SortOrder;
		public string _ProfileSectionDescription;
		public int _SectionType;

		public int _UserFieldId;
		public bool _IsUserField;
		public UserField _userField;

		public ScreenProfile()
			: base()
		{
			Reset();
		}

		public ScreenProfile(string connectionString)
			: base(connectionString)
		{
			Reset();
		}

		/// <summary>
		/// Copies the core field and section data only; IsUserField, UserFieldId and UserField keep
		/// their default values.
		/// </summary>
		public ScreenProfile(ScreenProfileDetails Details) : base()
		{
			Reset();
			SetDetails(Details);
		}

		/// <summary>
		/// Choosing this overload, whatever the flag's value, copies the user-field link as well
		/// and may cause a data-layer lookup for the user field.
		/// </summary>
		public ScreenProfile(ScreenProfileDetails Details, bool SetUserFields) : base()
		{
			Reset();
			SetDetailsWithUserField(Details);
		}

		public string ProfileDescription
		{
			get
			{
				return _ProfileDescription;
			}
			set
			{
				_ProfileDescription = value;
			}
		}

		public int FieldID
		{
			get
			{
				return _FieldID;
			}
			set
			{
			}
		}

		public int UserFieldId
		{
			get
			{
				return _UserFieldId;
			}

			set
			{
				_UserFieldId = value;
			}
		}

		public bool IsUserField
		{
			get
			{
				return _IsUserField;
			}

			set
			{
				_IsUserField = value;
			}
		}

		public FieldStatus FieldStatus
		{
			get
			{
				return _FieldStatus;
			}
			set
			{
				_FieldStatus = value;
			}
		}


		public string ProfileId
		{
			get
			{
				return _ProfileId;
			}
			set
			{
				_ProfileId = value;
			}
		}

		public int SectionID
		{
			get
			{
				return _SectionID;
			}
			set
			{
				_SectionID = value;
			}
		}

		public int SortOrder
		{
			get
			{
				return _SortOrder;
			}
			set
			{
				_SortOrder = value;
			}
		}

		public string ProfileSectionDescription
		{
			get
			{
				return _ProfileSectionDescription;
			}
			set
			{
				_ProfileSectionDescription = value;
			}
		}

		public int SectionType
		{
			get
			{
				return _SectionType;
			}
			set
			{
				_SectionType = value;
			}
		}


		public UserField UserField { get; set; }

		public void Reset()
		{

		}

		private void SetDetails(ScreenProfileDetails details)
		{
			this._FieldID = details.FieldID;
			this._FieldStatus = details.FieldStatus;
			this._ProfileId = details.ProfileId;
			this._SectionID = details.SectionID;
			this._SortOrder = details.SortOrder;
			this._ProfileDescription = details.ProfileDescription;
			this._SectionType = details.SectionType;
			this._ProfileSectionDescription = details.ProfileSectionDescription;
			_dataState = DataState.Loaded;
		}

		private void SetDetailsWithUserField(ScreenProfileDetails details)
		{			
			this._FieldID = details.FieldID;
			this._FieldStatus = details.FieldStatus;
			this._ProfileId = details.ProfileId;
			this._SectionID = details.SectionID;
			this._SortOrder = details.SortOrder;
			this._ProfileDescription = details.ProfileDescription;
			this._SectionType = details.SectionType;
			this._ProfileSectionDescription = details.ProfileSectionDescription;
			this._IsUserField = details.IsUserField;
			this._UserFieldId = details.UserFieldId;

			_dataState = DataState.Loaded;

			// Only rows flagged as user fields cost an extra data-layer lookup by UserFieldId;
			// other rows leave UserField null.
			if (this._IsUserField)
			{
				UserField _UserField = new UserField();
				this.UserField = _UserField.GetUserFieldWithOptions(this._UserFieldId);
			}
			_dataState = DataState.Loaded;
		}

		/// <summary>
		/// Builds the transport record back from the fields, always stamped Loaded; the user-field
		/// link is not included.
		/// </summary>
		private ScreenProfileDetails GetDetails()
		{
			ScreenProfileDetails _Details = new ScreenProfileDetails();
			_Details.ProfileSectionDescription = this._ProfileSectionDescription;
			_Details.FieldID = this._FieldID;
			_Details.FieldStatus = this._FieldStatus;
			_Details.ProfileId = this._ProfileId;
			_Details.SectionID = this._SectionID;
			_Details.SortOrder = this._SortOrder;
			_Details.ProfileDescription = this._ProfileDescription;
			_Details.SectionType = this._SectionType;
			_Details.DataState = DataState.Loaded;
			return _Details;
		}

		/// <summary>
		/// Uses profileId only and returns a fresh list of fields with sections, unrelated to this
		/// instance's own values.
		/// </summary>
		public ScreenProfiles GetScreenProfileFieldsWithSectionsByProfile(string profileId)
		{			
			ScreenProfiles _ScreenProfile = new ScreenProfiles(profileId);
			return _ScreenProfile; 
		}

		/// <summary>
		/// Builds a list whose entries also carry user-field data, passing the site group through
		/// to the data layer.
		/// </summary>
		public ScreenProfiles GetScreenProfileAvailableFieldsWithUserFields(string profileId, string siteGroupId)
        {
			
			ScreenProfiles _ScreenProfile = new ScreenProfiles(profileId, siteGroupId);
			return _ScreenProfile; 
        }
		
	}
}
