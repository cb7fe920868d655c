/*
 * Holds one triangle: its id, a normal, three vertex indices and copies of the three vertex
 * positions taken when the face is built. Faces come either from a list already filled by
 * AWCore.addFaceValueToFaceList or from a text file read against a vertex array. The two paths
 * store vertex indices differently: the file reader converts them to 0-based, while the add method
 * keeps them as given.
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
    /// This class represent the polygon (quad or triangle) which contains mesh information
    /// </summary>
    //==================================================================
    public class Face : ICloneable
    {
        private int numFace;
        private Vector3D norm;
        /// <summary>
        /// Neither the centre nor the distance below is set by the constructor, so a new face has a
        /// zero centre and zero distance until assigned.
        /// </summary>
        private Vector3D centerPnt;
        private double dist;
        private int[] vertsIdx;
        private Vector3D[] vertsPnt;

        #region Constructor
        public Face(int inface, Vector3D infacenorm, int v1, int v2, int v3, Vector3D v1p, Vector3D v2p, Vector3D v3p)
        {
            this.faceID = inface;
            this.facenorm = infacenorm;

            arrvertsIdx = new int[3];
            arrvertsIdx[0] = v1;
            arrvertsIdx[1] = v2;
            arrvertsIdx[2] = v3;

            
            // Positions are Vector3D structs, so these are copies; changing a vertex's position
            // later does not move the face.
            this.vertsPnt = new Vector3D[3];
            vertsPnt[0] = v1p;
            vertsPnt[1] = v2p;
            vertsPnt[2] = v3p;

        }

        #endregion

        #region Getter & Setter
        public int faceID
        {
            get { return this.numFace; }
            set { this.numFace = value; }
        }
        public Vector3D facenorm
        {
            get { return this.norm; }
            set { this.norm = value; }
        }
        public Vector3D facecenter
        {
            get { return this.centerPnt; }
            set { this.centerPnt = value; }
        }
        public double facedist
        {
            get { return this.dist; }
            set { this.dist = value; }
        }
        public int[] arrvertsIdx
        {
            get { return this.vertsIdx; }
            set { this.vertsIdx = value; }
        }
        public Vector3D[] arrverts
        {
            get { return this.vertsPnt; }
            set { this.vertsPnt = value; }
        }
        #endregion


        public object Clone()
        {
            // MemberwiseClone is shallow: the clone shares the vertex index and position arrays
            // with the original, so writing into one array changes both faces.
            return this.MemberwiseClone();
        }


        #region Static method
        //-----------------------------------------------
        /// <summary>
        /// Input a list of new faces and return back an array of faces.
        /// </summary>
        /// <param name="inlistface"></param>
        /// <returns>Array of Faces</returns>
        //-----------------------------------------------
        public static Face[] getAllFaces(List<Face> inlistface)
        {
            return inlistface.ToArray();
        }

        //---------------------------
        // Init faces
        //---------------------------
        public static Face[] getAllFaces(string infilename, Vertex[] inarrverts)
        {
            string[] temstr;

            int currfacenum = -1;
            List<Face> temlistface = new List<Face>();
            
            //---------------------------
            // Read Face
            //---------------------------
            string s;
            using StreamReader faceReader = new StreamReader(infilename);
            string[] splitarr = { ",", "<x_>", "<y_>", "<z_>" };
            while ((s = faceReader.ReadLine()) != null)
            {
                temstr = s.Split(splitarr, StringSplitOptions.RemoveEmptyEntries);
                // Each line holds a 1-based face id, three normal components and three 1-based
                // vertex numbers; e.g. 5,0,0,1,1,2,3 yields faceID 4 and vertex indices 0, 1, 2.
                currfacenum = Convert.ToInt32(temstr[0]) - 1;

                Vector3D tmpnorm = new Vector3D();
                // The same decimal-separator substitution as in the bone and vertex readers, so a
                // period in the file parses under the current culture.
                tmpnorm.X = Convert.ToDouble(temstr[1].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
                tmpnorm.Y = Convert.ToDouble(temstr[2].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
                tmpnorm.Z = Convert.ToDouble(temstr[3].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));

                int tmpV1 = Convert.ToInt32(temstr[4]);
                int tmpV2 = Convert.ToInt32(temstr[5]);
                int tmpV3 = Convert.ToInt32(temstr[6]);

                // Vertex numbers must lie between 1 and inarrverts.Length, otherwise the lookup
                // throws IndexOutOfRangeException.
                temlistface.Add(new Face(currfacenum, tmpnorm, tmpV1 - 1, tmpV2 - 1, tmpV3 - 1, inarrverts[tmpV1 - 1].vertpos, inarrverts[tmpV2 - 1].vertpos, inarrverts[tmpV3 - 1].vertpos));
            }

            return temlistface.ToArray();
        }
        #endregion
    }
}
