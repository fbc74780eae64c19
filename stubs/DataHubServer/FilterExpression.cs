// Stand-in for the DataHub web service: evaluates the filter strings that the add-in's filter
// builders produce - and, or, not, parentheses, = != <> < <= > >=, [not] in (..), [not] like,
// is [not] null, upper(), lower(), REGEXP_LIKE(), 'text' (with ''), numbers and #date#.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace DataHubStandIn
{
    internal sealed class FilterExpression
    {
        private enum Kind { Name, Text, Number, Date, Symbol }

        private static readonly string[] Comparisons = { "<=", ">=", "!=", "<>", "=", "<", ">" };
        private static readonly Regex IsoDate = new Regex(@"^\d{4}-\d{2}-\d{2}", RegexOptions.Compiled);

        private readonly List<(Kind Kind, string Text)> _tokens;
        private int _pos;

        private FilterExpression(List<(Kind, string)> tokens) => _tokens = tokens;

        /// <summary>Parses a filter; a text it can't read throws FormatException.</summary>
        public static Func<JObject, bool> Parse(string text)
        {
            var parser = new FilterExpression(Tokenize(text));
            var expression = parser.Or();
            if (parser._pos < parser._tokens.Count)
                throw new FormatException($"unexpected '{parser._tokens[parser._pos].Text}'");
            return row => Truth(expression(row));
        }

        private static List<(Kind, string)> Tokenize(string text)
        {
            var tokens = new List<(Kind, string)>();
            for (var i = 0; i < text.Length;)
            {
                var c = text[i];
                var start = i;
                if (char.IsWhiteSpace(c))
                    i++;
                else if (c == '\'')
                {
                    var value = new System.Text.StringBuilder();
                    for (i++; ; value.Append(text[i++]))
                    {
                        if (i >= text.Length)
                            throw new FormatException("unterminated text");
                        if (text[i] != '\'')
                            continue;
                        if (i + 1 >= text.Length || text[i + 1] != '\'')
                            break;
                        i++; // '' stands for one quote
                    }
                    i++;
                    tokens.Add((Kind.Text, value.ToString()));
                }
                else if (c == '#')
                {
                    i = text.IndexOf('#', i + 1);
                    if (i < 0)
                        throw new FormatException("unterminated date");
                    tokens.Add((Kind.Date, text.Substring(start + 1, i++ - start - 1)));
                }
                else if (char.IsDigit(c))
                {
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.')) i++;
                    tokens.Add((Kind.Number, text.Substring(start, i - start)));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.')) i++;
                    tokens.Add((Kind.Name, text.Substring(start, i - start)));
                }
                else if (i + 1 < text.Length && Comparisons.Contains(text.Substring(i, 2)))
                    tokens.Add((Kind.Symbol, text.Substring((i += 2) - 2, 2)));
                else if ("=<>(),-".IndexOf(c) >= 0)
                    tokens.Add((Kind.Symbol, text[i++].ToString()));
                else
                    throw new FormatException($"unexpected '{c}'");
            }
            return tokens;
        }

        private Func<JObject, object> Or()
        {
            var left = And();
            while (Keyword("or"))
            {
                var (l, r) = (left, And());
                left = row => Truth(l(row)) || Truth(r(row));
            }
            return left;
        }

        private Func<JObject, object> And()
        {
            var left = Not();
            while (Keyword("and"))
            {
                var (l, r) = (left, Not());
                left = row => Truth(l(row)) && Truth(r(row));
            }
            return left;
        }

        private Func<JObject, object> Not()
        {
            if (!Keyword("not"))
                return Comparison();
            var e = Not();
            return row => !Truth(e(row));
        }

        private Func<JObject, object> Comparison()
        {
            var left = Operand();
            if (Keyword("is"))
            {
                var isNot = Keyword("not");
                Expect(Keyword("null"), "null");
                return row => (left(row) == null) != isNot;
            }
            var not = Keyword("not");
            if (Keyword("in"))
            {
                Expect(Symbol("("), "(");
                var items = new List<Func<JObject, object>>();
                do items.Add(Operand()); while (Symbol(","));
                Expect(Symbol(")"), ")");
                // As in SQL, a null value is neither in nor outside the list.
                return row => left(row) is object v && items.Any(i => Compare(v, i(row)) == 0) != not;
            }
            if (Keyword("like"))
            {
                var pattern = Operand();
                return row => left(row) is object v && pattern(row) is string p
                    && Regex.IsMatch(Str(v), "^" + Regex.Escape(p).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.Singleline) != not;
            }
            Expect(!not, "in or like");
            foreach (var op in Comparisons)
            {
                if (!Symbol(op))
                    continue;
                var right = Operand();
                return row => Compare(left(row), right(row)) is int c
                    && (op == "=" ? c == 0 : op == "<" ? c < 0 : op == ">" ? c > 0 : op == "<=" ? c <= 0 : op == ">=" ? c >= 0 : c != 0);
            }
            return left;
        }

        private Func<JObject, object> Operand()
        {
            if (Symbol("("))
            {
                var e = Or();
                Expect(Symbol(")"), ")");
                return e;
            }
            var negative = Symbol("-");
            Expect(_pos < _tokens.Count, "a value");
            var (kind, text) = _tokens[_pos++];
            Expect(!negative || kind == Kind.Number, "a number");
            switch (kind)
            {
                case Kind.Text:
                    return row => text;
                case Kind.Number:
                    Expect(decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number), "a number");
                    return row => negative ? -number : number;
                case Kind.Date:
                    Expect(AsDate(text, out var date), "a date");
                    return row => date;
                case Kind.Name when Symbol("("):
                    var args = new List<Func<JObject, object>>();
                    if (!Symbol(")"))
                    {
                        do args.Add(Or()); while (Symbol(","));
                        Expect(Symbol(")"), ")");
                    }
                    switch (text.ToLowerInvariant())
                    {
                        case "upper" when args.Count == 1:
                            return row => Str(args[0](row))?.ToUpperInvariant();
                        case "lower" when args.Count == 1:
                            return row => Str(args[0](row))?.ToLowerInvariant();
                        case "regexp_like" when args.Count == 2:
                            return row => Str(args[0](row)) is string v && Str(args[1](row)) is string p && Regex.IsMatch(v, p);
                    }
                    throw new FormatException($"unknown function {text}");
                case Kind.Name:
                    switch (text.ToLowerInvariant())
                    {
                        case "null": return row => null;
                        case "true": return row => true;
                        case "false": return row => false;
                    }
                    return row => ToValue(DataHubServer.Get(row, text));
            }
            throw new FormatException($"unexpected '{text}'");
        }

        private bool Keyword(string word) => Next(Kind.Name, word);

        private bool Symbol(string symbol) => Next(Kind.Symbol, symbol);

        private bool Next(Kind kind, string text)
        {
            if (_pos >= _tokens.Count || _tokens[_pos].Kind != kind || !_tokens[_pos].Text.Equals(text, StringComparison.OrdinalIgnoreCase))
                return false;
            _pos++;
            return true;
        }

        private void Expect(bool ok, string what)
        {
            if (!ok)
                throw new FormatException($"{what} expected at token {_pos + 1}");
        }

        private static bool Truth(object value) => value is bool b ? b : value is decimal d && d != 0;

        /// <summary>A record's JSON value as null, decimal, bool or string.</summary>
        public static object ToValue(JToken token)
        {
            switch (token?.Type)
            {
                case null:
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return Convert.ToDecimal(((JValue)token).Value, CultureInfo.InvariantCulture);
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Date:
                    return (DateTime)token;
                default:
                    return token is JValue v ? Convert.ToString(v.Value, CultureInfo.InvariantCulture) : token.ToString();
            }
        }

        /// <summary>
        /// Compares as dates when one side is a date, as numbers when one side is a number or a
        /// flag, else as text (ordinal). Null takes part in no comparison.
        /// </summary>
        public static int? Compare(object a, object b)
        {
            if (a == null || b == null)
                return null;
            if ((a is DateTime || b is DateTime || a is string && b is string) && AsDate(a, out var x) && AsDate(b, out var y))
                return x.CompareTo(y);
            if ((a is decimal || b is decimal || a is bool || b is bool) && AsNumber(a, out var m) && AsNumber(b, out var n))
                return m.CompareTo(n);
            return string.CompareOrdinal(Str(a), Str(b));
        }

        internal static bool AsDate(object value, out DateTime date)
        {
            if (value is DateTime d)
            {
                date = d;
                return true;
            }
            date = default;
            return value is string s && IsoDate.IsMatch(s)
                && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out date);
        }

        private static bool AsNumber(object value, out decimal number)
        {
            number = 0;
            if (value is decimal || value is bool)
            {
                number = value is bool b ? (b ? 1 : 0) : (decimal)value;
                return true;
            }
            return value is string s && decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        private static string Str(object value) =>
            value is DateTime d ? d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)
            : value is bool b ? (b ? "true" : "false")
            : Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
