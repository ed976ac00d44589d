// Stand-in for the host CAD program's API (Grasshopper.Kernel.GH_Convert, GH_TypeLib): the
// conversions the host makes between goo, geometry and plain values. Only the members the
// plug-in calls.
using System;
using Color = System.Drawing.Color;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public enum GH_Conversion
    {
        Primary = 1,
        Secondary = 2,
        Both = 3
    }

    public static class GH_TypeLib
    {
        public static readonly Type t_gh_curve = typeof(GH_Curve);
        public static readonly Type t_rc_curve = typeof(Curve);
        public static readonly Type t_gh_brep = typeof(GH_Brep);
        public static readonly Type t_rc_brep = typeof(Brep);
        public static readonly Type t_guid = typeof(Guid);
        public static readonly Type t_gh_int = typeof(GH_Integer);
        public static readonly Type t_int32 = typeof(int);
        public static readonly Type t_gh_mesh = typeof(GH_Mesh);
        public static readonly Type t_rc_mesh = typeof(Mesh);
        public static readonly Type t_gh_plane = typeof(GH_Plane);
        public static readonly Type t_rc_plane = typeof(Plane);
    }

    public static class GH_Convert
    {
        /// <summary>
        /// The plain value inside goo (goo inside goo included).
        /// </summary>
        internal static object Unwrap(object data)
        {
            for (int i = 0; i < 8; i++)
            {
                IGH_Goo g = data as IGH_Goo;
                if (g == null)
                    break;
                object v = g.ScriptVariable();
                if (ReferenceEquals(v, data))
                    break;
                data = v;
            }
            return data;
        }

        internal static bool Raw(object data, Type t, out object result)
        {
            return Convert(data, t, GH_Conversion.Both, out result);
        }

        /// <summary>
        /// Primary: the data is (or wraps, or casts itself to) a t. Secondary: a value of another
        /// kind that the host turns into a t (numbers, text, points and vectors, colours).
        /// </summary>
        internal static bool Convert(object data, Type t, GH_Conversion level, out object result)
        {
            result = null;
            if (data == null)
                return false;
            if ((level & GH_Conversion.Primary) != 0 && Primary(data, t, out result))
                return true;
            if ((level & GH_Conversion.Secondary) != 0 && Secondary(Unwrap(data), t, out result))
                return true;
            if ((level & GH_Conversion.Primary) != 0 && typeof(IGH_Goo).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface
                && t.GetConstructor(Type.EmptyTypes) != null)
            {
                IGH_Goo goo = (IGH_Goo)Activator.CreateInstance(t);
                if (goo.CastFrom(data))
                {
                    result = goo;
                    return true;
                }
            }
            return false;
        }

        private static bool Primary(object data, Type t, out object result)
        {
            result = null;
            if (t.IsInstanceOfType(data))
            {
                result = data;
                return true;
            }
            object raw = Unwrap(data);
            if (raw != null && t.IsInstanceOfType(raw))
            {
                result = raw;
                return true;
            }
            if (t == typeof(Point3d) && raw is Point3f)
                result = (Point3d)(Point3f)raw;
            else if (t == typeof(Point3d) && raw is Point)
                result = ((Point)raw).Location;
            else if (typeof(Curve).IsAssignableFrom(t) && raw is Line && t.IsAssignableFrom(typeof(LineCurve)))
                result = new LineCurve((Line)raw);
            else if (t == typeof(Surface) && raw is Brep && ((Brep)raw).Faces.Count == 1)
                result = ((Brep)raw).Faces[0];
            else if (t == typeof(Brep) && raw is Surface)
                result = ((Surface)raw).ToBrep();
            else if (data is IGH_Goo && !(data is GH_ObjectWrapper) && !IsHostGoo(data))
                result = GooCastTo((IGH_Goo)data, t);
            return result != null;
        }

        private static bool IsHostGoo(object data)
        {
            return data.GetType().Assembly == typeof(GH_Convert).Assembly;
        }

        // Asks goo of the plug-in's own to cast itself, as the host does.
        private static object GooCastTo(IGH_Goo goo, Type t)
        {
            MethodInfo m = typeof(IGH_Goo).GetMethod("CastTo").MakeGenericMethod(t);
            object[] args = { null };
            try
            {
                if ((bool)m.Invoke(goo, args))
                    return args[0];
            }
            catch (TargetInvocationException)
            {
            }
            return null;
        }

        private static bool Secondary(object raw, Type t, out object result)
        {
            result = null;
            if (raw == null)
                return false;
            string s = raw as string;
            CultureInfo ci = CultureInfo.InvariantCulture;
            if (t == typeof(int))
            {
                int i;
                if (raw is double)
                    result = (int)Math.Round((double)raw);
                else if (raw is bool)
                    result = (bool)raw ? 1 : 0;
                else if (s != null && int.TryParse(s.Trim(), NumberStyles.Integer, ci, out i))
                    result = i;
            }
            else if (t == typeof(double))
            {
                double d;
                if (raw is int)
                    result = (double)(int)raw;
                else if (raw is bool)
                    result = (bool)raw ? 1.0 : 0.0;
                else if (s != null && double.TryParse(s.Trim(), NumberStyles.Float, ci, out d))
                    result = d;
            }
            else if (t == typeof(bool))
            {
                if (raw is int)
                    result = (int)raw != 0;
                else if (raw is double)
                    result = (double)raw != 0;
                else if (s != null && (s.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) || s.Trim() == "1"))
                    result = true;
                else if (s != null && (s.Trim().Equals("false", StringComparison.OrdinalIgnoreCase) || s.Trim() == "0"))
                    result = false;
            }
            else if (t == typeof(string))
                result = raw is IFormattable ? ((IFormattable)raw).ToString(null, ci) : raw.ToString();
            else if (t == typeof(Point3d) || t == typeof(Vector3d))
            {
                double[] xyz = null;
                if (raw is Vector3d)
                    xyz = new[] { ((Vector3d)raw).X, ((Vector3d)raw).Y, ((Vector3d)raw).Z };
                else if (raw is Point3d)
                    xyz = new[] { ((Point3d)raw).X, ((Point3d)raw).Y, ((Point3d)raw).Z };
                else if (raw is Plane)
                    xyz = new[] { ((Plane)raw).Origin.X, ((Plane)raw).Origin.Y, ((Plane)raw).Origin.Z };
                else if (s != null)
                {
                    string[] parts = s.Trim('{', '}', '(', ')', ' ').Split(',');
                    double x = 0, y = 0, z = 0;
                    if (parts.Length == 3 && double.TryParse(parts[0], NumberStyles.Float, ci, out x)
                        && double.TryParse(parts[1], NumberStyles.Float, ci, out y) && double.TryParse(parts[2], NumberStyles.Float, ci, out z))
                        xyz = new[] { x, y, z };
                }
                if (xyz != null)
                    result = t == typeof(Point3d) ? (object)new Point3d(xyz[0], xyz[1], xyz[2]) : new Vector3d(xyz[0], xyz[1], xyz[2]);
            }
            else if (t == typeof(Color))
            {
                if (raw is int)
                    result = Color.FromArgb((int)raw);
                else if (s != null && Color.FromName(s.Trim()).IsKnownColor)
                    result = Color.FromName(s.Trim());
            }
            else if (t == typeof(Guid))
            {
                Guid g;
                if (s != null && Guid.TryParse(s, out g))
                    result = g;
            }
            return result != null;
        }

        private static bool To<T>(object data, ref T target, GH_Conversion level)
        {
            object v;
            if (!Convert(data, typeof(T), level, out v))
                return false;
            target = (T)v;
            return true;
        }

        public static bool ToGHCurve(object data, GH_Conversion conversion_level, ref GH_Curve target)
        {
            Curve c = null;
            if (!ToCurve(data, ref c, conversion_level))
                return false;
            target = new GH_Curve(c);
            return true;
        }

        public static bool ToCurve(object data, ref Curve target, GH_Conversion conversion_level) { return To(data, ref target, conversion_level); }
        public static bool ToPoint3d(object data, ref Point3d target, GH_Conversion conversion_level) { return To(data, ref target, conversion_level); }
        public static bool ToPoint3d_Primary(object data, ref Point3d target) { return To(data, ref target, GH_Conversion.Primary); }
        public static bool ToPoint3d_Secondary(object data, ref Point3d target) { return To(data, ref target, GH_Conversion.Secondary); }
        public static bool ToBrep(object data, ref Brep target, GH_Conversion conversion_level) { return To(data, ref target, conversion_level); }
        public static bool ToSurface(object data, ref Surface target, GH_Conversion conversion_level) { return To(data, ref target, conversion_level); }
        public static bool ToVector3d(object data, ref Vector3d target, GH_Conversion conversion_level) { return To(data, ref target, conversion_level); }

        public static bool ToInt32(object data, out int target, GH_Conversion conversion_level)
        {
            target = 0;
            return To(data, ref target, conversion_level);
        }
    }
}
