/*
 * Holds a three-component double vector with a cross product and a normalization, each returning a
 * new vector and leaving this one unchanged.
 */
using System;

namespace PerlinNoiseShader
{
    public class Vector3d
    {
        public double x, y, z;
        public Vector3d()
        {
            x = y = z = 0;
        }
        public Vector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        /// <summary>
        /// Right-handed cross product; for example, (1,0,0) crossed with (0,1,0) gives (0,0,1).
        /// </summary>
        public Vector3d cross(Vector3d oVector3d)
        {
            Vector3d oReturnVector3d = new Vector3d();
            oReturnVector3d.x = y * oVector3d.z - z * oVector3d.y;
            oReturnVector3d.y = z * oVector3d.x - x * oVector3d.z;
            oReturnVector3d.z = x * oVector3d.y - y * oVector3d.x;
            return (oReturnVector3d);
        }
        public Vector3d normalize()
        {
            // A zero vector has length 0, so each component becomes 0/0, which gives NaN for
            // doubles rather than throwing.
            double length = Math.Sqrt(x * x + y * y + z * z);
            return (new Vector3d(x / length, y / length, z / length));
        }
    }
}
