using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Rhino;
using Rhino.DocObjects;
using ZenviNia.Structure;

namespace ZenviNia
{
    /// <summary>
    /// Number formats and messages shared by the model.
    /// </summary>
    public static class ggBasic
    {
        public static NumberFormatInfo niDOT = CultureInfo.InvariantCulture.NumberFormat;
        public static NumberFormatInfo ni = CultureInfo.CurrentCulture.NumberFormat;
        public const double DEGREES_TO_RADIANS = Math.PI / 180.0;

        public static void printMessage(string message)
        {
            RhinoApp.WriteLine(message);
        }

        /// <summary>
        /// The text with every character outside ASCII left out.
        /// </summary>
        public static string ASCII(string text)
        {
            return new string((text ?? "").Where(c => c < 128).ToArray());
        }

        /// <summary>
        /// The text of a model message; no message table ships, so it is the key itself.
        /// </summary>
        public static string getMessage(string key)
        {
            return "[" + key + "] ";
        }

        /// <summary>
        /// A colour from blue (0) through green to red (1).
        /// </summary>
        public static Color contourColour(double t)
        {
            if (double.IsNaN(t))
                t = 0;
            t = Math.Max(0, Math.Min(1, t));
            double hue = (1 - t) * 240;
            int sector = (int)(hue / 60) % 6;
            double f = hue / 60 - Math.Floor(hue / 60);
            int up = (int)(255 * f), down = (int)(255 * (1 - f));
            switch (sector)
            {
                case 0: return Color.FromArgb(255, up, 0);
                case 1: return Color.FromArgb(down, 255, 0);
                case 2: return Color.FromArgb(0, 255, up);
                case 3: return Color.FromArgb(0, down, 255);
                default: return Color.FromArgb(up, 0, 255);
            }
        }
    }

    public static class FieldParser
    {
        /// <summary>
        /// The keyword of a record's first field: the text before any version suffix, as EL for
        /// EL.2.
        /// </summary>
        public static string Keyword(string field)
        {
            return (field ?? "").Split('.')[0].Trim();
        }
    }

    /// <summary>
    /// Text-file helpers of the model reader.
    /// </summary>
    public static class TextFile
    {
        /// <summary>
        /// A comment line: one starting with ! or ;.
        /// </summary>
        public static bool isComment(string line)
        {
            string t = (line ?? "").TrimStart();
            return t.StartsWith("!") || t.StartsWith(";");
        }

        /// <summary>
        /// The file's lines, or null when it cannot be read.
        /// </summary>
        public static List<string> readLines(string path)
        {
            try
            {
                return File.ReadAllLines(path).ToList();
            }
            catch (Exception ex)
            {
                ggBasic.printMessage(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Asks for a file, then reads it; null when cancelled or no dialog can open.
        /// </summary>
        public static List<string> chooseAndReadLines(string filter, out string path)
        {
            path = "";
            try
            {
                using (OpenFileDialog dlg = new OpenFileDialog { Filter = filter })
                {
                    if (dlg.ShowDialog() != DialogResult.OK)
                        return null;
                    path = dlg.FileName;
                }
            }
            catch (Exception ex)
            {
                ggBasic.printMessage(ex.Message);
                return null;
            }
            return readLines(path);
        }
    }

    public static class RhinoDocObjects
    {
        /// <summary>
        /// Deletes the objects an earlier model drew.
        /// </summary>
        public static void deleteExisting(StructureAnalysisModel model, List<Guid> existing, RhinoDoc doc)
        {
            if (doc == null)
                return;
            foreach (Guid id in existing)
                doc.Objects.Delete(id, true);
            existing.Clear();
        }
    }
}

namespace ZenviNia.GGRhino
{
    /// <summary>
    /// The scale and transforms between the model (metres) and the document's units.
    /// </summary>
    public static class GGRhino
    {
        public static double mScaleToCAD = 1, mScaleFromCAD = 1;
        public static Rhino.Geometry.Transform mXformToCAD = Rhino.Geometry.Transform.Identity, mXformFromCAD = Rhino.Geometry.Transform.Identity;

        public static double getScaleFromCAD()
        {
            return mScaleFromCAD;
        }

        /// <summary>
        /// Takes the document's unit: millimetres give 1000 document units a metre.
        /// </summary>
        public static void setScales(RhinoDoc doc)
        {
            if (doc == null)
                return;
            double perMetre;
            switch (doc.ModelUnitSystem)
            {
                case UnitSystem.Millimeters: perMetre = 1000; break;
                case UnitSystem.Centimeters: perMetre = 100; break;
                case UnitSystem.Kilometers: perMetre = 0.001; break;
                case UnitSystem.Inches: perMetre = 1 / 0.0254; break;
                case UnitSystem.Feet: perMetre = 1 / 0.3048; break;
                default: perMetre = 1; break;
            }
            mScaleToCAD = perMetre;
            mScaleFromCAD = 1 / perMetre;
            mXformToCAD = Rhino.Geometry.Transform.Scale(Rhino.Geometry.Point3d.Origin, mScaleToCAD);
            mXformFromCAD = Rhino.Geometry.Transform.Scale(Rhino.Geometry.Point3d.Origin, mScaleFromCAD);
        }

        /// <summary>
        /// Ten sub-layers of the parent, coloured from min to max of the contour colours.
        /// </summary>
        public static void contourSubLayers(RhinoDoc doc, Layer parent, bool create, double min, double max)
        {
            if (doc == null || !create)
                return;
            for (int i = 0; i < 10; i++)
            {
                double v = min + (max - min) * i / 9.0;
                StructRhinoContext.Find(doc, "Contour " + v.ToString("0.0", ggBasic.niDOT), doc.Layers[parent.LayerIndex], ggBasic.contourColour(i / 9.0));
            }
        }
    }

    /// <summary>
    /// The plug-in's settings: the drawing options every new model starts from, saved to a file
    /// and read back.
    /// </summary>
    public class MelmeBexOptions
    {
        internal static string SettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZenviNia", "settings.txt");
        private readonly Dictionary<string, string> mValues = new Dictionary<string, string>();

        private static IEnumerable<System.Reflection.FieldInfo> Fields
        {
            get { return typeof(StructDocOptions).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic); }
        }

        /// <summary>
        /// Writes the current drawing options, one name=value a line.
        /// </summary>
        public void Save(string path)
        {
            foreach (var f in Fields)
                mValues[f.Name] = Convert.ToString(f.GetValue(StructureModel.Options), CultureInfo.InvariantCulture);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, mValues.Select(kv => kv.Key + "=" + kv.Value));
        }

        /// <summary>
        /// Reads what a Save wrote and applies it to the current options; false when there is no
        /// such file.
        /// </summary>
        public bool Load(string path)
        {
            if (!File.Exists(path))
                return false;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] kv = line.Split(new[] { '=' }, 2);
                if (kv.Length == 2)
                    mValues[kv[0]] = kv[1];
            }
            Apply(StructureModel.Options);
            return true;
        }

        internal void Apply(StructDocOptions options)
        {
            foreach (var f in Fields)
                if (mValues.TryGetValue(f.Name, out string v))
                    f.SetValue(options, Convert.ChangeType(v, f.FieldType, CultureInfo.InvariantCulture));
        }
    }
}
