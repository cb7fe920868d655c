/*
 * Describes one triangle by its normal, three vertex indices and the three corner positions. Faces
 * are loaded from a text file, copied from a list, or cloned shallowly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Globalization;
using System.IO;

namespace AutoweightClassLib
{
    public class Face : ICloneable
        /**
         * @brief 	Klasse Face mit Konstruktor
         *
         * @return	-
        */
    {
        /**
         * @brief 	Felder/Properties der Face-Klasse
         *
         * @return	-
        */
        private int                 _faceID;
        /// <summary>
        /// Given by the caller or the file; the constructor does not normalize it.
        /// </summary>
        private Vector3D            _facenorm;
        private Vector3D            _facecenter;
        private double              _facedist;
        /// <summary>
        /// Vertex indices of the three corners, in the same order as arrverts.
        /// </summary>
        private int[]               _arrvertsIdx;
        /// <summary>
        /// Corner positions copied from the vertices when the face is built; later changes to those
        /// vertices are not seen here.
        /// </summary>
        private Vector3D[]          _arrverts;

        public int faceID { get { return _faceID; } set { _faceID = value; } }
        public Vector3D facenorm { get { return _facenorm; } set { _facenorm = value; } }
        public Vector3D facecenter { get { return _facecenter; } set { _facecenter = value; } }
        public double facedist { get { return _facedist; } set { _facedist = value; } }
        public int[] arrvertsIdx { get { return _arrvertsIdx; } set { _arrvertsIdx = value; } }
        public Vector3D[] arrverts { get { return _arrverts; } set { _arrverts = value; } } 
        /**
         * @brief 	Konstruktor der Klasse Face, setzt die Felder der Klasse
         *
         * @return	-
        */
        public Face (int inface, Vector3D infacenorm, int v1, int v2, int v3, Vector3D v1p, Vector3D v2p, Vector3D v3p)
            /**
            * @param       Eingabewerte für den Konstruktor: Nummer der Fläche
            *                                                Normal der Fläche
            *                                                Punktid3D      Punkt1     
            *                                                Punktid3D      Punkt2     
            *                                                Punktid3D      Punkt3   
            * 
            * @return      -   
            */
        {
            // facecenter and facedist are not set here and keep their defaults of zero.
            faceID = inface;
            facenorm = infacenorm;
            this.arrvertsIdx = new int[3];
            arrvertsIdx[0] = v1;
            arrvertsIdx[1] = v2;
            arrvertsIdx[2] = v3;

            this.arrverts = new Vector3D[3];
            arrverts[0] = v1p;
            arrverts[1] = v2p;
            arrverts[2] = v3p;
        }

        /// <summary>
        /// The clone shares the arrvertsIdx and arrverts arrays with the original, so changing an
        /// element through one is visible through the other.
        /// </summary>
        public object Clone()
        {
            // Calls Object.MemberwiseClone 
            // (because MemberwiseClone has protected access in Object, 
            // it must be called through a derived class) 
            return this.MemberwiseClone();
        }

        public static Face[] getAllFaces(List<Face> inlistface)
	    {
            return (inlistface.ToArray());
	    }

        /// <summary>
        /// Each line holds a face number, three normal components and three vertex numbers, all
        /// one-based. The face and vertex numbers are stored zero-based, and corner positions are
        /// looked up in inarrverts by those indices. A vertex number of 0, or one above the array
        /// length, throws.
        /// </summary>
        public static Face[] getAllFaces(string infilename, Vertex[] inarrverts)
	    {
            List<Face> listTemp = new List<Face>();
            using StreamReader lineReader = new StreamReader(infilename);
            string[] separators = { "[", ",", "]", ";" };
            string line;
            while ((line = lineReader.ReadLine()) != null)
            {
                string[] vals = line.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                int faceID = (Convert.ToInt32(vals[0])-1);
                Vector3D normal = new Vector3D();
                normal.X = Convert.ToDouble(vals[1].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
                normal.Y = Convert.ToDouble(vals[2].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
                normal.Z = Convert.ToDouble(vals[3].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));                
                int vert1 = Convert.ToInt32(vals[4]);
                int vert2 = Convert.ToInt32(vals[5]);
                int vert3 = Convert.ToInt32(vals[6]);
                listTemp.Add(new Face(faceID, normal, vert1-1, vert2 - 1, vert3 - 1, inarrverts[vert1-1].vertpos, inarrverts[vert2-1].vertpos, inarrverts[vert3-1].vertpos));
            }                       
            return listTemp.ToArray();
	    }
    }//End of class
}//End of namespace
