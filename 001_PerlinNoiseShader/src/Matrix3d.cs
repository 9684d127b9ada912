/*
 * Holds a 3x3 matrix of doubles in nine public fields, used to rotate vectors in 3D. Rotations are
 * built from an angle and an axis, with the all-zero axis falling back to identity. They can be
 * chained with the matrix product, applied to a Vector3d, or copied into the upper-left block of a
 * WPF Matrix3D for use with the Media3D types. Both mult overloads and getMatrix3D return new
 * values and leave this matrix unchanged, while loadIdentity, copy and the two rotation builders
 * overwrite it in place.
 */
using System;
using System.Windows.Media.Media3D;
using System.Windows;

namespace PerlinNoiseShader
{
    public class Matrix3d
    {
        // Access matrix values by [row][col]
        public double m00, m01, m02;
        public double m10, m11, m12;
        public double m20, m21, m22;

        // Create identity matrix by default
        public Matrix3d()
        {
            loadIdentity();
        }

        // Create matrix with specified values
        public Matrix3d(float m00, float m01, float m02,
              float m10, float m11, float m12,
              float m20, float m21, float m22)
        {
            this.m00 = m00;
            this.m01 = m01;
            this.m02 = m02;
            this.m10 = m10;
            this.m11 = m11;
            this.m12 = m12;
            this.m20 = m20;
            this.m21 = m21;
            this.m22 = m22;
        }

        // Create matrix from another matrix
        public Matrix3d(Matrix3d mat)
        {
            copy(mat);
        }

        // Copy matrix values from another matrix
        public void copy(Matrix3d matrix)
        {
            if (matrix == null)
            {
                // use identity matrix if the the argument is null
                loadIdentity();
                return;
            }
            m00 = matrix.m00;
            m01 = matrix.m01;
            m02 = matrix.m02;
            m10 = matrix.m10;
            m11 = matrix.m11;
            m12 = matrix.m12;
            m20 = matrix.m20;
            m21 = matrix.m21;
            m22 = matrix.m22;
        }

        // Create identity matrix
        public void loadIdentity()
        {
            m01 = m02 = m10 = m12 = m20 = m21 = 0.0f;
            m00 = m11 = m22 = 1.0f;
        }

        /// <summary>
        /// Builds a rotation of angle radians, since Math.Cos and Math.Sin take radians, about an
        /// axis that need not be unit length. The exact-zero test only catches the all-zero vector;
        /// a tiny nonzero axis still goes on to normalize.
        /// </summary>
        public void fromAngleAxis(double angle, Vector3d axis)
        {
            // the axis must be normalised before using
            // if axis is zero ([0,0,0] vector), we end up dividing by zero
            // so check for this and keep the identity matrix if this is the case
            if (axis.x == 0.0f && axis.y == 0.0f && axis.z == 0.0f)
            {
                loadIdentity();
                return;
            }

            Vector3d normAxis = axis.normalize();
            fromAngleNormalAxis(angle, normAxis);
        }

        /// <summary>
        /// Fills the matrix from the axis-angle rotation formula and assumes a unit axis; with a
        /// longer axis the t terms are scaled and the result is not a pure rotation. Example: angle
        /// pi/2 about (0,0,1) gives c = 0, s = 1, t = 1, so m00 = m11 = 0, m01 = -1, m10 = 1 and
        /// m22 = 1, which maps (1,0,0) to (0,1,0).
        /// </summary>
        public void fromAngleNormalAxis(double angle, Vector3d axis)
        {
            double c = Math.Cos(angle);
            double s = Math.Sin(angle);
            double t = 1.0f - c;

            double x = axis.x;
            double y = axis.y;
            double z = axis.z;
            double xx = x * x;
            double xy = x * y;
            double xz = x * z;
            double yy = y * y;
            double yz = y * z;
            double zz = z * z;

            m00 = xx * t + c;
            m01 = xy * t - z * s;
            m02 = xz * t + y * s;
            m10 = xy * t + z * s;
            m11 = yy * t + c;
            m12 = yz * t - x * s;
            m20 = xz * t - y * s;
            m21 = yz * t + x * s;
            m22 = zz * t + c;
        }

        // Transforms the given vector by this matrix.
        public Vector3d mult(Vector3d vec)
        {
            Vector3d tVec = new Vector3d();

            double vx = vec.x;
            double vy = vec.y;
            double vz = vec.z;

            tVec.x = m00 * vx + m01 * vy + m02 * vz;
            tVec.y = m10 * vx + m11 * vy + m12 * vz;
            tVec.z = m20 * vx + m21 * vy + m22 * vz;
            return tVec;
        }

        // Multiplies the given matrix with this matrix.
        public Matrix3d mult(Matrix3d mat)
        {
            // Computes this times mat, each row of this against each column of mat. Order matters:
            // with a.mult(b) applied to a vector through mult(Vector3d), b acts first and a
            // second.
            double _m00, _m01, _m02, _m10, _m11, _m12, _m20, _m21, _m22;
            Matrix3d retVal = new Matrix3d();

            _m00 = m00 * mat.m00 + m01 * mat.m10 + m02 * mat.m20;
            _m01 = m00 * mat.m01 + m01 * mat.m11 + m02 * mat.m21;
            _m02 = m00 * mat.m02 + m01 * mat.m12 + m02 * mat.m22;

            _m10 = m10 * mat.m00 + m11 * mat.m10 + m12 * mat.m20;
            _m11 = m10 * mat.m01 + m11 * mat.m11 + m12 * mat.m21;
            _m12 = m10 * mat.m02 + m11 * mat.m12 + m12 * mat.m22;

            _m20 = m20 * mat.m00 + m21 * mat.m10 + m22 * mat.m20;
            _m21 = m20 * mat.m01 + m21 * mat.m11 + m22 * mat.m21;
            _m22 = m20 * mat.m02 + m21 * mat.m12 + m22 * mat.m22;

            retVal.m00 = _m00; retVal.m01 = _m01; retVal.m02 = _m02;
            retVal.m10 = _m10; retVal.m11 = _m11; retVal.m12 = _m12;
            retVal.m20 = _m20; retVal.m21 = _m21; retVal.m22 = _m22;

            return retVal;
        }

        public Matrix3D getMatrix3D()
        {
            // Only the 3x3 block is written, with field m(r)(c) going to M(r+1)(c+1). The offsets
            // and the fourth column keep whatever new Matrix3D() gives them.
            Matrix3D matr = new Matrix3D();
            matr.M11 = m00; matr.M12 = m01; matr.M13 = m02;
            matr.M21 = m10; matr.M22 = m11; matr.M23 = m12;
            matr.M31 = m20; matr.M32 = m21; matr.M33 = m22;

            return matr;
        }
    }
}
