// A stand-in for SQL Server: the in-memory database that the stand-in provider's connections
// share. It holds no procedures; it answers each command from the tables seeded under the
// command's object name, and records every command it is given.
namespace SqlServerStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>One command as the database received it.</summary>
    public class RecordedCommand
    {
        public string Name { get; internal set; }

        public string Text { get; internal set; }

        public CommandType CommandType { get; internal set; }

        /// <summary>Number of the connection the command came over, in order of opening from 1.</summary>
        public int Connection { get; internal set; }

        /// <summary>Name and value of each parameter, then each inline EXECUTE argument (no name).</summary>
        public List<KeyValuePair<string, object>> Parameters { get; } = new List<KeyValuePair<string, object>>();
    }

    public class StandInDatabase
    {
        private static readonly string[] Statements = { "CREATE", "INSERT", "DELETE", "DROP", "UPDATE", "SELECT" };
        private readonly Dictionary<string, DataSet> objects = new Dictionary<string, DataSet>(StringComparer.OrdinalIgnoreCase);
        private int identity;
        private int connections;

        /// <summary>Every command run so far, oldest first.</summary>
        public List<RecordedCommand> Commands { get; } = new List<RecordedCommand>();

        /// <summary>
        /// Puts in the result sets that the procedure or view of this name (without database,
        /// owner or brackets) returns.
        /// </summary>
        public void Seed(string name, params DataTable[] tables)
        {
            DataSet dataSet = new DataSet();
            foreach (DataTable table in tables)
            {
                dataSet.Tables.Add(table.Copy());
            }
            objects[name] = dataSet;
        }

        internal int NextConnection()
        {
            return ++connections;
        }

        internal DataSet Read(StandInCommand command)
        {
            RecordedCommand record = Record(command);
            DataSet result = new DataSet();
            DataSet seeded;
            // A name with no seed gives an empty one-column table, where SQL Server raises an
            // error for a procedure that does not exist.
            if (record.Name == null || !objects.TryGetValue(record.Name, out seeded))
            {
                // One column, as a result set with none is no table to a data adapter.
                result.Tables.Add("Table").Columns.Add("Column1");
                return result;
            }
            foreach (DataTable table in seeded.Tables)
            {
                DataTable copy = table.Clone();
                foreach (DataRow row in table.Rows)
                {
                    // A row is kept only when every sent parameter matches a like-named column; no
                    // procedure code runs, unlike on SQL Server.
                    if (command.Parameters.Cast<DbParameter>().All(parameter => Matches(row, parameter)))
                    {
                        copy.ImportRow(row);
                    }
                }
                result.Tables.Add(copy);
            }
            return result;
        }

        internal int Execute(StandInCommand command)
        {
            Record(command);
            foreach (DbParameter parameter in command.Parameters)
            {
                if ((parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.InputOutput) && IsNullOrZero(parameter.Value))
                {
                    // A null or zero output parameter gets the next counter value, where on SQL
                    // Server the procedure decides what it returns.
                    parameter.Value = ++identity;
                }
            }
            // Always 1, whereas SQL Server reports the rows the command affected.
            return 1;
        }

        private RecordedCommand Record(StandInCommand command)
        {
            RecordedCommand record = new RecordedCommand { Text = command.CommandText, CommandType = command.CommandType, Connection = ((StandInConnection)command.Connection).Number };
            foreach (DbParameter parameter in command.Parameters)
            {
                record.Parameters.Add(new KeyValuePair<string, object>(parameter.ParameterName, parameter.Value));
            }
            string text = command.CommandText.Trim();
            if (command.CommandType == CommandType.StoredProcedure)
            {
                record.Name = LastPart(text);
            }
            else
            {
                string[] words = text.Split(new[] { ' ', '\t', '\r', '\n' }, 2, StringSplitOptions.RemoveEmptyEntries);
                string first = words.Length > 0 ? words[0].ToUpperInvariant() : "";
                if (first == "EXEC" || first == "EXECUTE")
                {
                    text = words.Length > 1 ? words[1].TrimStart() : "";
                }
                else if (Statements.Contains(first))
                {
                    text = null;
                }
                if (text != null)
                {
                    // SQL Server allows space after the dots of a name, as in "db.dbo. spName".
                    text = Regex.Replace(text, @"\.\s+", ".");
                    int end = text.IndexOfAny(new[] { ' ', '\'', ',', '\t', '\r', '\n' });
                    record.Name = LastPart(end < 0 ? text : text.Substring(0, end));
                    if (end >= 0)
                    {
                        foreach (string argument in SplitArguments(text.Substring(end)))
                        {
                            record.Parameters.Add(new KeyValuePair<string, object>(null, argument));
                        }
                    }
                }
            }
            Commands.Add(record);
            return record;
        }

        private static string LastPart(string name)
        {
            string[] parts = name.Split('.');
            return parts[parts.Length - 1].Trim().Trim('[', ']');
        }

        /// <summary>The comma-separated arguments of an inline EXECUTE, string literals unquoted.</summary>
        private static IEnumerable<string> SplitArguments(string text)
        {
            List<string> arguments = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false, wasQuoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'')
                {
                    if (quoted && i + 1 < text.Length && text[i + 1] == '\'')
                    {
                        current.Append(c);
                        i++;
                    }
                    else
                    {
                        quoted = !quoted;
                        wasQuoted = true;
                    }
                }
                else if (c == ',' && !quoted)
                {
                    arguments.Add(wasQuoted ? current.ToString() : current.ToString().Trim());
                    current.Clear();
                    wasQuoted = false;
                }
                else if (quoted || !char.IsWhiteSpace(c) || current.Length > 0)
                {
                    current.Append(c);
                }
            }
            if (current.Length > 0 || wasQuoted || arguments.Count > 0)
            {
                arguments.Add(wasQuoted ? current.ToString() : current.ToString().Trim());
            }
            return arguments;
        }

        private static bool Matches(DataRow row, DbParameter parameter)
        {
            string column = parameter.ParameterName.TrimStart('@');
            object value = parameter.Value;
            if (value == null || value == DBNull.Value || !row.Table.Columns.Contains(column))
            {
                return true;
            }
            object cell = row[column];
            if (cell == DBNull.Value)
            {
                return false;
            }
            try
            {
                return cell.Equals(Convert.ChangeType(value, row.Table.Columns[column].DataType, CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                return string.Equals(Convert.ToString(cell, CultureInfo.InvariantCulture), Convert.ToString(value, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
            }
        }

        private static bool IsNullOrZero(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return true;
            }
            try
            {
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture) == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
