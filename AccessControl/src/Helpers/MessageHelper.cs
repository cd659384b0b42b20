/*
 * Builds the text and display timeout for the welcome, success, denied and invalid-card messages.
 * Each getter passes a key stem to GetMessage, which reads stem + "Message" and stem +
 * "MessageTimeout" from the MessageSettings configuration section for whatever SiteID holds at
 * call time.
 */
using AccessControl.Models;

namespace AccessControl.Helpers
{
	public class MessageHelper
	{
		private string _siteId;
		private ApplicationConfigHelper _config { get; set; }

		public MessageHelper()
		{
		}

		public MessageHelper(string siteId)
		{
			_siteId = siteId;
		}

		public string SiteID
		{
			get
			{
				return _siteId;
			}
			set
			{
				_siteId = value;
			}
		}

		public MessageModel GetWelcomeMessage()
		{
			return GetMessage("Welcome");
		}

		public MessageModel GetSuccessMessage()
		{
			return GetMessage("Success");
		}

		public MessageModel GetDeniedMessage()
		{
			return GetMessage("Denied");
		}

		public MessageModel GetInvalidCardMessage()
		{
			return GetMessage("InvalidCard");
		}

		private MessageModel GetMessage(string id)
		{
			// The configuration helper is created on the first lookup and reused by later calls on
			// this instance.
			_config = _config ?? new ApplicationConfigHelper();

			string sTimeout = _config.GetPropertyValue("MessageSettings", id + "MessageTimeout", _siteId);
			int iTimeout = 2000;
			int.TryParse(sTimeout, out iTimeout);

			var responseModel = new MessageModel
			{
				Message = _config.GetPropertyValue("MessageSettings", id + "Message", _siteId),
				Timeout = iTimeout
			};

			return responseModel;
		}
	}
}
