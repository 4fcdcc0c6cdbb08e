// Stand-in for the LitJson plug-in's JsonWriter: writes JSON text token by token.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace LitJson
{
    /// <summary>
    /// Writes JSON text token by token. A stack of contexts, one per open array or object, checks
    /// each call and decides where commas go. PrettyPrint adds newlines and indentation by
    /// IndentValue.
    /// </summary>
    public class JsonWriter
    {
        private class Context
        {
            public bool IsArray;
            public int Count;
            public bool ExpectingValue;
        }

        private readonly TextWriter writer;
        private readonly Stack<Context> contexts = new Stack<Context>();
        private Context context;
        private int indent;

        public bool PrettyPrint { get; set; }
        public int IndentValue { get; set; }
        /// <summary>When set, characters past ASCII are written as they are instead of as \uXXXX.</summary>
        public bool NoStringHex { get; set; }
        public TextWriter TextWriter { get { return writer; } }

        public JsonWriter() : this(new StringBuilder()) { }

        public JsonWriter(StringBuilder sb) : this(new StringWriter(sb, CultureInfo.InvariantCulture)) { }

        public JsonWriter(TextWriter writer)
        {
            this.writer = writer;
            IndentValue = 4;
            Reset();
        }

        public void Reset()
        {
            contexts.Clear();
            context = new Context();
            contexts.Push(context);
            indent = 0;
        }

        public override string ToString()
        {
            // This returns whatever the TextWriter's own ToString gives, while LitJson returns an
            // empty string when the writer was built on a TextWriter rather than a StringBuilder.
            return writer.ToString();
        }

        private void NewLine()
        {
            if (!PrettyPrint) return;
            writer.Write('\n');
            writer.Write(new string(' ', indent));
        }

        private void BeforeValue()
        {
            if (context.ExpectingValue)
            {
                context.ExpectingValue = false;
                return;
            }
            if (!context.IsArray && contexts.Count > 1)
            {
                throw new JsonException("A value in an object needs a property name first");
            }
            if (contexts.Count == 1 && context.Count > 0)
            {
                throw new JsonException("Only one top-level value can be written");
            }
            if (context.Count > 0) writer.Write(',');
            if (context.IsArray) NewLine();
            context.Count++;
        }

        public void Write(bool boolean)
        {
            BeforeValue();
            writer.Write(boolean ? "true" : "false");
        }

        public void Write(double number)
        {
            BeforeValue();
            string str = number.ToString("R", CultureInfo.InvariantCulture);
            writer.Write(str);
            if (str.IndexOf('.') < 0 && str.IndexOf('E') < 0 && str.IndexOf('N') < 0 && str.IndexOf('I') < 0)
            {
                writer.Write(".0");
            }
        }

        public void Write(decimal number)
        {
            BeforeValue();
            writer.Write(number.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(int number)
        {
            BeforeValue();
            writer.Write(number.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(long number)
        {
            BeforeValue();
            writer.Write(number.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(ulong number)
        {
            BeforeValue();
            writer.Write(number.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(string str)
        {
            BeforeValue();
            if (str == null)
            {
                writer.Write("null");
                return;
            }
            WriteString(str);
        }

        private void WriteString(string str)
        {
            writer.Write('"');
            foreach (char c in str)
            {
                switch (c)
                {
                    case '"': writer.Write("\\\""); break;
                    case '\\': writer.Write("\\\\"); break;
                    case '\n': writer.Write("\\n"); break;
                    case '\r': writer.Write("\\r"); break;
                    case '\t': writer.Write("\\t"); break;
                    case '\b': writer.Write("\\b"); break;
                    case '\f': writer.Write("\\f"); break;
                    default:
                        if (c < 0x20 || (c > 0x7e && !NoStringHex))
                        {
                            writer.Write("\\u");
                            writer.Write(((int)c).ToString("X4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            writer.Write(c);
                        }
                        break;
                }
            }
            writer.Write('"');
        }

        public void WriteArrayStart()
        {
            BeforeValue();
            writer.Write('[');
            context = new Context { IsArray = true };
            contexts.Push(context);
            indent += IndentValue;
        }

        public void WriteArrayEnd()
        {
            if (!context.IsArray) throw new JsonException("Can't close an array here");
            End(']');
        }

        public void WriteObjectStart()
        {
            BeforeValue();
            writer.Write('{');
            context = new Context { IsArray = false };
            contexts.Push(context);
            indent += IndentValue;
        }

        public void WriteObjectEnd()
        {
            if (context.IsArray || contexts.Count == 1) throw new JsonException("Can't close an object here");
            End('}');
        }

        private void End(char c)
        {
            if (context.ExpectingValue) throw new JsonException("A property has no value");
            bool any = context.Count > 0;
            contexts.Pop();
            context = contexts.Peek();
            indent -= IndentValue;
            if (any) NewLine();
            writer.Write(c);
        }

        public void WritePropertyName(string propertyName)
        {
            if (context.IsArray || contexts.Count == 1 || context.ExpectingValue)
            {
                throw new JsonException("A property name can only be written inside an object");
            }
            if (context.Count > 0) writer.Write(',');
            NewLine();
            WriteString(propertyName);
            writer.Write(PrettyPrint ? ": " : ":");
            context.Count++;
            context.ExpectingValue = true;
        }
    }
}
