using System.Windows.Forms;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Forms
{
    /// <summary>
    /// Six tick boxes, one a direction (X, Y, Z, XX, YY, ZZ), for a parameter's context menu.
    /// </summary>
    public class DirectionFlagsUI : UserControl
    {
        internal readonly CheckBox[] mBoxes = new CheckBox[6];

        public DirectionFlagsUI()
        {
            string[] names = { "X", "Y", "Z", "XX", "YY", "ZZ" };
            for (int i = 0; i < 6; i++)
            {
                mBoxes[i] = new CheckBox { Text = names[i], Left = 4 + (i % 3) * 48, Top = 4 + (i / 3) * 24, Width = 46 };
                Controls.Add(mBoxes[i]);
            }
            Height = 56;
        }

        internal bool[] Flags { get { return new[] { mBoxes[0].Checked, mBoxes[1].Checked, mBoxes[2].Checked, mBoxes[3].Checked, mBoxes[4].Checked, mBoxes[5].Checked }; } }

        internal void SetFlags(bool x, bool y, bool z, bool xx, bool yy, bool zz)
        {
            bool[] f = { x, y, z, xx, yy, zz };
            for (int i = 0; i < 6; i++)
                mBoxes[i].Checked = f[i];
        }
    }

    /// <summary>
    /// The node restraint menu: a ticked box is a fixed direction.
    /// </summary>
    public class NodeRestraintUI : DirectionFlagsUI
    {
        public void set(GH_NodeRestraint restraint)
        {
            StructNodeRestraint r = restraint == null || restraint.Value == null ? new StructNodeRestraint() : restraint.Value;
            SetFlags(r.X, r.Y, r.Z, r.XX, r.YY, r.ZZ);
        }

        public GH_NodeRestraint get()
        {
            bool[] f = Flags;
            return new GH_NodeRestraint(new StructNodeRestraint(f[0], f[1], f[2], f[3], f[4], f[5]));
        }
    }
}

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// The beam release menu: a ticked box is a released direction.
    /// </summary>
    public class BeamReleaseUI : ZenviNia.Forms.DirectionFlagsUI
    {
        public void Set(GH_ElemRelease release)
        {
            StructElementRelease r = release == null || release.Value == null ? new StructElementRelease() : release.Value;
            SetFlags(r.x, r.y, r.z, r.xx, r.yy, r.zz);
        }

        public GH_ElemRelease Get()
        {
            bool[] f = Flags;
            return new GH_ElemRelease(new StructElementRelease(f[0], f[1], f[2], f[4], f[5], f[3]));
        }
    }
}
