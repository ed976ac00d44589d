/*
 * Writes attribute values in STEP physical-file syntax and reads one record's argument text back
 * into .NET objects. It also converts Guids to and from the 22-character IFC base-64 form. The
 * writers are independent static formatters. Reading starts at ParseArguments, which threads one
 * position through ParseList, ParseValue and ParseString by ref; each consumes its token and
 * leaves pos just past it. Parsed values come back as null, string, double, the small Step classes
 * or nested List<object>.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ZenviNia.STEP
{
    public interface ISTEPEntity
    {
        int StepId { get; }
    }

    /// <summary>
    /// An enumeration value read from a STEP file, written .NAME.
    /// </summary>
    public class StepEnum
    {
        public string Name;
        public override string ToString() { return "." + Name + "."; }
    }

    /// <summary>
    /// A reference to another entity, written #n.
    /// </summary>
    public class StepRef
    {
        public int Id;
    }

    /// <summary>
    /// A typed value such as IFCBOOLEAN(.T.).
    /// </summary>
    public class StepTyped
    {
        public string Type;
        public object Value;
    }

    /// <summary>
    /// The derived value, written *.
    /// </summary>
    public class StepDerived
    {
        /// <summary>
        /// ParseValue returns this one shared instance for every *, so a reference comparison
        /// identifies a derived value.
        /// </summary>
        public static readonly StepDerived Value = new StepDerived();
    }

    /// <summary>
    /// Formats and reads the values of ISO 10303-21 (STEP physical file) records.
    /// </summary>
    public static class ParserSTEP
    {
        public static string DoubleOptionalToString(double value)
        {
            // NaN marks an unset real and is written as the STEP null $; every other value goes to
            // DoubleToString.
            return double.IsNaN(value) ? "$" : DoubleToString(value);
        }

        /// <summary>
        /// A real always with its decimal point, as 1. or 1.5 or 1.E-05.
        /// </summary>
        public static string DoubleToString(double value)
        {
            string s = value.ToString("R", CultureInfo.InvariantCulture);
            int e = s.IndexOfAny(new[] { 'E', 'e' });
            // Splits at the exponent: 1E-05 gives mantissa 1 and exponent E-05, which becomes
            // 1.E-05 once the point is added; 1.5 already has a point and stays 1.5.
            string mantissa = e < 0 ? s : s.Substring(0, e), exponent = e < 0 ? "" : "E" + s.Substring(e + 1);
            // STEP reals need a decimal point, so 2 is written 2. to avoid being read as an
            // integer.
            if (!mantissa.Contains("."))
                mantissa += ".";
            return mantissa + exponent;
        }

        public static string BoolToString(bool value)
        {
            return value ? ".T." : ".F.";
        }

        /// <summary>
        /// A quoted string: a quote doubled, a backslash doubled, and characters past ASCII as
        /// \X2\ hex \X0\.
        /// </summary>
        public static string StringToString(string value)
        {
            // A null string becomes the unset marker $, not the empty quoted string ''.
            if (value == null)
                return "$";
            StringBuilder sb = new StringBuilder("'");
            foreach (char c in value)
            {
                // Each UTF-16 unit is handled on its own: it's becomes 'it''s', and U+00E9 becomes
                // \X2\00E9\X0\. Control characters below 32 are encoded the same way.
                if (c == '\'')
                    sb.Append("''");
                else if (c == '\\')
                    sb.Append("\\\\");
                else if (c < 32 || c > 126)
                    sb.Append("\\X2\\").Append(((int)c).ToString("X4")).Append("\\X0\\");
                else
                    sb.Append(c);
            }
            return sb.Append('\'').ToString();
        }

        public static string ListToString(IEnumerable<string> items)
        {
            // Joins already formatted items with commas inside brackets; an empty sequence gives
            // ().
            return "(" + string.Join(",", items) + ")";
        }

        /// <summary>
        /// Reads the attribute list of one record (the text between its outer brackets) into
        /// values: null for $, strings, doubles, StepEnum, StepRef, StepTyped, StepDerived and
        /// lists of these.
        /// </summary>
        public static List<object> ParseArguments(string text)
        {
            int pos = 0;
            // The top level is parsed with nested false, so a stray ) is skipped rather than
            // ending the list. For example, #1,'A',$,(1.,2.) gives StepRef 1, "A", null and a list
            // of 1.0 and 2.0.
            return ParseList(text, ref pos, false);
        }

        private static List<object> ParseList(string s, ref int pos, bool nested)
        {
            List<object> items = new List<object>();
            while (pos < s.Length)
            {
                SkipBlanks(s, ref pos);
                if (pos >= s.Length)
                    break;
                char c = s[pos];
                // A ) ends a nested list and returns to the caller with pos past it; at top level
                // it is just passed over.
                if (c == ')')
                {
                    pos++;
                    if (nested)
                        return items;
                    continue;
                }
                // Commas are only separators, so (1,,2) yields two items; a null needs an explicit
                // $.
                if (c == ',')
                {
                    pos++;
                    continue;
                }
                items.Add(ParseValue(s, ref pos));
            }
            return items;
        }

        private static void SkipBlanks(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                pos++;
        }

        private static object ParseValue(string s, ref int pos)
        {
            char c = s[pos];
            if (c == '$')
            {
                pos++;
                return null;
            }
            if (c == '*')
            {
                pos++;
                return StepDerived.Value;
            }
            if (c == '(')
            {
                pos++;
                return ParseList(s, ref pos, true);
            }
            if (c == '\'')
                return ParseString(s, ref pos);
            // An enum runs to the next dot: .T. gives Name T. Without a closing dot, IndexOf
            // returns -1 and Substring throws.
            if (c == '.')
            {
                int end = s.IndexOf('.', pos + 1);
                string name = s.Substring(pos + 1, end - pos - 1);
                pos = end + 1;
                return new StepEnum { Name = name };
            }
            if (c == '#')
            {
                // For #12 the digits give Id 12; a # with no digits makes int.Parse throw.
                int start = ++pos;
                while (pos < s.Length && char.IsDigit(s[pos]))
                    pos++;
                return new StepRef { Id = int.Parse(s.Substring(start, pos - start), CultureInfo.InvariantCulture) };
            }
            // For IFCBOOLEAN(.T.), the name is read, the ( is stepped over unchecked, and the
            // contents are parsed. A single value is unwrapped to the StepEnum T, while zero or
            // several values stay a list.
            if (char.IsLetter(c))
            {
                int start = pos;
                while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_'))
                    pos++;
                string type = s.Substring(start, pos - start);
                SkipBlanks(s, ref pos);
                pos++;
                List<object> inner = ParseList(s, ref pos, true);
                return new StepTyped { Type = type, Value = inner.Count == 1 ? inner[0] : inner };
            }
            // Every number becomes a double, so 3 and 3. both parse to 3.0 and integers are not
            // told apart; -1.5E-3 gives -0.0015.
            int numStart = pos;
            while (pos < s.Length && "+-.0123456789Ee".IndexOf(s[pos]) >= 0)
                pos++;
            return double.Parse(s.Substring(numStart, pos - numStart), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string ParseString(string s, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            pos++;
            while (pos < s.Length)
            {
                char c = s[pos];
                // A doubled quote is one literal quote. A lone quote ends the string and leaves
                // pos after it; text with no closing quote returns what was read up to the end.
                if (c == '\'')
                {
                    if (pos + 1 < s.Length && s[pos + 1] == '\'')
                    {
                        sb.Append('\'');
                        pos += 2;
                        continue;
                    }
                    pos++;
                    break;
                }
                if (c == '\\' && pos + 1 < s.Length && s[pos + 1] == '\\')
                {
                    sb.Append('\\');
                    pos += 2;
                    continue;
                }
                // Reads four hex digits per character until \X0\, mirroring StringToString:
                // \X2\00E9\X0\ gives é.
                if (string.CompareOrdinal(s, pos, "\\X2\\", 0, 4) == 0)
                {
                    pos += 4;
                    while (string.CompareOrdinal(s, pos, "\\X0\\", 0, 4) != 0)
                    {
                        sb.Append((char)Convert.ToInt32(s.Substring(pos, 4), 16));
                        pos += 4;
                    }
                    pos += 4;
                    continue;
                }
                sb.Append(c);
                pos++;
            }
            return sb.ToString();
        }

        private const string Base64 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        /// <summary>
        /// The 22-character IFC form of a Guid: its 128 bits in the IFC base-64 alphabet.
        /// </summary>
        public static string EncodeGuid(Guid guid)
        {
            byte[] b = guid.ToByteArray();
            // ToByteArray stores the first three fields little-endian, so they are swapped to give
            // the bytes in the order of the Guid's hex text.
            byte[] n = { b[3], b[2], b[1], b[0], b[5], b[4], b[7], b[6], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15] };
            // BigInteger reads little-endian two's complement, so the bytes are reversed and a
            // zero byte appended to keep the value non-negative.
            System.Numerics.BigInteger v = new System.Numerics.BigInteger(n.Reverse().Concat(new byte[] { 0 }).ToArray());
            char[] chars = new char[22];
            // 22 digits of 6 bits give 132 bits, so the first character carries only the top 2
            // bits; Guid.Empty encodes as 22 zero characters.
            for (int i = 21; i >= 0; i--)
            {
                chars[i] = Base64[(int)(v % 64)];
                v /= 64;
            }
            return new string(chars);
        }

        public static Guid DecodeGuid(string text)
        {
            // Wrong length, null, or any character outside the alphabet returns Guid.Empty instead
            // of throwing.
            if (string.IsNullOrEmpty(text) || text.Length != 22)
                return Guid.Empty;
            System.Numerics.BigInteger v = 0;
            foreach (char c in text)
            {
                int d = Base64.IndexOf(c);
                if (d < 0)
                    return Guid.Empty;
                v = v * 64 + d;
            }
            // ToByteArray drops leading zero bytes, so padding then taking 16 restores full width
            // before reversing to big-endian; all zeros decodes to Guid.Empty.
            byte[] raw = v.ToByteArray().Concat(new byte[17]).Take(16).Reverse().ToArray();
            // This undoes the field swap in EncodeGuid, so decoding an encoded Guid returns the
            // same Guid.
            byte[] b = { raw[3], raw[2], raw[1], raw[0], raw[5], raw[4], raw[7], raw[6], raw[8], raw[9], raw[10], raw[11], raw[12], raw[13], raw[14], raw[15] };
            return new Guid(b);
        }
    }
}
