/*
 * Reads, through stored procedures on the inherited data-access base, the question for a member's
 * swipe at an entry point, its answer buttons, and the actions tied to a button. The base object
 * keeps one parameter set, so ResetParameters runs before each procedure and GetQuestion's second
 * call starts clean. Any failure is logged with the identifying inputs and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using AccessControl.Models;
using MeldaRen.Core.Data.BaseObjects;

namespace AccessControl.Helpers
{
	public class QuestionHelper : BaseDataObject
	{
		/// <summary>
		/// Gets the question and its buttons for a member's swipe at an entry point from the database.
		/// </summary>
		/// <returns></returns>
		public QuestionModel GetQuestion(int memberId, string entryPoint)
		{
			LogHelper logHelper = new LogHelper();
			QuestionModel question = null;

			try
			{
				ResetParameters();
				SetInputParameter("@MemberID", System.Data.SqlDbType.Int, memberId);
				SetInputParameter("@EntryPoint", System.Data.SqlDbType.NVarChar, entryPoint);
				SqlDataReader dr = ExecuteStoredProc("ACUSP_GetQuestionForSwipe");

				// Only the first row is used; with no row the method returns null and the button
				// query is skipped.
				if (dr.Read())
				{
					question = new QuestionModel
					{
						ID = Convert.ToInt32(dr["zIdentity"]),
						QuestionText = Convert.ToString(dr["QuestionText"]),
						QuestionTimeout = Convert.ToInt32(dr["Timeout"])
					};
				}

				dr.Close();
			}
			catch (Exception)
			{
				string message = $"Exception during GetQuestionForSwipe, memberId {memberId}, entryPoint {entryPoint}\n\n";
				logHelper.Error.Log(message);
				throw;
			}

			if (question != null)
			{
				try
				{
					// The list exists before the query runs, so a question with no button rows
					// comes back with an empty list rather than null.
					question.Buttons = new List<ButtonModel>();
					ResetParameters();
					SetInputParameter("@QuestionID", System.Data.SqlDbType.Int, question.ID);
					SqlDataReader dr = ExecuteStoredProc("ACUSP_GetQuestionButtons");


					while (dr.Read())
					{
						var button = new ButtonModel
						{
							ID = Convert.ToInt32(dr["zIdentity"]),
							ButtonText = Convert.ToString(dr["ButtonText"])
						};

						question.Buttons.Add(button);
					}

					dr.Close();
				}
				catch (Exception)
				{
					string message = $"Exception during GetQuestionButtons, memberId {memberId}, entryPoint {entryPoint}\n\n";
					logHelper.Error.Log(message);
					throw;
				}
			}

			return question;
		}

		/// <summary>
		/// Returns every action row for the button, or an empty list; null ProductID or
		/// EntryPointID columns become empty strings through Convert.ToString, while a null integer
		/// column makes Convert.ToInt32 throw.
		/// </summary>
		public List<ButtonActionModel> GetButtonAction(int buttonId)
		{
			LogHelper logHelper = new LogHelper();
			List<ButtonActionModel> models = new List<ButtonActionModel>();
			try
			{
				ResetParameters();
				SetInputParameter("@ButtonID", System.Data.SqlDbType.Int, buttonId);
				SqlDataReader dr = ExecuteStoredProc("ACUSP_GetButtonAction");

				while (dr.Read())
				{
					var buttonAction = new ButtonActionModel
					{
						ID = Convert.ToInt32(dr["zIdentity"]),
						ButtonID = Convert.ToInt32(dr["ButtonID"]),
						ProductID = Convert.ToString(dr["ProductID"]),
						EntryPointID = Convert.ToString(dr["EntryPointID"])
					};

					models.Add(buttonAction);
				}

				dr.Close();
			}
			catch (Exception)
			{
				string message = $"Exception during GetButtonAction, buttonId {buttonId}\n\n";
				logHelper.Error.Log(message);
				throw;
			}

			return models;
		}
	}
}
