using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace LanraVia.Db
{
    /// <summary>
    /// Hilfsfunktionen für SQLite-Kommandos. Adapter.
    /// </summary>
    public class HelperSql
    {
        /// <summary>
        /// Der Query wird der Deleted-Status hinzugefügt, falls keiner da ist. 
        /// </summary>
        /// <param name="query">
        /// "SELECT * FROM WAYPOINT"
        /// </param>
        /// <returns>
        /// "SELECT * FROM WAYPOINT WHERE deleted=0"
        /// </returns>
        public static string InjectDeletedCondition(string query, bool deleted, string from_table)
        {
            // Any query that already tests "deleted=" is left untouched, even when it tests the
            // opposite value.
            if (query.ContainsCaseInvariant("deleted=")) return query;

            // Rows with a NULL flag count as not deleted.
            var deletedstr = deleted ? "deleted=1" : "(deleted=0 OR deleted IS NULL)";

            var andpos = query.IndexOfCaseInvariant(" WHERE ");
            string result;
            if (andpos < 0)
            {
                // Without WHERE the condition must precede any GROUP BY, ORDER BY or LIMIT clause.
                var endpos = new[] { " GROUP BY ", " ORDER BY ", " LIMIT " }
                    .Select(k => query.IndexOfCaseInvariant(k))
                    .Where(p => p >= 0)
                    .DefaultIfEmpty(-1)
                    .Min();
                result = endpos < 0
                    ? query + " WHERE " + deletedstr
                    : query.Insert(endpos, " WHERE " + deletedstr);
            }
            else
                result = query.Insert(andpos + 7, deletedstr + " AND ");

            return result;
        }

        /// <summary>
        /// Der Command wird um die Modified-Zeit erweitert.
        /// </summary>
        /// <param name="command">
        /// "UPDATE WAYPOINT SET Lat=?,Lon=? WHERE Id=?"
        /// </param>
        /// <returns>
        /// "UPDATE WAYPOINT SET Modified=?,Lat=?,Lon=? WHERE Id=?"
        /// </returns>
        public static string InjectModified(string command, ref object[] args)
        {
            // Commands on trackpoint and renderthemes tables get no Modified column; the spaces
            // around the names require them to stand as separate words.
            if (command.ContainsCaseInvariant(" trackpoint ") || command.ContainsCaseInvariant(" renderthemes "))
            {
                return command;
            }

            // The timestamp goes first in args because its placeholder now precedes every other
            // one after SET.
            var cmd = command.Replace(" SET ", " SET Modified=?, ");
            var list = args.ToList();
            list.Insert(0, DateTime.Now);
            args = list.ToArray();
            return cmd;
        }

        /// <summary>
        /// Fügt die einzelnen Where-Conditions zu einer einzigen zusammen. 
        /// Connectet die Conditions mit AND
        /// </summary>
        public static string CombineWhere(params string[] conditions)
        {
            // Null or empty conditions are dropped, so ("a", "", "b") gives "a AND b", and all
            // empty input gives an empty string.
            var realconditions = conditions.Where(c => !string.IsNullOrEmpty(c));
            return string.Join(" AND ", realconditions);
        }

        /// <summary>
        /// Sucht im Query nach LIKE-Teilstatements mit '%'.
        /// Ersetzt das '%...%' mit einem '?'. Die Parameter werden um Strings mit '%' ergänzt.
        /// </summary>
        /// <param name="query">WHERE column LIKE '%text%'.</param>
        public static string PrepareLike(string query, ref object[] args)
        {
            if (query.ContainsCaseInvariant(" like ") && query.ContainsCaseInvariant("%"))
            {
                // The pattern needs a space before and after the quotes, so a LIKE literal at the
                // very end of the query is not replaced.
                string pattern = " '%.*?%' ";
                string replacement = " ? ";
                var res = Regex.Replace(query, pattern, replacement, RegexOptions.IgnoreCase);

                var splitters = new[] { " '%", "%' " };
                var prms = query.Split(splitters, StringSplitOptions.None);
                var arglist = args.ToList();
                // Parameters are appended in the order the literals occur, after any existing
                // args, which matches the order of the new placeholders.
                foreach (var sparam in prms)
                {
                    var findme = splitters[0] + sparam + splitters[1];
                    // Split also returns the text between literals; only pieces that were actually
                    // wrapped in " '%" and "%' " become parameters.
                    if (query.Contains(findme))
                    {
                        arglist.Add("%" + sparam + "%");
                    }
                }
                args = arglist.ToArray();
                return res;
            }
            return query;
        }

        public static void TestPrepareLike(params object[] args)
        {
            var query = String.Format("  AND ( name LIKE '%{0}%' OR info LIKE '%{0}%' ) ",
                                    new[] { "äpf" });

            PrepareLike(query, ref args);

        }
    }
}
