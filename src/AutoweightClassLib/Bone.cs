/*
 * Represents a bone as a segment from a start point to an end point, with per-vertex arrays that
 * AWCore uses to pick, for each vertex, the bone whose midpoint is nearest. The static methods
 * build bone arrays from a text file or a list and match region positions to bones; an instance
 * method samples voxels along the segment. The per-vertex arrays are sized by the vertcount given
 * at construction, so every bone in one calculation must be built with the same vertex count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.IO;
using System.Globalization;

namespace AutoweightClassLib
{
    //==================================================================
    /// <summary>
    /// This class represent the joint in 3D space
    /// </summary>
    //==================================================================
    public class Bone
    {
        private string strname;
        private Vector3D startpos;
        private Vector3D endpos;
        private List<Voxel> listBoneVoxel;
        /// <summary>
        /// One entry per vertex, all -1 from initboneverts; in the shown code only its length is
        /// read, to size the distance array.
        /// </summary>
        private int[] boneverts;
        /// <summary>
        /// Distance from the bone midpoint to each vertex by position, filled by
        /// AWCore.calculatePointProbability after createDistanceArray.
        /// </summary>
        private double[] distarrverts;

        #region Constructor
        //---------------------------------------
        /// <summary>
        /// Use this constructor to build data into AutoWeight core.
        /// </summary>
        //---------------------------------------
        public Bone(string inname, Vector3D instartpos, Vector3D inendpos, int vertcount)
        {
            this.name = inname;
            this.bonestartpos = instartpos;
            this.boneendpos = inendpos;
            
            // Initialize bone id array with size of vertcount and marked as all -1
            this.arrboneverts = initboneverts(vertcount);
        }

        #endregion

        #region Getter/Setter
        public string name
        {
            get { return this.strname; }
            set { this.strname = value; }
        }

        public Vector3D bonestartpos
        {
            get { return this.startpos; }
            set { this.startpos = value; }
        }
        public Vector3D boneendpos
        {
            get { return this.endpos; }
            set { this.endpos = value; }
        }

        public List<Voxel> listvoxelbone
        {
            get { return this.listBoneVoxel; }
            set { this.listBoneVoxel = value; }
        }

        public int[] arrboneverts
        {
            get { return this.boneverts; }
            set { this.boneverts = value; }
        }

        public double[] arrdistboneverts
        {
            get { return this.distarrverts; }
            set { this.distarrverts = value; }
        }
        #endregion



        #region private functions
        //-------------------------------
        // Initialize single bone
        //-------------------------------
        private int[] initboneverts(int vertcount)
        {
            // A negative vertcount makes the allocation throw OverflowException; zero gives an
            // empty array.
            int[] tmp = new int[vertcount];
            for (int i = 0; i < tmp.Length; i++)
            {
                tmp[i] = -1;
            }

            return tmp;
        }
        #endregion

        public void createDistanceArray()
        {
            // Discards any earlier distances; every entry starts at Double.MaxValue, so an
            // unfilled slot loses to any finite distance.
            this.arrdistboneverts = new double[this.arrboneverts.Length];

            for (int i = 0; i < this.arrdistboneverts.Length; i++)
                this.arrdistboneverts[i] = Double.MaxValue;
        }




        #region Static method
        //--------------
        // Get all voxels of a selected bone
        //--------------
        public List<Voxel> getAllBoneVoxels(Vector3D voxelcount, Vector3D voxelsize, Vector3D minpos)
        {
            double dist, sampleindex;


            List<Voxel> listbone = new List<Voxel>();
            Vector3D currvoxel;

            // Get minimum length
            double minlength = voxelsize.Length / 2.0;


           // Calculate voxel of 2 bone point, but not the bone vector
            dist = 0.0;
            // The segment is sampled every half voxel diagonal, so several samples can map to the
            // same voxel, each added as a new Voxel.
            Vector3D tmpbonedirec = this.boneendpos - this.bonestartpos;
            double lengthtmpbonedirec = tmpbonedirec.Length;
            tmpbonedirec.Normalize();
            sampleindex = 0;
            // The loop tests the previous sample's distance, so one sample past the end point is
            // taken; with length 1 and step 0.4 the samples lie at 0, 0.4, 0.8 and 1.2. Samples
            // for which Voxel.isValidVoxel returns false are dropped.
            while (dist <= lengthtmpbonedirec)
            {
                dist = sampleindex * minlength;
                Vector3D currpos = this.bonestartpos + dist * tmpbonedirec;

                currvoxel = Voxel.getVoxelPosFromPointPos(currpos, voxelsize, minpos);
                if (Voxel.isValidVoxel(currvoxel, voxelcount))
                {
                    listbone.Add(new Voxel(currvoxel));
                }
                sampleindex++;
            }
            return listbone;
        }


        //-----------------------------------
        /// <summary>
        /// Input the bone file * .bone and return the complete bone array.
        /// </summary>
        /// <param name="infilename">The *.bone file name with full path</param>
        /// <param name="vertcount">The data initialization for assigning bone to verts</param>
        /// <returns> The complete bone array </returns>
        //-----------------------------------
        public static Bone[] getAllBones(string infilename, int vertcount)
        {
            string[] temarrstr;

            List<Bone> tmplistboneobj = new List<Bone>();

            string s;
            using StreamReader boneReader = new StreamReader(infilename);
            string[] splitarr = { ",", "<x_>", "<y_>", "<z_>" };
            while ((s = boneReader.ReadLine()) != null)
            {
                // Each line is split on commas and on the literal tags <x_>, <y_> and <z_>,
                // dropping empty pieces. The first piece is the name, and the next six are start
                // then end coordinates, e.g. Arm,0,1,0,0,2,0. A name containing a comma or tag
                // shifts the fields.
                temarrstr = s.Split(splitarr, StringSplitOptions.RemoveEmptyEntries);


                // Convert Point position
                Vector3D tmpstartpos = new Vector3D();
                tmpstartpos.X = Convert.ToDouble(temarrstr[1].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
                tmpstartpos.Y = Convert.ToDouble(temarrstr[2].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
                tmpstartpos.Z = Convert.ToDouble(temarrstr[3].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));

                Vector3D tmpendpos = new Vector3D();
                tmpendpos.X = Convert.ToDouble(temarrstr[4].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
                tmpendpos.Y = Convert.ToDouble(temarrstr[5].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
                tmpendpos.Z = Convert.ToDouble(temarrstr[6].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));

                tmplistboneobj.Add(new Bone(temarrstr[0], tmpstartpos, tmpendpos, vertcount));
            }

            return tmplistboneobj.ToArray();

        }

        public static Bone[] getAllBones(List<Bone> inlistbones)
        {
            return inlistbones.ToArray();
        }

        /// <summary>
        /// Unlike AWCore.getClosestBone, this compares plain distances to bone midpoints, returns
        /// 0-based indices into the list as it stands at that moment, and removes each matched bone
        /// from the caller's list. With bones A, B, C, a first position nearest B gets 1; B is
        /// removed, so a second position nearest C also gets 1.
        /// </summary>
        public static int[] getClosestBone(List<Bone> inlistbones, double[][] arrregpos)
        {
            int i, j, counter;
            int[] arrBoneIndex = new int[arrregpos.Length];

            // Initialize bone index as -1
            for (counter = 0; counter < arrregpos.Length; counter++)
            {
                arrBoneIndex[counter] = -1;
            }

            for (i = 0; i < arrregpos.Length; i++)
            {
                Vector3D tmpregpos = new Vector3D(arrregpos[i][0], arrregpos[i][1], arrregpos[i][2]);
                double closestdist = Double.MaxValue, currdist = 0.0;
                var bonei = -1;

                for (j = 0; j < inlistbones.Count; j++)
                {
                    currdist = ( (inlistbones[j].bonestartpos + inlistbones[j].boneendpos) / 2.0 - tmpregpos).Length;

                    //--- Compare and get the smallest ---
                    if (currdist < closestdist)
                    {
                        closestdist = currdist;
                        bonei = j;
                    }
                }

                // Positions processed after all bones are taken keep -1.
                if (bonei != -1)
                {
                    arrBoneIndex[i] = bonei;
                    inlistbones.RemoveAt(bonei);
                }
            }
            return arrBoneIndex;
        }
        #endregion
    }
}
