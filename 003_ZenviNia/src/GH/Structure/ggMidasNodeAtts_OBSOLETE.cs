/*
 * Builds a node-attributes value from a name, a restraint, a support and an integer, and offers a
 * parameter type for restraints. The parameter's right-click menu has a restraint editor. When the
 * menu opens, the parameter takes a snapshot of its stored restraints. Escape restores that
 * snapshot, Return stores the editor's value, and closing the menu drops the snapshot. The
 * component feeds the parameter's value into StructNodeAttributes and emits the result as
 * GH_NodeAtts. Both the component and the parameter are hidden from the toolbar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZenviNia.Structure;

namespace ZenviNia.GH.Structure
{
   public class ggMidasNodeAtts_OBSOLETE : ggGHCompStructureAttributes
   {
      public ggMidasNodeAtts_OBSOLETE()
        : base(Properties.Resources.ComponentPrefix + ggMidasCreateOrFindNode.ars + afb.prh(45165), afb.prh(45160), afb.prh(45079) + ggMidasCreateOrFindNode.ars + afb.prh(45111)) { }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter(afb.prh(47434), afb.prh(47480), afb.prh(41401), GH_ParamAccess.item, "");
            // The restraint input uses the custom parameter defined below and is seeded with a
            // default GH_NodeRestraint as persistent data, so it yields a restraint even when
            // nothing is wired in.
            ggMidasParamNodeRestraint restraintParam = new ggMidasParamNodeRestraint();
            restraintParam.SetPersistentData(new GH_NodeRestraint());
            pManager.AddParameter(restraintParam, afb.prh(41296), afb.prh(41306), afb.prh(41296), GH_ParamAccess.item);
            pManager.AddGenericParameter(afb.prh(41284), afb.prh(41292), afb.prh(42152), GH_ParamAccess.item);
            pManager.AddPlaneParameter(afb.prh(42057), afb.prh(42008), afb.prh(42057), GH_ParamAccess.item, Plane.Unset);
            pManager.AddIntegerParameter(afb.prh(41985), afb.prh(42037), afb.prh(43267), GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter(afb.prh(44487), afb.prh(44490), afb.prh(44487), GH_ParamAccess.item, 0);

            IGH_Param par = pManager[0];
            IGH_Param par2 = pManager[1];
            IGH_Param par3 = pManager[2];
            IGH_Param par4 = pManager[3];
            // All six inputs are optional, so the component solves with any subset of them
            // connected.
            par.Optional = par3.Optional = par2.Optional = par4.Optional = pManager[4].Optional = pManager[5].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(ggMidasCreateOrFindNode.ars + afb.prh(44532), afb.prh(44530), afb.prh(44540) + ggMidasCreateOrFindNode.ars, GH_ParamAccess.item);
        }
      protected override void SolveInstance(IGH_DataAccess DA)
      {
         GH_String ghName = new GH_String("");
         StructNodeAttributes att = new StructNodeAttributes();

         if (DA.GetData(0, ref ghName))
            att.Name = ghName.Value;
         GH_NodeRestraint ghRes = null;
         if (DA.GetData(1, ref ghRes))
            att.Restraint = ghRes.Value;
         GH_NodeSupport ghSup = null;
         // When a support arrives, a new StructNodeSupport is filled first from that support and
         // then from the restraint read at index 1, so the restraint's settings are applied last.
         // The combined support then replaces att.Restraint.
         if (DA.GetData(2, ref ghSup))
         {
            StructNodeSupport supp = new StructNodeSupport();
            supp.Set(ghSup.Value);
            if (att.mRestraint != null)
               supp.Set(att.mRestraint);
            att.Restraint = supp;
         }
         GH_Plane ghPlane = null;
         DA.GetData(3, ref ghPlane);
         GH_Integer ghL = new GH_Integer(1);
         GH_Integer ghID = new GH_Integer(0);
         // ghL starts at 1 and the input's default is also 1, so mLowID ends up as 1 unless
         // another integer is supplied.
         DA.GetData(4, ref ghL);
         att.mLowID = ghL.Value;
         DA.GetData(5, ref ghID);

         DA.SetData(0, new GH_NodeAtts(att));
      }
      public override bool Write(GH_IO.Serialization.GH_IWriter writer)
      {
         return base.Write(writer);
      }
      public override Guid ComponentGuid
      {
         get {  return new Guid(afb.prh(44438)); }
      }
        protected override Bitmap Icon
        {
            get { return Properties.Resources.NodeAttribute; }
        }
    }
    /// <summary>
    /// Persistent parameter for GH_NodeRestraint values. m_old_options holds copies of the stored
    /// data taken when the editor menu opens, so Escape can put them back.
    /// </summary>
    public class ggMidasParamNodeRestraint : GH_PersistentParam<GH_NodeRestraint>
    {
        protected List<GH_NodeRestraint> m_old_options = new List<GH_NodeRestraint>();
        public ggMidasParamNodeRestraint()
            : base(new GH_InstanceDescription(afb.prh(45093), afb.prh(45451), afb.prh(46702), Properties.Resources.Category, Properties.Resources.SubCategory + afb.prh(46632))) { }
        public override Guid ComponentGuid
        {
            get { return new Guid(afb.prh(47069)); }
        }

        protected override Bitmap Icon
        {
            get { return ZenviNia.Properties.Resources.pvm; }
        }


        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        protected override System.Windows.Forms.ToolStripMenuItem Menu_CustomSingleValueItem()
        {
            // The editor starts from the stored restraint only when exactly one item is held. With
            // none or several items it starts from a default restraint.
            System.Windows.Forms.ToolStripMenuItem menu_LoftXXO = new System.Windows.Forms.ToolStripMenuItem(afb.prh(47098));
            ZenviNia.Forms.NodeRestraintUI ui = new ZenviNia.Forms.NodeRestraintUI();
            if (PersistentData.DataCount == 1)
                ui.set(PersistentData.get_FirstItem(true));
            else
                ui.set(new GH_NodeRestraint());

            // Each stored item is duplicated into the snapshot rather than referenced.
            m_old_options = new List<GH_NodeRestraint>();
            foreach (GH_NodeRestraint restraint in PersistentData)
                m_old_options.Add(restraint.DuplicateNodeRestraint());
            // The editor is attached as a custom menu control whose key presses go to
            // Menu_LoftOptionsKeyDown.
            Menu_AppendCustomItem(menu_LoftXXO.DropDown, ui, new Grasshopper.GUI.GH_MenuCustomControl.KeyDownEventHandler(Menu_LoftOptionsKeyDown), true, 150, true);
            menu_LoftXXO.DropDownClosed += new EventHandler(Menu_LoftOptionsClosed);
            return menu_LoftXXO;
        }
        protected void Menu_LoftOptionsClosed(System.Object sender, EventArgs e)
        {
            // The snapshot is dropped on close, so a later Escape without reopening keeps the
            // data as it is.
            m_old_options = null;
        }
        /// <summary>
        /// Plural prompting accepts and leaves the list unchanged.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<GH_NodeRestraint> values)
        {
            return GH_GetterResult.accept;
        }

        /// <summary>
        /// Singular prompting sets a default restraint but reports cancel.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref GH_NodeRestraint value)
        {
            value = new GH_NodeRestraint();
            return GH_GetterResult.cancel;
        }
        /// <summary>
        /// Escape or Cancel restores the snapshot if one is still held. Return replaces all
        /// persistent data with the single restraint read from the editor. Any other key returns
        /// before ExpireSolution, so only these three keys trigger a recompute.
        /// </summary>
        protected void Menu_LoftOptionsKeyDown(Grasshopper.GUI.GH_MenuCustomControl sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Escape:
                case System.Windows.Forms.Keys.Cancel:
                    if (m_old_options != null)
                    {
                        PersistentData.Clear();
                        PersistentData.AppendRange(m_old_options);
                    }
                    break;
                case System.Windows.Forms.Keys.Return:
                    PersistentData.Clear();
                    PersistentData.Append(((ZenviNia.Forms.NodeRestraintUI)sender.Control).get());
                    break;
                default:
                    return;
            }
            ExpireSolution(true);
        }
    }
}
