/*
 * Holds a vertex ID and position, and builds vertex arrays from a list or from a text file with
 * one vertex per line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.IO;
using System.Globalization;

namespace AutoweightClassLib
{
    public class Vertex 
    {
        /**
        * @brief 	Felder der Vertex-Klasse
        */
        private int                 _vertID;
        private Vector3D            _vertpos;

        public int vertID { get { return _vertID; } set { _vertID = value; } }
        public Vector3D vertpos { get { return _vertpos; } set { _vertpos = value; } }

        /**
         * @brief 	Konstruktor der Klasse Vertex
         *
         * @return	-
        */
        public Vertex(int invertID, Vector3D invertpos)
        {
            this.vertID = invertID;
            this.vertpos = invertpos;
        }

        /// <summary>
        /// Copies the list into a new array.
        /// </summary>
        public static Vertex[] getAllVerts(List<Vertex> listverts)
        {
            return (listverts.ToArray());
        }

        /// <summary>
        /// Each line holds three coordinates split on brackets, commas and semicolons. IDs are
        /// given by line order, starting at 0, so the ID matches the array position.
        /// </summary>
        public static Vertex[] getAllVerts(string infilename)
        {
            int j = 0;
            List<Vertex> listTemp = new List<Vertex>();
            using StreamReader lineReader = new StreamReader(infilename);
            string[] separators = { "[", ",", "]", ";" };
            string line;
            while ((line = lineReader.ReadLine()) != null)
            {
                string[] vals = line.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                listTemp.Add(new Vertex(j, new Vector3D{X = Convert.ToDouble(vals[0].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)), Y = Convert.ToDouble(vals[1].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)), Z = Convert.ToDouble(vals[2].Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator))}));
                j++;
            }
            return listTemp.ToArray();
        }

    } //End of class
}//End of namespace
