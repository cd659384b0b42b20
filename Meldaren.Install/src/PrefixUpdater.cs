/*
 * Rewrites references from one database-name prefix to another inside the stored text of non-view
 * database objects. Suffix lists are kept as |-separated strings: the suffixes to visit come from
 * the constructor or, when that is empty, from existing databases named with the new prefix, while
 * the possible suffixes merge configured and existing ones. For each suffix whose database exists,
 * UpdatePrefix reads objects mentioning the old prefix, joins their text chunks, replaces
 * oldPrefix_suffix with newPrefix_suffix, turns CREATE into ALTER and runs the result unless in
 * test mode. FindAllDatabaseNames instead scans definitions for names of the form x_suffix
 * followed by a dot.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;

namespace Meldaren.Install
{
    public class PrefixUpdater
    {

        private string _server;
        private string _oldPrefix;
        private string _newPrefix;
        private string _userId;
        private string _password;
        private string _suffix;
        /// <summary>
        /// Suffixes to visit when no single suffix was given.
        /// </summary>
        private string _allSuffixes;
        /// <summary>
        /// Used as the alternation list in the regexes and to build the LIKE filters in
        /// FindAllDatabaseNames.
        /// </summary>
        private string _allPossibleSuffixes;
        /// <summary>
        /// Passed to every SqlManager built here; stays false with the eight-argument constructor.
        /// </summary>
        private bool _systemConnNotRequired;

        /// <summary>
        /// Built lazily on first use and then reused, so prefixes and suffix lists must be final
        /// before the first call.
        /// </summary>
        private Regex _alterCreateRegex;
        private Regex _prefixRegex;
        private Regex _suffixRegex;

        /// <summary>
        /// Joins suffixes in list strings and also acts as regex alternation once a list is placed
        /// inside ( ) in the patterns below.
        /// </summary>
        private const char SEPARATOR = '|';

        public PrefixUpdater(string server, string oldPrefix, string newPrefix, string suffix, string userId, string password, string allSuffixes, string allPossibleSuffixes)
        {
            _server = server;
            _oldPrefix = oldPrefix;
            _newPrefix = newPrefix;
            _userId = userId;
            _password = password;
            _suffix = suffix;

            // Both lookups read _server, the credentials and _newPrefix, so those assignments must
            // come first; computing the possible suffixes always queries the server.
            _allSuffixes = GetAllSuffixes(allSuffixes);
            _allPossibleSuffixes = GetAllPossibleSuffixes(allPossibleSuffixes);
        }


        public PrefixUpdater(string server, string oldPrefix, string newPrefix, string suffix, string userId, string password, string allSuffixes, string allPossibleSuffixes, bool systemConnNotRequired)
        {
            _server = server;
            _oldPrefix = oldPrefix;
            _newPrefix = newPrefix;
            _userId = userId;
            _password = password;
            _suffix = suffix;

            // Set before the suffix lookups because they build SqlManagers from it.
            _systemConnNotRequired = systemConnNotRequired;
            _allSuffixes = GetAllSuffixes(allSuffixes);
            _allPossibleSuffixes = GetAllPossibleSuffixes(allPossibleSuffixes);
        }

        /// <summary>
        /// With no configured list only the database suffixes are used; otherwise configured ones
        /// come first and database-only ones are appended.
        /// </summary>
        private string GetAllPossibleSuffixes(string allPossibleSuffixes)
        {
            if (String.IsNullOrEmpty(allPossibleSuffixes))
            {
                // try to get them from the db, in case this is an upgrade
                return GetAllSuffixesFromDatabase();
            }
            else
            {
                // otherwise, merge the ones from the config and the ones from the db
                // since we'll need to account for all possible suffixes when potentially replacing any references
                return Merge(allPossibleSuffixes, GetAllSuffixesFromDatabase());
            }
        }

        /// <summary>
        /// Keeps listOne's order, duplicates included, and appends listTwo items not yet present:
        /// "a|b" and "b|c" give "a|b|c". An empty listTwo splits into one empty item, so "a|b" and
        /// "" give "a|b|".
        /// </summary>
        private string Merge(string listOne, string listTwo)
        {
            List<string> results = new List<string>(listOne.Split(SEPARATOR));
            string[] listTwoItems = listTwo.Split(SEPARATOR);
            foreach (string item in listTwoItems)
            {
                if (!results.Contains(item))
                {
                    results.Add(item);
                }
            }
            return string.Join(SEPARATOR.ToString(), results.ToArray());
        }

        private string GetAllSuffixes(string allSuffixes)
        {
            // if allSuffixes is empty, get them from the db
            if (String.IsNullOrEmpty(allSuffixes))
            {
                return GetAllSuffixesFromDatabase();
            }
            else
            {
                return allSuffixes;
            }
        }

        private string GetAllSuffixesFromDatabase()
        {
            List<string> suffixList = new List<string>();
            using (SqlManager sqlMgr = new SqlManager(_server, "master", null, _userId, _password, _systemConnNotRequired)) 
            {
				sqlMgr.Open();
                
                SqlDataReader reader = sqlMgr.ExecuteReader(string.Format(@"
DECLARE @Prefix NVARCHAR(10)

SELECT @Prefix = '{0}'

select 
case when charindex('_',name) > 0 then
	substring(name, charindex('_',name) + 1, len(name) - charindex('_',name))
	else name end as suffix
from master..sysdatabases
where name like @Prefix + '[_]%'
group by case when charindex('_',name) > 0 then
	substring(name, charindex('_',name) + 1, len(name) - charindex('_',name))
	else name end
order by 1
                ", EscapeSqlLiteral(_newPrefix)));
                while (reader.Read())
                {
                    suffixList.Add( reader.GetString(0));
                }
            }
            return string.Join(SEPARATOR.ToString(), suffixList.ToArray());
        }

        public List<string> FindAllDatabaseNames()
        {
            List<string> allDatabaseNames = new List<string>();

            // derive SQL that matches all possible suffixes that might require prefix changes
            string possibleRefs = @"select distinct so.id
from sysobjects so
join syscomments sc
	on so.id = sc.id
where 1=0
";
            string[] suffixes = _allPossibleSuffixes.Split(SEPARATOR);
            foreach (string suffix in suffixes)
            {
                // The where 1=0 start lets every suffix add an or clause the same way; suffixes
                // Members and System give 1=0 or text like '%[_]Members%' or text like
                // '%[_]System%', where [_] is a literal underscore.
                possibleRefs += string.Format(@"or sc.text like '%[_]{0}%'
", EscapeSqlLiteral(suffix));
            }

            // Returns every chunk of each matching object, ordered by name and colid so one
            // object's chunks are adjacent and in order, as AssembleProcedures requires.
            string sql = String.Format(@"select so.name, sc.colid, sc.text 
from sysobjects so
join syscomments sc
	on so.id = sc.id
join
({0}) z
on z.id = so.id
order by so.name, sc.colid", possibleRefs);

            // use the configured suffix, or all suffixes when none is configured
            string[] suffixesToUse;

            if (String.IsNullOrEmpty(_suffix))
            {
                suffixesToUse = _allSuffixes.Split(SEPARATOR);
            }
            else
            {
                suffixesToUse =  new string[] { _suffix };
            }
            foreach (string suffix in suffixesToUse)
            {
                // Suffixes with no database under the new prefix are skipped.
                if (SuffixExists(suffix))
                {
                    List<DbObjectComponent> components = new List<DbObjectComponent>();
                    components.AddRange(GetAllObjectsContainingSuffixes(sql, suffix));
                    foreach (KeyValuePair<string, string> kvp in AssembleProcedures(components))
                    {
                        foreach (string foundSuffix in FindAllPrefixes(kvp.Value))
                        {
                            // Each name is kept once, in first-found order.
                            if (!allDatabaseNames.Contains(foundSuffix))
                            {
                                allDatabaseNames.Add(foundSuffix);
                            }
                        }
                    }
                }
            }

            return allDatabaseNames;
        }

        /// <summary>
        /// Builds the full name through GetFullDatabaseName before opening; the count query returns
        /// one row, so the loop returns on its first pass.
        /// </summary>
        private bool SuffixExists(string suffix)
        {
            using (SqlManager sqlMgr = new SqlManager(_server, "master", null, _userId, _password, _systemConnNotRequired))
            {
                string databaseName = sqlMgr.GetFullDatabaseName(_newPrefix, suffix);

                sqlMgr.Open();
                System.Data.SqlClient.SqlDataReader reader = sqlMgr.ExecuteReader(string.Format(@"
select count(*) as ncount from master..sysdatabases where name = '{0}'", EscapeSqlLiteral(databaseName)));
                while (reader.Read())
                {
                    return reader.GetInt32(0) > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// In test mode nothing is executed, yet the returned list still names every object that
        /// would change. Names are added per suffix, so one name can appear once for each database.
        /// </summary>
        public IList<string> UpdatePrefix(bool testMode)
        {
            List<string> allProcNames = new List<string>();
            
            string[] suffixesToUse;

            if (String.IsNullOrEmpty(_suffix))
            {
                suffixesToUse = _allSuffixes.Split(SEPARATOR);
            }
            else
            {
                suffixesToUse = new string[] { _suffix };
            }

            foreach (string suffix in suffixesToUse)
            {
                if (SuffixExists(suffix))
                {
                    IList<DbObjectComponent> components = GetAllObjectsContainingOldPrefix(suffix);
                    Dictionary<string, string> procedures = AssembleProcedures(components);
                    Dictionary<string, string> updatedProcedures = new Dictionary<string, string>(procedures.Count);
                    foreach (KeyValuePair<string, string> procedure in procedures)
                    {
                        string updatedProcedure = ReplaceAllOccurencesOfPrefix(procedure.Value);
                        // Objects whose text is unchanged are left out, e.g. when the old prefix
                        // appears only with a suffix outside the possible list.
                        if (updatedProcedure != procedure.Value)
                        {
                            // ALTER lets the statement change the object that already exists
                            // instead of creating a new one.
                            string alteredProcedure = ReplaceCreateWithAlter(updatedProcedure);
                            updatedProcedures.Add(procedure.Key, alteredProcedure);
                        }
                    }

                    if (!testMode)
                    {
                        UpdateProcedures(suffix, updatedProcedures);
                    }

                    allProcNames.AddRange(new List<string>(updatedProcedures.Keys));
                }
            }
            return allProcNames;
        }

        public IList<DbObjectComponent> GetAllObjectsContainingOldPrefix(string suffix)
        {
            List<DbObjectComponent> components = new List<DbObjectComponent>();

            using (SqlManager sqlMgr = new SqlManager(_server, _newPrefix, suffix, _userId, _password, _systemConnNotRequired))
            {
                sqlMgr.Open();
                SqlDataReader reader = sqlMgr.ExecuteReader(string.Format(@"
DECLARE @OldPrefix nvarchar(10)
SELECT @OldPrefix = '{0}'

select so.name, sc.colid, sc.text 
from sysobjects so
join syscomments sc
	on so.id = sc.id
join
(select distinct so.id
from sysobjects so
join syscomments sc
	on so.id = sc.id
where so.type <> 'V' and sc.text like '%' + @OldPrefix + '%') z
on z.id = so.id
order by so.name, sc.colid
                ", EscapeSqlLiteral(_oldPrefix)));

                while (reader.Read())
                {
                    // GetInt16 matches syscomments.colid, a smallint.
                    components.Add(
                        new DbObjectComponent { Name = reader.GetString(0), Index = reader.GetInt16(1), Text = reader.GetString(2) }
                        );
                }
            }

            return components;
        }

        public IList<DbObjectComponent> GetAllObjectsContainingSuffixes(string sql, string suffix)
        {
            List<DbObjectComponent> components = new List<DbObjectComponent>();
            
            using (SqlManager sqlMgr = new SqlManager(_server, _newPrefix, suffix, _userId, _password, _systemConnNotRequired))
            {
                sqlMgr.SetSystemConnectionNull();
                sqlMgr.Open();
                SqlDataReader reader = sqlMgr.ExecuteReader(sql);
                
                while (reader.Read())
                {
                    components.Add(
                        new DbObjectComponent { Name = reader.GetString(0), Index = reader.GetInt16(1), Text = reader.GetString(2) }
                        );
                }
            }

            return components;
        }

        /// <summary>
        /// Relies on rows sorted by name: consecutive chunks of one name are concatenated, so rows
        /// A1, A2, B1 give A = A1+A2 and B = B1. A name recurring after another name would have its
        /// earlier text replaced.
        /// </summary>
        public Dictionary<string, string> AssembleProcedures(IList<DbObjectComponent> components)
        {
            Dictionary<string, string> procedures = new Dictionary<string, string>();

            string previousName = "";
            foreach (DbObjectComponent component in components)
            {
                if (component.Name == previousName)
                {
                    // this component may be part of a larger structure
                    procedures[component.Name] = procedures[component.Name] + component.Text;
                }
                else
                {
                    // this is the first time we've encountered
                    // a call to this procedure
                    procedures[component.Name] = component.Text;
                }
                previousName = component.Name;
            }

            return procedures;
        }

        /// <summary>
        /// Case-insensitive and applied to every match: "CREATE   PROCEDURE dbo.X" becomes "ALTER
        /// PROCEDURE dbo.X", keeping the matched word in group 2.
        /// </summary>
        public string ReplaceCreateWithAlter(string oldProcedureText)
        {
            if(_alterCreateRegex == null)
            {
                _alterCreateRegex = new Regex(@"create(\s)+(proc|procedure|function|trigger)", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            }
            return _alterCreateRegex.Replace(oldProcedureText, @"ALTER ${2}");
        }

        /// <summary>
        /// With old prefix OLD, new prefix NEW and suffixes Members|System, OLD_Members becomes
        /// NEW_Members and old_System becomes NEW_System, while OLD_Other stays. The matched suffix
        /// keeps its original case.
        /// </summary>
        public string ReplaceAllOccurencesOfPrefix(string existingProcedure)
        {
            if(_prefixRegex == null)
            {
                _prefixRegex = new Regex(string.Format(@"{0}_({1})",
                    _oldPrefix, _allPossibleSuffixes), RegexOptions.Multiline | RegexOptions.IgnoreCase);
            }
            return _prefixRegex.Replace(existingProcedure, _newPrefix + "_${1}");
        }

        public List<string> FindAllPrefixes(string existingProcedure)
        {
            List<string> allPrefixes = new List<string>();

            if (_suffixRegex == null)
            {
                // A match needs a following dot. Only matches ending in a dot, as in a
                // db.schema reference, are kept below.
                _suffixRegex = new Regex(string.Format(@"(\s)+[A-Za-z0-9]*_({0})\.", _allPossibleSuffixes), RegexOptions.Multiline | RegexOptions.IgnoreCase);
            }


            // With suffixes Members|System, the text " ABC_Members.dbo.T" yields ABC_Members: the
            // leading whitespace is required and trimmed, and the dot is removed.
            foreach (Match match in _suffixRegex.Matches(existingProcedure))
            {
                string foundResult = match.Value.Trim();
                if(foundResult.EndsWith("."))
                {
                    allPrefixes.Add(foundResult.Replace(".", ""));
                }
            }
            return allPrefixes;
        }

        /// <summary>
        /// Runs each altered definition as its own command over one connection to the suffix's
        /// database.
        /// </summary>
        public void UpdateProcedures(string suffix, Dictionary<string, string> procedures)
        {
            using (SqlManager sqlMgr = new SqlManager(_server, _newPrefix, suffix, _userId, _password, _systemConnNotRequired))
            {
                sqlMgr.Open();
                foreach (var kvp in procedures)
                {
                    sqlMgr.ExecuteNonQuery(kvp.Value);
                }
                sqlMgr.Close();
            }
        }

        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
