// SQL Server stand-in, part 3: T-SQL text made fit for MariaDB. Names in [brackets] become `names`, the schema
// dbo goes (dbo.T, db.dbo.T and db..T), and so do the schemas of single-database mode (System, Members, Shared, ...)
// before a table or procedure name (FROM System.T; one database holds all), a leading SELECT TOP n becomes LIMIT n,
// GETUTCDATE() UTC_TIMESTAMP().
// SQL Server's catalog views become MariaDB's own data: master..sysdatabases and db.sys.objects are read from
// information_schema (every table in the one schema: SCHEMA_ID('dbo') is 1), sysfiles gives the database's
// folder (file 1) and the log (file 2), DATABASEPROPERTYEX(name, 'Collation') the database's collation.
// EXEC sp_executesql N'...', N'<declarations>', @a = @b runs its text in place, with @a read as @b. A batch of
// T-SQL statements with no ';' between them (USE x followed by another statement, IF ... BEGIN ... END ELSE ...)
// becomes MariaDB statements ended by ';', inside BEGIN NOT ATOMIC ... END when it holds IF, as IF ... THEN
// ... END IF. A batch that begins with CREATE, ALTER or DROP (MariaDB scripts, procedure bodies) keeps its text.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    static class Tsql
    {
        const string Str = @"N?'(?:[^']|'')*'";
        // the schemas of one database (MeldaRen.Core's and the installer's single-database mode) name a database's parts here
        const string Schemas = "(?:Members|System|Pictures|Shared|StockControl|TechnoGym|Links|SignalR|CRC|Read)";
        static readonly Regex Tokens = new Regex(Str + @"|`[^`]*`|--[^\n]*|/\*.*?\*/|[@#\w][\w@#$.`]*|\S", RegexOptions.Singleline);
        static readonly string[] Starts = { "UPDATE", "INSERT", "DELETE", "IF", "ELSE", "BEGIN", "END", "USE", "EXEC", "EXECUTE", "DECLARE", "SELECT" };

        public static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\bEXEC(?:UTE)?\s+sp_executesql\s+" + "(" + Str + @")\s*(?:,\s*" + Str + @"((?:\s*,\s*@\w+\s*=\s*@\w+)*))?", m =>
            {
                string text = m.Groups[1].Value.TrimStart('N', 'n');
                text = text.Substring(1, text.Length - 2).Replace("''", "'");
                foreach (Match a in Regex.Matches(m.Groups[2].Value, @"(@\w+)\s*=\s*(@\w+)"))
                    text = Regex.Replace(text, Regex.Escape(a.Groups[1].Value) + @"\b", a.Groups[2].Value.Replace("$", "$$"));
                return text;
            }, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, Str + @"|\[([^\]]*)\]", m => m.Groups[1].Success ? "`" + m.Groups[1].Value + "`" : m.Value);
            sql = Outside(sql, @"(?<![\w.`])`?dbo`?\.", "");
            sql = Outside(sql, @"(?<=\b(?:FROM|JOIN|INTO|UPDATE|DELETE|TABLE|EXEC|EXECUTE)\s+)`?" + Schemas + @"`?\.(?=[\w`])", "");
            sql = Outside(sql, @"(?<=[\w`])\.(?:`?dbo`?)?\.(?=[\w`])", ".");
            sql = Outside(sql, @"(?:`?master`?\.)?\bsysdatabases\b", "(SELECT SCHEMA_NAME AS name, CONCAT(@@datadir, SCHEMA_NAME) AS filename FROM information_schema.SCHEMATA) AS sysdatabases");
            sql = Outside(sql, @"`?(\w+)`?\.sys\.objects\b", "(SELECT TABLE_NAME AS name, IF(TABLE_TYPE = 'VIEW', 'V', 'U') AS type, 1 AS schema_id FROM information_schema.TABLES WHERE TABLE_SCHEMA = '$1') AS objects");
            sql = Outside(sql, @"\bsysfiles\b", "(SELECT 1 AS fileid, CONCAT(@@datadir, DATABASE()) AS filename UNION ALL SELECT 2, CONCAT(@@datadir, 'ib_logfile0')) AS sysfiles");
            sql = Outside(sql, @"\bSCHEMA_ID\s*\(\s*N?'(?:dbo|" + Schemas.Substring(4) + @"'\s*\)", "1");
            sql = Outside(sql, @"\bGETUTCDATE\s*\(\s*\)", "UTC_TIMESTAMP()");
            sql = Outside(sql, @"\bDATABASEPROPERTYEX\s*\(\s*([^,()]+?)\s*,\s*N?'Collation'\s*\)", "(SELECT DEFAULT_COLLATION_NAME FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = $1)");
            var top = Regex.Match(sql, @"^\s*select\s+top\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
            if (top.Success && !sql.Contains(";"))
                sql = "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
            return Statements(sql);
        }

        /// <summary>A replacement made outside string literals only.</summary>
        static string Outside(string sql, string pattern, string replacement) =>
            Regex.Replace(sql, Str + "|" + pattern, m => m.Value.StartsWith("'") || Regex.IsMatch(m.Value, "^[Nn]'") ? m.Value : m.Result(replacement), RegexOptions.IgnoreCase);

        /// <summary>True when nothing but comments and blanks is left (SQL Server runs such a batch; MariaDB calls it empty).</summary>
        public static bool IsEmpty(string sql) => Tokens.Matches(sql).Cast<Match>().All(t => t.Value.StartsWith("--") || t.Value.StartsWith("/*"));

        /// <summary>T-SQL statements to MariaDB ones; a batch without USE, IF, BEGIN, EXEC or DECLARE on a line of its own keeps its text.</summary>
        static string Statements(string sql)
        {
            // each token with a blank before it when the text had blanks or comments there
            var words = new List<string>();
            int end = 0;
            foreach (Match t in Tokens.Matches(sql))
            {
                if (t.Value.StartsWith("--") || t.Value.StartsWith("/*")) continue;
                words.Add((t.Index > end ? " " : "") + t.Value);
                end = t.Index + t.Length;
            }
            if (words.Count == 0 || new[] { "CREATE", "ALTER", "DROP" }.Contains(words[0].Trim().ToUpperInvariant())
                || !Regex.IsMatch(sql, @"^\s*(USE|IF|BEGIN|EXEC|EXECUTE|DECLARE)\b", RegexOptions.IgnoreCase | RegexOptions.Multiline))
                return sql;
            var statements = new List<List<string>>();
            List<string> current = null;
            int depth = 0, cases = 0;
            bool inserting = false;
            foreach (string token in words)
            {
                string word = token.Trim().ToUpperInvariant();
                if (word == ";" && depth == 0) { current = null; continue; }
                bool start = depth == 0 && Starts.Contains(word) && !(word == "END" && cases > 0) && !(word == "SELECT" && inserting);
                if (start || current == null)
                {
                    statements.Add(current = new List<string>());
                    inserting = word == "INSERT";
                }
                if (depth == 0 && (word == "SELECT" || word == "VALUES")) inserting = false;
                if (word == "(") depth++;
                else if (word == ")") depth--;
                else if (word == "CASE") cases++;
                else if (word == "END" && !start) cases--;
                current.Add(current.Count == 0 ? token.TrimStart() : token);
                // BEGIN, END and ELSE stand alone: what follows them is a statement of its own
                if (start && (word == "BEGIN" || word == "END" || word == "ELSE")) current = null;
            }
            int at = 0;
            var body = new StringBuilder();
            while (at < statements.Count) body.Append(Statement(statements, ref at));
            return statements.Any(s => s[0].ToUpperInvariant() == "IF") ? "BEGIN NOT ATOMIC " + body + "END" : body.ToString();
        }

        /// <summary>One statement (with what an IF or a BEGIN ... END holds) in MariaDB's form, ended by ';'.</summary>
        static string Statement(List<List<string>> statements, ref int at)
        {
            List<string> s = statements[at++];
            string first = s[0].ToUpperInvariant();
            if (first == "BEGIN")
            {
                var block = new StringBuilder();
                while (at < statements.Count && statements[at][0].ToUpperInvariant() != "END") block.Append(Statement(statements, ref at));
                at++;
                return block.ToString();
            }
            if (first != "IF") return string.Concat(s) + ";\n";
            string text = string.Concat(s) + " THEN\n" + Statement(statements, ref at);
            if (at < statements.Count && statements[at][0].ToUpperInvariant() == "ELSE")
            {
                at++;
                text += "ELSE\n" + Statement(statements, ref at);
            }
            return text + "END IF;\n";
        }
    }
}
