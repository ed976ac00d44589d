/*
 * Runs the plug-in's components over several Grasshopper solutions in a fixed order. At solution
 * start, if import or first-solve components need solving, or collected solvers sit beside
 * unsolved components, it locks its components into five groups. At each solution end it unlocks
 * the next non-empty group (import, first, second, staged, solvers) and schedules a solution whose
 * callback expires that group alone. Document add, remove and switch events select or close the
 * ggGHUtil database keyed by the document's runtime id. Rhino document events refresh GGRhino's
 * scales.
 */
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino;
using System.Collections.Generic;
using RH = Rhino;

namespace ZenviNia.GH
{
    internal class ggGHEventHandler
    {
        /// <summary>
        /// Set by the constructor, so the most recently created handler is the one reachable
        /// statically.
        /// </summary>
        internal static ggGHEventHandler Instance;
        /// <summary>
        /// Stays true until a canvas exists to attach OnDocumentChanged, so that hook is added only
        /// once.
        /// </summary>
        private bool mInitDocChangedRequired = true;
        /// <summary>
        /// mPartSolution is true while a staged sequence runs. OnSolutionStart skips regrouping
        /// while it is set, and OnSolutionEnd clears it only when every group is empty.
        /// </summary>
        internal bool mPartSolution, mDocClosed, mInitialized, mEnabled = true;
        /// <summary>
        /// Runtime id of the document last switched to in OnDocumentChanged; it starts at 0.
        /// </summary>
        internal ulong mActiveId;
        internal List<GH_Component> mImport = new List<GH_Component>(), mFirst = new List<GH_Component>(), mSecond = new List<GH_Component>(), mStaged = new List<GH_Component>(), mSolvers = new List<GH_Component>();

        internal ggGHEventHandler()
        {
            Instance = this;
        }

        public void RhinoDocPropChange(object sender, RH.DocumentEventArgs e)
        {
            // Both Rhino handlers recompute GGRhino's scales from the event's document.
            GGRhino.GGRhino.setScales(e.Document);
        }

        public void RhinoDocOpenEnd(object sender, RH.DocumentOpenEventArgs e)
        {
            GGRhino.GGRhino.setScales(e.Document);
        }

        public void Initialize()
        {
            mInitialized = true;
        }

        public void OnSolutionStart(object sender, GH_SolutionEventArgs e)
        {
            if (!mInitialized)
                Initialize();
            if (!mEnabled)
                return;
            // Grouping happens only at the start of a fresh sequence, not while earlier groups are
            // still being released.
            if (!mPartSolution)
            {
                bool import = false;
                mImport.Clear();
                mFirst.Clear();
                mSecond.Clear();
                mStaged.Clear();
                mSolvers.Clear();
                List<ggGHComp> components = new List<ggGHComp>();
                List<ggGHComp> remainder = new List<ggGHComp>();
                List<ggGHComp> solvers = new List<ggGHComp>();
                foreach (IGH_DocumentObject iComponent in e.Document.Objects)
                {
                    GH_Component comp = iComponent as GH_Component;
                    // Locked components are skipped, including any this handler locked earlier.
                    if (comp == null || comp.Locked)
                        continue;
                    ggGHComp ggcomp = comp as ggGHComp;
                    // Decompose components are kept out of staging entirely and solve in the
                    // normal pass.
                    if (ggcomp == null || comp is ggGHDecomposeComponent)
                        continue;
                    components.Add(ggcomp);
                    // A phase other than Collected means the component still needs solving.
                    // Unsolved import or first-solve components trigger staging, and other
                    // unsolved ones go to remainder. Collected solvers count only when isEnabled()
                    // is true.
                    if (comp.Phase != GH_SolutionPhase.Collected)
                    {
                        if (comp is ggGHImportModel || comp is ggGHFirstSolve)
                            import = true;
                        else
                            remainder.Add(ggcomp);
                    }
                    else
                    {
                        ggGHSolveBase solve = comp as ggGHSolveBase;
                        if (solve != null && solve.isEnabled())
                            solvers.Add(ggcomp);
                    }
                    // Staged components count as solvers whatever their phase.
                    if (comp is ggGHStaged)
                        solvers.Add(ggcomp);
                }
                // Example: one collected, enabled solver and one unsolved ordinary component
                // trigger staging even with no import component present.
                if (!import && solvers.Count > 0 && remainder.Count > 0)
                    import = true;
                if (import)
                {
                    // Every unlocked component found is grouped and locked, including already
                    // collected ones. Import components are the only group filtered by phase; a
                    // collected import component stays unlocked.
                    foreach (GH_Component comp in components)
                    {
                        if (comp.Locked)
                            continue;
                        if (comp is ggGHImportModel)
                        {
                            if (comp.Phase != GH_SolutionPhase.Collected)
                            {
                                mImport.Add(comp);
                                // Locking keeps the current solution from computing this
                                // component; OnSolutionEnd releases its group later.
                                comp.Locked = true;
                                mPartSolution = true;
                            }
                        }
                        else if (comp is ggGHFirstSolve)
                        {
                            mFirst.Add(comp);
                            comp.Locked = true;
                            mPartSolution = true;
                        }
                        else if (comp is ggGHStaged)
                        {
                            mStaged.Add(comp);
                            comp.Locked = true;
                            mPartSolution = true;
                        }
                        else if (comp is ggGHSolveBase)
                        {
                            mSolvers.Add(comp);
                            comp.Locked = true;
                            mPartSolution = true;
                        }
                        else
                        {
                            mSecond.Add(comp);
                            comp.Locked = true;
                            mPartSolution = true;
                        }
                    }
                }
            }
        }

        public void OnSolutionEnd(object sender, GH_SolutionEventArgs e)
        {
            int secondsLater = 0;
            // Unlocks only the first non-empty group and schedules a solution with a delay of 0.
            // The group list is not emptied here; ExpireComponents empties it, so the next
            // solution end moves to the following group. For example, with import and second
            // groups filled: end one releases import, end two releases second, and end three finds
            // all groups empty and resets mPartSolution.
            if (mPartSolution)
            {
                if (mImport.Count > 0)
                {
                    foreach (GH_Component comp in mImport)
                        comp.Locked = false;
                    e.Document.ScheduleSolution(secondsLater, new GH_Document.GH_ScheduleDelegate(ExpireComponents));
                }
                else if (mFirst.Count > 0)
                {
                    foreach (GH_Component comp in mFirst)
                        comp.Locked = false;
                    e.Document.ScheduleSolution(secondsLater, new GH_Document.GH_ScheduleDelegate(ExpireComponents));
                }
                else if (mSecond.Count > 0)
                {
                    foreach (GH_Component comp in mSecond)
                        comp.Locked = false;
                    e.Document.ScheduleSolution(secondsLater, new GH_Document.GH_ScheduleDelegate(ExpireComponents));
                }
                else if (mStaged.Count > 0)
                {
                    foreach (GH_Component comp in mStaged)
                        comp.Locked = false;
                    e.Document.ScheduleSolution(secondsLater, new GH_Document.GH_ScheduleDelegate(ExpireComponents));
                }
                else if (mSolvers.Count > 0)
                {
                    foreach (GH_Component comp in mSolvers)
                        comp.Locked = false;
                    e.Document.ScheduleSolution(secondsLater, new GH_Document.GH_ScheduleDelegate(ExpireComponents));
                }
                else
                    mPartSolution = false;
            }
        }

        /// <summary>
        /// Tests the groups in the same order as OnSolutionEnd, so it expires the group that was
        /// just unlocked. Passing false marks components stale without each starting its own
        /// solution, which leaves the scheduled one to compute them.
        /// </summary>
        private void ExpireComponents(GH_Document gh)
        {
            if (mImport.Count > 0)
            {
                foreach (GH_Component comp in mImport)
                    comp.ExpireSolution(false);
                // Emptying the group here is what moves the sequence on.
                mImport.Clear();
            }
            else if (mFirst.Count > 0)
            {
                foreach (GH_Component comp in mFirst)
                    comp.ExpireSolution(false);

                mFirst.Clear();
            }
            else if (mSecond.Count > 0)
            {
                foreach (GH_Component comp in mSecond)
                    comp.ExpireSolution(false);

                mSecond.Clear();
            }
            else if (mStaged.Count > 0)
            {
                foreach (GH_Component comp in mStaged)
                    comp.ExpireSolution(false);
                mStaged.Clear();
            }
            else if (mSolvers.Count > 0)
            {
                foreach (GH_Component comp in mSolvers)
                    comp.ExpireSolution(false);
                mSolvers.Clear();
            }
        }

        public void OnDocumentAdded(GH_DocumentServer sender, GH_Document doc)
        {
            // Settings for the document are finished before the database and solution events are
            // set up.
            ggGHSettingsDocObject.FinishOpeningDoc(doc);
            SetupDocument(doc);
        }

        internal void SetupDocument(GH_Document doc)
        {
            // Subscribes to canvas document switches once a canvas exists, and always to this
            // document's solution events. Calling it twice for one document adds the solution
            // handlers twice.
            if (mInitDocChangedRequired)
            {
                GH_Canvas canvasGrasshopper = Instances.ActiveCanvas;
                if (canvasGrasshopper != null)
                {
                    canvasGrasshopper.DocumentChanged += new GH_Canvas.DocumentChangedEventHandler(this.OnDocumentChanged);
                    mInitDocChangedRequired = false;
                }
            }
            // Makes the database keyed by this document's runtime id the current one.
            ggGHUtil.changeDatabase(doc.RuntimeID);
            doc.SolutionStart += new GH_Document.SolutionStartEventHandler(this.OnSolutionStart);
            doc.SolutionEnd += new GH_Document.SolutionEndEventHandler(this.OnSolutionEnd);
            // Drops any bake object held from a previous document.
            if (GH_GGBakeStructure.mBake != null)
                GH_GGBakeStructure.mBake = null;
        }

        public void OnDocumentRemoved(GH_DocumentServer sender, GH_Document doc)
        {
            // Clears cached data on every plug-in component before the document's database is
            // closed.
            foreach (IGH_DocumentObject iobj in doc.Objects)
            {
                ggGHComp comp = iobj as ggGHComp;
                if (comp != null)
                    comp.ClearData();
            }
            ggGHUtil.closeDatabase(doc.RuntimeID);
        }

        public void OnDocumentChanged(GH_Canvas sender, GH_CanvasDocumentChangedEventArgs e)
        {
            GH_Document oldDoc = e.OldDocument;
            // Switching to the document already active does nothing. A null new document leaves
            // the current database selected.
            if (e.NewDocument != null)
            {
                ulong id = e.NewDocument.RuntimeID;
                if (id == mActiveId)
                    return;
                mActiveId = id;
                ggGHUtil.changeDatabase(id);
            }
        }
    }
}
