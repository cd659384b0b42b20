/*
 * Reads member titles from GCUSP_GetTitles on the database chosen by DatabasePrefix.Members. It
 * returns one MemberTitles per row, carrying the ID, the title text, an optional second-language
 * title and a gender code.
 */
using System.Collections.Generic;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Data
{
    class Titles:BaseDataObject
    {
        public Titles() : base(DatabasePrefix.Members)
        {
           
        }

        /// <summary>
        /// Gets the member titles.
        /// </summary>
        /// <returns></returns>
        public List<MemberTitles> GetMemberTitles()
        {
            ResetParameters();
              var sqlReader = ExecuteStoredProc("GCUSP_GetTitles");
              List<MemberTitles> memberTitles = new List<MemberTitles>();
              while(sqlReader.Read())
              {
                  MemberTitles memberTitle = new MemberTitles();
                  memberTitle.ID = sqlReader["ID"].ToString();
                  // SecondLanguageTitle is optional: the && checks that the column exists before
                  // indexing it. A missing column and a null value both give string.Empty.
                  memberTitle.Description = new Descriptions
                                                {
                                                    Description= sqlReader["Title"].ToString(),
                                                    SecondLanguageDescription = sqlReader.FieldExists("SecondLanguageTitle") && sqlReader["SecondLanguageTitle"].IsNotNull()
                                                                                    ? sqlReader["SecondLanguageTitle"].ToString()
                                                                                    : string.Empty
                                                };
                  // Gender uses Convert.ToInt16, so a DBNull there throws. ID and Title use
                  // ToString, which gives "" for DBNull.
                  memberTitle.Gender = System.Convert.ToInt16(sqlReader["Gender"]);
                  memberTitles.Add(memberTitle);
              }
              sqlReader.Close();

            return memberTitles;
        }
    }
}
