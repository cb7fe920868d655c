/*
 * Holds a vertex id with its position, and builds vertex arrays from a list or from a text file.
 * The file reader numbers vertices by line order from 0, so each vertID equals its array index.
 * The list path keeps whatever ids the caller gave.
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
    /// This class represent each vertex, determine its position and index.
    /// </summary>
    //==================================================================
    public class Vertex
    {
        private int vertexID;
        private Vector3D vertpoint;

        #region Constructor
        public Vertex(int invertID, Vector3D invertpos)
        {
            this.vertID = invertID;
            this.vertpos = invertpos;
        }
        #endregion

        #region Getter & Setter
        public int vertID
        {
            get { return this.vertexID; }
            set { this.vertexID = value; }
        }
        public Vector3D vertpos
        {
            get { return this.vertpoint; }
            set { this.vertpoint = value; }
        }
        #endregion


        #region Static methods
        //---------------------------------
        /// <summary>
        /// Input list of vertices and return them in array format.
        /// </summary>
        //---------------------------------
        public static Vertex[] getAllVerts(List<Vertex> listverts)
        {
            // Returns a new array, so later additions to the list do not appear in it; the Vertex
            // objects themselves are shared.
            return listverts.ToArray();
        }


        //-----------------------------------
        /// <summary>
        /// Read vertices from .verts file.
        /// </summary>
        /// <param name="infilename"> The .vert file's pathway.</param>
        /// <returns>The complete array of vertices</returns>
        //-----------------------------------
        public static Vertex[] getAllVerts(string infilename)
        {
            int currvertid = 0;
            string[] temstr;


            List<Vertex> templistvert = new List<Vertex>();
            string s;
            using StreamReader vertReader = new StreamReader(infilename);
            string[] splitarr = { ",", "<x_>", "<y_>", "<z_>" };
            while ((s = vertReader.ReadLine()) != null)
            {
                // Each line must hold at least three numbers, read as x, y and z after splitting
                // on commas and the <x_>, <y_>, <z_> tags; any further pieces are ignored. A blank
                // line yields no pieces and throws IndexOutOfRangeException.
                temstr = s.Split(splitarr, StringSplitOptions.RemoveEmptyEntries);

                Vector3D tmplinepos = new Vector3D();
                tmplinepos.X = Convert.ToDouble(temstr[0].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
                tmplinepos.Y = Convert.ToDouble(temstr[1].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
                tmplinepos.Z = Convert.ToDouble(temstr[2].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));

                templistvert.Add(new Vertex(currvertid, tmplinepos));
                // Counting once per line keeps vertID equal to the vertex's index in the returned
                // array; e.g. the third line gets id 2.
                currvertid++;
            }
            return templistvert.ToArray();
        }
        #endregion
    }
}
