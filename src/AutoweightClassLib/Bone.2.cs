/*
 * Holds one bone as a start and end point plus two per-vertex arrays sized to the mesh's vertex
 * count. AWCore fills the distance array and reads it to assign vertices. Bones are loaded from a
 * text file with one bone per line or copied from a list. The class can sample voxels along the
 * bone and match positions to the nearest bone midpoint.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Globalization;

namespace AutoweightClassLib
{
    public class Bone
    {
        /**
        * @brief 	Fields for Bone-Class
        */
        private string              _name;
        private Vector3D            _bonestartpos;
        private Vector3D            _boneendpos;
        private List<Voxel>         _listvoxelbone;

        /// <summary>
        /// Length is set once from vertcount in the constructor, with every entry -1;
        /// createDistanceArray sizes the distance array from it.
        /// </summary>
        private int[] _arrboneverts; //Pointcount must not change. => Array fixed size.
        /// <summary>
        /// Per-vertex distance from the bone midpoint, indexed like AWCore.arrverts; null until
        /// createDistanceArray runs.
        /// </summary>
        private double[] _arrdistboneverts;

        public string name { get { return _name; } set { _name = value; } }
        public Vector3D bonestartpos { get { return _bonestartpos; } set { _bonestartpos = value; } }
        public Vector3D boneendpos { get { return _boneendpos; } set { _boneendpos = value; } }
        public List<Voxel> listvoxelbone { get { return _listvoxelbone; } set { _listvoxelbone = value; } }
        public int[] arrboneverts { get { return _arrboneverts; } set { _arrboneverts = value; } }
        public double[] arrdistboneverts { get { return _arrdistboneverts; } set { _arrdistboneverts = value; } }

        /**
         * @brief 	Constructor for Bone Object
         *
         * @param  	inname		Name of the bone
         *          instartpos  Start position of the bone
         *          inendpos    End position of the bone
         *          vertcount   Number of vertices
         *
         * @return
        */
        public Bone(string inname, Vector3D instartpos, Vector3D inendpos, int vertcount)
        {
            this.name = inname;
            this.bonestartpos = instartpos;
            this.boneendpos = inendpos;
            this.arrboneverts = fillBoneArray(vertcount);
        }

        private int[] fillBoneArray(int valueInfill)
        {
            int[] returnValue = new int[valueInfill];

            for (int i = 0; i < returnValue.Length; i++)
                returnValue[i] = -1;
            return returnValue;
        }

        /**
         * @brief 	Initalizes the distance array.
         *
         * @return	Void
        */
        public void createDistanceArray()
        {
            this.arrdistboneverts = new double[this.arrboneverts.Length];
            for (int i = 0; i < this.arrdistboneverts.Length; i++)
                this.arrdistboneverts[i] = double.MaxValue;
        }

        /**
         * @brief 	Collects the voxels which are within the bonerange
         *
         * @return	List of voxels along the bone
        */
        public List<Voxel> getAllBoneVoxels(Vector3D voxelcount, Vector3D voxelsize, Vector3D minpos)
        {
            List<Voxel> inlistvoxel = new List<Voxel>();
            // Voxel size (1,1,1) gives a diagonal of about 1.732 and a step of about 0.866.
            double offset = voxelsize.Length / 2;            
            double distance = 0;
            Vector3D Norm = this.boneendpos - this.bonestartpos;
            double Length = Norm.Length;
            // The length is taken before normalizing, so it remains the full bone length.
            Norm.Normalize();
            // distance is checked before it is updated, so one sample can lie past the bone end;
            // voxels outside the grid are dropped by isValidVoxel.
            for (double i = 0; distance <= Length; i++ )
            {
                distance = i * offset;
                Vector3D pos = Voxel.getVoxelPosFromPointPos((this.bonestartpos + (distance*Norm)), voxelsize, minpos);
                if (Voxel.isValidVoxel(pos, voxelcount))
                {
                    inlistvoxel.Add(new Voxel(pos));
                }
            }                        
            return inlistvoxel;
        }

        /**
         * @brief 	Initalizes all Bone-Objects from File                 
         * 
         * @return	Array of bones
        */
        public static Bone[] getAllBones(string infilename, int vertcount)
        {            
            List<Bone> listTemp = new List<Bone>();

            using StreamReader lineReader = new StreamReader(infilename);
            string[] separators = {"[", ",", "]", ";"};
            string line;
            while ((line = lineReader.ReadLine()) != null)
            {
                string[] vals = line.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                listTemp.Add(new Bone
                    (vals[0],
                        new Vector3D
                        {
                            X = Convert.ToDouble(vals[1].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)),
                            Y = Convert.ToDouble(vals[2].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)),
                            Z = Convert.ToDouble(vals[3].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
                        },
                        new Vector3D
                        {
                            X = Convert.ToDouble(vals[4].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)),
                            Y = Convert.ToDouble(vals[5].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)),
                            Z = Convert.ToDouble(vals[6].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))
                        },
                        vertcount
                        ));                
            }
            return (listTemp.ToArray());
        }

        public static Bone[] getAllBones(List<Bone> inlistbones)
        {
            return (inlistbones.ToArray());
        }

        /// <summary>
        /// For each position, finds the bone with the nearest midpoint by Euclidean distance and
        /// removes it from the caller's list, so later positions cannot pick it. The stored number
        /// is the zero-based index into the list as it stands when that position is processed;
        /// positions left without a bone keep -1.
        /// </summary>
        public static int[] getClosestBone (List<Bone> inlistbones, double[][] arrregpos)
        {
            int[] returnarray = new int[arrregpos.Length];
            for (int i = 0; i < arrregpos.Length; i++)
                returnarray[i] = -1;
            for (int i = 0; i < arrregpos.Length; i++)
            {
                Vector3D temp = new Vector3D(arrregpos[i][0], arrregpos[i][1], arrregpos[i][2]);
                double distance = double.MaxValue;
                int index = -1;
                for (int j = 0; j < inlistbones.Count; j++)
                {
                    double tempdist = ((inlistbones[j].bonestartpos + inlistbones[j].boneendpos) / 2 - temp).Length;
                    if (tempdist < distance)
                    {
                        distance = tempdist;
                        index = j;
                    }
                }
                if (index != -1)
                {
                    returnarray[i] = index;
                    inlistbones.RemoveAt(index);
                }
            }
            return (returnarray);
        }
    } //End of class
} //End of namespace
