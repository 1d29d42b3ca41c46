// Stand-in for SQL Server's dialect: translates, in this one place, the T-SQL constructs the program's SQL uses into SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace LORVAVEX.EVRERA.DataAccess
{
    public static class TSqlTranslator
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private const char Mark = '\u0001';

        /// <summary>Created on every connection: the part of INFORMATION_SCHEMA the program reads.</summary>
        public const string SchemaViews =
            "CREATE TEMP VIEW IF NOT EXISTS INFORMATION_SCHEMA_COLUMNS AS SELECT m.name COLLATE NOCASE AS TABLE_NAME, p.name COLLATE NOCASE AS COLUMN_NAME, " +
            "p.type AS DATA_TYPE, typelen(p.type) AS CHARACTER_MAXIMUM_LENGTH, p.cid + 1 AS ORDINAL_POSITION " +
            "FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table';";

        /// <summary>Splits a T-SQL batch into SQLite statements; databases reached by three-part names are returned for ATTACH.</summary>
        public static List<string> Translate(string sql, out List<string> databases)
        {
            var literals = new List<string>();
            string code = Regex.Replace(sql ?? "", @"'(?:[^']|'')*'", m =>
            {
                // Unlike SQL Server, where such text becomes a date only where a date is expected,
                // every literal of the form 'yyyy-mm-dd' gets a midnight time here, even where it
                // goes into a text column.
                literals.Add(Regex.IsMatch(m.Value, @"^'\d{4}-\d{2}-\d{2}'$") ? m.Value.Insert(11, " 00:00:00") : m.Value);
                return $"{Mark}{literals.Count - 1}{Mark}";
            });
            var attached = new List<string>();
            code = Regex.Replace(code, $@"\bN(?={Mark})", "");
            code = Regex.Replace(code, @"\[?(\w+)\]?\.\[?dbo\]?\.", m => { attached.Add(m.Groups[1].Value); return $"[{m.Groups[1].Value}]."; }, Options);
            code = Regex.Replace(code, @"\[?dbo\]?\.", "", Options);
            code = Regex.Replace(code, @"\bISNULL\s*\(", "IFNULL(", Options);
            // SQLite's datetime() gives whole seconds, so unlike GETDATE() in SQL Server the value
            // has no milliseconds.
            code = Regex.Replace(code, @"\bGETDATE\s*\(\s*\)", "datetime('now','localtime')", Options);
            // changes() counts only the rows of the last INSERT, UPDATE or DELETE, whereas a
            // SELECT also sets @@ROWCOUNT in SQL Server.
            code = Regex.Replace(code, @"@@ROWCOUNT\b", "changes()", Options);
            // Unlike TRUNCATE TABLE in SQL Server, which resets an identity column's seed, DELETE
            // FROM leaves SQLite's AUTOINCREMENT counter where it was.
            code = Regex.Replace(code, @"\bTRUNCATE\s+TABLE\b", "DELETE FROM", Options);
            // In this view DATA_TYPE is the column's declared type text, such as NVARCHAR(50),
            // where SQL Server gives the bare type name without a length; only tables of the main
            // database are listed.
            code = Regex.Replace(code, @"\bINFORMATION_SCHEMA\.COLUMNS\b", "INFORMATION_SCHEMA_COLUMNS", Options);
            code = Regex.Replace(code, @"\s+COLLATE\s+DATABASE_DEFAULT\b", "", Options);
            code = Regex.Replace(code, @"\b((?:N)?VARCHAR)\s*\(\s*MAX\s*\)", "$1(-1)", Options);
            // Only a '+' beside a string literal becomes ||. Between two columns or expressions it
            // stays SQLite's numeric addition, which turns text into numbers, where SQL Server
            // would join two strings.
            code = Regex.Replace(code, $@"\+\s*(?={Mark})|(?<={Mark}\d+{Mark})\s*\+", " || ");
            // The style argument is dropped, so convert_date always tries dd/MM/yyyy first:
            // CONVERT(datetime, '01/02/2020', 101) gives 1 February, where SQL Server's style 101
            // reads 2 January. CONVERT(date, …) also keeps any time part, unlike SQL Server's date
            // type.
            code = RewriteCalls(code, "CONVERT", args => args.Count >= 2 && Regex.IsMatch(args[0], @"^\s*date(time)?\s*$", Options) ? $"convert_date({args[1]})" : null);
            code = RewriteCalls(code, "CAST", args => args.Count == 1 && Regex.IsMatch(args[0], @"\s+AS\s+DATE\s*$", Options) ? $"date({Regex.Replace(args[0], @"\s+AS\s+DATE\s*$", "", Options)})" : null);
            code = RewriteCalls(code, "DATEDIFF", args => args.Count == 3 ? $"datediff('{args[0].Trim()}', {args[1]}, {args[2]})" : null);
            databases = attached.Distinct(StringComparer.OrdinalIgnoreCase).ToList();

            // A batch with variables or a transaction: its TRAN/TRY wrappers and CATCH block go (each statement commits alone) and a statement
            // starts on each line that opens with a keyword; SqlHelper.Run keeps the variables and IF … BEGIN … END.
            bool batch = Regex.IsMatch(code, @"\bDECLARE\s+@|\bBEGIN\s+TRAN\b", Options);
            if (batch) code = Regex.Replace(code, @"\bBEGIN\s+CATCH\b.*?\bEND\s+CATCH\b|\b(?:BEGIN|COMMIT)\s+TRAN\b|\b(?:BEGIN|END)\s+TRY\b", "", Options);
            var statements = new List<string>();
            foreach (string piece in batch ? Regex.Split(code, @"^(?=[ \t]*(?:DECLARE|SELECT|IF|INSERT|UPDATE|END)\b)|;", RegexOptions.IgnoreCase | RegexOptions.Multiline) : code.Split(';'))
            {
                string statement = piece;
                // SELECT … INTO #t FROM … becomes a temporary table; the batch may go on without a ';'.
                Match into = Regex.Match(statement, @"^\s*SELECT\s+(.*?)\s+INTO\s+#(\w+)\s+(FROM\b.*?)(?=\bSELECT\b|$)", Options);
                if (into.Success)
                {
                    statements.Add($"CREATE TEMP TABLE {into.Groups[2].Value} AS SELECT {into.Groups[1].Value} {into.Groups[3].Value}");
                    statement = statement.Substring(into.Length);
                }
                statement = Regex.Replace(statement, @"#(\w+)", "temp.$1");
                Match top = Regex.Match(statement, @"\bSELECT\s+(DISTINCT\s+)?TOP\s*\(?\s*(\d+)\s*\)?\s+", Options);
                if (top.Success)
                    statement = statement.Remove(top.Index, top.Length).Insert(top.Index, "SELECT " + top.Groups[1].Value).TrimEnd() + " LIMIT " + top.Groups[2].Value;
                Match update = Regex.Match(statement, @"^\s*UPDATE\s+(\S+)\s+SET\s+(.*?)\s+FROM\s+(\S+)\s+(?:AS\s+)?(\w+)\s+INNER\s+JOIN\s+(\S+)\s+(?:AS\s+)?(\w+)\s+ON\s+(.*)$", Options);
                if (update.Success && string.Equals(update.Groups[1].Value, update.Groups[3].Value, StringComparison.OrdinalIgnoreCase))
                    statement = $"UPDATE {update.Groups[1].Value} AS {update.Groups[4].Value} SET {update.Groups[2].Value} FROM {update.Groups[5].Value} AS {update.Groups[6].Value} WHERE {update.Groups[7].Value}";
                if (!string.IsNullOrWhiteSpace(Regex.Replace(statement, @"--[^\n]*", ""))) statements.Add(statement);
            }
            return statements.Select(s => Regex.Replace(s, $@"{Mark}(\d+){Mark}", m => literals[int.Parse(m.Groups[1].Value)])).ToList();
        }

        /// <summary>ALTER TABLE t ALTER COLUMN c type: SQLite rebuilds the table instead.</summary>
        public static bool TryAlterColumn(string statement, out string table, out string column, out string type)
        {
            Match m = Regex.Match(statement, @"^\s*ALTER\s+TABLE\s+\[?(\w+)\]?\s+ALTER\s+COLUMN\s+\[?(\w+)\]?\s+(.+?)\s*$", Options);
            table = m.Groups[1].Value;
            column = m.Groups[2].Value;
            type = m.Groups[3].Value;
            return m.Success;
        }

        /// <summary>Replaces each call NAME(args) whose rewrite returns text; nested parentheses are respected.</summary>
        private static string RewriteCalls(string code, string name, Func<List<string>, string> rewrite)
        {
            var result = new StringBuilder();
            int position = 0;
            foreach (Match m in Regex.Matches(code, $@"\b{name}\s*\(", Options))
            {
                if (m.Index < position) continue;
                int depth = 1, i = m.Index + m.Length, start = i;
                var args = new List<string>();
                for (; i < code.Length && depth > 0; i++)
                {
                    if (code[i] == '(') depth++;
                    else if (code[i] == ')') depth--;
                    if ((code[i] == ',' && depth == 1) || depth == 0)
                    {
                        args.Add(code.Substring(start, i - start));
                        start = i + 1;
                    }
                }
                if (depth != 0) break;
                string replacement = rewrite(args);
                if (replacement == null) continue;
                result.Append(code, position, m.Index - position).Append(replacement);
                position = i;
            }
            return result.Append(code.Substring(position)).ToString();
        }
    }

    /// <summary>The SQL Server functions that SQLite lacks, registered on every connection.</summary>
    public static class TSqlFunctions
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        private static DateTime? ToDate(object value)
        {
            if (value == null || value is DBNull) return null;
            if (value is DateTime date) return date;
            string text = value.ToString();
            if (DateTime.TryParseExact(text, new[] { "dd/MM/yyyy", "dd/MM/yyyy HH:mm:ss", "d/M/yyyy" }, Invariant, DateTimeStyles.None, out date)) return date;
            return DateTime.TryParse(text, Invariant, DateTimeStyles.None, out date) ? date : (DateTime?)null;
        }

        private static object Part(string unit, DateTime? date)
        {
            if (date == null) return DBNull.Value;
            switch (unit.ToUpperInvariant())
            {
                case "YY": case "YYYY": case "YEAR": return date.Value.Year;
                case "MM": case "M": case "MONTH": return date.Value.Month;
                case "DD": case "D": case "DAY": return date.Value.Day;
                default: throw new ArgumentException("Date part: " + unit);
            }
        }

        /// <summary>CONVERT(date or datetime, value[, style]): the value as a date, from dd/MM/yyyy text (style 103) or an ISO form (style 120).</summary>
        [SqliteFunction(Name = "convert_date", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class ConvertDate : SqliteFunction
        {
            public override object Invoke(object[] args) => ToDate(args[0])?.ToString("yyyy-MM-dd HH:mm:ss") ?? (object)DBNull.Value;
        }

        /// <summary>DATEDIFF(DD, a, b): the days from a to b, counted by date as SQL Server counts day boundaries (days are the only unit used).</summary>
        [SqliteFunction(Name = "datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
        public class DateDiff : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                // Any date part other than day throws, where SQL Server also accepts units such as
                // month or year.
                if (!Regex.IsMatch(args[0].ToString(), "^(DD|D|DAY)$", RegexOptions.IgnoreCase)) throw new ArgumentException("DATEDIFF: " + args[0]);
                DateTime? a = ToDate(args[1]), b = ToDate(args[2]);
                return a == null || b == null ? DBNull.Value : (object)(int)(b.Value.Date - a.Value.Date).TotalDays;
            }
        }

        /// <summary>
        /// Text that neither the dd/MM/yyyy forms nor the invariant parse accept gives NULL here,
        /// where SQL Server's YEAR, MONTH and DAY raise a conversion error.
        /// </summary>
        [SqliteFunction(Name = "year", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class Year : SqliteFunction { public override object Invoke(object[] args) => Part("YEAR", ToDate(args[0])); }

        [SqliteFunction(Name = "month", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class Month : SqliteFunction { public override object Invoke(object[] args) => Part("MONTH", ToDate(args[0])); }

        [SqliteFunction(Name = "day", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class Day : SqliteFunction { public override object Invoke(object[] args) => Part("DAY", ToDate(args[0])); }

        [SqliteFunction(Name = "right", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class Right : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] is DBNull || args[0] == null) return DBNull.Value;
                string s = args[0].ToString();
                // A negative length gives an empty string here, where SQL Server's RIGHT raises an
                // error.
                int n = Math.Max(0, Math.Min(s.Length, Convert.ToInt32(args[1])));
                return s.Substring(s.Length - n);
            }
        }

        [SqliteFunction(Name = "left", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class Left : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] is DBNull || args[0] == null) return DBNull.Value;
                string s = args[0].ToString();
                // A negative length gives an empty string here, where SQL Server's LEFT raises an
                // error.
                return s.Substring(0, Math.Max(0, Math.Min(s.Length, Convert.ToInt32(args[1]))));
            }
        }

        /// <summary>
        /// The function is registered for two arguments only, so SQL Server's optional third
        /// argument, the start position, is not available. The match ignores case whatever the
        /// column's collation.
        /// </summary>
        [SqliteFunction(Name = "charindex", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class CharIndex : SqliteFunction
        {
            public override object Invoke(object[] args)
                => args[0] is DBNull || args[1] is DBNull ? (object)DBNull.Value : args[1].ToString().IndexOf(args[0].ToString(), StringComparison.OrdinalIgnoreCase) + 1;
        }

        [SqliteFunction(Name = "reverse", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class Reverse : SqliteFunction
        {
            public override object Invoke(object[] args) => args[0] is DBNull ? (object)DBNull.Value : new string(args[0].ToString().Reverse().ToArray());
        }

        [SqliteFunction(Name = "len", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class Len : SqliteFunction
        {
            public override object Invoke(object[] args) => args[0] is DBNull ? (object)DBNull.Value : args[0].ToString().TrimEnd().Length;
        }

        /// <summary>CHARACTER_MAXIMUM_LENGTH of a declared type: n for NVARCHAR(n), -1 for MAX, null otherwise.</summary>
        [SqliteFunction(Name = "typelen", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class TypeLen : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                Match m = Regex.Match(args[0]?.ToString() ?? "", @"CHAR\s*\(\s*(-?\w+)\s*\)", RegexOptions.IgnoreCase);
                if (!m.Success) return DBNull.Value;
                return m.Groups[1].Value.Equals("MAX", StringComparison.OrdinalIgnoreCase) ? -1 : (object)int.Parse(m.Groups[1].Value);
            }
        }
    }
}
