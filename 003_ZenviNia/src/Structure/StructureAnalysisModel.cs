/*
 * Moves a structural model between a tab-separated text file, objects in the Rhino document, and
 * an IFC database. ExportText walks materials, nodes, elements, sections, 2D properties,
 * constraints, lists, load cases, loads and stages in a fixed order. While it does so it buffers
 * secondary lines such as releases, supports, springs, set names and load groups, and writes each
 * group after its main block. ReadFile and ParseText fill the database from star-headed sections
 * of a text file, and DrawModel calls the Draw methods according to the shared
 * StructureModel.Options flags. Several of those Draw methods stop after 150 items when the
 * licence check does not answer Valid. ToDatabaseIfc builds a building with grids, storeys sorted
 * by elevation, materials, analysis nodes and members, and slabs from collected faces, then adds
 * loads, combinations and lists when structural analysis is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

using ZenviNia.Ifc;
using ZenviNia.Structure.Elements;
using ZenviNia.Geometry;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLists;
using ZenviNia.GGRhino;

namespace ZenviNia.Structure
{
    
    public partial class StructureAnalysisModel : StructureModel
    {
        /// <summary>
        /// Holds three strings that all default to empty; ToDatabaseIfc uses a non-empty Title as
        /// both the project name and the building name.
        /// </summary>
        public class ModelInformation
        {
            public string Title { get { return mTitle; } set { mTitle = value; } }
            public string SubTitle { get { return mSubTitle; } set { mSubTitle = value; } }
            public string JobNumber { get { return mJobNumber; } set { mJobNumber = value; } }
            private string mTitle = "", mSubTitle = "", mJobNumber = "";
        }
        /// <summary>
        /// Key of the user string on Rhino object attributes. ShowModelObjects reads its value back
        /// to parse an element or node, and PrepareDocument selects every object whose value under
        /// this key is non-empty.
        /// </summary>
        internal static string ObjectUserKey = "StructObject";
        /// <summary>
        /// Name handed to makeLayers in PrepareLayers. ShowModelObjects also splits user strings on
        /// each of its characters separately, because string.Split with a char array breaks at any
        /// character in the array.
        /// </summary>
        internal static string ModelLayerName = "StructObject";
        internal static string FileDescription = "Structural analysis file";
        /// <summary>
        /// Filter passed to the file chooser when ReadFile is called with a null or empty path.
        /// </summary>
        internal static string OpenFileFilter = "All files|*.*";
        internal static string DefaultModelName = "Model";
        internal static string DefaultModelPath = "";

        internal bool OptionFlag = false;
        /// <summary>
        /// Writes the whole model as tab-separated text to options.DocumentPath, or to a path
        /// picked in a save dialog when that is empty, and returns false only if the dialog is
        /// cancelled. Sections are written in a fixed order: header, materials, nodes, elements,
        /// releases, reference points, sections, 2D properties, set names, supports, springs,
        /// constraints, lists, analysis cases, load groups, per-case loads and stages. Supports,
        /// springs, set names and load groups are gathered in earlier loops so they can follow the
        /// blocks that produce them.
        /// </summary>
        internal bool ExportText(BakeOptions options, ref string sFilePath)
        {
            string str = options.DocumentPath;
            if (string.IsNullOrEmpty(str))
            {
                // The dialog is shown only when the options carry no path. Cancelling returns
                // false before any file is opened or created.
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "All supported formats|*.str;*.gwa;*.json;*.tcl;.*.cls;*.s2k;*.std;*.sdnx;*.ette;*.xmlfe;*.std;*.xml;*.gal;*.atr;*.sof";
                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                    return false;
                str = saveFileDialog.FileName;
            }
            // The false argument suppresses the UTF-8 byte order mark, so the file starts directly
            // with the first comment line.
            UTF8Encoding encoding = new UTF8Encoding(false);
            // The leading dot is dropped from the extension; a path with no extension gives an
            // empty string.
            string ext = Path.GetExtension(str).TrimStart('.');
            // The false append flag truncates any existing file at the path instead of adding to
            // it.
            StreamWriter writer = new StreamWriter(str, false, encoding);
            writer.WriteLine("! Written by calleVex");
            // The revision line depends on the extension, compared ignoring case: "model.GWA"
            // gives "GWA", which matches and writes the bare GEN_REV form. Any other extension, or
            // none, writes the SET form.
            if (string.Compare(ext, "gwa", StringComparison.OrdinalIgnoreCase) == 0)
                writer.WriteLine("GEN_REV\t");
            else
                writer.WriteLine("SET\tGEN_REV\tRelease\t");
            writer.WriteLine("! Written by calleVex (" + j.afr + " - " + j.puw);
            DateTime now = DateTime.Now;
            // Year, month and day are joined with slashes and no zero padding, so a single-digit
            // month or day is written as one digit.
            writer.WriteLine("HEADER\tDATE:" + now.Year.ToString() + "/" + now.Month.ToString() + "/" + now.Day.ToString());
            writer.WriteLine("! Written by calleVex");
            writer.WriteLine("");
            writer.WriteLine("! Tolerance values");
            writer.WriteLine("TOLERANCE\tNODE\t");
            writer.WriteLine("");
            writer.WriteLine("TOLERANCE\tCONSTRAINT \t");
            writer.WriteLine("TOLERANCE\tRELEASE\t");
            writer.WriteLine("! TITLE");
            writer.WriteLine("");
            writer.WriteLine("TITLE\tJOB\tPART\tSUB\tCALC");
            writer.WriteLine("! Written by calleVex");
            writer.WriteLine("! Materials");
            writer.WriteLine("");
            writer.WriteLine("! SET\tRELAX_MAT\tDescription\tGUID\tIS_ACI\tIS_EN  Type...");
            writer.WriteLine("!MAT\tNum\tName\tColour\tAnalysis\tType\tE\tnu\trho\talpha\tDamping\tG\tsigy\tsigc\tsuts\tcomps\tmcf\tWF_sx\tWF_sy\tWF_sz");
            writer.WriteLine("! Written by calleVex");
            // Materials.Last is the highest index in use, and the loop runs from 1 to Last
            // inclusive, skipping nulls. If Last is zero or less, the whole material block,
            // including its column headers, is left out.
            int num1 = Database.Materials.Last;
            List<string> relaxLines;
            if (num1 > 0)
            {
                writer.WriteLine("");
                writer.WriteLine("! Materials");
                writer.WriteLine("!\t\t\tside\tside\t\t\t\t\t\t\t\t\t\t\t\tsg");
                writer.WriteLine("!\t\t\tsg\tinfo\t\t\t\talpha\t\t\t\t\t\t\t\t\tmcf\tWF_sx\tWF_sy\tWF_sz");
                writer.WriteLine("!Num\tName\tcolour\tanalysis\tE\tnu\trho\t(1E-5)\tG\tsigy\tsigc\tsigt\tcomp\tmcf\tWF_sx\tWF_sy\tWF_sz");
                writer.WriteLine("MAT\t\tNum\tName\tcolour\tType\tE\tnu\trho\talpha\tG\tsigy\tsigc\tsuts\tcomps\tmcf\tWF_sx\tWF_sy\tWF_sz");
                writer.WriteLine("!");
                writer.WriteLine("!");
                // Each material that is written also queues one RELAX_MAT line, and the queued
                // lines are emitted as a group after all MAT lines.
                relaxLines = new List<string>();
                for (int index = 1; index <= num1; ++index)
                {
                    StructMaterial material = Database.Materials[index];
                    if (material != null)
                    {
                        string str1 = material.coq.ToString();
                        // The MAT line is built from 18 pieces that alternate between values and
                        // tab separators, then concatenated once. Every numeric value goes through
                        // the ggBasic.niDOT format.
                        string[] strArray = new string[18];
                        strArray[0] = "MAT\t";
                        // The material's index in the database, not a stored ID, is written as its
                        // number, and the RELAX_MAT line below uses the same index.
                        strArray[1] = index.ToString();
                        strArray[2] = "\t";
                        strArray[3] = str1;
                        strArray[4] = "\t";
                        strArray[5] = material.Name;
                        strArray[6] = "\t";
                        strArray[7] = material.coo.ToString();
                        strArray[8] = "\t";
                        double num2 = material.E;
                        strArray[9] = num2.ToString(ggBasic.niDOT);
                        strArray[10] = "\t";
                        strArray[11] = material.cog.ToString(ggBasic.niDOT);
                        strArray[12] = "\t";
                        strArray[13] = material.coj.ToString(ggBasic.niDOT);
                        strArray[14] = "\t";
                        strArray[15] = material.unitWeight.ToString(ggBasic.niDOT);
                        strArray[16] = "\t";
                        // The last field is the unit weight divided by 9.806 (standard gravity); for
                        // example, 7850 becomes about 800.5.
                        num2 = material.unitWeight / 9.806;
                        strArray[17] = num2.ToString(ggBasic.niDOT);
                        string str3 = string.Concat(strArray);
                        writer.WriteLine(str3);
                        relaxLines.Add("SET\tRELAX_MAT\t" + index.ToString() + "\t0\t0");
                    }
                }
                if (relaxLines.Count > 0)
                {
                    writer.WriteLine("");
                    writer.WriteLine("! Note: SET RELAX_MAT seems to NOT work in GSA");
                    writer.WriteLine("! Also noted in GSA manual");
                    foreach (string line in relaxLines)
                        writer.WriteLine(line);
                    writer.WriteLine("");
                    relaxLines.Clear();
                }
            }

            // Both are HashSets, so a name used by several restraints, constraints or loads is
            // written only once in its list.
            HashSet<string> setNames = new HashSet<string>();
            HashSet<string> loadGroups = new HashSet<string>();

            writer.WriteLine("! Nodes");
            writer.WriteLine("! NODE NUM AUTOCONNECT? q? q? x y z N_G N_M N_M_Cat Description group_ID");
            // Restraint lines are buffered while each node line is written, and written later
            // after the set list: plain restraints go to supportLines, spring supports to
            // springLines.
            List<string> supportLines = new List<string>();
            List<string> springLines = new List<string>();
            foreach (StructNode node in Database.Nodes)
            {
                if (node != null)
                {
                    // The node line is whatever StructNode.ToString produces, written straight
                    // away.
                    string line = node.ToString();
                    writer.WriteLine(line);
                    if (node.mRestraint != null)
                    {
                        // The restraint name joins the set list even when every flag is false and
                        // no support line is produced.
                        if (!string.IsNullOrEmpty(node.mRestraint.mName))
                            setNames.Add(node.mRestraint.mName);
                        StructNodeRestraint restraint = node.mRestraint;
                        // A restraint that is a StructNodeSupport always gives a spring line,
                        // whatever its flags. Any other restraint gives a support line only if at
                        // least one of its six flags is true.
                        StructNodeSupport structNodeSupport = restraint as StructNodeSupport;
                        if (structNodeSupport != null)
                        {
                            // Each stiffness is divided by 1000 before writing; for example, an
                            // mKX of 25000 is written as 25.
                            double d1 = structNodeSupport.mKX / 1000.0;
                            double d2 = structNodeSupport.mKY / 1000.0;
                            double d3 = structNodeSupport.mKZ / 1000.0;
                            double d4 = structNodeSupport.mKXX / 1000.0;
                            double d5 = structNodeSupport.mKYY / 1000.0;
                            double d6 = structNodeSupport.mKZZ / 1000.0;
                            // The six FREE/FIX words and the spring values are separated by tabs.
                            string str1 = "NODE\tREST\t" + node.ID.ToString() + "\t" + (structNodeSupport.X ? "FREE\t" : "FIX\t") + (structNodeSupport.Y ? "FREE\t" : "FIX\t") + (structNodeSupport.Z ? "FREE\t" : "FIX\t") + (structNodeSupport.XX ? "FREE\t" : "FIX\t") + (structNodeSupport.YY ? "FREE\t" : "FIX\t") + (structNodeSupport.ZZ ? "FREE\t" : "FIX\t") + d1.ToString(ggBasic.niDOT) + "\t" + d2.ToString(ggBasic.niDOT) + "\t" + d3.ToString(ggBasic.niDOT) + "\t" + d4.ToString(ggBasic.niDOT) + "\t" + d5.ToString(ggBasic.niDOT) + "\t" + d6.ToString(ggBasic.niDOT) + "\t" + (string.IsNullOrEmpty(restraint.mName) ? "" : "\"" + restraint.mName + "\"") + "\tRIGID";
                            springLines.Add(str1);
                        }
                        else if (restraint.X || restraint.Y || restraint.Z || restraint.XX || restraint.YY || restraint.ZZ)
                        {
                            // In this branch a true flag writes 1. With X, Y and Z true and all
                            // three rotations false, the code string is "111000", and the node ID
                            // precedes it in the support line.
                            string str1 = (restraint.X ? "1" : "0") + (restraint.Y ? "1" : "0") + (restraint.Z ? "1" : "0") + (restraint.XX ? "1" : "0") + (restraint.YY ? "1" : "0") + (restraint.ZZ ? "1" : "0");
                            supportLines.Add("MEMBER\tSUPPORT\t" + node.ID.ToString() + "\t" + str1 + (string.IsNullOrEmpty(restraint.mName) ? "" : "\t\"" + restraint.mName + "\""));
                        }
                    }
                }
            }
            writer.WriteLine("");
            writer.WriteLine("! Element Release");
            writer.WriteLine("! SET\tMEMB_RELEASE\tApp_Id\tDescription GUID Type posx_start posy_start posz_start mod_posx_end mod_posy_end mod_posz_end Ax1x Ax1y Ax1z Ax2x Ax2y Ax2z status Nstart Vystart Vzstart Mzstart Mystart Mxstart moveYstart moveZstart moveXstart Nend Vyend Vzend Mzend Myend Mxend moveYend moveZend moveXend");
            writer.WriteLine("! Note: local axes are specified as vectors base on the axes of the Element");
            writer.WriteLine("!\tHence 1,0,0  0,1,0 is default, 1,0,0 1,0,0 joint fixed in all DOF");
            writer.WriteLine("! Note: moveYstart used for eccentricity");
            // Release pairs and reference-point lines are collected per element and written after
            // every element line.
            List<string> releaseLines = new List<string>();
            List<string> refPointLines = new List<string>();
            foreach (ZenviNia.Structure.Elements.StructElem structElem in Database.Elements)
            {
                if (structElem != null)
                {
                    // The element line comes from StructElem.ToString and is written for every
                    // non-null element, finite or not.
                    string line = structElem.ToString();
                    writer.WriteLine(line);
                    // Release and offset lines are collected only for elements that are not finite
                    // elements.
                    if (!structElem.isFiniteElement())
                    {
                        // At least two release entries are needed: index 0 is read as the start
                        // and index 1 as the end. Any further entries are not written.
                        if (structElem.mReleases != null && structElem.mReleases.Length > 1)
                        {
                            StructElementRelease startRelease = structElem.mReleases[0];
                            StructElementRelease endRelease = structElem.mReleases[1];
                            // A release pair is written only if at least one of the twelve start
                            // and end flags is true, so fully continuous elements add nothing.
                            if (startRelease.x || startRelease.y || startRelease.z || startRelease.xx || startRelease.yy || startRelease.zz || endRelease.x || endRelease.y || endRelease.z || endRelease.xx || endRelease.yy || endRelease.zz)
                            {
                                // Each released element adds two lines: one carrying the element
                                // ID and the start codes, and one led by a tab carrying the end
                                // codes. The six PIN or CONT tokens are joined with no separator;
                                // start x and y released gives "PINPINCONTCONTCONTCONT".
                                releaseLines.Add("ELEMENT\tRELEASE\t" + structElem.ID.ToString() + "\tPINNED\t" + (startRelease.x ? "PIN" : "CONT") + (startRelease.y ? "PIN" : "CONT") + (startRelease.z ? "PIN" : "CONT") + (startRelease.xx ? "PIN" : "CONT") + (startRelease.yy ? "PIN" : "CONT") + (startRelease.zz ? "PIN" : "CONT") + "");
                                releaseLines.Add("\tPINNED\t" + (endRelease.x ? "PIN" : "CONT") + (endRelease.y ? "PIN" : "CONT") + (endRelease.z ? "PIN" : "CONT") + (endRelease.xx ? "PIN" : "CONT") + (endRelease.yy ? "PIN" : "CONT") + (endRelease.zz ? "PIN" : "CONT") + "");
                            }
                        }
                        // Offsets also need two entries, index 0 for the start and index 1 for the
                        // end.
                        if (structElem.Offsets != null && structElem.Offsets.Length > 1)
                        {
                            Vector3d startOffset = structElem.Offsets[0];
                            Vector3d endOffset = structElem.Offsets[1];
                            // A REFPT line is written when either end offset is not tiny. The
                            // constant 0 after the ID is followed by the start X, Y, Z and then
                            // the end X, Y, Z.
                            if (!startOffset.IsTiny() || !endOffset.IsTiny())
                            {
                                string str1 = "ELEMENT\tREFPT\t" + structElem.ID.ToString() + "\t0\t" + startOffset.X.ToString(ggBasic.niDOT) + "\t" + startOffset.Y.ToString(ggBasic.niDOT) + "\t" + startOffset.Z.ToString(ggBasic.niDOT) + "\t" + endOffset.X.ToString(ggBasic.niDOT) + "\t" + endOffset.Y.ToString(ggBasic.niDOT) + "\t" + endOffset.Z.ToString(ggBasic.niDOT) + "\tREF";
                                refPointLines.Add(str1);
                            }
                        }
                    }
                }
            }
            writer.WriteLine("");
            if (releaseLines.Count > 0)
            {
                writer.WriteLine("! Start / End Release");
                writer.WriteLine("! SET\tMEMBER_RELEASE\tNum\tDescription\tGUID \tType stiff Fr_Mxx stiff Fr_Mxx Sin_Inc? Sin_Bet");
                writer.WriteLine("! Note: Bady naming convention, in fact is 3 translational followed by 3 rotational");
                foreach (string line in releaseLines)
                    writer.WriteLine(line);
                writer.WriteLine("");
            }
            if (refPointLines.Count > 0)
            {
                writer.WriteLine("! Element Orientation Refrence Points");
                writer.WriteLine("! SET\tMEMBER_RELEASE\tNum\tDescription\tGUID \tType stiff Fr_Mxx stiff Fr_Mxx Sin_Inc? Sin_Bet");
                writer.WriteLine("! Note: Bady naming convention, in fact is 3 translational followed by 3 rotational");
                foreach (string line in refPointLines)
                    writer.WriteLine(line);
                writer.WriteLine("");
            }
            List<string> sectionLines = new List<string>();
            List<string> prop2DLines = new List<string>();
            foreach (StructPropSec structProp1D in Database.Sections)
            {
                if (structProp1D != null)
                {
                    // The section data is initialised on demand, so the type checks below see a
                    // filled GGLibProfile when initSection succeeds.
                    if (structProp1D.GGLibProfile == null)
                        structProp1D.initSection(false);
                    string str1 = "\t";
                    string str2 = "";
                    // The common prefix carries the section ID, its name and a trailing tab; each
                    // profile branch below appends a shape code and its dimensions.
                    string str3 = "SET_SECTION\tANGLE\t\tMAT\t" + structProp1D.ID.ToString() + "\t" + structProp1D.Name + str1;
                    // The type tests run in order and the first match wins, so a profile that
                    // matches more than one test takes the earlier branch.
                    if (structProp1D.GGLibProfile is StructRHSProperties structRhsProperties)
                        str2 = str3 + "0\tCSC\t1\t" + structRhsProperties.h.ToString(ggBasic.niDOT) + "\t" + structRhsProperties.b.ToString(ggBasic.niDOT) + "\t" + structRhsProperties.tw.ToString(ggBasic.niDOT) + "\t" + structRhsProperties.Flange.ToString(ggBasic.niDOT) + "";
                    else if (structProp1D.GGLibProfile is StructRectProperties structRectProperties)
                        str2 = str3 + "0\tCSR\t1\t" + structRectProperties.h.ToString(ggBasic.niDOT) + "\t" + structRectProperties.b.ToString(ggBasic.niDOT) + "";
                    else if (structProp1D.GGLibProfile is StructCHSProperties structChsProperties)
                        str2 = str3 + "0\tCSTUBE\t1\t" + structChsProperties.d.ToString(ggBasic.niDOT) + "\t" + structChsProperties.t.ToString(ggBasic.niDOT) + "";
                    else if (structProp1D.GGLibProfile is StructCircProperties structCircProperties)
                        str2 = str3 + "0\tCSTUBE\t1\t" + structCircProperties.d.ToString(ggBasic.niDOT) + "\tCSTUBE\t1";
                    else if (structProp1D.GGLibProfile is StructAsymmetricIProperties structAsymmetricIProperties)
                        str2 = str3 + "0\tCSA\t1\t" + structAsymmetricIProperties.h.ToString(ggBasic.niDOT) + "\t" + structAsymmetricIProperties.bTop.ToString(ggBasic.niDOT) + "\t" + structAsymmetricIProperties.tw.ToString(ggBasic.niDOT) + "\t" + structAsymmetricIProperties.tfTop.ToString(ggBasic.niDOT) + "\t" + structAsymmetricIProperties.b.ToString(ggBasic.niDOT) + "\t" + structAsymmetricIProperties.tfBottom.ToString(ggBasic.niDOT) + "";
                    else if (structProp1D.GGLibProfile is StructIProperties structIProperties)
                        str2 = str3 + "0\tCSI\t1\t" + structIProperties.h.ToString(ggBasic.niDOT) + "\t" + structIProperties.b.ToString(ggBasic.niDOT) + "\t" + structIProperties.tw.ToString(ggBasic.niDOT) + "\t" + structIProperties.tf.ToString(ggBasic.niDOT) + "\t" + structIProperties.b.ToString(ggBasic.niDOT) + "\t" + structIProperties.tf.ToString(ggBasic.niDOT) + "\t" + (double.IsNaN(structIProperties.r) ? 0.0 : structIProperties.r).ToString(ggBasic.niDOT) + "\t" + (double.IsNaN(structIProperties.er) ? 0.0 : structIProperties.er).ToString(ggBasic.niDOT) + "\t";
                    // Profiles matching none of the type tests leave str2 empty and produce no
                    // SET_SECTION line, though the section still exists in the database.
                    if (!string.IsNullOrEmpty(str2))
                        sectionLines.Add(str2);
                }
            }
            // Each non-null 2D property contributes its ToString text, which is written as a block
            // after the sections.
            foreach (Struct2DProp struct2Dprop in Database.S2Dpropes)
            {
                if (struct2Dprop != null)
                {
                    string str1 = struct2Dprop.ToString();
                    prop2DLines.Add(str1);
                }
            }
            writer.WriteLine("");
            if (sectionLines != null && sectionLines.Count > 0)
            {
                writer.WriteLine("! SET_SECTION  section_ID Ang? Ref refx Type pa1 pa2 pa3 pa4...");
                writer.WriteLine("! SET\tPROP_MEMBER 0  Prop_ID Num\tDescription\tGUID\tColour\tMatID\tType\t  Ax1x Ax1y Ax1z Ax2x Ax2y Ax2z \tSectionID\tN\tXYS_1\tXY_1\tXY_2\tXYS_2\tZO_y1\tZO_y2\tZO_z1\tZO_z2\tZp_y1\tZp_y2\tZp_z1\tZp_z2\tAs_y\tAs_z\tFO_1\tFO_2\tFP_1\tFP_2\tFB_1\tFB_2\tFW_1\tFW_2\tFT_1\tFT_2\tFS_1\tFS_2\tFV_y\tFV_z\tFL\tFZ\tFn1\tFn2\tLB_1\tLB_2\tSectionShape\tLength End1type\tEnd1Offset-x\tEnd1Offset-y\tEnd1Dir1\tEnd1Dir2\tEnd2type\tEnd2Offset-x\tEnd2Offset-y\tEnd2Dir1\tEnd2Dir2 ColourData");
                foreach (string line in sectionLines)
                    writer.WriteLine(line);
                writer.WriteLine("");
            }
            if (prop2DLines != null && prop2DLines.Count > 0)
            {
                writer.WriteLine("! Written by calleVex");
                writer.WriteLine("! SET_PROP\tPROP_2D\tID\tMat_ID\tName\tThin/Thick\tThickness\t1d1\t1d2\t1d3\t1d4");
                foreach (string line in prop2DLines)
                    writer.WriteLine(line);
                writer.WriteLine("");
            }
            List<string> constraintLines = new List<string>();
            // Constraints are read only when Constraints.Last is above zero. Their names join the
            // same set list as restraint names, so the LIST block covers both.
            if (Database.Constraints.Last > 0)
            {
                foreach (StructConstraint constraint in Database.Constraints)
                {
                    if (constraint != null)
                    {
                        constraintLines.Add(constraint.ToString());
                        if (!string.IsNullOrEmpty(constraint.Name))
                            setNames.Add(constraint.Name);
                    }
                }
            }
            // The set list follows all property blocks. It is a LIST header line followed by one
            // double-quoted name per line.
            if (setNames.Count > 0)
            {
                writer.WriteLine("! Set");
                writer.WriteLine("LIST\t");
                foreach (string str3 in setNames)
                    writer.WriteLine("\"" + str3 + "\"");
                writer.WriteLine("");
            }
            // The support and spring blocks are written here, after the set list, even though
            // their lines were built during the node loop.
            if (supportLines.Count > 0)
            {
                writer.WriteLine("! Support Nodes");
                writer.WriteLine("! SET\tMEMBER\tNum\tTYPE\tXYp? p1 XYZ Rxx_Ryy Rzz_Rxy");
                foreach (string line in supportLines)
                    writer.WriteLine(line);
                writer.WriteLine("");
            }
            if (springLines.Count > 0)
            {
                writer.WriteLine("! Support Nodes");
                writer.WriteLine("! SET NODE REST\tNUM  FX FY\tFZ\tMXX\tMYY\tMZZ SpringX\tSpringY\tSpringZ\t ");
                writer.WriteLine("! Note: Burdy numbers each 2 digits and 1 form 16FEB21 ");
                writer.WriteLine("!");
                foreach (string line in springLines)
                    writer.WriteLine(line);
                writer.WriteLine("");
            }
            if (constraintLines.Count > 0)
            {
                writer.WriteLine("! Constraints");
                foreach (string line in constraintLines)
                    writer.WriteLine(line);
                writer.WriteLine("");
            }
            // Each non-null list contributes its ToString text under the group heading.
            if (Database.Lists.Last > 0)
            {
                writer.WriteLine("! Group List");
                writer.WriteLine("!");
                foreach (StructList list in Database.Lists)
                {
                    if (list != null)
                    {
                        string str4 = list.ToString();
                        writer.WriteLine(str4);
                    }
                }
            }
            // The array is indexed directly by load case ID, so its length is Cases.Last + 1 and
            // slot 0 stays empty when IDs start at 1.
            LoadCaseWriter[] structLoadCaseArray = new LoadCaseWriter[Database.Cases.Last + 1];
            // This test uses Count; the array above was sized from Last.
            if (Database.Cases.Count > 0)
            {
                writer.WriteLine("! ANALYSIS Case Num Title colour AnalysisType Desc X_acc Y_acc Z_acc CaseState");
                writer.WriteLine("! ANAL\tNUm\tName\tnum\ttype\tDescription\tX_Acc\tY_Acc\tZ_Acc\tCaseState\tGuid");
                foreach (StructLoadCase structLoadCase in Database.Cases)
                {
                    if (structLoadCase != null)
                    {
                        LoadCaseWriter caseWriter = new LoadCaseWriter(structLoadCase);
                        // A valid, non-zero self weight marks the case as having loads, so a case
                        // with only self weight still gets a load block, and its self-weight group
                        // joins the load group list.
                        if (structLoadCase.SelfWeight.IsValid && !structLoadCase.SelfWeight.IsZero)
                        {
                            caseWriter.HasLoads = true;
                            if (!string.IsNullOrEmpty(structLoadCase.mSelfWeightGroup))
                                loadGroups.Add(structLoadCase.mSelfWeightGroup);
                        }
                        // The writer is stored at the case's ID. Loads later find their case
                        // through this slot, using their mLoadCaseId.
                        structLoadCaseArray[structLoadCase.ID] = caseWriter;
                        string line = structLoadCase.ToString();
                        writer.WriteLine(line);
                    }
                }
                writer.WriteLine("");
            }
            // Every load in LoadTotal is sorted into its case writer's per-type list. Nothing is
            // written here: the lists are written later, one case at a time.
            foreach (StructLoad structLoad in Database.LoadTotal)
            {
                if (structLoad != null)
                {
                    // A load is routed to the writer of its case number; loads of a missing case
                    // or of any type not listed below are skipped by the continue and do not mark
                    // their case as having loads.
                    LoadCaseWriter key = structLoad.mLoadCaseId > 0 && structLoad.mLoadCaseId < structLoadCaseArray.Length ? structLoadCaseArray[structLoad.mLoadCaseId] : null;
                    if (key == null)
                        continue;
                    if (structLoad is StructLoadNode structLoadNode)
                        key.NodeLoads.Add(structLoadNode);
                    else if (structLoad is StructLoadBeamPoint structLoadBeamPoint)
                        key.BeamPointLoads.Add(structLoadBeamPoint);
                    else if (structLoad is StructLoadBeamUDL structLoadBeamUdl)
                        key.BeamUdlLoads.Add(structLoadBeamUdl);
                    else if (structLoad is StructLoadBeamTemp structLoadBeamTemp)
                        key.BeamTempLoads.Add(structLoadBeamTemp);
                    else if (structLoad is StructLoadNodeDisp structLoadNodeDisp)
                        key.NodeDispLoads.Add(structLoadNodeDisp);
                    else
                        continue;
                    // HasLoads is set only after a load of a recognised type has been stored, and
                    // the load's group name is collected at the same point.
                    key.HasLoads = true;
                    if (!string.IsNullOrEmpty(structLoad.m_sLoadName))
                        loadGroups.Add(structLoad.m_sLoadName);
                }
            }
            // Load group names are written once, before any per-case block.
            if (loadGroups.Count > 0)
            {
                writer.WriteLine("! Groups of Loads");
                writer.WriteLine("! SET LOAD_GROUP Num Description");
                foreach (string line in loadGroups)
                    writer.WriteLine("\"" + line + "\"");
                writer.WriteLine("");
            }
            // Walking the array by index writes cases in ascending ID order and skips empty slots.
            // A case whose writer has HasLoads false returns without writing anything.
            foreach (LoadCaseWriter lc in structLoadCaseArray)
            {
                if (lc != null)
                    lc.Write(writer);
            }
            // Only stages that are StructStage objects are taken; other types are skipped.
            List<StructStage> stages = Database.Stages.OfType<StructStage>().ToList();
            // The stage block, with its column header lines, is written only when at least one
            // StructStage is present.
            if (stages.Count > 0)
            {
                writer.WriteLine("! Written by calleVex");
                writer.WriteLine("! Stage Num Title Origin task days Case Type params parami pcntat pValue pMode paral pdoffset pdmult racm postfactor");
                writer.WriteLine("! SET\tSTAGE\tNum\tTitle\tOrigin\tTask\tDays\tCase\tType\tParams\tParami\tPcntat\tPvalue\tPmode\tParal\tPdoffset\tPdmult\tRACM\tPostFactor");
                writer.WriteLine("!\tSTAGE\tOrigin Name task date days origin/prev os is");
                writer.WriteLine("!");
                writer.WriteLine("!");
                writer.WriteLine("!");
                writer.WriteLine("!");
                writer.WriteLine("!");
                List<string> relaxStageLines = new List<string>();
                foreach (StructStage structStage in stages)
                {
                    string line = structStage.ToString();
                    // Each stage's text goes out through Write rather than WriteLine, so its line
                    // ending must come from its ToString.
                    writer.Write(line);
                    // A stage with a non-empty colour also queues a RELAX_STAGE line carrying its
                    // name and its red, green and blue byte values.
                    if (!structStage.Colour.IsEmpty)
                        relaxStageLines.Add("SET\tRELAX_STAGE\t" + structStage.Name + "\t" + structStage.Colour.R.ToString() + "\t" + structStage.Colour.G.ToString() + "\t" + structStage.Colour.B.ToString());
                }
                if (relaxStageLines.Count > 0)
                {
                    writer.WriteLine("");
                    writer.WriteLine("! Written by calleVex");
                    writer.WriteLine("! Note: SET RELAX_STAGE seems to NOT work in GSA");
                    foreach (string line in relaxStageLines)
                        writer.WriteLine(line);
                }
            }
            // Flushing and closing finish the file before the success message naming the path is
            // printed and true is returned.
            writer.Flush();
            writer.Close();
            ggBasic.printMessage("File Well Written in " + str);
            return true;
        }

        /// <summary>
        /// Reads nodes, elements, section properties and 2D properties from already-read lines and
        /// adds them to the database; it returns true whatever it finds. A header is a line
        /// starting with '*', and only *NODES, *ELEMENTS, *PROPERTIES_SECTION and *PROPERTIES_2D
        /// are handled, each needing a tab right after the keyword. Lines in a section that do not
        /// parse are skipped without any message.
        /// </summary>
        internal bool ParseText(List<string> aReader, StructObj.STATUS status, bool beamElemAllowed, ref List<string> aActiveLogsList)
        {
            int index1 = 0;
            while (index1 < aReader.Count)
            {
                string str1 = aReader[index1].Trim();
                // A line opens a section only if it is not empty, TextFile.isComment is false for it,
                // and it starts with '*'; any other line at this level is skipped.
                if (!string.IsNullOrEmpty(str1) && !TextFile.isComment(str1) && str1[0] == '*')
                {
                    // Headers are matched in upper case, so "*nodes" followed by a tab is
                    // recognised. A header without the trailing tab, such as a bare "*NODES",
                    // matches none of the keywords.
                    string upper = str1.ToUpper();
                    // The index moves past the header before the section loop starts, so the
                    // header line itself is never parsed as data.
                    ++index1;
                    if (upper.StartsWith("*NODES\t"))
                    {
                        for (; index1 < aReader.Count; ++index1)
                        {
                            string input = aReader[index1].Trim();
                            if (!string.IsNullOrEmpty(input) && !TextFile.isComment(input))
                            {
                                // Stepping back one line cancels the outer loop's increment, so
                                // the next header is examined again by the outer loop instead of
                                // being skipped.
                                if (input[0] == '*')
                                {
                                    --index1;
                                    break;
                                }
                                // A node line needs at least four fields: an integer number, then
                                // x, y and z parsed with NumberStyles.Any and ggBasic.niDOT. For
                                // example, "12\t1.5\t0\t3" adds node 12 at (1.5, 0, 3).
                                List<string> list = StructObj.getFields(input);
                                int result1;
                                double result2;
                                double result3;
                                double result4;
                                if (list.Count > 3 && int.TryParse(list[0].Trim(), out result1) && double.TryParse(list[1].Trim(), System.Globalization.NumberStyles.Any, ggBasic.niDOT, out result2) && double.TryParse(list[2].Trim(), System.Globalization.NumberStyles.Any, ggBasic.niDOT, out result3) && double.TryParse(list[3].Trim(), System.Globalization.NumberStyles.Any, ggBasic.niDOT, out result4))
                                {
                                    StructNode obj = new StructNode(result1, new Point3d(result2, result3, result4));
                                    Database.Nodes.Add(obj);
                                }
                            }
                        }
                    }
                    else if (upper.StartsWith("*ELEMENTS\t"))
                    {
                        for (; index1 < aReader.Count; ++index1)
                        {
                            string input = aReader[index1].Trim();
                            if (!string.IsNullOrEmpty(input) && !TextFile.isComment(input))
                            {
                                if (input[0] == '*')
                                {
                                    --index1;
                                    break;
                                }
                                List<string> list = StructObj.getFields(input);
                                int result;
                                int result1;
                                int result2;
                                int result3;
                                int result4;
                                // An element needs at least six fields and an integer number; the
                                // optional fields fill dnc, m_prop and the two node numbers only when
                                // they parse.
                                if (list.Count > 5 && int.TryParse(list[0].Trim(), out result))
                                {
                                    ZenviNia.Structure.Elements.StructElem obj = new ZenviNia.Structure.Elements.StructElem(result);
                                    Database.Elements.Add(obj);
                                    if (int.TryParse(list[2].Trim(), out result1))
                                        obj.dnc = result1;
                                    if (int.TryParse(list[3].Trim(), out result2))
                                        obj.m_prop = result2;
                                    // Both node numbers must parse before Nodes is set; if either
                                    // fails, the element keeps its default node array.
                                    if (int.TryParse(list[4].Trim(), out result3) && int.TryParse(list[5].Trim(), out result4))
                                        obj.Nodes = new int[] { result3, result4 };
                                }
                            }
                        }
                    }
                    else if (upper.StartsWith("*PROPERTIES_SECTION\t"))
                    {
                        for (; index1 < aReader.Count; ++index1)
                        {
                            string input = aReader[index1].Trim();
                            if (!string.IsNullOrEmpty(input) && !TextFile.isComment(input))
                            {
                                if (input[0] == '*')
                                {
                                    --index1;
                                    break;
                                }
                                List<string> tokens = StructObj.getFields(input);
                                if (tokens.Count > 2)
                                {
                                    string str2 = tokens[0];
                                    int result;
                                    // The first token must begin with "PROP_SEC." and the rest,
                                    // from character 9 on, must parse as an integer. "PROP_SEC.7"
                                    // gives section 7, named by the trimmed third token.
                                    if (str2.StartsWith("PROP_SEC.") && int.TryParse(str2.Substring(9).Trim(), out result))
                                    {
                                        string str3 = tokens[2].Trim();
                                        StructPropSec structProp1D = new StructPropSec(result, str3);
                                        Database.Sections.Add(structProp1D);
                                    }
                                }
                            }
                        }
                    }
                    else if (upper.StartsWith("*PROPERTIES_2D\t"))
                    {
                        // This section uses a while loop with the increment at its end, and it
                        // steps back on the next header just as the for loops do.
                        while (index1 < aReader.Count)
                        {
                            string input = aReader[index1].Trim();
                            if (!string.IsNullOrEmpty(input) && !TextFile.isComment(input))
                            {
                                if (input[0] == '*')
                                {
                                    --index1;
                                    break;
                                }
                                List<string> tokens = StructObj.getFields(input);
                                if (tokens.Count > 2)
                                {
                                    string a = tokens[1];
                                    // Only the four plate and shell types listed here, compared
                                    // ignoring case, create a 2D property; other types in the
                                    // second token are ignored.
                                    if (string.Compare(a, "THINPLATE", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(a, "THINSHELL", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(a, "PLANESTRESS", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(a, "PLANESTRAIN", StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        int num;
                                        // The first token is the property ID and must parse as an
                                        // integer; the third token, trimmed, becomes its name.
                                        if (int.TryParse(tokens[0], out num))
                                        {
                                            string str2 = tokens[2].Trim();
                                            Struct2DProp prop2D = new Struct2DProp(num, str2);
                                            Database.S2Dpropes.Add(prop2D);
                                        }
                                    }
                                }
                            }
                            ++index1;
                        }
                    }
                }
                ++index1;
            }
            return true;
        }
        internal string GetSummary()
        {
            return "";
        }
        internal string GetTypeName()
        {
            return "";
        }
        /// <summary>
        /// Takes the length tolerance from the active Rhino document's absolute tolerance, or uses
        /// 0.001 when no document is open.
        /// </summary>
        internal StructureAnalysisModel()
          : this(RhinoDoc.ActiveDoc == null ? 0.001 : RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
        {
        }

        internal StructureAnalysisModel.ModelInformation Information = new StructureAnalysisModel.ModelInformation();
        internal bool Enabled = true;
        internal int Revision = 1;
        /// <summary>
        /// If shared options already exist, their pointTol is copied into this model first. Then
        /// StructureModel.Options is replaced by a new StructDocOptions, so every model constructed
        /// this way resets the options all code reads through that static.
        /// </summary>
        internal StructureAnalysisModel(double length_Tol)
          : base(length_Tol)
        {
            if (StructureModel.Options != null)
                this.mPointTol = StructureModel.Options.pointTol;
            StructureModel.Options = new StructDocOptions();
        }

        /// <summary>
        /// Uses the source model's database length tolerance, then builds this model's database
        /// from the source database through the StructDatabase constructor.
        /// </summary>
        internal StructureAnalysisModel(StructureAnalysisModel structGraph)
          : this(structGraph.Database.mLengthTol)
        {
            this.Database = new StructDatabase(this, structGraph.Database);
        }
        /// <summary>
        /// Creates the model layers when a document is given and tells the database to forget its
        /// drawn objects, deleting them when bDeleteExisting is true. It then clears
        /// RhinoContext.mReset and always returns 0.
        /// </summary>
        internal int PrepareLayers(RhinoDoc doc, bool bDeleteExisting)
        {
            if (doc != null)
                StructureModel.RhinoContext.makeLayers(doc, ModelLayerName, false);
            if (Database != null)
                Database.forgetDrawn(bDeleteExisting);
            StructureModel.RhinoContext.mReset = false;
            return 0;
        }
        /// <summary>
        /// Draws the model in stages: the document is cleaned, then nodes, element axes, solids,
        /// lines, areas, polylines and grid lines are drawn. Each stage is gated by its option flag
        /// or by a non-empty collection. The shared number format ggBasic.ni is switched to niDOT
        /// for the duration and restored at the end, and the method returns Success.
        /// </summary>
        internal Rhino.Commands.Result DrawModel(RhinoDoc doc)
        {
            System.Globalization.NumberFormatInfo oi = ggBasic.ni;
            ggBasic.ni = ggBasic.niDOT;
            StructureModel.RhinoContext.cleanRhinoDoc(doc, this, true, false);
            // Nodes are drawn when the option is on and the combined highest indices of nodes and
            // points are above zero.
            if (StructureModel.Options.optDrawNodes && Database.Nodes.Last + Database.Points.Last > 0)
            {
                this.DrawNodes(doc);
                if (doc != null)
                    doc.Views.Redraw();
            }
            if (Database.Elements.Last > 0)
            {
                if (StructureModel.Options.optDrawCL)
                {
                    // When axes go on the 3D layer, PreDraw3D and PostDraw3D bracket the call, the
                    // same way they bracket DrawSolids below.
                    if (StructureModel.Options.optDrawCLon3dLayer)
                        this.PreDraw3D(doc);
                    this.DrawElementAxes(doc, StructureModel.Options.optDraw2DCL, StructureModel.Options.optDrawCLon3dLayer);
                    if (StructureModel.Options.optDrawCLon3dLayer)
                        this.PostDraw3D(doc);
                    if (doc != null)
                        doc.Views.Redraw();
                }
                if (StructureModel.Options.optDraw3D)
                {
                    this.PreDraw3D(doc);
                    this.DrawSolids(doc);
                    this.PostDraw3D(doc);
                    if (doc != null)
                        doc.Views.Redraw();
                }
            }
            if (Database.Lines.Last > 0 && StructureModel.Options.optDrawLines)
                this.DrawLines(doc);
            if (Database.StructuralSurfaceMembers.Last > 0 && StructureModel.Options.optDrawArea)
                this.DrawAreas(doc);
            if (Database.PolyLines.Last > 0)
                this.DrawPolyLines(doc);
            if (Database.GridLines.Last > 0)
                this.DrawGridLines(doc);
            ggBasic.ni = oi;
            return Rhino.Commands.Result.Success;
        }
        /// <summary>
        /// Chooses which nodes to modify in the document. Without a valid licence, nodes are drawn
        /// in index order up to the cap. With both the dummy-node and unused-node options on, every
        /// node is drawn. Otherwise a node is drawn only according to how elements and links use
        /// it.
        /// </summary>
        internal bool DrawNodes(RhinoDoc doc)
        {
            int last = Database.Nodes.Last;
            string status = "";
            // Unless the licence check answers Valid, nodes are drawn in index order and drawing
            // stops after 150 of them.
            if (LicenseManager.Instance.checkLicense(ref status) != LicenseManager.Status.Valid)
            {
                int count = 0;
                int nodeLimit = 150;
                for (int index = 1; index <= last; ++index)
                {
                    StructNode node = Database.Nodes[index];
                    if (node != null)
                    {
                        node.modify(doc);
                        ++count;
                        if (count > nodeLimit)
                        {
                            ggBasic.printMessage("Cancelled after " + nodeLimit.ToString() + " nodes (as a result of optDrawAll being set to False in Options obj)");
                            return true;
                        }
                    }
                }
                return true;
            }
            // With both options on, no usage needs to be worked out, so each non-null node is
            // drawn and the element scan below is skipped.
            if (StructureModel.Options.optDrawDummyNodes && StructureModel.Options.optDrawUnused)
            {
                for (int index1 = 1; index1 <= last; ++index1)
                {
                    StructNode node = Database.Nodes[index1];
                    if (node != null)
                        node.modify(doc);
                }
                return true;
            }
            int last1 = Database.Elements.Last;
            // Both flag arrays are indexed by node number, from 0 to Nodes.Last. Node numbers
            // outside that range are ignored rather than marked.
            bool[] usedNodes = new bool[last + 1];
            bool[] dummyNodes = new bool[last + 1];
            for (int index1 = 1; index1 <= last1; ++index1)
            {
                ZenviNia.Structure.Elements.StructElem structElem = Database.Elements[index1];
                if (structElem != null)
                {
                    // Dummy elements mark their nodes in the second array unless dummy nodes are
                    // drawn; all other elements mark the first.
                    if (structElem.mDummy && !StructureModel.Options.optDrawDummyNodes)
                    {
                        int upperBound = structElem.Nodes.GetUpperBound(0);
                        for (int index2 = 0; index2 <= upperBound; ++index2)
                        {
                            int index3 = structElem.Nodes[index2];
                            if (index3 <= last && index3 >= 0)
                                dummyNodes[index3] = true;
                        }
                    }
                    else
                    {
                        int upperBound = structElem.Nodes.GetUpperBound(0);
                        for (int index2 = 0; index2 <= upperBound; ++index2)
                        {
                            int index3 = structElem.Nodes[index2];
                            if (index3 <= last && index3 >= 0)
                                usedNodes[index3] = true;
                        }
                    }
                }
            }
            // Links are indexed from 0 to Count - 1, unlike the 1-based collections used above.
            int count2 = Database.Links.Count;
            // Both node numbers of every link count as used nodes.
            for (int index1 = 0; index1 < count2; ++index1)
            {
                StructLink link = Database.Links[index1];
                if (link != null)
                {
                    int nodeIndex = link.mNodeA;
                    if (nodeIndex >= 0 && nodeIndex <= last)
                        usedNodes[nodeIndex] = true;
                    nodeIndex = link.mNodeB;
                    if (nodeIndex >= 0 && nodeIndex <= last)
                        usedNodes[nodeIndex] = true;
                }
            }
            bool optDrawUnused = StructureModel.Options.optDrawUnused;
            bool optDrawDummyNodes = StructureModel.Options.optDrawDummyNodes;
            for (int index1 = 1; index1 <= last; ++index1)
            {
                StructNode node = Database.Nodes[index1];
                // A node is drawn if a normal element or link uses it, if dummy drawing is on and
                // a dummy element uses it, or if unused drawing is on and no dummy element uses
                // it.
                if (node != null && (usedNodes[index1] || optDrawDummyNodes && dummyNodes[index1] || (!dummyNodes[index1] & optDrawUnused)))
                    node.modify(doc);
            }
            return true;
        }

        /// <summary>
        /// Creates Rhino objects for each element. They go on the centre-line layer, or, when
        /// bDraw3DaxesOnLayer is set, on the 3D layer of the element's section, with layer 0 when
        /// that section is missing. When the unlicensed limit is passed the method returns false at
        /// once, which also skips the final redraw.
        /// </summary>
        internal bool DrawElementAxes(RhinoDoc doc, bool bDraw2DaxesInstead, bool bDraw3DaxesOnLayer)
        {
            int last = Database.Elements.Last;
            int elementLimit = 150;
            // Without a valid licence, each branch stops after 150 elements and returns false.
            bool licensed = LicenseManager.Instance.checkLicense() == LicenseManager.Status.Valid;
            int count = 0;
            if (!bDraw3DaxesOnLayer)
            {
                if (licensed)
                {
                    for (int index2 = 1; index2 <= last; ++index2)
                    {
                        ZenviNia.Structure.Elements.StructElem structElem = Database.Elements[index2];
                        if (structElem != null)
                            structElem.createRhinoObjects(doc, StructureModel.RhinoContext.mCentreLineLayer.LayerIndex);
                    }
                }
                else
                {
                    for (int index2 = 1; index2 <= last; ++index2)
                    {
                        ZenviNia.Structure.Elements.StructElem structElem = Database.Elements[index2];
                        if (structElem != null)
                        {
                            structElem.createRhinoObjects(doc, StructureModel.RhinoContext.mCentreLineLayer.LayerIndex);
                            ++count;
                            if (count > elementLimit)
                                return false;
                        }
                    }
                }
            }
            else if (licensed)
            {
                for (int index2 = 1; index2 <= last; ++index2)
                {
                    ZenviNia.Structure.Elements.StructElem structElem = Database.Elements[index2];
                    if (structElem != null)
                    {
                        // m_prop is used directly as the index into Sections.
                        StructPropSec section = Database.Sections[structElem.m_prop];
                        int index3 = 0;
                        if (section != null)
                            index3 = section.get3DLayer(doc);
                        structElem.createRhinoObjects(doc, index3);
                    }
                }
            }
            else
            {
                for (int index2 = 1; index2 <= last; ++index2)
                {
                    ZenviNia.Structure.Elements.StructElem structElem = Database.Elements[index2];
                    if (structElem != null)
                    {
                        StructPropSec section = Database.Sections[structElem.m_prop];
                        int index3 = 0;
                        if (section != null)
                            index3 = section.get3DLayer(doc);
                        structElem.createRhinoObjects(doc, index3);
                        ++count;
                        if (count > elementLimit)
                            return false;
                    }
                }
            }
            doc.Views.Redraw();
            return true;
        }
        /// <summary>
        /// Calls modify for each non-null line from index 1 to Lines.Last, then redraws.
        /// </summary>
        internal bool DrawLines(RhinoDoc doc)
        {
            int last = Database.Lines.Last;
            for (int index = 1; index <= last; ++index)
            {
                StructLine structLine = Database.Lines[index];
                if (structLine != null)
                    structLine.modify(doc);
            }
            doc.Views.Redraw();
            return true;
        }
        /// <summary>
        /// Draws each non-null polyline on the polyline layer held in RhinoContext, then redraws.
        /// </summary>
        internal bool DrawPolyLines(RhinoDoc doc)
        {
            int last = Database.PolyLines.Last;
            for (int index = 1; index <= last; ++index)
            {
                StructPolyLine structPolyLine = Database.PolyLines[index];
                if (structPolyLine != null)
                    structPolyLine.draw(doc, StructureModel.RhinoContext.mPolyLineLayer.LayerIndex);
            }
            doc.Views.Redraw();
            return true;
        }
        /// <summary>
        /// Draws each grid line and keeps a named construction plane for it, called
        /// "GridLineCPlane" followed by the grid line's name. A plane of that name that already
        /// exists is updated in place, so grid lines sharing a name leave the last one's plane.
        /// </summary>
        internal bool DrawGridLines(RhinoDoc doc)
        {
            int last = Database.GridLines.Last;
            for (int index = 1; index <= last; ++index)
            {
                StructGridLine structGridLine = Database.GridLines[index];
                if (structGridLine != null)
                {
                    structGridLine.draw(doc);
                    Curve curve = structGridLine.getCurve(true);
                    if (curve != null)
                    {
                        Point3d pointAtStart = curve.PointAtStart;
                        // The plane's origin is the curve start, its x axis points along the start
                        // tangent, and its y side is straight up in world Z. A grid line running
                        // along world X therefore gives a vertical plane matching world XZ.
                        Rhino.Geometry.Plane sketchPlane = new Rhino.Geometry.Plane(pointAtStart, pointAtStart + curve.TangentAt(curve.Domain.Min), pointAtStart + new Vector3d(0.0, 0.0, 1.0));
                        string name = "GridLineCPlane" + structGridLine.Name;
                        int cplaneIndex = doc.NamedConstructionPlanes.Find(name);
                        if (cplaneIndex < 0)
                            doc.NamedConstructionPlanes.Add("GridLineCPlane" + structGridLine.Name, sketchPlane);
                        else
                            doc.NamedConstructionPlanes[cplaneIndex].Plane = sketchPlane;
                    }
                }
            }
            doc.Views.Redraw();
            return true;
        }

        /// <summary>
        /// Adds each non-null area to the document. Its layout objects are added only when both
        /// optDraw3D and optExtrudeArea are on.
        /// </summary>
        internal bool DrawAreas(RhinoDoc doc)
        {
            int last = Database.StructuralSurfaceMembers.Last;
            for (int index = 1; index <= last; ++index)
            {
                StructArea structArea = Database.StructuralSurfaceMembers[index];
                if (structArea != null)
                {
                    structArea.AddToActiveDocument(doc);
                    if (StructureModel.Options.optDraw3D && StructureModel.Options.optExtrudeArea)
                        structArea.AddToRhinoLayouts(doc);
                }
            }
            doc.Views.Redraw();
            return true;
        }

        /// <summary>
        /// Creates 3D objects only with a valid licence. Finite elements are extruded only when
        /// optExtrude2d is on, and all other elements always are. Contour sublayers for the range 0
        /// to 1 are made whenever optContourLayers is on, licensed or not.
        /// </summary>
        internal bool DrawSolids(RhinoDoc doc)
        {
            if (LicenseManager.Instance.checkLicense() == LicenseManager.Status.Valid)
            {
                int num1 = Database.Elements.Last;
                for (int index = 1; index <= num1; ++index)
                {
                    ZenviNia.Structure.Elements.StructElem structElem = Database.Elements[index];
                    if (structElem != null)
                    {
                        if (structElem.isFiniteElement())
                        {
                            if (StructureModel.Options.optExtrude2d)
                                structElem.create3d(doc);
                        }
                        else
                            structElem.create3d(doc);
                    }
                }
            }
            if (StructureModel.Options.optContourLayers)
                ZenviNia.GGRhino.GGRhino.contourSubLayers(doc, StructureModel.RhinoContext.mContourLayer, true, 0.0, 1.0);
            doc.Views.Redraw();
            return true;
        }

        internal bool PreDraw3D(RhinoDoc doc)
        {
          return false;
        }

        private string RemoveTag(string pSanitiseTitle)
        {
            int index = pSanitiseTitle.IndexOf("[LZZK[\\]^_`", StringComparison.InvariantCultureIgnoreCase);
            if (index >= 0)
                return pSanitiseTitle.Substring(0, index) + pSanitiseTitle.Substring(index + 5, pSanitiseTitle.Length - index - 5);
            return "";
        }

        internal bool PostDraw3D(RhinoDoc doc)
        {
            return true;
        }

        /// <summary>
        /// Looks among members other than r_Main for one that shares node s_Other and whose
        /// matching end lies within dNodeTol of rhMainPt, and keeps the one whose direction is
        /// closest to vDir. bOpp is set true when the match was made at the candidate's end node,
        /// and false at its start; it is left untouched when nothing matches, in which case null is
        /// returned.
        /// </summary>
        internal ZenviNia.Structure.Elements.StructElem FindConnectedElement(Vector3d vDir, Point3d rhMainPt, int r_Main, int s_Other, bool bOppDirUseStart, double pTol, ref bool bOpp)
        {
            ZenviNia.Structure.Elements.StructElem structElem = null;
            // The starting best angle is also the acceptance limit: a candidate must lie strictly
            // under 45 degrees. With vDir along X, a tangent at 15 degrees is kept, while one at
            // exactly 45 degrees is rejected.
            double num = ggBasic.DEGREES_TO_RADIANS * 45.0;
            double tinyTol = 0.00001;
            vDir.Unitize();
            int last = Database.Elements.Last;
            for (int index = 1; index <= last; ++index)
            {
                ZenviNia.Structure.Elements.StructElem elem = Database.Elements[index];
                // Only members (two-node elements) are candidates, and the main element is excluded.
                if (elem != null && elem.isMember() && elem.ID != r_Main)
                {
                    if (elem.Nodes[0] == s_Other)
                    {
                        Curve curve = elem.ModelCurve;
                        curve.Transform(ZenviNia.GGRhino.GGRhino.mXformToCAD);
                        if (curve.PointAtStart.DistanceTo(rhMainPt) < StructureModel.Options.dNodeTol)
                        {
                            Vector3d tangentAtEnd = curve.TangentAtStart;
                            tangentAtEnd.Unitize();
                            Vector3d vector3d = tangentAtEnd - vDir;
                            // A tangent that is nearly equal to vDir sets the best angle to 0.
                            // Later candidates then cannot beat it, because no angle is below 0.
                            if (vector3d.IsTiny(tinyTol))
                            {
                                num = 0.0;
                                bOpp = false;
                                structElem = elem;
                                continue;
                            }
                            // The dot product of the two unit vectors gives the cosine, so Acos
                            // yields the angle in radians for comparison with the current best.
                            double angle = System.Math.Acos(vDir * tangentAtEnd);
                            if (angle < num)
                            {
                                num = angle;
                                bOpp = false;
                                structElem = elem;
                            }
                        }
                    }
                    if (elem.Nodes[1] == s_Other)
                    {
                        Curve curve = elem.ModelCurve;
                        curve.Transform(ZenviNia.GGRhino.GGRhino.mXformToCAD);
                        if (curve.PointAtEnd.DistanceTo(rhMainPt) < StructureModel.Options.dNodeTol)
                        {
                            // For an end match the direction is the chord from the curve start to
                            // the curve end, not a tangent, and the angle divides by both lengths.
                            Vector3d vector3d = curve.PointAtEnd - curve.PointAtStart;
                            vector3d.Unitize();
                            if ((vector3d - vDir).IsTiny(tinyTol))
                            {
                                num = 0.0;
                                bOpp = true;
                                structElem = elem;
                            }
                            else
                            {
                                double angle = System.Math.Acos(Vector3d.Multiply(vDir, vector3d) / vDir.Length / vector3d.Length);
                                if (angle < num)
                                {
                                    num = angle;
                                    bOpp = true;
                                    structElem = elem;
                                }
                            }
                        }
                    }
                }
            }
            // When the chosen element was matched at its end node, flipElem is called on it before
            // it is returned.
            if (structElem != null & bOpp)
                structElem.flipElem();
            return structElem;
        }

        /// <summary>
        /// Shows hidden Rhino objects that belong to the model, leaving lights and grips out of the
        /// enumeration. An object whose user text parses as an element is shown together with the
        /// database element's own object, found by the parsed ID. One that parses as a node is
        /// shown alone. Always returns true.
        /// </summary>
        internal bool ShowModelObjects(RhinoDoc doc)
        {
            ObjectEnumeratorSettings oes = new ObjectEnumeratorSettings();
            oes.IncludeLights = false;
            oes.IncludeGrips = false;
            string str1 = "";
            foreach (RhinoObject obj in doc.Objects.GetObjectList(oes))
            {
                str1 = obj.Attributes.GetUserString(ObjectUserKey);
                if (str1 != null)
                {
                    // Only the text before the first character that occurs in ModelLayerName is
                    // parsed.
                    string str2 = str1.Split(ModelLayerName.ToCharArray())[0];
                    ZenviNia.Structure.Elements.StructElem structElem = ZenviNia.Structure.Elements.StructElem.Parse(str2, this);
                    if (structElem != null)
                    {
                        doc.Objects.Show(obj, true);
                        ZenviNia.Structure.Elements.StructElem modelElem = Database.Elements[structElem.ID];
                        if (modelElem != null)
                            doc.Objects.Show(modelElem.Guid, true);
                    }
                    else if (StructNode.Parse(this, str2) != null)
                        doc.Objects.Show(obj, true);
                }
            }
            return true;
        }

        /// <summary>
        /// Reads a text file, chosen in a dialog when sFilePath is null or empty, and parses it
        /// into this model. It returns false when the licence check fails or no lines were read.
        /// </summary>
        internal bool ReadFile(string sFilePath)
        {
            // Without a valid licence, nothing is read and false is returned.
            if (LicenseManager.Instance.checkLicense() != LicenseManager.Status.Valid)
                return false;
            ggBasic.printMessage("Optimised Scene");
            List<string> stringList1 = new List<string>();
            List<string> aActiveLogsList = new List<string>();
            string str;
            if (string.IsNullOrEmpty(sFilePath))
            {
                stringList1 = TextFile.chooseAndReadLines(OpenFileFilter, out str);
            }
            else
            {
                stringList1 = TextFile.readLines(sFilePath);
                str = sFilePath;
            }
            // The source path and name are stored before the lines are checked for null.
            Database.mSourcePath = str;
            Database.mSourceName = Path.GetFileNameWithoutExtension(str);
            if (stringList1 == null)
                return false;
            // Lines are parsed as active objects, and the result of ParseText is not checked.
            this.ParseText(stringList1, StructObj.STATUS.ACTIVE, true, ref aActiveLogsList);
            return true;
        }
        /// <summary>
        /// Appends every non-null node, section, material, 2D property, list and load case to the
        /// caller's lists, keeping index order. It returns five string lists, in order: nodes,
        /// sections, 2D properties, lists and cases, each holding the matching objects' ToString
        /// text.
        /// </summary>
        internal List<List<string>> GetModelLists(List<StructNode> nodeList, List<ZenviNia.Structure.Elements.IStructBeam> beamElemList, List<ZenviNia.Structure.Elements.IStructFiniteElement> elemList, List<StructMaterial> rlxMList, List<StructPropSec> sectionList, List<Struct2DProp> rigidList, List<StructList> setList, List<StructLoadCase> caseList, List<StructLoadCaseCombination> caseCombList)
        {
            int last1 = Database.Nodes.Last;
            List<List<string>> stringListList = new List<List<string>>();
            List<string> stringList1 = new List<string>(last1 + 1);
            for (int index = 1; index <= last1; ++index)
            {
                StructNode node = Database.Nodes[index];
                if (node != null)
                {
                    nodeList.Add(node);
                    stringList1.Add(node.ToString());
                }
            }
            stringListList.Add(stringList1);
            int last2 = Database.Sections.Last;
            stringList1 = new List<string>(last2 + 1);
            for (int index = 1; index <= last2; ++index)
            {
                StructPropSec structProp1D = Database.Sections[index];
                if (structProp1D != null)
                {
                    sectionList.Add(structProp1D);
                    stringList1.Add(structProp1D.ToString());
                }
            }
            stringListList.Add(stringList1);
            stringList1 = new List<string>();
            int last3 = Database.Materials.Last;
            for (int index = 1; index <= last3; ++index)
            {
                StructMaterial material = Database.Materials[index];
                if (material != null)
                {
                    rlxMList.Add(material);
                    stringList1.Add(material.ToString());
                }
            }
            int last4 = Database.S2Dpropes.Last;
            List<string> stringList2 = new List<string>(last4 + 1);
            for (int index = 1; index <= last4; ++index)
            {
                Struct2DProp struct2Dprop = Database.S2Dpropes[index];
                if (struct2Dprop != null)
                {
                    rigidList.Add(struct2Dprop);
                    stringList2.Add(struct2Dprop.ToString());
                }
            }
            stringListList.Add(stringList2);
            int last6 = Database.Lists.Last;
            stringList1 = new List<string>(last6 + 1);
            for (int index = 1; index <= last6; ++index)
            {
                StructList list = Database.Lists[index];
                if (list != null)
                {
                    setList.Add(list);
                    stringList1.Add(list.ToString());
                }
            }
            stringListList.Add(stringList1);
            int last7 = Database.Cases.Last;
            stringList1 = new List<string>(last7 + 1);
            for (int index = 1; index <= last7; ++index)
            {
                StructLoadCase loadCase = Database.Cases[index];
                if (loadCase != null)
                {
                    caseList.Add(loadCase);
                    stringList1.Add(loadCase.ToString());
                }
            }
            stringListList.Add(stringList1);
            return stringListList;
        }

        /// <summary>
        /// Gets the document ready for a bake. In single-model mode with optDeleteExisting, it
        /// prepares the layers with deletion and returns. In single-model mode otherwise, it
        /// selects each object carrying a model user string. In multiple-model mode it prepares the
        /// layers without deletion, then deletes the stored existing objects when the option is on
        /// and the list exists. Always returns true.
        /// </summary>
        internal bool PrepareDocument(RhinoDoc Doc)
        {
            bool flag = StructureModel.Options.optMultipleModel;
            if (!flag)
            {
                if (StructureModel.Options.optDeleteExisting)
                {
                    this.PrepareLayers(Doc, true);
                    return true;
                }
                if (Doc != null)
                {
                    foreach (RhinoObject rhinoObject in Doc.Objects.GetObjectList(new ObjectEnumeratorSettings()))
                    {
                        if (!string.IsNullOrEmpty(rhinoObject.Attributes.GetUserString(ObjectUserKey)))
                            Doc.Objects.Select(rhinoObject.Id);
                    }
                }
            }
            else
            {
                this.PrepareLayers(Doc, false);
                if (StructureModel.Options.optDeleteExisting && StructureModel.RhinoContext.mExistingObjects != null)
                    RhinoDocObjects.deleteExisting(this, StructureModel.RhinoContext.mExistingObjects, Doc);
            }
            return true;
        }

        /// <summary>
        /// Draws the model and prints status messages; the Result from DrawModel is not used, and
        /// true is always returned.
        /// </summary>
        internal bool BakeAndReport(RhinoDoc doc)
        {
            Rhino.Commands.Result res = this.DrawModel(doc);
            if (!StructureModel.Options.optDeleteExisting)
                ggBasic.printMessage("Bake - Analytical Results do NOT match Architectural Rep!");
            ggBasic.printMessage("Bake Complete");
            return true;
        }

        /// <summary>
        /// Builds an IFC database in several passes. First come the project and building, then grid
        /// axes, storeys sorted by elevation, and materials. Analysis nodes and members are added
        /// next, followed by physical products, and then slabs from the faces those products
        /// collected per storey. When analysis is requested, load cases, loads, combinations and
        /// lists come last. Name mappings are read first into mPrimaryNames and mSecondaryNames.
        /// </summary>
        internal DatabaseIfc ToDatabaseIfc(ModelView modelView, ConvertToIfcOptions options)
        {
            mPrimaryNames = readNameMapping(options.PrimaryMapping, true);
            mSecondaryNames = readNameMapping(options.SecondaryMapping, true);
            StructureModel.IfcExportCache cache = new StructureModel.IfcExportCache();
            ModelView view = modelView;
            if (options.GenerateStructureAnalysis)
            {
                // With analysis requested, Ifc2x3Coordination becomes Ifc2x3NotAssigned, and any
                // other view whose enum value is below 5 becomes Ifc4NotAssigned. The explicit
                // check comes first, so Ifc2x3Coordination never reaches the second test.
                if (view == ModelView.Ifc2x3Coordination)
                    view = ModelView.Ifc2x3NotAssigned;
                else if ((int)view < 5)
                    view = ModelView.Ifc4NotAssigned;
            }
            DatabaseIfc db = new DatabaseIfc(view);
            db.Factory.Options.GenerateOwnerHistory = false;
            string projectName = "Project";
            string buildingName = "Building";
            string buildingDescription = "Building";
            // A non-empty model title names both the project and the building; otherwise the
            // defaults "Project" and "Building" stay.
            if (Information != null && !string.IsNullOrEmpty(Information.Title))
            {
                projectName = Information.Title;
                buildingName = Information.Title;
            }
            IfcBuilding building = new IfcBuilding(db, buildingName) { Description = buildingDescription };
            IfcProject project = new IfcProject(building, projectName, IfcUnitAssignment.Length.Metre);
            project.UnitsInContext.ira();

            int count = Database.GridLines.Last + 1;
            List<IfcGridAxis> uAxes = new List<IfcGridAxis>();
            List<IfcGridAxis> vAxes = new List<IfcGridAxis>();
            for (int index = 1; index < count; index++)
            {
                StructGridLine gridLine = Database.GridLines[index];
                if (gridLine != null)
                {
                    IfcGridAxis axis = gridLine.toIfc(db);
                    if (axis != null)
                    {
                        // A grid line whose name contains any digit becomes a U axis, and all
                        // others become V axes. "B2" and "3" go to U, while "A" goes to V.
                        if (gridLine.Name.Any(char.IsDigit))
                            uAxes.Add(axis);
                        else
                            vAxes.Add(axis);
                    }
                }
            }
            // A grid is created only when at least one axis exists; the returned object is not
            // kept here.
            if (uAxes.Count > 0 || vAxes.Count > 0)
                new IfcGrid(building, uAxes, vAxes, null, new List<int>());

            count = Database.GridPlanes.Last + 1;
            List<IfcBuildingStorey> storeys = new List<IfcBuildingStorey>();
            for (int index = 1; index < count; index++)
            {
                StructGridPlane gridPlane = Database.GridPlanes[index];
                if (gridPlane != null && gridPlane.mIsStorey)
                {
                    // Insertion point for a sorted list: the first storey with a higher elevation.
                    // An equal elevation goes after the existing ones, so existing 0, 3, 6 plus a
                    // new 3 puts it at position 2.
                    int position = 0;
                    for (; position < storeys.Count; position++)
                    {
                        if (storeys[position].Elevation > gridPlane.mElevation)
                            break;
                    }
                    // Each storey is placed relative to the building at (0, 0, elevation).
                    IfcLocalPlacement placement = new IfcLocalPlacement(building.ObjectPlacement, new IfcAxis2Placement3D(new IfcCartesianPoint(db, 0.0, 0.0, gridPlane.mElevation)));
                    IfcBuildingStorey storey = new IfcBuildingStorey(building, placement, (IfcProductDefinitionShape)null) { Name = gridPlane.Name, Elevation = gridPlane.mElevation };
                    storeys.Insert(position, storey);
                }
            }
            // Building storeys join the same sorted list as grid planes marked as storeys, and
            // storeys with equal elevations are not merged.
            count = Database.Storeys.Last + 1;
            for (int index = 1; index < count; index++)
            {
                BuildingStory story = Database.Storeys[index];
                if (story != null)
                {
                    int position = 0;
                    for (; position < storeys.Count; position++)
                    {
                        if (storeys[position].Elevation > story.mElevation)
                            break;
                    }
                    IfcLocalPlacement placement = new IfcLocalPlacement(building.ObjectPlacement, new IfcAxis2Placement3D(new IfcCartesianPoint(db, 0.0, 0.0, story.mElevation)));
                    IfcBuildingStorey storey = new IfcBuildingStorey(building, placement, (IfcProductDefinitionShape)null) { Name = story.Name, Elevation = story.mElevation };
                    storeys.Insert(position, storey);
                }
            }

            // Each material is converted with the shared cache before any member is processed; the
            // return value is discarded here.
            count = Database.Materials.Last + 1;
            for (int index = 1; index < count; index++)
            {
                StructMaterial material = Database.Materials[index];
                if (material != null)
                    material.ifcMaterial(db, cache);
            }

            // analysisModel stays null when no analysis is requested, and that null is what
            // addAnalysisMember receives below.
            IfcStructuralAnalysisModel analysisModel = null;
            if (options.GenerateStructureAnalysis)
            {
                analysisModel = new IfcStructuralAnalysisModel(building, "", IfcAnalysisModelTypeEnum.LOADING_3D);
                count = Database.Nodes.Last + 1;
                for (int index = 1; index < count; index++)
                {
                    StructNode node = Database.Nodes[index];
                    if (node != null)
                        node.convertToIfc(analysisModel, options, new List<int>());
                }
            }

            // One face group per storey, in elevation order. When there are no storeys, a single
            // storey named "Storey" at elevation 0 is created to hold the faces.
            List<IfcStructuralSurfaceMember.StoreyFaces> storeyGroups = storeys.ConvertAll(storey => new IfcStructuralSurfaceMember.StoreyFaces(storey));
            if (storeys.Count == 0)
                storeyGroups.Add(new IfcStructuralSurfaceMember.StoreyFaces(new IfcBuildingStorey(building, "Storey", 0.0)));

            count = Database.Elements.Last + 1;
            List<ZenviNia.Structure.Elements.StructElem> physicalElements = new List<ZenviNia.Structure.Elements.StructElem>();
            for (int index = 1; index < count; index++)
            {
                ZenviNia.Structure.Elements.StructElem elem = Database.Elements[index];
                if (elem != null)
                {
                    // Any product or member reference left on the element is cleared before it is
                    // converted again.
                    elem.mProduct = null;
                    elem.IfcMember = null;
                    elem.addAnalysisMember(analysisModel, options, cache);
                    // Only elements with a physical shape get products in the second pass.
                    if (!elem.NoPhysicalShape)
                        physicalElements.Add(elem);
                }
            }
            // Products are added in a second pass, after every element has had its analysis member
            // added.
            for (int index = 0; index < physicalElements.Count; index++)
                physicalElements[index].addProduct(building, options, cache, storeyGroups);

            foreach (IfcStructuralSurfaceMember.StoreyFaces group in storeyGroups)
            {
                IfcSpatialElement host = group.mStorey;
                // With exactly one storey, slabs are hosted by the building itself. With none, the
                // default storey made above remains the host.
                if (storeys.Count == 1)
                    host = building;
                foreach (KeyValuePair<int, IfcConnectedFaceSet> pair in group.mFaces)
                {
                    // Face sets are keyed by 2D property index. A missing property or material
                    // skips the whole face set.
                    Struct2DProp prop = Database.S2Dpropes[pair.Key];
                    StructMaterial material = prop == null ? null : Database.Materials[prop.mMatIndex];
                    if (material != null)
                    {
                        IfcMaterial ifcMaterial = material.ifcMaterial(db, cache);
                        IfcSlabType slabType = null;
                        // Slab types are cached by property ID, so each 2D property gets one slab
                        // type with a single material layer of its thickness.
                        if (!cache.mSlabTypes.TryGetValue(prop.ID, out slabType) && slabType == null)
                        {
                            slabType = new IfcSlabType(prop.Name, new IfcMaterialLayerSet(new IfcMaterialLayer(ifcMaterial, prop.mThickness, ""), prop.Name), IfcSlabTypeEnum.FLOOR);
                            cache.mSlabTypes[prop.ID] = slabType;
                        }
                        IfcMaterialLayerSet layerSet = slabType.getLayers();
                        // The octree spans the face set's bounding box at the model length
                        // tolerance and is used while degenerate faces are removed.
                        NodeOctree octree = new NodeOctree(Database.mLengthTol, pair.Value.GetBoundingBox(false));
                        pair.Value.removeDegenerateFaces(new IfcRepresentationItem.GeometryOptimizeOptions(Database.mLengthTol, db.Tolerance, db.ToleranceAngleRadians), octree);
                        foreach (IfcFace face in pair.Value.CfsFaces)
                        {
                            Brep brep = face.GetBrep(new IfcRepresentationItem.GeometryGenerateOptions(Database.mLengthTol, db.Tolerance, db.ToleranceAngleRadians) { Precise = true });
                            if (brep != null)
                            {
                                try
                                {
                                    IfcRepresentationItem.ConvertCurveOptions curveOptions = new IfcRepresentationItem.ConvertCurveOptions(db);
                                    // One slab is made per face, offset by the negative of the
                                    // layer set's centre offset. An exception in one face prints
                                    // its message and the loop continues with the next face.
                                    new IfcSlab(host, slabType, brep, -layerSet.CentreOffset, true, null, curveOptions, new List<int>());
                                }
                                catch (Exception ex)
                                {
                                    ggBasic.printMessage(ex.Message);
                                }
                            }
                        }
                    }
                }
            }

            // Load cases are converted first so each one's mIfcCase exists before loads refer to
            // it; combinations and lists follow.
            if (options.GenerateStructureAnalysis)
            {
                count = Database.Cases.Last + 1;
                for (int index = 1; index < count; index++)
                {
                    StructLoadCase loadCase = Database.Cases[index];
                    if (loadCase != null)
                        loadCase.ifcLoadCase(analysisModel);
                }
                count = Database.LoadTotal.Last + 1;
                for (int index = 1; index < count; index++)
                {
                    StructLoad load = Database.LoadTotal[index];
                    if (load != null)
                    {
                        try
                        {
                            // Loads whose case is missing or has no IFC case are skipped, and
                            // errors during conversion are ignored.
                            StructLoadCase loadCase = Database.Cases[load.mLoadCaseId];
                            if (loadCase != null && loadCase.mIfcCase != null)
                                load.triggerIFC(analysisModel, loadCase.mIfcCase);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                count = Database.Combinations.Last + 1;
                for (int index = 1; index < count; index++)
                {
                    StructLoadCaseCombination combination = Database.Combinations[index];
                    if (combination != null)
                        combination.addToIfc(analysisModel, new List<int>());
                }
                count = Database.Lists.Last + 1;
                for (int index = 1; index < count; index++)
                {
                    StructList list = Database.Lists[index];
                    if (list != null)
                        list.AddIFC(analysisModel);
                }
            }
            return db;
        }

        /// <summary>
        /// Turns each curve at least minLength long into a two-node element. End points within the
        /// tolerance of an existing node reuse it, and new nodes are allocated through the running
        /// nodeIndex. Element numbers start at 1 on each call. With skipDuplicates, a curve is
        /// skipped when its start node already has an element to its end node. Always returns true.
        /// </summary>
        internal bool AddElementsFromCurves(List<Curve> curves, bool skipDuplicates, double minLength)
        {
            // A negative minLength switches the node tolerance to 0.001 and, being negative,
            // filters out no curve by length. With 0.05, curves shorter than 0.05 are dropped and
            // end points within 0.05 share a node.
            double tolerance = minLength;
            if (tolerance < 0.0)
                tolerance = 0.001;
            int count = curves.Count;
            int nodeIndex = 1;
            int elemIndex = 1;
            bool created;
            for (int index = 0; index < count; index++)
            {
                Curve curve = curves[index];
                if (curve.GetLength() < minLength)
                    continue;
                Point3d point = curve.PointAtStart;
                StructNode startNode = Database.getAllocate(point, ref nodeIndex, tolerance, out created);
                point = curve.PointAtEnd;
                StructNode endNode = Database.getAllocate(point, ref nodeIndex, tolerance, out created);
                if (skipDuplicates && startNode.findElement(endNode.ID) != null)
                    continue;
                ZenviNia.Structure.Elements.StructElem elem = ZenviNia.Structure.Elements.StructElem.createTwoNode(elemIndex++);
                elem.Nodes = new int[] { startNode.ID, endNode.ID };
                // The source curve itself is stored as the element's axis curve.
                elem.mAxisCurve = curve;
                Database.addElement(elem);
            }
            return true;
        }

        /// <summary>
        /// Shows a message box when the licence check does not answer Valid; it neither throws nor
        /// returns a status.
        /// </summary>
        internal void CheckLicence()
        {
            if (LicenseManager.Instance.checkLicense() != LicenseManager.Status.Valid)
                MessageBox.Show("This feature is not available without a licence (" + ab.ahu + ")", "Licence", MessageBoxButtons.OK);
        }

        /// <summary>
        /// Buffers one load case's loads by type while ExportText scans the load list, then writes
        /// them as one block. HasLoads is set by ExportText when self weight or a recognised load
        /// is found.
        /// </summary>
        internal class LoadCaseWriter
        {
            internal bool HasLoads;
            internal StructLoadCase LoadCase;
            internal List<StructLoadNode> NodeLoads = new List<StructLoadNode>();
            internal List<StructLoadBeamPoint> BeamPointLoads = new List<StructLoadBeamPoint>();
            internal List<StructLoadBeamUDL> BeamUdlLoads = new List<StructLoadBeamUDL>();
            internal List<StructLoadBeamTemp> BeamTempLoads = new List<StructLoadBeamTemp>();
            internal List<StructLoadNodeDisp> NodeDispLoads = new List<StructLoadNodeDisp>();
            internal LoadCaseWriter(StructLoadCase lc)
            {
                LoadCase = lc;
            }
            /// <summary>
            /// Writes nothing unless HasLoads is true. Otherwise it writes a case heading, then
            /// self weight, node loads, member point and distributed loads, thermal loads and nodal
            /// displacements, and ends with an ANALYSIS_CASE line carrying the case name.
            /// </summary>
            internal void Write(StreamWriter writer)
            {
                if (!HasLoads)
                    return;
                string name = LoadCase.Name;
                writer.WriteLine("! Load case " + name);
                Vector3d selfWeight = LoadCase.SelfWeight;
                if (selfWeight.IsValid && !selfWeight.IsZero)
                {
                    writer.WriteLine("! Self weight");
                    writer.WriteLine("!");
                    // The self weight line holds its three components separated by tabs, plus the
                    // double-quoted group when set; a weight of (0, 0, -1) with no group gives
                    // "0\t0\t-1".
                    writer.WriteLine(selfWeight.X.ToString(ggBasic.niDOT) + "\t" + selfWeight.Y.ToString(ggBasic.niDOT) + "\t" + selfWeight.Z.ToString(ggBasic.niDOT) + (string.IsNullOrEmpty(LoadCase.mSelfWeightGroup) ? "" : "\t\"" + LoadCase.mSelfWeightGroup + "\""));
                    writer.WriteLine("");
                }
                if (this.NodeLoads.Count > 0)
                {
                    writer.WriteLine("! Node loads");
                    writer.WriteLine("!");
                    foreach (StructLoadNode structLoadNode in this.NodeLoads)
                        writer.WriteLine(structLoadNode.ToString());
                    writer.WriteLine("");
                }
                if (this.BeamUdlLoads.Count > 0 || this.BeamPointLoads.Count > 0)
                {
                    writer.WriteLine("! JSON Specifier is not correct");
                    writer.WriteLine("! MEMBER LOAD\tNum posn direction proj Type load Val1 Val2");
                    // Point loads are written before distributed loads within the same member load
                    // block.
                    foreach (StructLoadBeamPoint structLoadBeamPoint in this.BeamPointLoads)
                        writer.WriteLine(structLoadBeamPoint.ToString());
                    foreach (StructLoadBeamUDL structLoadBeamUdl in this.BeamUdlLoads)
                        writer.WriteLine(structLoadBeamUdl.ToString());
                    writer.WriteLine("");
                }
                if (this.BeamTempLoads.Count > 0)
                {
                    writer.WriteLine("! MEMBER THERMAL\tNum\tTstart Tstart Projection Type Hz Tgrad Rel");
                    writer.WriteLine("! SET\tMEMBER THERMAL LOAD\tNum\tTstart Tstart Projection Type Hz Tgrad RelGUID");
                    foreach (StructLoadBeamTemp structLoadBeamTemp in this.BeamTempLoads)
                        writer.WriteLine(structLoadBeamTemp.ToString());
                    writer.WriteLine("");
                }
                if (this.NodeDispLoads.Count > 0)
                {
                    writer.WriteLine("LOAD_NODE_DISP\tNum x y z xy yz zx");
                    writer.WriteLine("! SET NODE PRESTRESS DISP\tNum\tx y z xy yz zx");
                    foreach (StructLoadNodeDisp structLoadNodeDisp in this.NodeDispLoads)
                        writer.WriteLine(structLoadNodeDisp.ToString());
                    writer.WriteLine("");
                }
                writer.WriteLine("ANALYSIS_CASE\t\t" + name + "\tx");
                writer.WriteLine("");
            }
        }
        /// <summary>
        /// Options read by ToDatabaseIfc: GenerateStructureAnalysis switches the analysis model and
        /// the load passes on or off, and the two mapping strings are handed to readNameMapping.
        /// </summary>
        public class ConvertToIfcOptions
        {
            internal bool IsInternal;
            public bool IgnoreDummyElements = true;
            public bool VerticalElementsAsColumns = true;
            public bool GenerateStructureAnalysis = true;
            public bool MergeAdjacentCurveElements = true;
            internal string PrimaryMapping = "";
            internal string SecondaryMapping = "";
        }
        /// <summary>
        /// Maps descriptions to addresses, using keys normalised to lower case, trimmed and passed
        /// through ggBasic.ASCII. Adding the same normalised key twice keeps the last address.
        /// Lookup returns the name unchanged when it has no entry; after Add(" Beam ", "B1"),
        /// Lookup("BEAM") returns "B1".
        /// </summary>
        internal class NameLookup
        {
            internal void Add(string description, string address)
            {
                mEntries[ggBasic.ASCII(description.ToLower().Trim())] = address.Trim();
            }
            internal string Lookup(string name)
            {
                string index = ggBasic.ASCII(name.ToLower().Trim());
                string value;
                if (mEntries.TryGetValue(index, out value))
                    return value;
                return name;
            }
            private Dictionary<string, string> mEntries = new Dictionary<string, string>();
        }
        /// <summary>
        /// Settings for a bake or export; ExportText takes its output path from DocumentPath.
        /// </summary>
        public class BakeOptions
        {
            public bool PlaceInClipboard;
            private bool mComBake;
            internal StringBuilder ClipboardText;
            public bool BakeAll = true;
            public bool NewFile = true;
            public string DocumentPath = "";
            public string TemplatePath = "";
            internal StringBuilder Log = new StringBuilder();
            public bool ComBake
            {
                get
                {
                    return this.mComBake;
                }
                set
                {
                    this.mComBake = value;
                }
            }

            public BakeOptions()
            {
            }

            /// <summary>
            /// ClipboardText is created only when updateClip is true, and Log always starts empty.
            /// </summary>
            internal BakeOptions(bool comBake, bool newFile, bool updateClip, bool bakeAll)
              : this()
            {
                this.ComBake = comBake;
                if (updateClip)
                    this.ClipboardText = new StringBuilder();
                this.NewFile = newFile;
                this.BakeAll = bakeAll;
                this.Log = new StringBuilder();
            }

            /// <summary>
            /// Copies the flags and paths from another options object. ClipboardText becomes a new
            /// empty builder when the source has one, so its text is not carried over, and Log
            /// starts empty.
            /// </summary>
            public BakeOptions(StructureAnalysisModel.BakeOptions options)
            {
                this.ComBake = options.ComBake;
                this.PlaceInClipboard = options.PlaceInClipboard;
                this.NewFile = options.NewFile;
                this.BakeAll = options.BakeAll;
                if (options.ClipboardText != null)
                    this.ClipboardText = new StringBuilder();
                this.Log = new StringBuilder();
                this.DocumentPath = options.DocumentPath;
                this.TemplatePath = options.TemplatePath;
            }
        }
        internal enum DrawMode
        {
            None,
            Partial,
            Full,
        }
    }
}
