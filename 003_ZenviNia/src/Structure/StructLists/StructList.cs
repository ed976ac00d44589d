/*
 * Represents a named list of node and element numbers and turns it into a tab-separated DEFINE
 * LIST record. Number sequences are joined with spaces and passed through lstDescr. lstDescr
 * tokenizes them with ParseListString, splits each token into a text prefix and a number with
 * interpretstring, and rewrites runs of consecutive numbers as "a TO b". ListCont is a separate
 * helper that writes sorted numbers with dash ranges instead.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Ifc = ZenviNia.Ifc;

using revitUSER = System.Windows.Forms;

namespace ZenviNia.Structure.StructLists
{
    public class StructList : StructObj
    {

        public String mNodeList = "";
        public String mElementList = "";
        internal bool m_bOverlaps = false;
        public StructList() { }
        /// <summary>
        /// An empty sequence leaves the matching list as an empty string instead of passing it
        /// through lstDescr.
        /// </summary>
        internal StructList(int id, string name, IEnumerable<int> nodeList, IEnumerable<int> elemList) : base(id, name)
        {
            if (nodeList.Count() > 0)
                mNodeList = lstDescr(String.Join(" ", nodeList));
            if (elemList.Count() > 0)
                mElementList = lstDescr(String.Join(" ", elemList));
        }
        /// <summary>
        /// The strings are stored as given, without compression.
        /// </summary>
        internal StructList(int id, string name, String nodeList, String elemList) : base(id, name)
        {
            mNodeList = nodeList;
            mElementList = elemList;
        }
        public override string ToString()
        {
            return "DEFINE\tLIST\t\"" + m_sName + "\"\tNODE_LIST\t" + mNodeList + "\tELEMENT_LIST\t" + mElementList + "\n";
        }
        internal void AddIFC(Ifc.IfcStructuralAnalysisModel model)
        {
            List<Ifc.IfcStructuralMember> mems = new List<Ifc.IfcStructuralMember>();
            if (mems.Count > 0)
                model.AddRelated(new Ifc.IfcGroup(mems) { Name = Name });
        }
        /// <summary>
        /// Splits a list string into tokens on spaces. Each parenthesis becomes its own token, and
        /// quoted text becomes one token with its quotes and inner spaces kept. For A (N1 "x y")
        /// the result is A, (, N1, "x y", ). An unclosed quote runs to the end of the string and
        /// still gets a closing quote.
        /// </summary>
        internal static string[] ParseListString(string strList)
        {
            string str = "";
            ArrayList alList = new ArrayList();
            for (int i = 0; i < strList.Length; i++)
            {
                char ch = strList[i];
                if (ch == '(')
                {
                    if (str != "")
                        alList.Add(str);
                    alList.Add("(");
                    str = "";
                }
                else if (ch == ')')
                {
                    if (str != "")
                        alList.Add(str);
                    alList.Add(")");
                    str = "";
                }
                else if (ch == '\"')
                {
                    if (str != "")
                        alList.Add(str);
                    // Skips the opening quote; the inner loop stops on the closing quote, which
                    // the outer loop's increment then steps past.
                    i++;
                    str = "\"";
                    for (; i < strList.Length; i++)
                    {
                        if (strList[i] == '\"')
                            break;
                        str += strList[i];
                    }
                    alList.Add(str + "\"");
                    str = "";
                }
                else if (ch == ' ')
                {
                    if (str != "")
                        alList.Add(str);
                    str = "";
                }
                else
                    str += strList[i].ToString();
            }
            if (str != "")
                alList.Add(str);
            return (string[])alList.ToArray(typeof(String));
        }
        /// <summary>
        /// Compresses runs of at least four tokens that share a prefix and rise by exactly 1 into
        /// "first TO last"; other tokens are copied with a trailing space. For 1 2 3 4 5 7 the
        /// result is "1 TO 5 7 ". A run is only started where three more tokens follow, and the
        /// last three tokens are copied verbatim, so "1 2 3" stays as it is.
        /// </summary>
        internal static string lstDescr(string strList)
        {
            string str = "";
            string[] strs = ParseListString(strList);
            int i = 0;
            for (; i <= strs.GetUpperBound(0) - 3; i++)
            {
                go g0 = interpretstring(strs[i]);
                if (g0 == null)
                    str += strs[i] + " ";
                else
                {
                    // The fourth token is checked first, then the third and the second, so a
                    // prefix or parse mismatch anywhere in the window emits the current token
                    // alone.
                    go g1 = interpretstring(strs[i + 3]);
                    if (g1 == null)
                        str += g0.m_cType + g0.m_iStart + " ";
                    else if (string.Compare(g0.m_cType, g1.m_cType, true) != 0)
                        str += g0.m_cType + g0.m_iStart + " ";
                    else
                    {
                        go g2 = interpretstring(strs[i + 2]);
                        if (g2 == null)
                            str += g0.m_cType + g0.m_iStart + " ";
                        else if (string.Compare(g0.m_cType, g2.m_cType, true) != 0)
                            str += g0.m_cType + g0.m_iStart + " ";
                        else
                        {
                            go g3 = interpretstring(strs[i + 1]);
                            if (g3 == null)
                                str += g0.m_cType + g0.m_iStart + " ";
                            else if (string.Compare(g0.m_cType, g3.m_cType, true) != 0)
                                str += g0.m_cType + g0.m_iStart + " ";
                            else
                            {
                                int iStep = g3.m_iStart - g0.m_iStart;
                                if (iStep > 0 && g2.m_iStart - g3.m_iStart == iStep && iStep == 1 && g1.m_iStart - g2.m_iStart == iStep)
                                {
                                    int iEnd = g1.m_iStart;
                                    // Extends the run past the four-token window while each next
                                    // token keeps the prefix and the +1 step; iEnd holds the last
                                    // number accepted.
                                    i += 4;
                                    for (; i <= strs.GetUpperBound(0); i++)
                                    {
                                        go g = interpretstring(strs[i]);
                                        if (g == null || string.Compare(g.m_cType, g0.m_cType, true) != 0 || g.m_iStart - iEnd != iStep)
                                            break;
                                        iEnd = g.m_iStart;
                                    }
                                    if (iEnd < (g0.m_iStart))
                                    {
                                        str += g0.m_cType + iEnd.ToString() + " ";
                                        iStep *= -1;
                                        iEnd = g0.m_iStart;
                                    }
                                    else
                                        str += g0.m_cType + g0.m_iStart + " ";
                                    // Steps back one so the outer loop's increment lands on the
                                    // token that ended the run.
                                    i--;
                                    str += "TO " + g0.m_cType + iEnd.ToString() + " ";
                                    if (iStep != 1)
                                        str += "STEP " + iStep.ToString() + " ";
                                }
                                else
                                    str += g0.m_cType + g0.m_iStart + " ";
                            }
                        }
                    }
                }
            }
            for (; i <= strs.GetUpperBound(0); i++)
                str += strs[i] + " ";
            return str;
        }
        /// <summary>
        /// Strips leading characters one at a time until the rest parses as an int, and returns the
        /// stripped text as the prefix: N12 gives ("N", 12) and 7 gives ("", 7). It returns null
        /// once the rest is one character or shorter and still not a number, so TO, ( and empty
        /// strings yield null.
        /// </summary>
        internal static go interpretstring(string s)
        {
            string str = s;
            string str0 = "";
            int iStart;

            while (int.TryParse(str, out iStart) == false)
            {
                if (str.Length <= 1)
                    return null;
                str0 += str.Substring(0, 1);
                str = str.Substring(1, str.Length - 1);
            }
            return new go(str0, iStart);
        }
        internal class go
        {
            internal string m_cType;
            internal int m_iStart;
            internal go(string Type, int Start) { m_cType = Type; m_iStart = Start; }
        }
        /// <summary>
        /// Sorts the caller's list in place, then writes consecutive numbers as dash ranges and
        /// gaps as spaces: 5 1 2 3 7 becomes "1-3 5 7". An empty list gives an empty string, and a
        /// repeated value breaks the run, so 2 2 gives "2 2".
        /// </summary>
        internal string ListCont(List<int> iArray)
        {
            iArray.Sort();
            string str = "";
            int iPrev = 0;
            int count = 0;
            for (int i = 0; i < iArray.Count; i++)
            {
                // The first value starts the text.
                if (i == 0)
                {
                    str += iArray[i].ToString();
                    count++;
                    iPrev = iArray[i];
                }
                else if ((iArray[i] - 1) == iPrev)
                {
                    count++;
                    // A run that reaches the last element is closed here, because the gap branch
                    // that normally closes runs is never reached.
                    if (i == iArray.Count - 1)
                    {
                        str += "-" + iArray[i].ToString();
                        break;
                    }
                    iPrev = iArray[i];
                }
                else
                {
                    // A count above 1 means the previous value ended a run, so that run's end is
                    // written before the new value.
                    if (count > 1)
                        str += '-' + iPrev.ToString() + ' ' + iArray[i].ToString();
                    else
                        str += ' ' + iArray[i].ToString();
                    count = 1;
                    iPrev = iArray[i];
                }
            }
            return str;
        }
    }
}
