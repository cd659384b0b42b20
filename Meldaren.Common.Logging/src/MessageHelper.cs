/*
 * Static factory for two kinds of message: LocalMessage, which logs through log4net, and
 * EventMessage, which is saved to the database. The EventMessage overloads come in two families,
 * one taking an application id and one taking an application name. They fill Detail from a ready
 * string, from a dictionary turned into XML, or from an exception converted by
 * ExceptionDataManager. The GetXml helpers never throw: a serialization failure is logged as a
 * LocalMessage through the shared LogInvoker, and an empty string is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Meldaren.Common.Logging.Constants;
using Meldaren.Common.Logging.Event;
using Meldaren.Common.Logging.Local;

namespace Meldaren.Common.Logging
{
	public static class MessageHelper
	{
		/// <summary>
		/// Runs once before first use. The LogInvoker gets no application name or connection
		/// string, so its Log calls go through the process's existing log4net setup.
		/// </summary>
		static MessageHelper()
		{
			ExceptionDataManager = new ExceptionDataManager();
			LogInvoker = new LogInvoker(null, null);
		}

		private static IExceptionDataManager ExceptionDataManager { get; set; }
		private static ILogInvoker LogInvoker { get; set; }

		#region Local message helpers
		/// <summary>
		/// Carries only text and level, so LocalMessage.LogMessage logs it as a plain message at
		/// that level.
		/// </summary>
		public static LocalMessage GetLocalMessage(string message, Meldaren.Common.Logging.Constants.ErrorLevel errorLevel)
		{
			return new LocalMessage
			{
				Message = message,
				ErrorLevel = errorLevel
			};
		}

		/// <summary>
		/// With Exception set, LocalMessage.LogMessage logs the exception at Error level and
		/// ignores Message.
		/// </summary>
		public static LocalMessage GetLocalMessage(Exception exception)
		{
			return new LocalMessage
			{
				Exception = exception
			};
		}
        #endregion

		#region variations of GetMessage(....) without specifying ApplicationName

		/// <summary>
		/// The id-based overloads leave ApplicationName unset, so EventMessageManager saves the
		/// given id without any name lookup.
		/// </summary>
		public static EventMessage GetEventMessage(int applicationId, int eventType, string message)
		{
			return new EventMessage
			{
				ApplicationId = applicationId,
				EventTypeId = eventType,
				Message = message
			};
		}

		public static EventMessage GetEventMessage(int applicationId, int eventType, string message, string userName)
		{
			return new EventMessage
			{
				ApplicationId = applicationId,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
			};
		}

		/// <summary>
		/// IPAddress and PCID are copied as given; overloads without them leave both null.
		/// </summary>
		public static EventMessage GetEventMessage(int applicationId, int eventType, string message, string userName, string ipAddress, string pcID)
		{
			return new EventMessage
			{
				ApplicationId = applicationId,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				IPAddress = ipAddress,
				PCID = pcID
			};
		}

		/// <summary>
		/// Detail is the dictionary rendered by GetXml, or an empty string for a null or empty
		/// dictionary.
		/// </summary>
		public static EventMessage GetEventMessage(int applicationId, int eventType, string message, Dictionary<string, string> data)
		{
			return new EventMessage
			{
				ApplicationId = applicationId,
				EventTypeId = eventType,
				Message = message,
				Detail = GetXml(data)
			};
		}

		public static EventMessage GetEventMessage(int applicationId, int eventType, string message, string userName, Dictionary<string, string> data)
		{
			return new EventMessage
			{
				ApplicationId = applicationId,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				Detail = GetXml(data)
			};
		}

		public static EventMessage GetEventMessage(int applicationId, int eventType, string message, string userName, string ipAddress, string pcID, Dictionary<string, string> data)
		{
			return new EventMessage
			{
				ApplicationId = applicationId,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				Detail = GetXml(data),
				IPAddress = ipAddress,
				PCID = pcID
			};
		}

		/// <summary>
		/// Detail is stored exactly as passed, with no XML conversion.
		/// </summary>
		public static EventMessage GetEventMessage(int applicationId, int eventType, string message, string userName, string detail)
		{
			return new EventMessage
			{
				ApplicationId = applicationId,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				Detail = detail
			};
		}

		public static EventMessage GetEventMessage(int applicationId, int eventType, string message, string userName, string ipAddress, string pcID, string detail)
		{
			return new EventMessage
			{
				ApplicationId = applicationId,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				Detail = detail,
				IPAddress = ipAddress,
				PCID = pcID
			};
		}

		/// <summary>
		/// Detail holds the XML that ExceptionDataManager.ConvertExceptionToXml produces for the
		/// exception.
		/// </summary>
		public static EventMessage GetEventMessage(int applicationId, int eventType, string message, string userName, Exception exception)
		{
			return new EventMessage
			{
				ApplicationId = applicationId,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				Detail = ExceptionDataManager.ConvertExceptionToXml(exception)
			};
		}

		public static EventMessage GetEventMessage(int applicationId, int eventType, string message, string userName, string ipAddress, string pcID, Exception exception)
		{
			return new EventMessage
			{
				ApplicationId = applicationId,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				IPAddress = ipAddress,
				PCID = pcID,
				Detail = ExceptionDataManager.ConvertExceptionToXml(exception)
			};
        }
        #endregion
        

		#region variations of GetEventMessage(.....) with specifying ApplicationName
		/// <summary>
		/// The name-based overloads leave ApplicationId at 0, so
		/// EventMessageManager.SaveEventMessage resolves it by name before saving; an unknown name
		/// leaves it at 0.
		/// </summary>
		public static EventMessage GetEventMessage(string applicationName, int eventType, string message)
		{

			return new EventMessage
			{
				ApplicationName = applicationName,
				EventTypeId = eventType,
				Message = message
			};
		}

		public static EventMessage GetEventMessage(string applicationName, int eventType, string message, string userName)
		{
			return new EventMessage
			{
				ApplicationName = applicationName,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
			};
		}

		public static EventMessage GetEventMessage(string applicationName, int eventType, string message, string userName, string ipAddress, string pcID)
		{
			return new EventMessage
			{
				ApplicationName = applicationName,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				IPAddress = ipAddress,
				PCID = pcID
			};
		}

		/// <summary>
		/// Same rule as the id-based dictionary overloads: a null or empty dictionary gives an
		/// empty Detail.
		/// </summary>
		public static EventMessage GetEventMessage(string applicationName, int eventType, string message, Dictionary<string, string> data)
		{

			return new EventMessage
			{
				ApplicationName = applicationName,
				EventTypeId = eventType,
				Message = message,
				Detail = GetXml(data)
			};
		}

		public static EventMessage GetEventMessage(string applicationName, int eventType, string message, string userName, Dictionary<string, string> data)
		{
			return new EventMessage
			{
				ApplicationName = applicationName,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				Detail = GetXml(data)
			};
		}

		public static EventMessage GetEventMessage(string applicationName, int eventType, string message, string userName, string ipAddress, string pcID, Dictionary<string, string> data)
		{
			return new EventMessage
			{
				ApplicationName = applicationName,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				IPAddress = ipAddress,
				PCID = pcID,
				Detail = GetXml(data)
			};
		}

		public static EventMessage GetEventMessage(string applicationName, int eventType, string message, string userName, string detail)
		{
			return new EventMessage
			{
				ApplicationName = applicationName,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				Detail = detail
			};
		}

		public static EventMessage GetEventMessage(string applicationName, int eventType, string message, string userName, string ipAddress, string pcID, string detail)
		{
			return new EventMessage
			{
				ApplicationName = applicationName,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				IPAddress = ipAddress,
				PCID = pcID,
				Detail = detail
			};
		}

		/// <summary>
		/// Exception detail is converted the same way as in the id-based exception overloads; only
		/// the application is named instead of numbered.
		/// </summary>
		public static EventMessage GetEventMessage(string applicationName, int eventType, string message, string userName, Exception exception)
		{
			return new EventMessage
			{
				ApplicationName = applicationName,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				Detail = ExceptionDataManager.ConvertExceptionToXml(exception)
			};
		}

		public static EventMessage GetEventMessage(string applicationName, int eventType, string message, string userName, string ipAddress, string pcID, Exception exception)
		{
			return new EventMessage
			{
				ApplicationName = applicationName,
				EventTypeId = eventType,
				Message = message,
				UserName = userName,
				IPAddress = ipAddress,
				PCID = pcID,
				Detail = ExceptionDataManager.ConvertExceptionToXml(exception)
			};
		}
        #endregion
        
        /// <summary>
        /// Builds a Data element with one child per entry: {"Step":"2","Mode":"fast"} becomes Data
        /// containing &lt;Step&gt;2&lt;/Step&gt; and &lt;Mode&gt;fast&lt;/Mode&gt;. Keys become
        /// element names, so a key that is not a valid XML name, such as one containing a space,
        /// makes XElement throw. That is logged and an empty string returned. XElement escapes the
        /// values.
        /// </summary>
        public static string GetXml(Dictionary<string, string> data)
		{
			if (data == null || data.Count == 0)
				return string.Empty;

			string detail = string.Empty;

			try
			{
				detail = new XElement("Data", from item in data
											  select new XElement(item.Key, item.Value)).ToString();
			}
			catch (Exception ex)
			{
				LogInvoker.Log(MessageHelper.GetLocalMessage(ex));
			}

			return detail;
		}

		/// <summary>
		/// Serializes the object with XmlSerializer using its runtime type. A type XmlSerializer
		/// cannot handle, such as a Dictionary passed as object, ends in the catch and gives an
		/// empty string. A value typed as Dictionary at compile time picks the overload above
		/// instead.
		/// </summary>
		public static string GetXml(object data)
		{
			if (data == null)
				return string.Empty;
			string xmlstring = string.Empty;
			try
			{
				XmlSerializer xmlserializer = new XmlSerializer(data.GetType());
				XmlWriterSettings xmlwriterSettings = new XmlWriterSettings();
				// No XML declaration, and the empty namespace mapping keeps the xsi and xsd
				// attributes off the root element.
				xmlwriterSettings.OmitXmlDeclaration = true;
				XmlSerializerNamespaces xmlserializerNamespace = new XmlSerializerNamespaces();
				xmlserializerNamespace.Add(string.Empty, string.Empty);
				StringWriter textWriter = new StringWriter();
				using (XmlWriter xmlwriter = XmlWriter.Create(textWriter, xmlwriterSettings))
				{
					xmlserializer.Serialize(xmlwriter, data, xmlserializerNamespace);
					xmlstring = textWriter.ToString();
				}
			}
			catch (Exception ex)
			{
				LogInvoker.Log(MessageHelper.GetLocalMessage(ex));
			}
			return xmlstring;
		}
	}
}
