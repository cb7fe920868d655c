/*
 * Models a grid of voxel cells over a mesh's bounding box, with static helpers that map geometry
 * into that grid. Each Voxel keeps its integer grid position, the indices of the vertices inside
 * it, occupied, edge and bone flags, a face normal and a neighbor list. The helpers turn a point
 * into cell coordinates, a triangle into an inclusive range of cells, and a point into a signed
 * distance from a plane. They also check that a cell lies inside the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace AutoweightClassLib
{    
    public class Voxel
    {
        private Vector3D _voxelpos;
        private List<int> _listverts;
        private bool _occupied;
        private bool _edge;
        private bool _bone;
        private Vector3D _facenorm;

        /// <summary>
        /// The constructor does not set this, so it stays null until a caller assigns a list.
        /// </summary>
        private List<Voxel> _neighbors;

        public Voxel(Vector3D invoxelpos){
            this._voxelpos = invoxelpos;
            this.occupied = false;
            this.edge = false;
            this.bone = false;
            this.listverts = new List<int>();
        }

        public Vector3D voxelpos { get { return _voxelpos; } }
        public List<int> listverts { get { return _listverts; } set { _listverts = value; } }
        public bool occupied { get { return _occupied; } set { _occupied = value; } }
        public bool edge { get { return _edge; } set { _edge = value; } }
        public bool bone { get { return _bone; } set { _bone = value; } }
        public Vector3D facenorm { get { return _facenorm; } set { _facenorm = value; } }
        public List<Voxel> neighbors { get { return _neighbors; } set { _neighbors = value; } }

        public static Vector3D getVoxelPosFromPointPos(Vector3D pnt, Vector3D voxelsize, Vector3D minpos)
        {
            // Offsets are measured from the grid minimum, and each axis is cell-scaled separately.
            Vector3D offset = pnt - minpos;
            // A point on a cell's upper face goes to the lower cell, and offsets of zero or below
            // clamp to 0. With size 2, offset 3 gives ceil(1.5)-1 = 1, offset 4 gives ceil(2)-1 =
            // 1, and offset 0 gives max(0, -1) = 0.
            return new Vector3D(Math.Max(0, Math.Ceiling(offset.X/voxelsize.X)-1), Math.Max(0, Math.Ceiling(offset.Y/voxelsize.Y)-1), Math.Max(0, Math.Ceiling(offset.Z/voxelsize.Z)-1));
        }

        public static Vector3D[] getVoxelBBFromFace(Face face, Vector3D voxelsize, Vector3D minpos)
        {
	        Vector3D[] vox = new Vector3D[3];

            for (int i = 0; i < face.arrverts.Length; i++)
            {
                vox[i] = getVoxelPosFromPointPos(face.arrverts[i], voxelsize, minpos);
            }
	        //determine bounding box based on the 3 voxels
	        Vector3D minbb = new Vector3D(double.MaxValue, double.MaxValue, double.MaxValue);
	        // Starting at the extreme values lets the first vertex's cell set both corners.
	        Vector3D maxbb = new Vector3D(double.MinValue, double.MinValue, double.MinValue);
	        foreach(Vector3D vvox in vox){
		        if(vvox.X < minbb.X)	minbb.X = vvox.X;
		        if(vvox.X > maxbb.X)	maxbb.X = vvox.X;
		        if(vvox.Y < minbb.Y)	minbb.Y = vvox.Y;
		        if(vvox.Y > maxbb.Y)	maxbb.Y = vvox.Y;
		        if(vvox.Z < minbb.Z)	minbb.Z = vvox.Z;
		        if(vvox.Z > maxbb.Z)	maxbb.Z = vvox.Z;
	        }
            return new[] {minbb, maxbb};
        }

        public static double getPointPlaneDistance(Vector3D planepoint, Vector3D planenormal, Vector3D pd)
        {
	        // Vector3D is a struct, so this normalizes only the local copy and leaves the caller's
	        // normal unchanged.
	        planenormal.Normalize();
	        Vector3D temppoint = planepoint - pd;

	        // The result is positive on the side the normal points to. With the plane at the
	        // origin, normal (0,0,2) and point (0,0,3), temppoint is (0,0,-3), the dot product is
	        // -3 and the result is 3.
	        return -(Vector3D.DotProduct(planenormal, temppoint)/planenormal.Length);
        }

        public static Boolean isValidVoxel(Vector3D pnt, Vector3D voxelcount)
        {
            // Valid cells are 0 to count-1 on each axis, inclusive.
            if (pnt.X < 0 || pnt.X > (voxelcount.X - 1) || pnt.Y < 0 || pnt.Y > (voxelcount.Y - 1) || pnt.Z < 0 || pnt.Z > (voxelcount.Z - 1))
		        return false;
	        return true;

        }
        
    }
}
