/*
 * Stand-in for WPF's System.Windows.Media.Media3D.Vector3D, which can't run on this machine. It
 * holds only the members that AutoweightClassLib calls, with plain double arithmetic.
 */
using System;

namespace System.Windows.Media.Media3D
{
    public struct Vector3D
    {
        public Vector3D(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public double LengthSquared
        {
            get { return this.X * this.X + this.Y * this.Y + this.Z * this.Z; }
        }

        public double Length
        {
            get { return Math.Sqrt(this.LengthSquared); }
        }

        /// <summary>
        /// Normalize divides straight by Length, unlike WPF's Vector3D, which first divides by the
        /// largest component so that the squared length cannot overflow.
        /// </summary>
        public void Normalize()
        {
            this = this / this.Length;
        }

        public static double DotProduct(Vector3D a, Vector3D b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static Vector3D operator +(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3D operator -(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3D operator *(double s, Vector3D v)
        {
            return new Vector3D(s * v.X, s * v.Y, s * v.Z);
        }

        public static Vector3D operator /(Vector3D v, double s)
        {
            return new Vector3D(v.X / s, v.Y / s, v.Z / s);
        }
    }
}
