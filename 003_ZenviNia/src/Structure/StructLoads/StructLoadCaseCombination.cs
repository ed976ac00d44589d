using System;
using System.Collections.Generic;
using ZenviNia.Ifc;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// Load case combination
    /// </summary>
    public class StructLoadCaseCombination : StructLoadAggregate
    {
        /// <summary>
        /// Load case ident string
        /// </summary>
        public string mDef = "";
        /// <summary>
        /// Ifc Load Group
        /// </summary>
        IfcStructuralLoadGroup mIfc = null;
        /// <summary>
        /// Normal Constructor for LoadCaseCombination
        /// </summary>
        public StructLoadCaseCombination() { }
        /// <summary>
        /// Constructor for LoadCaseCombination
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="title">Title</param>
        /// <param name="combination">LoadCase ident string</param>
        public StructLoadCaseCombination(int id, string title, string combination) : base(id, title) { mDef = combination; }
        /// <summary>
        /// Constructor for LoadCaseCombination
        /// </summary>
        /// <param name="caseID">ID</param>
        /// <param name="title">Title</param>
        protected StructLoadCaseCombination(int caseID, string title) : base(caseID, title)
        {
        }
        /// <summary>
        /// Parse StructLoadCaseCombination
        /// </summary>
        /// <param name="str">String</param>
        /// <returns>Resulting StructLoadCaseCombination</returns>
        internal static StructLoadCaseCombination Parse(string str)
        {
            // getFields output goes straight to parse, which treats a null list as no combination.
            return parse(getFields(str));
        }
        /// <summary>
        /// Parse StructLoadCaseCombination
        /// </summary>
        /// <param name="fields">String components</param>
        /// <returns>Resulting StructLoadCaseCombination</returns>
        internal static StructLoadCaseCombination parse(List<string> fields)
        {
            if (fields == null)
                return null;
            // The first field's keyword is compared case-insensitively, so "combo" also matches.
            if (string.Compare(FieldParser.Keyword(fields[0]), "COMBO", true) == 0)
                return new StructLoadCaseCombination(int.Parse(fields[1]), fields[2], fields[3]);
            return null;
        }
        /// <summary>
        /// Get list of LoadCases associated with combination
        /// </summary>
        /// <returns>List of load cases</returns>
        public List<Tuple<double, StructLoadCase>> Cases()
        {
            List<Tuple<double, StructLoadCase>> ret = new List<Tuple<double, StructLoadCase>>();
            // mDef is read as terms of an optional factor, 'A' and a load case number, joined by
            // '+', '-' or spaces. Example: "1.5A1-0.9A2" gives (1.5, case 1) and (-0.9, case 2).
            int l = mDef.Length;
            int i = 0;
            int j = 1;
            string num = "";
            // i is also advanced inside the 'A' branch; the loop increment then steps past the
            // character that ended the number.
            for (; i < l; i++)
            {
                char c = mDef[i];
                if(c == 'A')
                {
                    double factor = 1;
                    // An empty or unparsable factor means 1, so "A3" has factor 1.
                    if(!double.TryParse(num, System.Globalization.NumberStyles.Float, ggBasic.niDOT, out factor))
                        factor = 1;
                    // Reads the character after 'A'; an 'A' as the last character reads past the
                    // end and throws.
                    c = mDef[++i];
                    num = "";
                    while (char.IsDigit(c))
                    {
                        num += c.ToString();
                        if (++i == l)
                            break;
                        c = mDef[i];
                    }
                    int val = 0;
                    if( int.TryParse(num, out val))
                    {
                        // Case numbers are looked up in the model's cases; only found cases are
                        // added, others are silently dropped.
                        StructLoadCase sl = mModel.Database.Cases[val];
                        if (sl != null)
                            ret.Add(new Tuple<double, StructLoadCase>(factor*j, sl));
                    }
                    // Sign and number buffer reset so the next term starts fresh.
                    j = 1;
                    num = "";
                }
                // The character that ended the number is still processed here, so a '-' directly
                // after the case number sets the sign of the next term.
                switch(c)
                {
                    case ' ':
                    case '+':
                        break;
                    case '-':
                        j = -1;
                        break;
                    default:
                        // Anything other than space, '+' or '-' collects into num; this includes
                        // the digits and decimal point of the next factor.
                        num += c.ToString();
                        break;
                }
            }
            return ret;
        }
        /// <summary>
        /// Adds combination to Ifc model (no action)
        /// </summary>
        /// <param name="im">Ifc Structural Analysis Model</param>
        /// <param name="ifc2TargetIds">Target ids</param>
        internal void addToIfc(IfcStructuralAnalysisModel im, List<int> ifc2TargetIds)
        {
        }
    }
}
