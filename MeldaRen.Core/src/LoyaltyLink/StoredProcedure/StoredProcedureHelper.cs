/*
 * Builds parameter sets for SQL Server stored procedures and runs them through a caller-supplied
 * DataAccess, covering member search, user fields, additional cards, member detail updates, card
 * hotlisting, pictures and third-party links. Each Call method fills four parallel arrays:
 * parameter names, SqlDbType values, sizes and values. Their positions must match one for one. The
 * method then hands these arrays and the procedure name to the DataAccess method that fits the
 * expected result: a single int, nothing, a string array, one object array or a list of rows. The
 * ConcatenateToSingleArray overloads join a member ID and a system name to the values that
 * business objects return from ToArray, so those objects must return their fields in exactly the
 * order the name arrays list them. The class holds no state of its own, and the DataAccess passed
 * by ref is the only thing the calls share.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using MeldaRen.Core.LoyaltyLink.DataAccessLayer;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using CoreBusinessObjects = MeldaRen.Core.LoyaltyLink.BusinessObjects;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using MeldaRen.Core.LoyaltyLink.BusinessObjects;
using System.Collections;
#endregion

namespace MeldaRen.Core.LoyaltyLink.StoredProcedure
{
    /// <summary>
    /// The heart of all the stored procedures
    /// This class is the base for all stored procedures that can be called on the server
    /// </summary>
    public class StoredProcedureHelper
    {
        #region ConcatenateToSingleArrayMethods
        /// <summary>
        /// Puts part1 first, the contents of part2 in the middle and part3 last, so the result is
        /// two longer than part2; for example 5, {a, b}, "sys" gives {5, a, b, "sys"}. An empty
        /// part2 yields {part1, part3}, and a null part2 throws NullReferenceException when its
        /// Length is read.
        /// </summary>
        public object[] ConcatenateToSingleArray(int part1, object[] part2, string part3)
        {
            object[] _temp = new object[part2.Length + 2];
            _temp[0] = part1;

            // The loop runs from slot 1 up to, but not including, the last slot, reading part2 one
            // index behind, so slot i holds part2[i - 1] and the last slot stays free for part3.
            for (int i = 1; i < _temp.Length - 1; i++)
            {
                _temp[i] = part2[i - 1];
            }
            _temp[_temp.Length - 1] = part3;

            return _temp;
        }
        /// <summary>
        /// Puts part1 in front of part2; for example 7, {a, b, c} gives {7, a, b, c}. This is the
        /// layout for procedures that take the member ID followed only by the object's own fields.
        /// </summary>
        public object[] ConcatenateToSingleArray(int part1, object[] part2)
        {
            object[] _temp = new object[part2.Length + 1];
            _temp[0] = part1;

            for (int i = 1; i < _temp.Length; i++)
            {
                _temp[i] = part2[i - 1];
            }

            return _temp;
        }
        /// <summary>
        /// Puts the string in slot 0 and the int in slot 1, then copies part2 from slot 2 on, so
        /// the result is two longer than part2; for example "sys", 42, {x, y} gives {"sys", 42, x,
        /// y}. The argument named part3 lands in slot 0 and part1 in slot 1, so callers must go by
        /// slot positions rather than by argument names.
        /// </summary>
        public object[] ConcatenateToSingleArray(string part3, int part1, object[] part2)
        {
            object[] _temp = new object[part2.Length + 2];
            _temp[1] = part1;
            for (int i = 2; i < _temp.Length; i++)
            {
                _temp[i] = part2[i - 2];
            }
            // Slot 0 is filled after the copy, which is harmless because the loop starts at 2 and
            // never touches slots 0 or 1.
            _temp[0] = part3;
            return _temp;
        }
        /// <summary>
        /// Puts a string in front of part2; for example "sys", {a, b} gives {"sys", a, b}. This is
        /// the layout for procedures whose first parameter is the third-party system name.
        /// </summary>
        public object[] ConcatenateToSingleArray(string part1, object[] part2)
        {
            object[] _temp = new object[part2.Length + 1];
            _temp[0] = part1;
            for (int i = 1; i < _temp.Length; i++)
            {
                _temp[i] = part2[i - 1];
            }
            return _temp;
        }
        /// <summary>
        /// Appends part3 after a copy of part2; for example {a, b}, "sys" gives {a, b, "sys"}, and
        /// an empty part2 gives {"sys"}.
        /// </summary>
        public object[] ConcatenateToSingleArray(object[] part2, string part3)
        {
            object[] _temp = new object[part2.Length + 1];
            for (int i = 0; i < _temp.Length -1; i++)
            {
                _temp[i] = part2[i];
            }
            _temp[_temp.Length - 1] = part3;

            return _temp;
        }
        /// <summary>
        /// Copies all of part1 and then all of part2 into one array of their combined length, with
        /// k tracking the next free slot; for example {1, 2} and {3} give {1, 2, 3}.
        /// </summary>
        public object[] ConcatenateToSingleArray(object[] part1, object[] part2)
        {
            object[] _temp = new object[part1.Length + part2.Length];
            int k = 0;

            for (int i = 0; i < part1.Length; i++)
            {
                _temp[i] = part1[i];
                k++;
            }

            // After the first loop k equals part1.Length, so the second loop writes part2 directly
            // after it; the k bound stops writing at the end of the array.
            for (int i = 0; i < part2.Length && k < _temp.Length; i++)
            {
                _temp[k] = part2[i];
                k++;
            }

            return _temp;
        }
        #endregion

        #region Search Stored Procedures

        /// <summary>
        /// Looks up a member ID by the value stored in a named user field and returns the int the
        /// procedure yields. The field name is sized at 25 characters and the value at 255.
        /// </summary>
        public int CallMemberSearchByUserFields(ref DataAccess da, string userFieldName, string userFieldValue)
        {
            string[] columnNames =
                { "@UserFieldName",
                "@UserFieldValue"
                };

            SqlDbType[] columnTypes =
                { SqlDbType.NVarChar,SqlDbType.NVarChar
                };

            int[] columnLengths =
                { 25,255
                };

            object[] columnValues =
                { userFieldName,userFieldValue
                };

            return da.CallInt32StoredProc("MWS_RetrieveMemberIDByUserField",
                    columnNames,
                    columnTypes,
                    columnLengths,
                    columnValues,
                    true);
        }
        /// <summary>
        /// Returns the member ID the procedure finds for a card ID, sent as one NVarChar parameter
        /// of size 255. Here the DataAccess is the second argument, unlike in the user-field
        /// search.
        /// </summary>
        public int CallMemberSearchByCardID(string cardID, ref DataAccess da)
        {

            string[] columnNames =
                            {
                                "@CardID"
                            };

            SqlDbType[] columnTypes =
                            {
                                SqlDbType.NVarChar
                            };

            int[] columnLengths =
                            {
                                255
                            };

            object[] columnValues =
                            {
                                cardID
                            };

            return da.CallInt32StoredProc("MWS_RetrieveMemberIDByCardID",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                true);
        }
        public int CallMemberSearchByValidatedCardID(CallMemberSearchByValidatedCardIdRequest request, ref DataAccess dataAccess)
        {
            List<string> columnNamesList = new List<string>() { "@CardID" };
            List<SqlDbType> columnTypesList = new List<SqlDbType>() { SqlDbType.NVarChar };
            List<int> columnLengthsList = new List<int>() { 255 };
            List<object> columnValuesList = new List<object>() { request.CardId };
            DateTime dateValue;

            // Validators are handled in request order, and each one adds exactly one entry to all
            // four lists, which keeps the lists aligned.
            foreach (var validator in request.Validators)
            {
                // Any validator whose type text or value is null or empty stops the whole search
                // with ArgumentException before the database is called; an empty type text would
                // otherwise produce a parameter named only "@".
                if (string.IsNullOrEmpty(validator.ValidationType.ToString()) || string.IsNullOrEmpty(validator.ValidationValue))
                {
                    string exceptionString = "One or more Validator is not in the correct format";
                    throw new System.ArgumentException(exceptionString);
                }

                columnNamesList.Add("@" + validator.ValidationType.ToString());
                // The value's type is chosen by parsing. Text that DateTime.TryParse accepts, such
                // as "1985-03-14", is sent as DateTime with size 8, while anything else, such as
                // "AB12", stays NVarChar with size 255. Parsing uses the current culture, so
                // whether "03/04/1985" counts as a date, and which day it means, depends on the
                // thread's culture settings.
                if (DateTime.TryParse(validator.ValidationValue, out dateValue))
                {
                    columnTypesList.Add(SqlDbType.DateTime);
                    columnLengthsList.Add(8);
                    columnValuesList.Add(dateValue);
                }
                else
                {
                    columnTypesList.Add(SqlDbType.NVarChar);
                    columnLengthsList.Add(255);
                    columnValuesList.Add(validator.ValidationValue);
                }
            }

            // The site filter is added only when SiteIds is non-null and non-empty, so a missing
            // or empty list sends no @siteIds parameter at all.
            if (request.SiteIds != null && request.SiteIds.Count > 0)
            {
                columnNamesList.Add("@siteIds");
                columnTypesList.Add(SqlDbType.NVarChar);
                columnLengthsList.Add(255);
                // Each site ID is wrapped in pipes and the pieces are joined with commas; for
                // example {"A", "B"} becomes "|A|,|B|" and a single "A" becomes "|A|".
                string siteList = string.Format("|{0}|", string.Join("|,|", request.SiteIds.ToArray()));
                columnValuesList.Add(siteList);
            }

            // The lists are converted in the order they were built, so index i of each array still
            // describes the same parameter.
            string[] columnNames = columnNamesList.ToArray<string>();
            SqlDbType[] columnTypes = columnTypesList.ToArray<SqlDbType>();
            int[] columnLengths = columnLengthsList.ToArray<Int32>();
            object[] columnValues = columnValuesList.ToArray<object>();
            return dataAccess.CallInt32StoredProc("MWS_RetrieveMemberIDByValidatedCardID", columnNames, columnTypes, columnLengths, columnValues, true);
        }
        #endregion

        #region Member User Fields

        /// <summary>
        /// Inserts each user field in the list with its own procedure call, reusing the same names,
        /// types and sizes and rebuilding only the five values; an empty list makes no calls. Every
        /// row gets the same memberID and systemName, with TypeInd, ID and Val taken from the list
        /// item.
        /// </summary>
        public void CallCreateMemberUserFields(int memberID, List<CoreBusinessObjects.MemberUserField> MUF, ref DataAccess da, string systemName)
        {
            string[] columnNames =
                { "@MemberID", "@TypeInd","@UserFieldID","@Val","@ThirdPartySystemName"
                };

            SqlDbType[] columnTypes =
                { SqlDbType.Int, SqlDbType.TinyInt,SqlDbType.SmallInt,
                    SqlDbType.NVarChar,SqlDbType.NVarChar
                };

            int[] columnLengths =
                { 4,1,2,255,50
                };

            object[] columnValues = null;
            for (int i = 0; i < MUF.Count; i++)
            {
                // A new array is made for each row, so the array passed on the previous iteration
                // is not overwritten by the next row's values.
                columnValues = new object[5];
                columnValues[0] = memberID; columnValues[1] = MUF[i].TypeInd;
                columnValues[2] = MUF[i].ID; columnValues[3] = MUF[i].Val;
                columnValues[4] = systemName;

                da.CallStoredProc("MWS_CreateMemberUserField",
                    columnNames,
                    columnTypes,
                    columnLengths,
                    columnValues,
                    true);
            }// end for

            return;
        }

        /// <summary>
        /// Follows the same row-by-row pattern as the create method, but each call goes to the
        /// update procedure.
        /// </summary>
        public void CallUpdateMemberUserFields(int memberID, List<CoreBusinessObjects.MemberUserField> UpdatedMUF, ref DataAccess da, string systemName)
        {
            string[] columnNames =
                { "@MemberID", "@TypeInd","@UserFieldID","@Val","@ThirdPartySystemName"
                };

            SqlDbType[] columnTypes =
                { SqlDbType.Int, SqlDbType.TinyInt,SqlDbType.SmallInt,
                    SqlDbType.NVarChar, SqlDbType.NVarChar
                };

            int[] columnLengths =
                { 4,1,2,255,50
                };

            object[] columnValues = null;
            for (int i = 0; i < UpdatedMUF.Count; i++)
            {
                columnValues = new object[5];
                columnValues[0] = memberID; columnValues[1] = UpdatedMUF[i].TypeInd;
                columnValues[2] = UpdatedMUF[i].ID; columnValues[3] = UpdatedMUF[i].Val;
                columnValues[4] = systemName;

                // The last argument is false only when Val is exactly the empty string and true
                // otherwise, including when Val is null, so rows with an empty value get the other
                // flag setting.
                da.CallStoredProc("MWS_UpdateMemberUserField",
                    columnNames,
                    columnTypes,
                    columnLengths,
                    columnValues,
                    UpdatedMUF[i].Val == string.Empty ? false : true);

            }// end for

            return;
        }

        /// <summary>
        /// Reads the member's user fields as rows and turns each row into a MemberUserField. For
        /// fields with TypeInd 1, it makes a second procedure call to load that field's option
        /// list. One option lookup runs per such field, so a member with many of them causes that
        /// many extra round trips on the same DataAccess. No rows yields an empty list.
        /// </summary>
        public List<CoreBusinessObjects.MemberUserField> CallRetrieveMemberUserFields(int memberID, ref DataAccess da)
        {
            List<CoreBusinessObjects.MemberUserField> memberUserFields = new List<CoreBusinessObjects.MemberUserField>();
            string[] columnNames =
                { "@MemberID" };

            SqlDbType[] columnTypes =
                { SqlDbType.Int };

            int[] columnLengths =
                { 4 };

            object[] columnValues =
                { memberID };

            List<object[]> _objectArray = da.CallListOfObjectArraysStoredProc("MWS_RetrieveMemberUserFields",
                                            columnNames,
                                            columnTypes,
                                            columnLengths,
                                            columnValues,
                                            false,
                                            false);

            for (int i = 0; i < _objectArray.Count; i++)
            {
                CoreBusinessObjects.MemberUserField muf = new CoreBusinessObjects.MemberUserField(_objectArray[i],
                                                                                                    false);
                // Only TypeInd 1 fields get options. The parameter arrays declared above are
                // reassigned here, which is harmless because the member-level call has already
                // used them.
                if (muf.TypeInd == 1)
                {
                    columnNames = new string[] { "@UserFieldID" };
                    columnTypes = new SqlDbType[] { SqlDbType.SmallInt };
                    columnLengths = new int[] { 2 };
                    columnValues = new object[] { muf.ID };

                    string[] options = da.CallStringArrayStoredProc("MWS_RetrieveUserFieldOptions",
                                       columnNames,
                                       columnTypes,
                                       columnLengths,
                                       columnValues,
                                       false);
                    // A null result skips the field. Options is created only when the first option
                    // arrives, so a field that gets no options keeps whatever Options value the
                    // constructor gave it.
                    if (options != null)
                    {
                        for (int j = 0; j < options.Length; j++)
                        {
                            if (muf.Options == null)
                            {
                                muf.Options = new List<string>();
                            }
                            muf.Options.Add(options[j]);
                        }
                    }
                }
                memberUserFields.Add(muf);
            }

            return memberUserFields;
        }

        #endregion

        #region AdditionalCard

        /// <summary>
        /// Maps each row from the additional-cards procedure by column position: 0 is the card type
        /// ID, 1 its description, 2 the multiples flag and 3 the card ID. Every card comes back
        /// with Delete set to false, and no rows yields an empty list.
        /// </summary>
        public List<AdditionalCard> CallRetrieveMemberAdditionalCards(int memberID, ref DataAccess da)
        {
            List<CoreBusinessObjects.AdditionalCard> addnlCardList = new List<CoreBusinessObjects.AdditionalCard>();
            string[] columnNames =
                { "@MemberID" };

            SqlDbType[] columnTypes =
                { SqlDbType.Int };

            int[] columnLengths =
                { 4 };

            object[] columnValues =
                { memberID };

            List<object[]> _objectArray = da.CallListOfObjectArraysStoredProc("MWS_RetrieveMemberAdditionalCards",
                                            columnNames, 
                                            columnTypes,
                                            columnLengths,
                                            columnValues,
                                            false, 
                                            false);

            for (int i = 0; i < _objectArray.Count; i++)
            {
                // SupportsMultiples is true only when column 2 converts to exactly 1; for example,
                // both 0 and 2 give false.
                CoreBusinessObjects.AdditionalCard addnlCard = new CoreBusinessObjects.AdditionalCard()
                {
                    CardTypeID = Convert.ToString(_objectArray[i][0]),
                    CardTypeDescription = Convert.ToString(_objectArray[i][1]),
                    SupportsMultiples = Convert.ToInt16(_objectArray[i][2]) == 1 ? true : false,
                    CardId = Convert.ToString(_objectArray[i][3]),
                    Delete = false
                };

                addnlCardList.Add(addnlCard);
            }
            
            return addnlCardList;
        }

        /// <summary>
        /// Removes one additional card identified by member ID and card ID, and returns nothing to
        /// the caller.
        /// </summary>
        public void CallDeleteMemberAdditionalCard(int memberID, string cardId, ref DataAccess da)
        {
            string[] columnNames =
                { "@MemberID", "@CardID"
                };

            SqlDbType[] columnTypes =
                { SqlDbType.Int, SqlDbType.NVarChar
                };

            int[] columnLengths =
                { 4,255
                };

            object[] columnValues =
                { memberID, cardId
                };

            da.CallStoredProc("MWS_DeleteAdditionalCard",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                false);

            return;
        }

        /// <summary>
        /// Adds an additional card of the given type for the member at the given site and returns
        /// the int the procedure yields. The card type and site ID are sized at 15 and the card ID
        /// at 255.
        /// </summary>
        public int CallAddMemberAdditionalCard(int memberID, string cardId, string cardTypeId, string siteId, ref DataAccess da)
        {
            string[] columnNames =
                { "@MemberID", "@CardTypeID","@CardID","@SiteID"
                };

            SqlDbType[] columnTypes =
                { SqlDbType.Int, SqlDbType.NVarChar,SqlDbType.NVarChar,
                    SqlDbType.NVarChar
                };

            int[] columnLengths =
                { 4,15,255,15
                };

            object[] columnValues =
                { memberID,cardTypeId,cardId,siteId
                };

            return da.CallInt32StoredProc("MWS_AddAdditionalCard",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                false);
        }

        #endregion

        #region Member Info

        public void CallCreateMembersPreferences(int memberID, MembersPreferences updatedMP, ref DataAccess da)
        {
            string[] columnNames =
                { "@MemberID", "@EmailsForMktgInd","@FaxForMktgInd","@MailsForMktgInd",
                    "@SMSForMktgInd","@TelephonesForMktgInd","@ThirdPartyMktgInd"
                };

            SqlDbType[] columnTypes =
                { SqlDbType.Int, SqlDbType.TinyInt, SqlDbType.TinyInt, SqlDbType.TinyInt,
                    SqlDbType.TinyInt,SqlDbType.TinyInt,SqlDbType.TinyInt
                };

            int[] columnLengths =
                { 4,1,1,1,1,1,1
                };

            object[] columnValues =
                ConcatenateToSingleArray(memberID, updatedMP.ToArray());

            da.CallStoredProc("MWS_CreateMembersPreferences",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                true);

            return;
        }

        /// <summary>
        /// Has the procedure apply member defaults, passing the two byte flags as TinyInt. The
        /// skipped user-field IDs are joined with commas, so {"3", "12"} becomes "3,12" and an
        /// empty list becomes an empty string. A null list makes ToArray throw
        /// ArgumentNullException before any call is made.
        /// </summary>
        public void CallUpdateMemberDefaults(int memberID, byte updateOtherDetail, byte insertUserFieldsDefault,
            IList<String> userFieldIdToSkip, string currentUser, ref DataAccess da, string systemName)
        {
            string[] columnNames =
                { "@MemberID", "@UpdateOtherDetailDefault","@InsertUserFieldsDefault","@UserFieldIdsToSkip",
                    "@CurrentUser", "@ThirdPartySystemName"
                };

            SqlDbType[] columnTypes =
                { SqlDbType.Int, SqlDbType.TinyInt, SqlDbType.TinyInt, SqlDbType.NVarChar,
                  SqlDbType.NVarChar, SqlDbType.NVarChar
                };

            // The joined ID string is sized at 2000 characters and the current user at 15, so the
            // list of skipped IDs is the longest parameter here.
            int[] columnLengths =
                { 4, 1, 1, 2000, 
                  15, 50
                };

            object[] columnValues =
                {
                    memberID,updateOtherDetail,insertUserFieldsDefault, String.Join(",", userFieldIdToSkip.ToArray()),
                currentUser, systemName
                }
                ;

            da.CallStoredProc("GCUSP_UpdateMemberDefaults",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                true);

            return;
        }

        /// <summary>
        /// Returns the special-date user fields as MemberUserField objects built straight from the
        /// rows, without the option lookup that the general user-field retrieval does; no rows
        /// yields an empty list.
        /// </summary>
        public IList<MemberUserField> CallGetMemberSpecialDateUserFields(int memberID, ref DataAccess da)
        {
            string[] columnNames =
                { "@MemberID" };

            SqlDbType[] columnTypes =
                { SqlDbType.Int };

            int[] columnLengths =
                { 4 };

            object[] columnValues =
                { memberID };

            var retval = new List<MemberUserField>();

            List<object[]> spDateList = da.CallListOfObjectArraysStoredProc("GCUSP_GetMemberSpecialDateUserFields",
                                            columnNames,
                                            columnTypes,
                                            columnLengths,
                                            columnValues,
                                            false,
                                            false);

            for (int i = 0; i < spDateList.Count; i++)
            {
                CoreBusinessObjects.MemberUserField spDate = new CoreBusinessObjects.MemberUserField(spDateList[i], 
                                                                                                    false);
                retval.Add(spDate);
            }

            return retval;
        }

        /// <summary>
        /// Creates the base member record and returns the int the procedure yields. Values come
        /// from the Member and from its CorporateDetails and ConnectAndKiosk parts, so both must be
        /// set, or building the array throws NullReferenceException.
        /// </summary>
        public int CallCreateMemberBase(Member newMember, ref DataAccess da)
        {
            string[] columnNames =
                {
                    "@FirstNames", "@LastName", "@BirthDate", "@IgnoreCorporateSubsInd",
                    "@KioskLoginAttempts", "@SiteID", "@StatusID", "@WebLoginAttempts", "@ThirdPartySystemName"
                };

            SqlDbType[] columnTypes =
                {
                    SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.DateTime, SqlDbType.TinyInt,
                    SqlDbType.Int, SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.Int, SqlDbType.NVarChar
                };

            int[] columnLengths =
                {
                    25,25,8,1,
                    4,15,15,4, 50
                };

            // The value order must follow the name order above, for example BirthDate in slot 2 to
            // match the DateTime type and size 8.
            object[] columnValues = new object[]
                     {
                       newMember.FirstNames,
                       newMember.LastName,
                       newMember.BirthDate,
                       newMember.CorporateDetails.IgnoreCorporateSubsInd,
                       newMember.ConnectAndKiosk.KioskLoginAttempts,
                       newMember.SiteID,
                       newMember.StatusID,
                       newMember.ConnectAndKiosk.WebLoginAttempts,
                       newMember.SystemName
                     };


            return da.CallInt32StoredProc("MWS_CreateMemberBase",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                true);
        }

        /// <summary>
        /// Works like the base creation but adds LoginID, sized at 25, just before the system name,
        /// giving ten parameters instead of nine.
        /// </summary>
        public int CallCreateMemberBaseWithLoginId(Member newMember, ref DataAccess da)
        {
            string[] columnNames =
                {
                    "@FirstNames", "@LastName", "@BirthDate", "@IgnoreCorporateSubsInd",
                    "@KioskLoginAttempts", "@SiteID", "@StatusID", "@WebLoginAttempts", "@LoginId", "@ThirdPartySystemName"
                };

            SqlDbType[] columnTypes =
                {
                    SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.DateTime, SqlDbType.TinyInt,
                    SqlDbType.Int, SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.Int,
                    SqlDbType.NVarChar, SqlDbType.NVarChar, 
                };

            int[] columnLengths =
                {
                    25,25,8,1,
                    4,15,15,4, 25, 50
                };

            object[] columnValues = new object[]
                     {
                       newMember.FirstNames,
                       newMember.LastName,
                       newMember.BirthDate,
                       newMember.CorporateDetails.IgnoreCorporateSubsInd,
                       newMember.ConnectAndKiosk.KioskLoginAttempts,
                       newMember.SiteID,
                       newMember.StatusID,
                       newMember.ConnectAndKiosk.WebLoginAttempts,
                       newMember.LoginID,
                       newMember.SystemName
                     };

            return da.CallInt32StoredProc("MWS_CreateMemberBaseWithLoginId",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                true);
        }

        public int CallValidateMemberLinks(Member newMember, ref DataAccess da)
        {
            string[] columnNames =
            {
                "@MEMBERID"
            };
            SqlDbType[] columnTypes =
            {
                SqlDbType.Int
            };
            int[] columnLengths =
            {
                4
            };
            object[] columnValues =
            {
                newMember.OtherDetails.LinkedTo
            };
            return da.CallInt32StoredProc("MWS_ValidateMemberLinks",
                    columnNames,
                    columnTypes,
                    columnLengths,
                    columnValues,
                    true);
        }

        public void CallUpdateMemberOtherDetails(int memberID, OtherDetails updatedOD, ref DataAccess da, string systemName)
        {
            string[] columnNames =
                { "@ThirdPartySystemName", "@MemberID","@CardRequiredInd","@IgnorePrimarySubsInd",
                    "@LinkedTo","@PictureTakenInd","@PreferredLockerID","@PrimaryAddressInd",
                        "@PrimaryMemberInd","@SmartCardUpdateInd", "@DefaultLinkedIDToBookFor","@BlockLinkedBookingsInd"
                };

            SqlDbType[] columnTypes =
                { SqlDbType.NVarChar, SqlDbType.Int,SqlDbType.TinyInt,SqlDbType.TinyInt,
                    SqlDbType.Int,SqlDbType.TinyInt,SqlDbType.NVarChar,SqlDbType.TinyInt,
                    SqlDbType.TinyInt,SqlDbType.TinyInt, SqlDbType.Int,SqlDbType.TinyInt
                };

            int[] columnLengths =
                { 50, 4,1,1,
                    4,1,15,1,
                    1,1, 15,1
                };

            object[] columnValues =
                ConcatenateToSingleArray(systemName, memberID, updatedOD.ToArray());

            da.CallStoredProc("MWS_UpdateMemberOtherDetails",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                true);

            return;
        }

        /// <summary>
        /// memberID goes first and systemName last, around the six values from updatedH.ToArray();
        /// those must be the five dates and the user ID in the listed order.
        /// </summary>
        public void CallUpdateMemberHistoryDetails(int memberID, CoreBusinessObjects.History updatedH, ref DataAccess da, string systemName)
        {
            string[] columnNames =
                { "@MemberID","@AddedDate", "@DateTimeChanged","@FirstBookingDateTime",
                    "@JoinDate","@StatusDate","@UserID", "@ThirdPartySystemName"
                };

            SqlDbType[] columnTypes =
                { SqlDbType.Int, SqlDbType.DateTime, SqlDbType.DateTime, SqlDbType.DateTime,
                    SqlDbType.DateTime,SqlDbType.DateTime,SqlDbType.NVarChar, SqlDbType.NVarChar
                };

            int[] columnLengths =
                { 4,8,8,8,
                    8,8,15, 50
                };

            object[] columnValues =
                ConcatenateToSingleArray(memberID, updatedH.ToArray(), systemName);

            da.CallStoredProc("MWS_UpdateMemberHistoryDetails",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                true);

            return;
        }

        public void CallUpdateMemberConnectAndKioskDetails(int memberID, CoreBusinessObjects.ConnectAndKiosk updatedCK, ref DataAccess da, string systemName)
        {
            string[] columnNames =
                { "@MemberID","@KioskLoginAttempts", "@LoginID","@Password","@PIN"
                    , "@WebLoginAttempts", "@SecurePassword", "@SecurePasswordSalt", "@ThirdPartySystemName"
                };

            SqlDbType[] columnTypes =
                { SqlDbType.Int, SqlDbType.Int, SqlDbType.NVarChar,
                  SqlDbType.NVarChar   , SqlDbType.SmallInt   ,
                    SqlDbType.Int, SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.NVarChar
                };

            int[] columnLengths =
                { 4,4,  50,
                  25,2,
                4, 255, 255, 50
                };

            object[] columnValues =
                ConcatenateToSingleArray(memberID, updatedCK.ToArray(), systemName);

            da.CallStoredProc("MWS_UpdateMemberConnectAndKioskDetails",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                true);

            return;
        }

        /// <summary>
        /// Member ID, then the five values from updatedCD.ToArray(), then the system name, seven
        /// parameters in all.
        /// </summary>
        public void CallUpdateMemberCorporateDetails(int memberID, CorporateDetails updatedCD, ref DataAccess da, string systemName)
        {
            string[] columnNames =
                { "@MemberID","@CorporateContactInd", "@CorporateID","@CorporatePrimaryContactInd","@IgnoreCorporateSubsInd"
                    ,"@InheritCCWorkAddress", "@ThirdPartySystemName"
                };

            SqlDbType[] columnTypes =
                { SqlDbType.Int, SqlDbType.TinyInt, SqlDbType.Int,
                  SqlDbType.TinyInt   , SqlDbType.TinyInt  ,
                    SqlDbType.NVarChar, SqlDbType.NVarChar
                };

            int[] columnLengths =
                { 4, 1, 4,
                  1   , 1    ,
                    1, 50
                };

            object[] columnValues =
                ConcatenateToSingleArray(memberID, updatedCD.ToArray(), systemName);

            da.CallStoredProc("MWS_UpdateMemberCorporateDetails",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                true);

            return;
        }

        /// <summary>
        /// Member ID, then the sixteen work-contact values from updatedWCD.ToArray() in the listed
        /// order, then the system name, eighteen in all. Apart from the Int member ID, each one is
        /// NVarChar, sized as in the lengths array.
        /// </summary>
        public void CallUpdateMemberWorkContactDetails(int memberID, WorkContactDetails updatedWCD, ref DataAccess da, string systemName)
        {
            string[] columnNames =
                {
                    "@MemberID","@InheritWorkAddress", "@WorkCompany","@WorkCountry","@WorkDepartment",
                    "@WorkEmail","@WorkFax","@WorkJobTitle","@WorkLocality","@WorkPostCode",
                    "@WorkProperty", "@WorkRegion","@WorkStreet","@WorkTelephone","@WorkTelephoneExtension",
                    "@WorkTelephoneTAPI","@WorkTown", "@ThirdPartySystemName"
                };

            SqlDbType[] columnTypes =
                {
                    SqlDbType.Int, SqlDbType.NVarChar, SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.NVarChar,
                    SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.NVarChar,
                    SqlDbType.NVarChar, SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.NVarChar,SqlDbType.NVarChar,
                    SqlDbType.NVarChar,SqlDbType.NVarChar, SqlDbType.NVarChar
                };

            int[] columnLengths =
                {
                    4,1, 50,50,50,
                    255,50,50,75,25,
                    75, 75,75,50,25,
                    50,75, 50
                };

            object[] columnValues =
                ConcatenateToSingleArray(memberID, updatedWCD.ToArray(), systemName);

            da.CallStoredProc("MWS_UpdateMemberWorkDetails",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                true);

            return;
        }

        public void CallUpdateMemberHomeContactDetails(int memberID, HomeContactDetails updatedHomeContactDetails,
                                                        ref DataAccess da, string systemName)
        {
            string[] columnNames =
                {
                    "@MemberID", "@HomeCountry", "@HomeEmail", "@HomeFax", "@HomeLocality",
                    "@HomePostCode", "@HomeProperty", "@HomeRegion", "@HomeStreet", "@HomeTelephone",
                    "@HomeTelephoneTAPI", "@HomeTown", "@InheritHomeAddress",
                    "@MobileTelephone", "@MobileTelephoneTAPI", "@ThirdPartySystemName"
                };

            SqlDbType[] columnTypes =
                {
                    SqlDbType.Int, SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.NVarChar,
                    SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.NVarChar,
                    SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.NVarChar,
                    SqlDbType.NVarChar, SqlDbType.NVarChar, SqlDbType.NVarChar
                };

            int[] columnLengths =
                {
                    4, 25, 255, 50, 75, 
                    25, 75, 75, 75, 50,
                    50, 75, 1, 
                    50, 50, 50
                };

            object[] columnValues =
                ConcatenateToSingleArray(memberID, updatedHomeContactDetails.ToArray(), systemName);


            da.CallStoredProc(
                "MWS_UpdateMemberHomeDetails",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                true);

            return;
        }

        public void CallUpdateMemberMainDetails(Member updatedMember, ref DataAccess da)
        {
            string[] columnNames =
                {"@ThirdPartySystemName", "@BirthDate", "@CardID",
                 "@FirstNames","@MemberID","@LastName",
                    "@LoyaltyPoints","@PriceLevelID","@Salutation",
                    "@SiteID","@StatusID","@TitleID", "@PreferredSiteID"
                };

            SqlDbType[] columnTypes =
                {
                     SqlDbType.NVarChar, SqlDbType.DateTime, SqlDbType.NVarChar,
                  SqlDbType.NVarChar, SqlDbType.Int,SqlDbType.NVarChar,
                    SqlDbType.Int, SqlDbType.NVarChar,SqlDbType.NVarChar,
                    SqlDbType.NVarChar, SqlDbType.NVarChar,SqlDbType.NVarChar,
                    SqlDbType.NVarChar
                };

            int[] columnLengths =
                 {
                    50,8,25,
                 25,4,25,
                    4,15,25,
                    15,15,15,
                    15
                };

            object[] columnValues =
                ConcatenateToSingleArray(updatedMember.SystemName, updatedMember.ToArray());

            da.CallStoredProc("MWS_UpdateMemberMainDetails",
                columnNames,
                columnTypes,
                columnLengths,
                columnValues,
                true);

            return;
        }

        /// <summary>
        /// Reads the member's card ID and returns the first string in the result. An empty result
        /// array throws IndexOutOfRangeException and a null result throws NullReferenceException,
        /// so this method never returns null for a missing array element.
        /// </summary>
        public string CallRerieveMemberCardID(int memberID, ref DataAccess da)
        {
            string[] columnNames =
                {
                    "@MemberID"
                };

            SqlDbType[] columnTypes =
                {
                    SqlDbType.Int
                };

            int[] columnLengths =
                {
                    4
                };

            object[] columnValues =
                {
                    memberID
                };

            string[] cardID = da.CallStringArrayStoredProc("MWS_RetrieveMemberCardID",
                                                    columnNames,
                                                    columnTypes,
                                                    columnLengths,
                                                    columnValues,
                                                    true);
            return cardID[0];
        }

        public void CallHotlistCard(int memberID, ref DataAccess da, string oldCardID)
        {
            string[] columnNames = new string[]
                {
                    "@CardID", "@MemberID", "@RaisedDate"
                };

            SqlDbType[] columnTypes =
                {
                    SqlDbType.NVarChar, SqlDbType.Int, SqlDbType.DateTime
                };

            int[] columnLengths =
                {
                    255, 4, 8
                };

            object[] columnValues =
                {
                    oldCardID, memberID, DateTime.Now
                };

            da.CallStoredProc("MWS_HotlistCard", columnNames,
                                columnTypes, columnLengths, columnValues, true);

            return;
        }

        /// <summary>
        /// Reverses the hotlist entry for the card; only the card ID is sent, so no member ID is
        /// needed.
        /// </summary>
        public void CallUnHotlistCard(ref DataAccess da, string oldCardID)
        {
            string[] columnNames = new string[]
                {
                    "@CardID"
                };

            SqlDbType[] columnTypes =
                {
                    SqlDbType.NVarChar
                };

            int[] columnLengths =
                {
                    255
                };

            object[] columnValues =
                {
                    oldCardID
                };

            da.CallStoredProc("MWS_UnHotlistCard", columnNames,
                                columnTypes, columnLengths, columnValues, true);

            return;
        }

        #endregion

        #region Member Picture
        /// <summary>
        /// Stores a picture for an existing member. Member IDs 0 and -999 are rejected up front,
        /// each with its own message. The member is then loaded through a separate Members object
        /// rather than the passed DataAccess, and a loaded MemberId of 0 is treated as not found.
        /// Only after these checks does the image go to the procedure.
        /// </summary>
        public void CallSavePicture(ref DataAccess da, int memberID, byte[] image)
        {
            if (memberID == 0)
                throw new ArgumentException("Non-Members are not supported for the operation", "memberID");

            if (memberID == -999)
                throw new ArgumentException("Archived Members are not supported for the operation", "memberID");

            MeldaRen.Core.Data.Members _members = new MeldaRen.Core.Data.Members();
            MemberDetails details =_members.Retrieve(memberID);
            if (details.MemberId == 0)
                throw new ArgumentException("Member with specified ID does not exist");


            string[] columnNames = new string[]
                {
                    "@MemberID", "@Image"
            };

            SqlDbType[] columnTypes =
                {
                    SqlDbType.Int,SqlDbType.Image
                };

            // The image parameter's size is its byte count, so a 20480-byte picture is sent with
            // size 20480. A null image throws NullReferenceException here, after the member lookup
            // has already run.
            int[] columnLengths =
                {
                    4, image.Length
                };

            object[] columnValues =
                {
                    memberID, image
                };

            da.CallStoredProc("MWS_CreateMemberPicture", columnNames,
                                columnTypes, columnLengths, columnValues, true);

            return;
        }



        /// <summary>
        /// Returns the picture as the first element of the single object array the procedure
        /// yields, or null when that array is null or empty. The first element is cast straight to
        /// byte[], so it must hold bytes whenever a row comes back.
        /// </summary>
        public byte[] GetMemberPicture(ref DataAccess da, int memberId)
        {
            byte[] image=null;
             string[] columnNames = new string[]
                {
                    "@MemberID"
                };

            SqlDbType[] columnTypes =
                {
                    SqlDbType.Int
                };

            int[] columnLengths =
                {
                    4
                };

            object[] columnValues =
                {
                    memberId
                };

            object[] _objectArray = da.CallObjectArrayStoredProc("MWS_GetMemberPicture", columnNames,
                                columnTypes, columnLengths, columnValues, true,false);

            // Both checks are needed: a null result would throw on Length, and an empty array has
            // no element 0.
            if (_objectArray != null && _objectArray.Length > 0)
            {
                image = (byte[])_objectArray[0];
            }

            return image;
        }
        #endregion

        #region Third Party user details
        /// <summary>
        /// Single method for all kinds of actions on the third party member record data
        /// </summary>
        public bool CallUpdateThirdPartyMemberDetails(ref DataAccess da, int memberId, 
            string thirdPartySystemName, string thirdPartyUserId, DatabaseAction dbAction)
        {
            string[] columnNames = new string[]
                {
                    "@ThirdPartySystemDescription", "@MemberID","@ThirdPartyUserId", "@Action"
                };

            SqlDbType[] columnTypes =
                {
                    SqlDbType.NVarChar, SqlDbType.Int, SqlDbType.NVarChar, SqlDbType.NVarChar
                };

            int[] columnLengths =
                {
                    50, 4, 1024, 6
                };

            // dbAction.ToString() sends the enum member's name as the action text, sized at 6
            // characters.
            object[] columnValues =
                {
                    thirdPartySystemName, memberId, thirdPartyUserId, dbAction.ToString()
                };

            object[] _objectArray = da.CallObjectArrayStoredProc("MWS_UpdateThirdPartyMemberDetails", columnNames,
                                columnTypes, columnLengths, columnValues, true, false);

            // Success means only that DataAccess returned a non-null array. Its contents are not
            // checked, so an empty array also counts as true.
            return (_objectArray != null);
        }
        #endregion
    }
}
