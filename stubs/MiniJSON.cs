// Stand-in for MiniJSON (MiniJSON.Json): compact JSON text of dictionaries, lists, strings, numbers and booleans.
using System.Collections;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Dictionary keys are written as strings, with no spaces: {"1":2,"a":[true,null]}.</summary>
        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object v)
        {
            switch (v)
            {
                case null: sb.Append("null"); break;
                case string s: Str(sb, s); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case char c: Str(sb, c.ToString()); break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
                // An enum is written as its number here; MiniJSON writes its name as a string.
                case System.Enum e: sb.Append(System.Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture)); break;
                case System.IConvertible n when n.GetTypeCode() >= System.TypeCode.SByte && n.GetTypeCode() <= System.TypeCode.Decimal:
                    sb.Append(n.ToString(CultureInfo.InvariantCulture)); break;
                case IDictionary map:
                    sb.Append('{');
                    bool first = true;
                    foreach (DictionaryEntry e in map)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        Str(sb, System.Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                        sb.Append(':');
                        Write(sb, e.Value);
                    }
                    sb.Append('}');
                    break;
                // Any IEnumerable becomes an array here; MiniJSON treats only an IList this way
                // and writes other enumerables as their ToString text.
                case IEnumerable list:
                    sb.Append('[');
                    bool firstItem = true;
                    foreach (var x in list) { if (!firstItem) sb.Append(','); firstItem = false; Write(sb, x); }
                    sb.Append(']');
                    break;
                default: Str(sb, v.ToString()); break;
            }
        }

        static void Str(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ' || c > '~') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
