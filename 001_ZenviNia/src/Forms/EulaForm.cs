/*
 * Builds a modal Eto dialog that shows a license text and returns true only when the user accepts
 * it. The constructor puts a button row above a read-only text area. The Accept button stays
 * disabled until the acceptance box is checked. Ask is the entry point: it makes sure an Eto
 * application exists, then shows the dialog modally and returns its result.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ZenviNia.Forms
{
    class EulaForm : Dialog<bool>
    {
        public EulaForm()
        {
            Padding = new Padding(5);
            // Any close other than Accept leaves this false, including Cancel and the window's
            // close box.
            Result = false;
            Title = "ZenviNia EULA";
            Height = 600;
            Width = 1000;
            WindowStyle = WindowStyle.Default;
            Padding pad = new Padding(5, 10, 5, 5);
            Size dsize = new Size(5, 5);

            Button cancel = new Button() { Text = "Cancel" };
            cancel.Click += (sender, e) => Close(false);
            AbortButton = cancel;

            TextArea textArea = new TextArea()
            {
                ReadOnly = true,
                Text = "EULA not found, please review from https://eula.example/view"
            };
            // The file is looked up next to the running assembly; if it is missing or cannot be
            // read, the exception is swallowed and the placeholder text stays.
            try
            {
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                path = Path.Combine(path, "ZenviNia Pty Ltd EULA.txt");
                textArea.Text = System.IO.File.ReadAllText(path);
            }
            catch (Exception) { }
            TableLayout eulaLayout = new TableLayout() { Padding = pad, Spacing = dsize };
            eulaLayout.Rows.Add(new TableRow(textArea));

            CheckBox checkBox = new CheckBox()
            {
                Text = "I accept the terms in the License Agreement",
                Checked = false
            };
            checkBox.CheckedChanged += Cb_CheckedChanged;

            Button accept = new Button() { Text = "Accept" };
            DefaultButton = accept;
            DefaultButton.Click += (sender, e) => Close(true);
            // Starts disabled so the dialog cannot be accepted before the box is checked;
            // Cb_CheckedChanged turns it on.
            DefaultButton.Enabled = false;
            TableLayout layout1 = new TableLayout() { Padding = pad, Spacing = dsize };
            layout1.Rows.Add(new TableRow(DefaultButton, AbortButton, checkBox));

            var layoutMain = new TableLayout()
            {
                Padding = new Padding(5),
                Spacing = new Size(5, 5),
            };

            // add rows into table layout and assign it to dialog content
            layoutMain.Rows.Add(new TableRow(layout1));
            layoutMain.Rows.Add(new TableRow(eulaLayout));
            Content = layoutMain;
        }
        /// <summary>
        /// Shows the agreement in a window of its own; true when it was accepted.
        /// </summary>
        internal static bool Ask()
        {
            // Creates a Gtk-backed Eto application only when none exists yet, so an application
            // the host already runs is reused.
            if (Application.Instance == null)
                new Application(Eto.Platforms.Gtk);
            return new EulaForm().ShowModal();
        }

        void Cb_CheckedChanged(object sender, EventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb != null && cb.Checked.Value)
                DefaultButton.Enabled = true;
        }
    }
}
