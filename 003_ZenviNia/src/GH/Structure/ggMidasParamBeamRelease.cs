/*
 * A hidden Grasshopper parameter holding GH_ElemRelease values, used as the release inputs of the
 * beam attributes component. Its right-click menu embeds a BeamReleaseUI editor filled from the
 * single stored value or a default. Before showing, it snapshots every stored value into
 * m_old_options. Enter replaces the stored data with the editor's value, Escape or Cancel restores
 * the snapshot while the menu is open, and closing the dropdown drops the snapshot. Both key paths
 * expire the solution so downstream components recompute.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.Kernel;

namespace ZenviNia.GH.Structure
{
    public class ggMidasParamBeamRelease : GH_PersistentParam<GH_ElemRelease>
    {
        /// <summary>
        /// Snapshot of the persistent data taken when the menu opens; set to null when the dropdown
        /// closes.
        /// </summary>
        protected List<GH_ElemRelease> m_old_options = new List<GH_ElemRelease>();
        public ggMidasParamBeamRelease() 
            : base(new GH_InstanceDescription("BeamRelease (Midas)", "Rel", "Releases for beam", Properties.Resources.Category, Properties.Resources.SubCategory))
        {
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{3c8e6d1f-5b2a-4f7e-9a41-0d6b2e8c7f53}"); }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.Release;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        protected override ToolStripMenuItem Menu_CustomSingleValueItem()
        {
            ToolStripMenuItem item = new ToolStripMenuItem("Beam Release Options");
            BeamReleaseUI o = new BeamReleaseUI();
            // The editor shows the stored release only when there is exactly one; with none or
            // several it starts from a default release.
            if (PersistentData.DataCount == 1)
                o.Set(PersistentData.get_FirstItem(true));
            else
                o.Set(new GH_ElemRelease());
            m_old_options = new List<GH_ElemRelease>();
            // The snapshot is built from DuplicateElemRelease of each stored value, ready for
            // Escape to restore.
            foreach (GH_ElemRelease option in PersistentData)
            {
                m_old_options.Add(option.DuplicateElemRelease());
            }
            GH_DocumentObject.Menu_AppendCustomItem(item.DropDown, o, new GH_MenuCustomControl.KeyDownEventHandler(Menu_LoftOptionsKeyDown), true, 150, true);
            item.DropDownClosed += Menu_LoftOptionsClosed;
            return item;
        }
        protected void Menu_LoftOptionsClosed(object sender, EventArgs e)
        {
            // The snapshot is only needed while the menu is open; an Escape after the close keeps
            // the data as it is.
            this.m_old_options = null;
        }
        /// <summary>
        /// Picking several values is not supported; the plural prompt always cancels.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<GH_ElemRelease> values)
        {
            return GH_GetterResult.cancel;
        }
        protected override GH_GetterResult Prompt_Singular(ref GH_ElemRelease value)
        {
            // The singular prompt needs no user input and always supplies a default release.
            value = new GH_ElemRelease();
            return GH_GetterResult.success;
        }
        protected void Menu_LoftOptionsKeyDown(GH_MenuCustomControl sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    // Clearing before appending leaves exactly one value, the one from the editor.
                    base.PersistentData.Clear();
                    base.PersistentData.Append(((BeamReleaseUI)sender.Control).Get());
                    this.ExpireSolution(true);
                    return;
                case Keys.Cancel:
                case Keys.Escape:
                    {
                        // The solution is expired even when no snapshot was restored; keys other
                        // than Enter, Cancel and Escape are ignored.
                        if (this.m_old_options != null)
                        {
                            base.PersistentData.Clear();
                            base.PersistentData.AppendRange(this.m_old_options);
                        }
                        this.ExpireSolution(true);
                        return;
                    }
            }
        }
    }

}
