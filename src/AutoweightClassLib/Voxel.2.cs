/*
 * Represents one cell of a regular 3D voxel grid: its grid index, a list of vertex indices,
 * occupied, edge and bone flags, a face normal and a neighbour list. Static helpers map world
 * points to grid indices, find the index box a triangle spans, measure signed distance to a plane
 * and check that an index lies inside the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
 
namespace AutoweightClassLib
{
    public class Voxel
    {
        /// <summary>
        /// Grid index rather than a world position; it is set only through the constructor and has
        /// no public setter.
        /// </summary>
        private Vector3D voxelPosition;

        private List<int> vertexList;

        private bool occupiedFlag;

        private bool edgeFlag;

        private bool boneFlag;

        /// <summary>
        /// Left as the zero vector until facenorm is assigned.
        /// </summary>
        private Vector3D faceNormal;

        /// <summary>
        /// The constructor does not create this list, so it stays null until neighbors is set.
        /// </summary>
        private List<Voxel> neighborList;

        public Vector3D voxelpos
        {
            get
            {
                return this.voxelPosition;
            }
        }
        public List<int> listverts
        {
            get
            {
                return this.vertexList;
            }
            set
            {
                this.vertexList = value;
            }
        }
        public bool occupied
        {
            get
            {
                return this.occupiedFlag;
            }
            set
            {
                this.occupiedFlag = value;
            }
        }
        public bool edge
        {
            get
            {
                return this.edgeFlag;
            }
            set
            {
                this.edgeFlag = value;
            }
        }
        public bool bone
        {
            get
            {
                return this.boneFlag;
            }
            set
            {
                this.boneFlag = value;
            }
        }
        public Vector3D facenorm
        {
            get
            {
                return this.faceNormal;
            }
            set
            {
                this.faceNormal = value;
            }
        }
        public List<Voxel> neighbors
        {
            get
            {
                return this.neighborList;
            }
            set
            {
                this.neighborList = value;
            }
        }
        public Voxel(Vector3D invoxelpos)
        {
            this.SetVoxelPos(invoxelpos);
            this.occupied = false;
            this.edge = false;
            this.bone = false;
            this.listverts = new List<int>();
        }
        private void SetVoxelPos(Vector3D position)
        {
            this.voxelPosition = position;
        }

        /// <summary>
        /// Converts a world point to a zero-based cell index per axis using ceil(offset/size)-1,
        /// clamped below at 0. With size 1 and minpos 0, x=2.5 gives 3-1=2, and x=2.0 gives 2-1=1,
        /// so a point on a boundary falls in the lower cell. There is no upper clamp, so check the
        /// result with isValidVoxel.
        /// </summary>
        public static Vector3D getVoxelPosFromPointPos(Vector3D pnt, Vector3D voxelsize, Vector3D minpos)
        {
            Vector3D offset = pnt - minpos;
            return new Vector3D(Math.Max(0.0, Math.Ceiling(offset.X / voxelsize.X) - 1.0), Math.Max(0.0, Math.Ceiling(offset.Y / voxelsize.Y) - 1.0), Math.Max(0.0, Math.Ceiling(offset.Z / voxelsize.Z) - 1.0));
        }

        public static Vector3D[] getVoxelBBFromFace(Face face, Vector3D voxelsize, Vector3D minpos)
        {
            // Holds exactly three positions, so the face is expected to be a triangle.
            Vector3D[] voxelPositions = new Vector3D[3];
            for (int i = 0; i < face.arrverts.Length; i++)
            {
                voxelPositions[i] = Voxel.getVoxelPosFromPointPos(face.arrverts[i], voxelsize, minpos);
            }
            // The extreme starting values let the first vertex set both corners.
            Vector3D minVoxel = new Vector3D(double.MaxValue, double.MaxValue, double.MaxValue);
            Vector3D maxVoxel = new Vector3D(double.MinValue, double.MinValue, double.MinValue);
            for (int j = 0; j < voxelPositions.Length; j++)
            {
                Vector3D voxel = voxelPositions[j];
                if (voxel.X < minVoxel.X)
                {
                    minVoxel.X = voxel.X;
                }
                if (voxel.X > maxVoxel.X)
                {
                    maxVoxel.X = voxel.X;
                }
                if (voxel.Y < minVoxel.Y)
                {
                    minVoxel.Y = voxel.Y;
                }
                if (voxel.Y > maxVoxel.Y)
                {
                    maxVoxel.Y = voxel.Y;
                }
                if (voxel.Z < minVoxel.Z)
                {
                    minVoxel.Z = voxel.Z;
                }
                if (voxel.Z > maxVoxel.Z)
                {
                    maxVoxel.Z = voxel.Z;
                }
            }
            return new Vector3D[]
            {
                minVoxel,
                maxVoxel
            };
        }

        public static double getPointPlaneDistance(Vector3D planepoint, Vector3D planenormal, Vector3D pd)
        {
            // Vector3D is a struct, so this normalizes only the local copy and leaves the caller's
            // normal unchanged; Length is then 1.
            planenormal.Normalize();
            Vector3D v = planepoint - pd;
            // Equals dot(n, pd - planepoint): positive on the side the normal points to. For
            // planepoint at the origin, normal (0,0,2) and pd (0,0,3), the result is 3.
            return -(Vector3D.DotProduct(planenormal, v) / planenormal.Length);
        }
        public static bool isValidVoxel(Vector3D pnt, Vector3D voxelcount)
        {
            // Indices are valid from 0 to count-1 inclusive on each axis, so a count of 10 allows
            // 0 through 9.
            return pnt.X >= 0.0 && pnt.X <= voxelcount.X - 1.0 && pnt.Y >= 0.0 && pnt.Y <= voxelcount.Y - 1.0 && pnt.Z >= 0.0 && pnt.Z <= voxelcount.Z - 1.0;
        }
    }
}
