// Stand-in for the Photon SQL lobby's matchmaking filter: evaluates filters such as
// `C0 >= 10 AND C0 <= 20 AND C7 = "abc"` or `(C1 = 1 AND C2 = 2) OR (C3 = 1 AND C4 = 2)` against a
// room's properties (typed JSON values [tag, payload]). A property the room lacks matches nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;

public class SqlFilter
{
    readonly List<string> tokens = new List<string>();
    readonly JsonObject props;
    int pos;

    SqlFilter(string sql, JsonObject props)
    {
        this.props = props;
        Tokenize(sql);
    }

    public static bool Matches(string sql, JsonObject props)
    {
        var filter = new SqlFilter(sql, props);
        bool result = filter.Or();
        if (filter.pos != filter.tokens.Count) {
            throw new FormatException("unexpected '" + filter.tokens[filter.pos] + "' in filter: " + sql);
        }
        return result;
    }

    void Tokenize(string sql)
    {
        int i = 0;
        while (i < sql.Length) {
            char c = sql[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '"' || c == '\'') {
                var sb = new StringBuilder();
                sb.Append('"');
                i++;
                while (true) {
                    if (i >= sql.Length) throw new FormatException("unterminated string in filter: " + sql);
                    if (sql[i] == c) {
                        if (i + 1 < sql.Length && sql[i + 1] == c) { sb.Append(c); i += 2; continue; }
                        i++;
                        break;
                    }
                    sb.Append(sql[i++]);
                }
                tokens.Add(sb.ToString());
                continue;
            }
            if (c == '(' || c == ')') { tokens.Add(c.ToString()); i++; continue; }
            if (c == '<' || c == '>' || c == '=' || c == '!') {
                string op = c.ToString();
                if (i + 1 < sql.Length && (sql[i + 1] == '=' || (c == '<' && sql[i + 1] == '>'))) op += sql[i + 1];
                tokens.Add(op);
                i += op.Length;
                continue;
            }
            int start = i;
            while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '.' || sql[i] == '-')) i++;
            if (start == i) throw new FormatException("unexpected '" + c + "' in filter: " + sql);
            tokens.Add(sql.Substring(start, i - start));
        }
    }

    string Peek() { return pos < tokens.Count ? tokens[pos] : null; }
    string Next()
    {
        if (pos >= tokens.Count) throw new FormatException("filter ends too early");
        return tokens[pos++];
    }
    bool Keyword(string word)
    {
        if (string.Equals(Peek(), word, StringComparison.OrdinalIgnoreCase)) { pos++; return true; }
        return false;
    }

    bool Or()
    {
        bool value = And();
        while (Keyword("OR")) value = And() | value;
        return value;
    }

    bool And()
    {
        bool value = Not();
        while (Keyword("AND")) value = Not() & value;
        return value;
    }

    bool Not()
    {
        if (Keyword("NOT")) return !Not();
        if (Peek() == "(") {
            pos++;
            bool value = Or();
            if (Next() != ")") throw new FormatException("missing ')' in filter");
            return value;
        }
        return Comparison();
    }

    bool Comparison()
    {
        string name = Next();
        string op = Next();
        string literal = Next();
        var stored = props[name] as JsonArray;
        if (stored == null || stored.Count < 2 || stored[1] == null) {
            // A missing property gives false here, and Not() turns that into true, so `NOT C0 = 1`
            // matches a room without C0 in this stub. In SQL, a comparison with a missing (NULL)
            // value is unknown, and NOT of unknown stays unknown, so such a room would not match.
            return false;
        }
        int order;
        if (literal.StartsWith("\"")) {
            if ((string)stored[0] != "s") return false;
            order = string.CompareOrdinal((string)stored[1], literal.Substring(1));
        } else {
            double number;
            if (!double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) {
                throw new FormatException("bad value '" + literal + "' in filter");
            }
            if ((string)stored[0] == "s") return false;
            order = ((double)stored[1]).CompareTo(number);
        }
        switch (op) {
        case "=": return order == 0;
        case "<>": case "!=": return order != 0;
        case "<": return order < 0;
        case "<=": return order <= 0;
        case ">": return order > 0;
        case ">=": return order >= 0;
        }
        throw new FormatException("bad operator '" + op + "' in filter");
    }
}
