// Stand-in for the robot controller's RAPID data types (positions, orientations, robtargets, bool, records).
// Written from the callers in src/; values are read from and written as RAPID text.
using System;
using System.Linq;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    public enum CoordinateSystemType
    {
        WorkObject,
        Tool
    }

    public delegate void DataValueChangedEventHandler(object sender, DataValueChangedEventArgs e);

    public class DataValueChangedEventArgs : EventArgs
    {
    }

    /// <summary>A part of a RAPID value that can be filled from text.</summary>
    public interface IRapidData
    {
        void FillFromString(string value);
    }

    public struct Pos
    {
        public float X { get; set; }

        public float Y { get; set; }

        public float Z { get; set; }
    }

    /// <summary>An orientation as a unit quaternion (Q1 the scalar part).</summary>
    public struct Orient
    {
        public double Q1 { get; set; }

        public double Q2 { get; set; }

        public double Q3 { get; set; }

        public double Q4 { get; set; }

        /// <summary>Euler angles in degrees, rotated about Z, then Y, then X.</summary>
        public void ToEulerAngles(out double x, out double y, out double z)
        {
            double sinY = Math.Max(-1, Math.Min(1, 2 * (Q1 * Q3 - Q4 * Q2)));
            x = Degrees(Math.Atan2(2 * (Q1 * Q2 + Q3 * Q4), 1 - 2 * (Q2 * Q2 + Q3 * Q3)));
            y = Degrees(Math.Asin(sinY));
            z = Degrees(Math.Atan2(2 * (Q1 * Q4 + Q2 * Q3), 1 - 2 * (Q3 * Q3 + Q4 * Q4)));
        }

        internal static Orient FromEulerAngles(double x, double y, double z)
        {
            return Axis(0, 0, 1, z).Multiply(Axis(0, 1, 0, y)).Multiply(Axis(1, 0, 0, x));
        }

        internal Orient Multiply(Orient b)
        {
            return new Orient
            {
                Q1 = Q1 * b.Q1 - Q2 * b.Q2 - Q3 * b.Q3 - Q4 * b.Q4,
                Q2 = Q1 * b.Q2 + Q2 * b.Q1 + Q3 * b.Q4 - Q4 * b.Q3,
                Q3 = Q1 * b.Q3 - Q2 * b.Q4 + Q3 * b.Q1 + Q4 * b.Q2,
                Q4 = Q1 * b.Q4 + Q2 * b.Q3 - Q3 * b.Q2 + Q4 * b.Q1
            };
        }

        /// <summary>The vector v, given in the frame this orientation describes, in the outer frame.</summary>
        internal Pos Rotate(Pos v)
        {
            double w = Q1, x = Q2, y = Q3, z = Q4;
            return new Pos
            {
                X = (float)((1 - 2 * (y * y + z * z)) * v.X + 2 * (x * y - w * z) * v.Y + 2 * (x * z + w * y) * v.Z),
                Y = (float)(2 * (x * y + w * z) * v.X + (1 - 2 * (x * x + z * z)) * v.Y + 2 * (y * z - w * x) * v.Z),
                Z = (float)(2 * (x * z - w * y) * v.X + 2 * (y * z + w * x) * v.Y + (1 - 2 * (x * x + y * y)) * v.Z)
            };
        }

        private static Orient Axis(double x, double y, double z, double degrees)
        {
            double half = degrees * Math.PI / 360;
            return new Orient { Q1 = Math.Cos(half), Q2 = x * Math.Sin(half), Q3 = y * Math.Sin(half), Q4 = z * Math.Sin(half) };
        }

        private static double Degrees(double radians)
        {
            return radians * 180 / Math.PI;
        }
    }

    public struct ExtJoint
    {
        public float Eax_a { get; set; }

        public float Eax_b { get; set; }

        public float Eax_c { get; set; }

        public float Eax_d { get; set; }

        public float Eax_e { get; set; }

        public float Eax_f { get; set; }

        internal float[] ToArray()
        {
            return new[] { Eax_a, Eax_b, Eax_c, Eax_d, Eax_e, Eax_f };
        }

        internal static ExtJoint FromArray(float[] a)
        {
            return new ExtJoint { Eax_a = a[0], Eax_b = a[1], Eax_c = a[2], Eax_d = a[3], Eax_e = a[4], Eax_f = a[5] };
        }
    }

    public struct RobTarget
    {
        /// <summary>
        /// The robot configuration is kept only as its raw text and written back as it was read.
        /// This stub has no Robconf property, while the library's RobTarget exposes that part as a
        /// field of its own.
        /// </summary>
        private string _robconf;

        public Pos Trans { get; set; }

        public Orient Rot { get; set; }

        public ExtJoint Extax { get; set; }

        /// <summary>Reads "[[x,y,z],[q1,q2,q3,q4],[cf1,cf4,cf6,cfx],[eax_a,...,eax_f]]".</summary>
        public void FillFromString(string value)
        {
            var parts = RapidText.Parts(value);
            double[] trans = Numbers(parts[0]);
            double[] rot = Numbers(parts[1]);
            Trans = new Pos { X = (float)trans[0], Y = (float)trans[1], Z = (float)trans[2] };
            Rot = new Orient { Q1 = rot[0], Q2 = rot[1], Q3 = rot[2], Q4 = rot[3] };
            _robconf = parts[2];
            Extax = ExtJoint.FromArray(Numbers(parts[3]).Select(n => (float)n).ToArray());
        }

        public override string ToString()
        {
            return "[[" + string.Join(",", new[] { Trans.X, Trans.Y, Trans.Z }.Select(n => RapidText.Format(n))) + "],["
                + string.Join(",", new[] { Rot.Q1, Rot.Q2, Rot.Q3, Rot.Q4 }.Select(n => RapidText.Format(n))) + "],"
                + _robconf + ",[" + string.Join(",", Extax.ToArray().Select(n => RapidText.Format(n))) + "]]";
        }

        private static double[] Numbers(string aggregate)
        {
            return RapidText.Parts(aggregate).Select(RapidText.Parse).ToArray();
        }
    }

    public struct Bool
    {
        private bool _value;

        internal Bool(bool value)
        {
            _value = value;
        }

        public void FillFromBool(bool value)
        {
            _value = value;
        }

        public static explicit operator bool(Bool value)
        {
            return value._value;
        }

        public override string ToString()
        {
            return _value ? "TRUE" : "FALSE";
        }
    }

    /// <summary>A record value; each component keeps whether it is a string.</summary>
    public class UserDefined
    {
        internal UserDefined(string value)
        {
            Components = RapidText.Parts(value).Select(p => (IRapidData)new Component(p)).ToArray();
        }

        public IRapidData[] Components { get; private set; }

        public override string ToString()
        {
            return "[" + string.Join(",", Components.Select(c => c.ToString())) + "]";
        }

        private class Component : IRapidData
        {
            private readonly bool _isString;
            private string _text;

            internal Component(string text)
            {
                _text = text;
                _isString = text.StartsWith("\"");
            }

            public void FillFromString(string value)
            {
                _text = _isString ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
            }

            public override string ToString()
            {
                return _text;
            }
        }
    }
}
