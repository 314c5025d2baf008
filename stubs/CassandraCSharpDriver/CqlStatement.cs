// Stand-in for the Cassandra server's query parser: the SELECT and DELETE forms the tool sends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Cassandra
{
    /// <summary>
    /// SELECT [DISTINCT] col[, col...] FROM table WHERE cond [AND cond...][;] or
    /// DELETE FROM table WHERE cond [AND cond...][;], where cond is "col op value" or
    /// "token(col) op value", op is =, &gt;= or &lt;=, and value is ?, an integer or a quoted literal.
    /// </summary>
    internal class CqlStatement
    {
        private static readonly Regex TokenPattern = new Regex(@"'(?:[^']|'')*'|-?\d+|>=|<=|[A-Za-z_]\w*|\S");

        private CqlStatement()
        {
        }

        public bool IsDelete { get; private set; }
        public bool IsDistinct { get; private set; }
        public List<string> Columns { get; } = new List<string>();
        public string Table { get; private set; }
        public List<Condition> Conditions { get; } = new List<Condition>();

        /// <summary>
        /// Only the forms above parse; IN, LIMIT, ORDER BY, &gt; or &lt;, quoted identifiers and
        /// any other statement throw InvalidOperationException here, where Cassandra accepts them
        /// or reports its own syntax error.
        /// </summary>
        public static CqlStatement Parse(string query)
        {
            var tokens = TokenPattern.Matches(query ?? string.Empty).Select(m => m.Value).ToList();
            var position = 0;
            var statement = new CqlStatement();

            Exception Fail() => new InvalidOperationException($"Cannot parse statement: {query}");
            bool Accept(string word)
            {
                if (position >= tokens.Count || !string.Equals(tokens[position], word, StringComparison.OrdinalIgnoreCase)) return false;
                position++;
                return true;
            }
            void Expect(string word)
            {
                if (!Accept(word)) throw Fail();
            }
            string Next() => position < tokens.Count ? tokens[position++] : throw Fail();
            string Identifier()
            {
                var word = Next();
                return Regex.IsMatch(word, @"^[A-Za-z_]\w*$") ? word.ToLowerInvariant() : throw Fail();
            }

            if (Accept("DELETE"))
            {
                statement.IsDelete = true;
            }
            else
            {
                Expect("SELECT");
                statement.IsDistinct = Accept("DISTINCT");
                do statement.Columns.Add(Identifier()); while (Accept(","));
            }

            Expect("FROM");
            statement.Table = Identifier();
            Expect("WHERE");
            do
            {
                var condition = new Condition();
                if (position + 1 < tokens.Count && tokens[position + 1] == "(")
                {
                    Expect("token");
                    Expect("(");
                    condition.Column = Identifier();
                    condition.IsToken = true;
                    Expect(")");
                }
                else
                {
                    condition.Column = Identifier();
                }

                condition.Operator = Next();
                if (condition.Operator != "=" && condition.Operator != ">=" && condition.Operator != "<=") throw Fail();

                var value = Next();
                if (value == "?") condition.IsMarker = true;
                else if (value.StartsWith("'")) condition.Literal = value.Substring(1, value.Length - 2).Replace("''", "'");
                else if (Regex.IsMatch(value, @"^-?\d+$")) condition.Literal = value;
                else throw Fail();

                statement.Conditions.Add(condition);
            } while (Accept("AND"));

            Accept(";");
            if (position != tokens.Count) throw Fail();
            return statement;
        }

        internal class Condition
        {
            public string Column { get; set; }
            public bool IsToken { get; set; }
            public string Operator { get; set; }
            public bool IsMarker { get; set; }
            public string Literal { get; set; }
        }
    }
}
