// Part of the stand-in Outlook: the filters of Folder.GetTable, in Outlook's two syntaxes:
// [Property] = 'value' and @SQL="schema name" = 'value', joined with AND, OR, NOT and parentheses.
// String comparisons ignore case, as Outlook's do.
using System;
using System.Collections.Generic;
using System.Text;

namespace OutlookStandIn.Model
{
    internal static class TableFilter
    {
        public static Func<OutlookItem, bool> Parse(object filter)
        {
            var text = filter as string;
            if (string.IsNullOrWhiteSpace(text)) return item => true;
            if (text.StartsWith("@SQL=", StringComparison.OrdinalIgnoreCase)) text = text.Substring(5);
            var tokens = Tokenize(text);
            var pos = 0;
            var result = Or(tokens, ref pos);
            if (pos != tokens.Count) throw new ArgumentException("Cannot parse the filter: " + filter);
            return result;
        }

        private static Func<OutlookItem, bool> Or(List<string> t, ref int pos)
        {
            var left = And(t, ref pos);
            while (pos < t.Count && t[pos].Equals("OR", StringComparison.OrdinalIgnoreCase))
            {
                pos++;
                var l = left; var r = And(t, ref pos);
                left = item => l(item) || r(item);
            }
            return left;
        }

        private static Func<OutlookItem, bool> And(List<string> t, ref int pos)
        {
            var left = Unary(t, ref pos);
            while (pos < t.Count && t[pos].Equals("AND", StringComparison.OrdinalIgnoreCase))
            {
                pos++;
                var l = left; var r = Unary(t, ref pos);
                left = item => l(item) && r(item);
            }
            return left;
        }

        private static Func<OutlookItem, bool> Unary(List<string> t, ref int pos)
        {
            var token = Next(t, ref pos);
            if (token.Equals("NOT", StringComparison.OrdinalIgnoreCase))
            {
                var inner = Unary(t, ref pos);
                return item => !inner(item);
            }
            if (token == "(")
            {
                var inner = Or(t, ref pos);
                if (Next(t, ref pos) != ")") throw new ArgumentException("Missing ) in the filter");
                return inner;
            }
            if (token[0] != '[' && token[0] != '"') throw new ArgumentException("Property expected in the filter: " + token);
            var key = Schema.Key(token.Substring(1));
            var op = Next(t, ref pos);
            var literal = Next(t, ref pos);
            // Only = and <> are accepted. Outlook's filters also take <, >, <= and >=, and DASL's
            // like and ci_startswith, all of which end in an ArgumentException here.
            if (literal[0] != '\'' || (op != "=" && op != "<>")) throw new ArgumentException("Comparison expected in the filter");
            var value = literal.Substring(1);
            // Every value is compared by its text, so dates and numbers match only when their
            // string forms are equal. Outlook compares them as dates and numbers.
            return item => string.Equals(Convert.ToString(item.Read(key)), value, StringComparison.OrdinalIgnoreCase) == (op == "=");
        }

        private static string Next(List<string> t, ref int pos)
        {
            if (pos >= t.Count) throw new ArgumentException("Unexpected end of the filter");
            return t[pos++];
        }

        /// <summary>Tokens: ( ) = &lt;&gt; words, [name] and "name" kept as [name / "name, 'text' kept as 'text.</summary>
        private static List<string> Tokenize(string s)
        {
            var tokens = new List<string>();
            for (var i = 0; i < s.Length;)
            {
                var c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '(' || c == ')' || c == '=') { tokens.Add(c.ToString()); i++; continue; }
                if (c == '<' && i + 1 < s.Length && s[i + 1] == '>') { tokens.Add("<>"); i += 2; continue; }
                if (c == '[' || c == '"')
                {
                    var end = s.IndexOf(c == '[' ? ']' : '"', i + 1);
                    if (end < 0) throw new ArgumentException("Unclosed property name in the filter");
                    tokens.Add(c + s.Substring(i + 1, end - i - 1));
                    i = end + 1;
                    continue;
                }
                if (c == '\'')
                {
                    var text = new StringBuilder("'");
                    for (i++; ; i++)
                    {
                        if (i >= s.Length) throw new ArgumentException("Unclosed string in the filter");
                        if (s[i] != '\'') { text.Append(s[i]); continue; }
                        if (i + 1 < s.Length && s[i + 1] == '\'') { text.Append('\''); i++; continue; }
                        i++;
                        break;
                    }
                    tokens.Add(text.ToString());
                    continue;
                }
                var start = i;
                while (i < s.Length && char.IsLetter(s[i])) i++;
                if (i == start) throw new ArgumentException("Unexpected character in the filter: " + c);
                tokens.Add(s.Substring(start, i - start));
            }
            return tokens;
        }
    }
}
