/*
 * Stores member documents as files on disk, keeps their records in SQL Server through stored
 * procedures, and manages a separate pool of static files used by workflows and email attachments.
 * An upload is validated first, then written under a GUID name in a two-level folder tree taken
 * from that name's first four characters, and then the record is inserted; if the insert fails,
 * the file is removed again. Deleting a document removes the record first and the file second.
 * Every path is built from one configured base folder and checked to stay inside its target
 * folder. All methods share the base class's parameter set, so each clears it with ResetParameters
 * before adding inputs.
 */
namespace MeldaRen.Core.Data
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlClient;
	using System.IO;
	using System.Linq;
	using System.Runtime.Serialization.Json;
	using System.Text;
	using MeldaRen.Core.Data.BaseObjects;
	using MeldaRen.Core.Errors;
	using MeldaRen.Core.HelperClasses;

	public class MemberDocuments : BaseDataObject, IMemberDocuments
	{
		/// <summary>
		/// Allowed extensions, each lowercase and with its leading dot, because UploadDocument and
		/// GetStaticDocuments compare them against lowercased extensions that include the dot.
		/// </summary>
		private const string FILE_TYPES = ".jpg,.jpeg,.png,.pdf";

		/// <summary>
		/// Each constructor only passes its arguments to the matching BaseDataObject constructor,
		/// which owns the connection and parameter set used below.
		/// </summary>
		public MemberDocuments(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
			: base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
		{
		}

		public MemberDocuments(string dbName, string serverName)
			: base(dbName, serverName)
		{
		}

		public MemberDocuments()
		{
		}

		public MemberDocuments(string connectionString)
			: base(connectionString)
		{
		}


		public MemberDocuments(DatabasePrefix databasePrefix)
			: base(databasePrefix)
		{
		}

		public MemberDocuments(BaseDataObject shareConnectionWithObject)
			: base(shareConnectionWithObject)
		{
		}

		/// <summary>
		/// Reads every document type from GCUSP_GetDocumentTypes. An empty result and a failed call
		/// both give an empty list; a failure is also logged.
		/// </summary>
		public List<MemberDocumentType> GetDocumentTypes()
		{
			List<MemberDocumentType> result = new List<MemberDocumentType>();
			ResetParameters();

			try
			{
				DataTable dt = ExecuteDataTable("GCUSP_GetDocumentTypes", CommandType.StoredProcedure);
				if (dt != null && dt.Rows.Count > 0)
				{
					foreach (DataRow dr in dt.Rows)
					{
						MemberDocumentType item = new MemberDocumentType
						{
							ID = Convert.ToInt32(dr["ID"]),
							Description = Convert.ToString(dr["Description"]),
							IsSensitive = Convert.ToBoolean(dr["IsSensitive"])
						};
						result.Add(item);
					}
				}
			}
			catch (Exception ex)
			{
				AppException.LogError("Error member getting document type ", ex);
			}

			return result;
		}

		/// <summary>
		/// Returns the first row of GCUSP_GetDocumentAttachmentType, or null when there is no row
		/// or the call fails. IsSensitive is not read here, so it stays false.
		/// </summary>
		public MemberDocumentType GetEmailAttachmentType()
		{
			MemberDocumentType result = null;
			ResetParameters();

			try
			{
				DataTable dt = ExecuteDataTable("GCUSP_GetDocumentAttachmentType", CommandType.StoredProcedure);
				if (dt != null && dt.Rows.Count > 0)
				{
					result = new MemberDocumentType
					{
						ID = Convert.ToInt32(dt.Rows[0]["ID"]),
						Description = Convert.ToString(dt.Rows[0]["Description"])
					};
				}
			}
			catch (Exception ex)
			{
				AppException.LogError("Error member getting attachment type ", ex);
			}

			return result;
		}
		public List<MemberDocument> GetMemberDocuments(int memberId, int documentId = 0)
		{
			List<MemberDocument> result = new List<MemberDocument>();
			ResetParameters();
			SetInputParameter("@MemberId", SqlDbType.Int, memberId);
			if (documentId > 0)
				SetInputParameter("@Id", SqlDbType.Int, documentId);
			try
			{
				DataTable dt = ExecuteDataTable("GCUSP_GetMemberDocuments", CommandType.StoredProcedure);
				if (dt != null && dt.Rows.Count > 0)
				{
					foreach (DataRow dr in dt.Rows)
					{
						// A NULL DateValidTo becomes a null DateTime?. UserName is resolved per
						// row through GetUserName and is empty when that lookup fails.
						var document = new MemberDocument
						{
							ID = Convert.ToInt32(dr["ID"]),
							MemberId = Convert.ToInt32(dr["MemberId"]),
							DateAdded = Convert.ToDateTime(dr["DateAdded"]),
							DateValidTo = (dr["DateValidTo"] == DBNull.Value) ? new DateTime?() : new DateTime?(Convert.ToDateTime(dr["DateValidTo"])),
							DocumentTypeId = Convert.ToInt32(dr["DocumentTypeId"]),
							FileName = Convert.ToString(dr["FileName"]),
							OriginalName = Convert.ToString(dr["OriginalName"]),
							UserID = Convert.ToString(dr["UserID"]),
							UserName = GetUserName(Convert.ToString(dr["UserID"])),
							Subject = Convert.ToString(dr["Subject"]),
							Description = Convert.ToString(dr["Description"]),
							IsSensitive = Convert.ToBoolean(dr["IsSensitive"]),
							IsAttachment =  Convert.ToBoolean(dr["IsAttachment"]),
							SubscriptionRefs = new List<int>()
						};
						result.Add(document);
					}
				}
			}
			catch (Exception ex)
			{
				AppException.LogError("Error attempting to get member documents ", ex);
			}

			// Now get the subscription associations
			ResetParameters();
			SetInputParameter("@MemberId", SqlDbType.Int, memberId);
			// This second query sits outside the try above, so an exception here reaches the
			// caller instead of being logged.
			DataTable dt2 = ExecuteDataTable("GCUSP_GetMemberDocumentSubscriptions", CommandType.StoredProcedure);
			if (dt2 != null && dt2.Rows.Count > 0)
			{
				foreach (DataRow dr in dt2.Rows)
				{
					// Each link row adds its SubscriptionRef to the document with the same ID. A
					// row matching no loaded document is dropped. E.g. rows (10,3), (10,7), (11,3)
					// with only document 10 loaded give it refs [3,7].
					int docId = Convert.ToInt32(dr["DocumentId"]);
					foreach (var document in result)
					{
						if (document.ID == docId)
							document.SubscriptionRefs.Add(Convert.ToInt32(dr["SubscriptionRef"]));
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Maps rows the same way as GetMemberDocuments but selects them by subscription.
		/// IsAttachment is not read, so it stays false, and SubscriptionRefs is left empty.
		/// </summary>
		public List<MemberDocument> GetMemberDocumentsBySubscription(int subRef)
		{
			List<MemberDocument> result = new List<MemberDocument>();
			ResetParameters();
			SetInputParameter("@SubRef", SqlDbType.Int, subRef);
			try
			{
				DataTable dt = ExecuteDataTable("GCUSP_GetMemberDocumentsBySubscription", CommandType.StoredProcedure);
				if (dt != null && dt.Rows.Count > 0)
				{
					foreach (DataRow dr in dt.Rows)
					{
						var document = new MemberDocument
						{
							ID = Convert.ToInt32(dr["ID"]),
							MemberId = Convert.ToInt32(dr["MemberId"]),
							DateAdded = Convert.ToDateTime(dr["DateAdded"]),
							DateValidTo = (dr["DateValidTo"] == DBNull.Value) ? new DateTime?() : new DateTime?(Convert.ToDateTime(dr["DateValidTo"])),
							DocumentTypeId = Convert.ToInt32(dr["DocumentTypeId"]),
							FileName = Convert.ToString(dr["FileName"]),
							OriginalName = Convert.ToString(dr["OriginalName"]),
							UserID = Convert.ToString(dr["UserID"]),
							UserName = GetUserName(Convert.ToString(dr["UserID"])),
							Subject = Convert.ToString(dr["Subject"]),
							Description = Convert.ToString(dr["Description"]),
							IsSensitive = Convert.ToBoolean(dr["IsSensitive"]),
							SubscriptionRefs = new List<int>()
						};
						result.Add(document);
					}
				}
			}
			catch (Exception ex)
			{
				AppException.LogError("Error attempting to get member documents ", ex);
			}

			return result;
		}

		/// <summary>
		/// Inserts a record through GCUSP_AddMemberDocument and returns the new ID from the first
		/// result row. It returns 0 when no row comes back or the call throws, and UploadDocument
		/// relies on that 0 to undo its file write.
		/// </summary>
		public int AddDocument(MemberDocument document)
		{
			try
			{
				ResetParameters();
				SetInputParameter("@MemberId", SqlDbType.Int, document.MemberId);
				SetInputParameter("@DocumentTypeId", SqlDbType.Int, document.DocumentTypeId);
				// @DateValidTo is passed only when a date is set; a null date omits the parameter.
				if (document.DateValidTo.HasValue)
					SetInputParameter("@DateValidTo", SqlDbType.DateTime, document.DateValidTo.Value);
				SetInputParameter("@OriginalName", SqlDbType.NVarChar, 255, document.OriginalName);
				SetInputParameter("@FileName", SqlDbType.NVarChar, 255, document.FileName);
				SetInputParameter("@Subject", SqlDbType.NVarChar, 255, document.Subject);
				SetInputParameter("@IsSensitive", SqlDbType.Bit, document.IsSensitive ? 1 : 0);
				SetInputParameter("@UserID", SqlDbType.NVarChar, 15, document.UserID);

				// Subscription refs travel as one comma-separated string, e.g. [3, 7] becomes
				// "3,7". A null or empty list omits the parameter.
				if (document.SubscriptionRefs != null && document.SubscriptionRefs.Count > 0)
				{
					string csv = string.Join(",", document.SubscriptionRefs.Select(s => s.ToString()).ToArray());
					SetInputParameter("@SubscriptionRefs", SqlDbType.NVarChar, 1000, csv);
				}

				DataTable dt = ExecuteDataTable("GCUSP_AddMemberDocument", CommandType.StoredProcedure);
				if (dt != null && dt.Rows.Count > 0)
				{
					DataRow dr = dt.Rows[0];
					return Convert.ToInt32(dr["ID"]);
				}
			}
			catch (Exception ex)
			{
				AppException.LogError("Error attempting to add document ", ex);
			}

			return 0;
		}

		/// <summary>
		/// Updates type, validity date, subject, sensitivity and subscription links. OriginalName
		/// and FileName are not sent, so the stored file is untouched. The event is written only
		/// after the procedure returns; a null document.User makes WriteEvent throw, which lands in
		/// the catch.
		/// </summary>
		public void EditDocument(MemberDocument document)
		{
			try
			{
				ResetParameters();
				SetInputParameter("@MemberId", SqlDbType.Int, document.MemberId);
				SetInputParameter("@DocumentId", SqlDbType.Int, document.ID);
				SetInputParameter("@DocumentTypeId", SqlDbType.Int, document.DocumentTypeId);
				if (document.DateValidTo.HasValue)
					SetInputParameter("@DateValidTo", SqlDbType.DateTime, document.DateValidTo.Value);
				SetInputParameter("@Subject", SqlDbType.NVarChar, 255, document.Subject);
				SetInputParameter("@IsSensitive", SqlDbType.Bit, document.IsSensitive ? 1 : 0);
				if (document.SubscriptionRefs != null && document.SubscriptionRefs.Count > 0)
				{
					string csv = string.Join(",", document.SubscriptionRefs.Select(s => s.ToString()).ToArray());
					SetInputParameter("@SubscriptionRefs", SqlDbType.NVarChar, 1000, csv);
				}
				DataTable dt = ExecuteDataTable("GCUSP_EditMemberDocument", CommandType.StoredProcedure);
				WriteEvent(658, document.MemberId, String.Format("The details for document : \'{0}\' have been updated.", document.OriginalName), document.User);
			}
			catch (Exception ex)
			{
				AppException.LogError("Error attempting to add document ", ex);
			}
		}

		/// <summary>
		/// Links one document to several subscriptions in a single call, passing the refs as a
		/// comma-separated string. Failures are only logged.
		/// </summary>
		public void AddDocumentSubscriptionLink(int documentId, List<int> subscriptionRefs)
		{
			try
			{
				ResetParameters();
				SetInputParameter("@DocumentId", SqlDbType.Int, documentId);

				string csv = string.Join(",", subscriptionRefs.Select(s => s.ToString()).ToArray());
				SetInputParameter("@SubscriptionRefs", SqlDbType.NVarChar, 1000, csv);

				ExecuteNonQuery("GCUSP_AddMemberDocumentSubscriptions");
			}
			catch (Exception ex)
			{
				AppException.LogError("Error attempting to add subscriptions to document ", ex);
			}
		}

		/// <summary>
		/// Returns true only when both the record and the file are removed. If the record is
		/// deleted but the path is unusable or the file delete throws, the result is false and the
		/// record is already gone.
		/// </summary>
		public bool DeleteMemberDocument(int memberId, int documentId, MemberDocumentUser user)
		{
			// Get the doc which we are deleting so we know what file to delete
			List<MemberDocument> docs = GetMemberDocuments(memberId, documentId);
			// Anything other than exactly one match returns false before any change is made.
			if (docs.Count != 1)
				return false;

			ResetParameters();
			SetInputParameter("@MemberId", SqlDbType.Int, memberId);
			SetInputParameter("@Id", SqlDbType.Int, documentId);

			try
			{
				ExecuteNonQuery("GCUSP_DeleteMemberDocument");
			}
			catch (Exception ex)
			{
				AppException.LogError("DeleteMemberDocument: SQL error deleting document for member " + memberId, ex);
				return false;
			}

			// Now delete the doc
			var fullFilePath = GetDocumentPath(docs.First().FileName, false);
			if (!string.IsNullOrEmpty(fullFilePath))
			{
				try
				{
					// The delete event is written only after the file is removed, with the type
					// description and subject as its details.
					File.Delete(fullFilePath);
					var details = docs.First().Description + ", " + docs.First().Subject;
					WriteEvent(651, memberId, details, user);
					return true;
				}
				catch (Exception ex)
				{
					AppException.LogError("DeleteMemberDocument: Error deleting document for member " + memberId, ex);
				}
			}
			return false;
		}

		/// <summary>
		/// Cleans up files by stored name without touching records. The count includes only files
		/// that existed and were removed. A failure on one file is logged and the rest are still
		/// tried.
		/// </summary>
		public int DeleteDocuments(List<string> filenames)
		{
			int deleted = 0;
			foreach (var doc in filenames)
			{
				var fullFilePath = GetDocumentPath(doc, false);
				if (!string.IsNullOrEmpty(fullFilePath))
				{
					try
					{
						if (File.Exists(fullFilePath))
						{
							File.Delete(fullFilePath);
							deleted++;
						}
					}
					catch (Exception ex)
					{
						AppException.LogError("DeleteDocuments: Couldn't delete document " + doc, ex);
					}
				}
			}
			return deleted;
		}

		/// <summary>
		/// Removes one document-to-subscription link and writes an event with the ref as its
		/// details, but only when the procedure succeeds.
		/// </summary>
		public void DeleteMemberDocumentSubscription(int memberId, int documentId, int subscriptionRef, MemberDocumentUser user)
		{
			ResetParameters();
			SetInputParameter("@DocumentId", SqlDbType.Int, documentId);
			SetInputParameter("@SubscriptionRef", SqlDbType.Int, subscriptionRef);

			try
			{
				ExecuteNonQuery("GCUSP_DeleteMemberDocumentSubscription");
				WriteEvent(652, memberId, subscriptionRef.ToString(), user);
			}
			catch (Exception ex)
			{
				AppException.LogError("DeleteMemberDocumentSubscription: SQL error deleting document subscription for member " + memberId, ex);
			}
		}

		/// <summary>
		/// Checks run in this order: content, member ID, extension. The first failure sets errorMsg
		/// and returns false before anything is written.
		/// </summary>
		public bool UploadDocument(MemberDocument document, out string errorMsg)
		{
			errorMsg = "";

			if (document.Content == null || document.Content.Length == 0)
			{
				errorMsg = "No file content";
				return false;
			}

			if (document.MemberId < 1)
			{
				errorMsg = "Invalid MemberID";
				return false;
			}

			string[] allowedExt = FILE_TYPES.Split(',');
			// A name with no '.' gives an empty extension, which is then rejected as an invalid type.
			string ext = document.OriginalName.LastIndexOf('.') < 0 ? string.Empty : document.OriginalName.Substring(document.OriginalName.LastIndexOf('.')).ToLower();
			// E.g. "Scan.PDF" gives ".pdf" and passes; "photo.gif" fails, and the message lists
			// the allowed extensions.
			if (!allowedExt.Contains(ext))
			{
				errorMsg = "Invalid file type. Only files with an extension of " + string.Join(", ", allowedExt) + " can be uploaded";
				return false;
			}

			// Save the document to the location
			string newFilename = Guid.NewGuid().ToString();
			try
			{
				var filePath = GetDocumentPath(newFilename, true);
				if (!string.IsNullOrEmpty(filePath))
					File.WriteAllBytes(filePath, document.Content);
				else
				{
					errorMsg = "Invalid location configured, this file cannot be saved";
					return false;
				}
			}
			catch (Exception ex)
			{
				errorMsg = ex.Message;
				AppException.LogError("UploadDocument: error saving file " + document.OriginalName, ex);
				return false;
			}
			// FileName is set only once the bytes are on disk, so AddDocument records a file that
			// exists.
			document.FileName = newFilename;

			// Now write a record to the DB
			document.ID = AddDocument(document);
			// A failed insert deletes the file just written, so no file is left without a record.
			if (document.ID == 0)
			{
				DeleteDocuments(new List<string> { newFilename });
				errorMsg = "The document record could not be saved";
				return false;
			}

			// Events are handled a bit differently for email attachments
			List<MemberDocument> docs = GetMemberDocuments(document.MemberId, document.ID);
			var isAttachment = docs.Count == 1 && docs.FirstOrDefault().IsAttachment;
			// If the re-read does not return exactly one row, no event is written, but the upload
			// still reports success.
			if (docs.Count == 1)
			{
				if (isAttachment)
				{
					var details = docs.FirstOrDefault().Description + ", " + docs.FirstOrDefault().Subject;
					// Attachments use their own event ID and pass the attachment flag, which makes
					// WriteEvent clear the event source.
					WriteEvent(672, document.MemberId, details, document.User, isAttachment);
				}
				else
				{
					var details = docs.FirstOrDefault().Description + ", " + docs.FirstOrDefault().Subject;
					WriteEvent(650, document.MemberId, details, document.User);
				}
				
			}

			return true;
		}

		/// <summary>
		/// Copies a static workflow file into a new member document through UploadDocument, so the
		/// same validation, GUID naming and record insert apply. Sensitivity follows the chosen
		/// type and is false for an unknown type ID. The static name becomes OriginalName, so its
		/// extension must be allowed. An unreadable file yields null content and the "No file
		/// content" error. The error text is written into document.Error.
		/// </summary>
		public bool AssignStaticDocumentToMember(AssignStaticDocument document)
		{
			// Get the doc type..
			var docTypes = GetDocumentTypes();
			var selectedType = docTypes.Where(type => type.ID == document.DocumentTypeId).FirstOrDefault();
			MemberDocument newDoc = new MemberDocument
			{
				Content = GetStaticDocumentContent(document.FileName),
				OriginalName = document.FileName,
				MemberId = document.MemberId,
				User = document.User,
				UserID = document.User.UserId,
				Subject = document.Subject,
				DocumentTypeId = document.DocumentTypeId,
				IsSensitive = selectedType != null ? selectedType.IsSensitive : false,
				SubscriptionRefs = document.SubscriptionRefs,
			};

			bool res = UploadDocument(newDoc, out document.Error);
			return res;
		}

		/// <summary>
		/// Writes the bytes under the caller's file name in the chosen static folder, and
		/// File.WriteAllBytes replaces any existing file of that name. GetStaticDocumentPath
		/// rejects names that would resolve outside that folder.
		/// </summary>
		public bool UploadStaticDocument(StaticDocument document, out string errorMsg, string folder = null)
		{
			errorMsg = "";

			if (document.Content == null || document.Content.Length == 0)
			{
				errorMsg = "No file content";
				return false;
			}

			// Save the document to the location
			try
			{
				var filePath = GetStaticDocumentPath(document.FileName, true, folder);
				if (!string.IsNullOrEmpty(filePath))
					File.WriteAllBytes(filePath, document.Content);
				else
				{
					errorMsg = "Invalid location configured, this file cannot be saved";
					return false;
				}
			}
			catch (Exception ex)
			{
				errorMsg = ex.Message;
				AppException.LogError("UploadStaticDocument: error saving file " + document.FileName, ex);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Lists bare file names in a static folder, keeping only files of at most 3,000,000 bytes
		/// with an allowed extension. Returns null when the folder does not exist or no base path
		/// is configured.
		/// </summary>
		public string[] GetStaticDocuments(string folder = null)
		{
			var filePath = GetStaticDocumentPath(null, false, folder);
			string[] allowedExt = FILE_TYPES.Split(',');
			if (Directory.Exists(filePath))
			{
				var filenames = Directory.GetFiles(filePath).Where(file => new FileInfo(file).Length <= 3000000).Select(file => Path.GetFileName(file)).ToArray();
				var filtered = filenames.Where(f => allowedExt.Contains(Path.GetExtension(f).ToLower())).ToArray();
				return filtered;
			}
			else
				return null;
		}

		/// <summary>
		/// Returns a static file's bytes, or logs and returns null when no location is configured
		/// or the read fails.
		/// </summary>
		public byte[] GetStaticDocumentContent(string filename, string folder = null)
		{
			try
			{
				var filePath = GetStaticDocumentPath(filename, false, folder);
				if (!string.IsNullOrEmpty(filePath))
					return File.ReadAllBytes(filePath);
				else
				{
					AppException.LogError("GetStaticDocumentContent: No document location configured");
					return null;
				}
			}
			catch (Exception ex)
			{
				AppException.LogError("GetStaticDocumentContent: No file or read error for file " + filename, ex);
				return null;
			}
		}

		/// <summary>
		/// Unless the file is an attachment, deletion is refused while any workflow row's
		/// AdditionalInfo names the file. After that check, a missing location or a throwing delete
		/// returns false with a message.
		/// </summary>
		public bool DeleteStaticDocument(string filename, out string error, string folder = null, bool isAttachment = false)
		{
			error = "";
			// Don't bother checking for attachments
			if (!isAttachment)
			{
				ResetParameters();
				DataTable dt = ExecuteDataTable("GCUSP_GetDocumentWidgetWorkflows", CommandType.StoredProcedure);
				if (dt != null && dt.Rows.Count > 0)
				{
					foreach (DataRow dr in dt.Rows)
					{
						string widgetJson = Convert.ToString(dr["AdditionalInfo"]);
						if (WidgetUsesDocument(widgetJson, filename))
						{
							error = "Document is in use in a workflow and cannot be deleted at this time";
							return false;
						}
					}
				}
			}

			// Just delete the thing
			try
			{
				var filePath = GetStaticDocumentPath(filename, false, folder);
				if (string.IsNullOrEmpty(filePath))
				{
					AppException.LogError("DeleteStaticDocument: No document location configured");
					error = "Document could not be found";
					return false;
				}
				File.Delete(filePath);
				return true;
			}
			catch (Exception ex)
			{
				AppException.LogError("DeleteStaticDocument: Cannot delete file " + filename, ex);
				error = "Document could not be deleted";
				return false;
			}
		}

		/// <summary>
		/// Shape of one entry in the workflow AdditionalInfo JSON array. Because name and value are
		/// required, an entry missing either one makes the whole read fail.
		/// </summary>
		[System.Runtime.Serialization.DataContract]
		private class WorkflowStep
		{
			[System.Runtime.Serialization.DataMember(Name = "name", IsRequired = true)]
			public string Name;
			[System.Runtime.Serialization.DataMember(Name = "value", IsRequired = true)]
			public string Value;
			[System.Runtime.Serialization.DataMember(Name = "displayValue", IsRequired = false)]
			public string DisplayValue;
			[System.Runtime.Serialization.DataMember(Name = "details", IsRequired = false)]
			public string Details;
		}

		/// <summary>
		/// True when any step's value matches the file name, ignoring case. Unparseable JSON, a
		/// null json or a null filename all end in the empty catch and count as not in use, so they
		/// never block a deletion.
		/// </summary>
		private bool WidgetUsesDocument(string json, string filename)
		{
			try
			{
				var ser = new DataContractJsonSerializer(typeof(List<WorkflowStep>));
				MemoryStream ms = new MemoryStream(Encoding.ASCII.GetBytes(json));
				List<WorkflowStep> steps = (List<WorkflowStep>)ser.ReadObject(ms);
				foreach (var step in steps)
				{
					if (!string.IsNullOrEmpty(step.Value) && step.Value.ToLower() == filename.ToLower())
						return true;
				}
			}
			catch (Exception)
			{
			}

			// Failed to find
			return false;
		}

		/// <summary>
		/// Resolves a user ID to a display name. Any failure, including a lookup that returns null,
		/// gives an empty string.
		/// </summary>
		private string GetUserName(string id)
		{
			try
			{
				UsersInfo userInfo = new UsersInfo();
				return userInfo.GetUserDetails(id).Name;
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Writes an audit event through an EventLog built on this object. The source is cleared
		/// for email attachments, and an empty SiteId falls back to a fixed site code. A null user
		/// throws here.
		/// </summary>
		private void WriteEvent(int eventId, long memberId, string details, MemberDocumentUser user, bool isEmailAttachment = false)
		{
			EventLog eventLog = new EventLog(this);
			string source = "Member Documents";

			if (isEmailAttachment)
				source = string.Empty;

			eventLog.WriteEventLog(string.IsNullOrEmpty(user.SiteId) ? "HO" : user.SiteId, eventId, user.UserId, user.PCID, memberId, 0, details, source, string.Empty, string.Empty, string.Empty);
		}

		/// <summary>
		/// Returns a member document's bytes by stored name. It logs and returns null when no
		/// location is configured, GetDocumentPath rejects the name, or the read fails.
		/// </summary>
		public byte[] GetDocumentContent(string filename)
		{
			try
			{
				var filePath = GetDocumentPath(filename, false);
				if (!string.IsNullOrEmpty(filePath))
					return File.ReadAllBytes(filePath);
				else
				{
					AppException.LogError("GetDocumentContent: No document location configured");
					return null;
				}
			}
			catch (Exception ex)
			{
				AppException.LogError("GetDocumentContent: No file or read error for file " + filename, ex);
				return null;
			}
		}

		/// <summary>
		/// Maps the lowercased text after the last dot to a MIME type; unknown extensions give an
		/// empty string. With no dot, LastIndexOf returns -1, so the whole name is used, and "PDF"
		/// maps to application/pdf.
		/// </summary>
		public string GetMediaType(string filename)
		{
			var ext = filename.Substring(filename.LastIndexOf('.') + 1).ToLower();
			switch (ext)
			{
				case "jpg":
				case "jpeg":
					return "image/jpeg";
				case "png":
					return "image/png";
				case "pdf":
					return "application/pdf";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Deletes files under ContactsDocuments that no Member_Documents row names, comparing
		/// lowercased names. An empty table means every file found is deleted. Only first-level
		/// folders with two-character names are entered, second-level names are not checked, and
		/// files lying directly in ContactsDocuments are never considered.
		/// </summary>
		public int DeleteOrphanedDocuments()
		{
			// Get all valid file names from the DB
			int deletedCount = 0;
			string validSql = "SELECT FileName from [dbo].Member_Documents";
			List<string> validFiles = new List<string>();
			using (var reader = ExecuteCommand(validSql))
			{
				while (reader.Read())
				{
					validFiles.Add(Convert.ToString(reader["FileName"]).ToLower());
				}
			}

			// Traverse the tree
			string baseFilePath = GetBaseDocumentPath();
			if (!string.IsNullOrEmpty(baseFilePath))
			{
				baseFilePath += "\\ContactsDocuments";
				try
				{
					// An error while listing any folder ends the whole walk, whereas an error
					// deleting one file is logged and skipped.
					string[] folders = Directory.GetDirectories(baseFilePath);
					foreach (var letter1 in folders)
					{
						if (new DirectoryInfo(letter1).Name.Length == 2)
						{
							string[] folders2 = Directory.GetDirectories(letter1);
							foreach (var letter2 in folders2)
							{
								string[] files = Directory.GetFiles(letter2);
								if (files != null)
								{
									foreach (var file in files)
									{
										string filename = Path.GetFileName(file).ToLower();
										if (!validFiles.Contains(filename))
										{
											// Orphaned!
											try
											{
												File.Delete(file);
												deletedCount++;
											}
											catch (Exception subFileEx)
											{
												AppException.LogError("DeleteOrphanedDocuments: couldn't delete document " + file, subFileEx);
											}
										}
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					AppException.LogError("DeleteOrphanedDocuments: error traversing tree \"" + baseFilePath + "\"", ex);
				}
			}
			return deletedCount;
		}

		/// <summary>
		/// Builds base\ContactsDocuments\xx\yy\name from the first two and next two characters of
		/// the name, e.g. "ab12cd…" goes to ContactsDocuments\ab\12\ab12cd…. A name shorter than
		/// four characters makes Substring throw, which is logged and gives an empty path. A
		/// missing base path also gives an empty path.
		/// </summary>
		public string GetDocumentPath(string filename, bool createFolders)
		{
			string filePath = GetBaseDocumentPath();

			try
			{
				if (string.IsNullOrEmpty(filePath))
					return string.Empty;

				filePath += "\\ContactsDocuments";
				string folder1 = filePath + "\\" + filename.Substring(0, 2);
				string folder2 = folder1 + "\\" + filename.Substring(2, 2);
				string fullPath = folder2 + "\\" + filename;
				// The second-level folder must lie under ContactsDocuments and the file under that
				// folder, so a name whose ".." segments resolve elsewhere gives an empty path.
				if (!IsPathInsideFolder(filePath, folder2) || !IsPathInsideFolder(folder2, fullPath))
				{
					AppException.LogError("GetDocumentPath: invalid file name " + filename);
					return string.Empty;
				}
				// Folders are created only on request, and only after the name has passed both
				// checks.
				if (createFolders)
				{
					Directory.CreateDirectory(folder1);
					Directory.CreateDirectory(folder2);
				}
				return fullPath;
			}
			catch (Exception ex)
			{
				AppException.LogError("GetDocumentPath: error creating path " + filePath, ex);
				return string.Empty;
			}
		}

		/// <summary>
		/// Reads DocumentPath from configuration, which is empty when absent, and puts the database
		/// name in place of [DBPREFIX]. E.g. D:\Docs\[DBPREFIX] with database Club1 becomes
		/// D:\Docs\Club1.
		/// </summary>
		internal string GetBaseDocumentPath()
		{
			string filePath = new AppConfigHelper().GetWebConfigValue<string>("DocumentPath", "Meldaren360FrontOfHouse", string.Empty);
			filePath = filePath.Replace("[DBPREFIX]", Database);
			return filePath;
		}

		/// <summary>
		/// "attachments" and "static" are folder aliases matched without regard to case, and an
		/// empty folder means WorkflowDocuments. With a null or empty filename the folder path
		/// itself is returned, which GetStaticDocuments uses to list files.
		/// </summary>
		private string GetStaticDocumentPath(string filename, bool createFolders = false, string folder = null)
		{
			// A few special cases first..
			if (!string.IsNullOrEmpty(folder) && folder.ToLower() == "attachments")
				folder = "Email\\Attachments";
			if (!string.IsNullOrEmpty(folder) && folder.ToLower() == "static")
				folder = "WorkflowDocuments";
			
			string filePath = GetBaseDocumentPath();
			try
			{
				if (string.IsNullOrEmpty(filePath))
					return string.Empty;

				string basePath = filePath;
				filePath += "\\" + (string.IsNullOrEmpty(folder) ? "WorkflowDocuments" : folder);
				// Rejects folder values that resolve outside the base path. When requested, the
				// folder is created before the file name is checked.
				if (!IsPathInsideFolder(basePath, filePath))
				{
					AppException.LogError("GetStaticDocumentPath: invalid folder " + folder);
					return string.Empty;
				}
				if (createFolders)
					Directory.CreateDirectory(filePath);

				if (!string.IsNullOrEmpty(filename))
				{
					string folderPath = filePath;
					filePath += "\\" + filename;
					if (!IsPathInsideFolder(folderPath, filePath))
					{
						AppException.LogError("GetStaticDocumentPath: invalid file name " + filename);
						return string.Empty;
					}
				}

				return filePath;
			}
			catch (Exception ex)
			{
				AppException.LogError("GetStaticDocumentPath: error creating path " + filePath, ex);
				return string.Empty;
			}
		}

		/// <summary>
		/// Normalizes both paths and requires path to lie strictly below folder, ignoring case. The
		/// appended separator stops sibling matches: with folder C:\Docs, C:\Docs2\a fails. The
		/// length test rejects the folder itself.
		/// </summary>
		private static bool IsPathInsideFolder(string folder, string path)
		{
			string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string full = Path.GetFullPath(path);
			return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && full.Length > root.Length;
		}

		/// <summary>
		/// Runs one DELETE per subscription ref. The reader from ExecuteCommand is disposed at once
		/// because nothing is read from it.
		/// </summary>
		public void UnlinkDocumentFromMembership(int documentId, List<int> subscriptionRefs)
		{
			foreach (int subscriptionRef in subscriptionRefs)
			{
				string sql = string.Format(@"DELETE from [dbo].Member_Documents_Subscriptions WHERE DocumentId = '{0}' AND SubscriptionRef = '{1}'", documentId, subscriptionRef);
				using (var reader = ExecuteCommand(sql))
				{
				}
			}
		}
	}

	/// <summary>
	/// A document category. Its IsSensitive supplies the sensitivity of documents created by
	/// AssignStaticDocumentToMember.
	/// </summary>
	public class MemberDocumentType
	{
		public int ID;
		public string Description;
		public bool IsSensitive;
	}

	/// <summary>
	/// FileName is the GUID name on disk, and OriginalName is the uploaded name used for the
	/// extension check. Content and User are inputs for uploads and events; they are not filled
	/// when records are read.
	/// </summary>
	public class MemberDocument
	{
		public int ID;
		public int MemberId;
		public int DocumentTypeId;
		public DateTime DateAdded;
		public DateTime? DateValidTo;
		public string OriginalName;
		public string FileName;
		public string Subject;
		public string Description;
		public bool IsSensitive;
		public bool IsAttachment;
		public string UserID;
		public string UserName;
		public List<int> SubscriptionRefs;
		public const int MaxDocumentSize = 10000000;
		public byte[] Content;
		public MemberDocumentUser User;
	}

	/// <summary>
	/// Identifies who acted, for every audit event. An empty SiteId is replaced by a fixed code.
	/// </summary>
	public class MemberDocumentUser
	{
		public string SiteId;
		public string UserId;
		public int PCID;
	}

	/// <summary>
	/// A file for the shared static folders, saved under FileName exactly as given.
	/// </summary>
	public class StaticDocument
	{
		public string FileName;
		public byte[] Content;
	}

	/// <summary>
	/// Input for AssignStaticDocumentToMember. Error receives the upload's error text.
	/// </summary>
	public class AssignStaticDocument
	{
		public string FileName;
		public int MemberId;
		public string Subject;
		public int DocumentTypeId;
		public MemberDocumentUser User;
		public string NewName;
		public string Error;
		public List<int> SubscriptionRefs;
	}
}
