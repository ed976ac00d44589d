// Stand-in for the host CAD program's API (Grasshopper, Grasshopper.GUI, Grasshopper.GUI.Canvas):
// the canvas that shows one document at a time, and menu controls. Only the members the
// plug-in calls.
using System;
using System.Windows.Forms;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper
{
    public static class Instances
    {
        private static readonly GH_Canvas mCanvas = new GH_Canvas();
        private static readonly GH_DocumentServer mServer = new GH_DocumentServer();

        /// <summary>
        /// This stub always returns the same canvas, even though no editor is open. In Grasshopper,
        /// ActiveCanvas is null until the editor's canvas exists, so code that reads it there must
        /// check for null.
        /// </summary>
        public static GH_Canvas ActiveCanvas { get { return mCanvas; } }
        public static GH_DocumentServer DocumentServer { get { return mServer; } }
    }
}

namespace Grasshopper.GUI
{
    public class GH_MenuCustomControl
    {
        public delegate void KeyDownEventHandler(GH_MenuCustomControl sender, KeyEventArgs e);

        public GH_MenuCustomControl(Control control)
        {
            Control = control;
        }

        public Control Control { get; private set; }
    }
}

namespace Grasshopper.GUI.Canvas
{
    public class GH_CanvasDocumentChangedEventArgs : EventArgs
    {
        internal GH_CanvasDocumentChangedEventArgs(GH_Document oldDocument, GH_Document newDocument)
        {
            OldDocument = oldDocument;
            NewDocument = newDocument;
        }

        public GH_Document OldDocument { get; private set; }
        public GH_Document NewDocument { get; private set; }
    }

    public class GH_Canvas
    {
        private GH_Document mDocument;

        public delegate void DocumentChangedEventHandler(GH_Canvas sender, GH_CanvasDocumentChangedEventArgs e);

        public event DocumentChangedEventHandler DocumentChanged;

        public GH_Document Document
        {
            get { return mDocument; }
            set
            {
                if (value == mDocument)
                    return;
                GH_Document old = mDocument;
                mDocument = value;
                DocumentChangedEventHandler h = DocumentChanged;
                if (h != null)
                    h(this, new GH_CanvasDocumentChangedEventArgs(old, value));
            }
        }
    }
}
