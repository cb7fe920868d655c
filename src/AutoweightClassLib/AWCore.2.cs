/*
 * Assigns each mesh vertex to the bone whose midpoint lies nearest, and offers helpers that work
 * on the same mesh data. Data arrives in one of two ways. The three-argument constructor reads
 * text files and writes the result. Alternatively, the empty constructor is followed by the add
 * methods, and startCalculation then turns the collected lists into arrays and runs
 * calculatePointProbability. Consumed list fields are set to null, so startCalculation,
 * getClosestBone and getMirrorRegions each use up the bones or vertices added before them.
 * importVertColor stands apart: it reads a binary color file and groups vertex IDs by similar
 * color.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;

namespace AutoweightClassLib
{
    public class AWCore
    {
        /// <summary>
        /// Array form of the vertices used by the calculations; its position index is treated as
        /// the vertex index in calculatePointProbability and getMirrorRegions.
        /// </summary>
        private Vertex[]                arrverts;
        /// <summary>
        /// Filled by addVertexValueToVertList; null before the first add and again after
        /// startCalculation or getMirrorRegions converts it.
        /// </summary>
        private List<Vertex>            listverts;
        private List<Face>              listfaces;
        private List<Bone>              listbones;
        private Bone[]                  arrbones;
        /// <summary>
        /// Zero-based face indices still in play, filled by addFaceBitArray and reduced by
        /// removeSetFaces.
        /// </summary>
        private List<int>               _listfaceamount;
        /// <summary>
        /// Maps a bone to the one-based numbers of the vertices assigned to it.
        /// </summary>
        private Dictionary<Bone, List<int>> _dictboneverts;

        public List<int> listfaceamount { get { return _listfaceamount; } }
        public Dictionary<Bone, List<int>> dictboneverts { get { return _dictboneverts; } set { _dictboneverts = value; } }

        /// <summary>
        /// The order is required: bones are sized to the vertex count so that each bone's distance
        /// array covers every vertex before the assignment runs.
        /// </summary>
        public AWCore(string vertfile, string bonefile, string outfile)
        {
            this.arrverts = Vertex.getAllVerts(vertfile);
            this.arrbones = Bone.getAllBones(bonefile, arrverts.Length);
            this.dictboneverts = calculatePointProbability();
            this.writeDictToFile(outfile);            
        }

        /// <summary>
        /// Used for the incremental path: add vertices, faces and bones, then call
        /// startCalculation.
        /// </summary>
        public AWCore()
        {

        }

        /// <summary>
        /// Writes one line per bone, such as "arm;3,7,12", in dictionary enumeration order; bones
        /// that received no vertex have no key and so no line.
        /// </summary>
        private void writeDictToFile(string namewNumber)
        {
            TextWriter writer = new StreamWriter(namewNumber);
            foreach (var pair in dictboneverts)
            {
                writer.WriteLine(pair.Key.name + ";" + string.Join(",", pair.Value));
            }
            writer.Close();
            
        }
              

        /// <summary>
        /// Projects pos onto the line through objpivot in direction norm; for pivot (0,0,0), norm
        /// (0,0,2) and pos (1,2,3) the result is (0,0,3). Vector3D is a struct, so normalizing does
        /// not touch the caller's vector.
        /// </summary>
        private Vector3D project(Vector3D pos, Vector3D norm, Vector3D objpivot)
        {            
            norm.Normalize();
            return objpivot + Vector3D.DotProduct(pos - objpivot, norm)*norm;
        }

        /// <summary>
        /// getMirrorRegions passes the plane point as pos and a vertex as objpivot, so there the
        /// result equals n·(vertex − plane point) for the unit normal n.
        /// </summary>
        private double planeDist(Vector3D pos, Vector3D norm, Vector3D objpivot)
        {
            norm.Normalize();
            // norm is already unit length, so the division by its Length leaves the value
            // unchanged apart from rounding. The sign is flipped, so points on the side the
            // normal points to give a negative distance.
            return -(Vector3D.DotProduct(norm, pos - objpivot) / norm.Length);
        }

        /// <summary>
        /// Runs only when both vertices and bones were added. The lists are cleared afterwards, so
        /// a second call does nothing until new data arrives.
        /// </summary>
        public void startCalculation()
        {
            if (listverts != null && listbones != null)
            {
                this.arrverts = Vertex.getAllVerts(listverts);
                this.listverts = null;
                this.arrbones = Bone.getAllBones(listbones);
                this.listbones = null;
                this.dictboneverts = calculatePointProbability();
            }
        }

        /// <summary>
        /// Insertion order matters: faces look up vertices by list position, not by the stored ID.
        /// </summary>
        public void addVertexValueToVertList(int invertID, double invertposX, double invertposY, double invertposZ)
        {
            if (listverts == null)
                listverts = new List<Vertex>();
            listverts.Add(new Vertex(invertID, new Vector3D(invertposX, invertposY, invertposZ)));
        }

        public void addFaceValueToFaceList(int infaceID, double infacenormX, double infacenormY, double infacenormZ, int inv1, int inv2, int inv3)
        {
            if (listverts == null)
                return;
            if (listfaces == null)
                listfaces = new List<Face>();
            // inv1..inv3 are one-based list positions, so vertices must be added first; the face
            // keeps these indices as given, whereas Face.getAllFaces stores zero-based ones.
            listfaces.Add(new Face(infaceID, new Vector3D(infacenormX, infacenormY, infacenormZ), inv1, inv2, inv3, listverts[inv1-1].vertpos, listverts[inv2-1].vertpos, listverts[inv3-1].vertpos));
        }

        /// <summary>
        /// vertcount fixes the length of the bone's per-vertex arrays; calculatePointProbability
        /// reads arrverts[i] for every i below it, so it must not exceed the vertex count.
        /// </summary>
        public void addBoneValueToBoneList(string inname, double instartposX, double instartposY, double instartposZ, double inendposX, double inendposY, double inendposZ, int vertcount)
        {
            if (listbones == null)
                listbones = new List<Bone>();
            Vector3D instartpos = new Vector3D(instartposX, instartposY, instartposZ);
            Vector3D inendpos = new Vector3D(inendposX, inendposY, inendposZ);            
            listbones.Add(new Bone(inname, instartpos, inendpos, vertcount));
        }

        /// <summary>
        /// Resets the list to 0..infaceamount-1; zero gives an empty list.
        /// </summary>
        public void addFaceBitArray(int infaceamount)
        {
            _listfaceamount = new List<int>(infaceamount);
            for (int i = 0; i < infaceamount; i++)
                this.listfaceamount.Add(i);
        }

        /// <summary>
        /// First pass fills each bone's distance array; second pass picks, per vertex, the bone
        /// with the smallest distance.
        /// </summary>
        public Dictionary<Bone, List<int>> calculatePointProbability()
        {
            //Calculate the distance between vertex and middle of bone.
            for (int j = 0; j < arrbones.Length; j++ )
            {
                // Recreated on each run, reset to double.MaxValue.
                arrbones[j].createDistanceArray();
                for ( int i = 0; i < arrbones[j].arrdistboneverts.Length; i++)
                {
                    // Distance from the bone midpoint: start (0,0,0) and end (0,2,0) give midpoint
                    // (0,1,0), so vertex (3,1,0) lies 3 away.
                    double distance = ((arrbones[j].boneendpos + arrbones[j].bonestartpos) / 2 - arrverts[i].vertpos).Length;
                    arrbones[j].arrdistboneverts[i] = distance;
                }                
            }
            
            Dictionary<Bone, List<int>> dictboneverts = new Dictionary<Bone,List<int>>();            
            for (int i = 0; i < arrverts.Length; i++ )
            {                
                double distance = double.MaxValue;
                Bone boneandidx = null; 
                int boneidx = -1;
                foreach (Bone value in arrbones)
                {
                    // The strict comparison keeps the earlier bone on a tie. A vertex whose
                    // distances all stay at MaxValue gets no bone.
                    if (value.arrdistboneverts[i] < distance)
                    {
                        boneandidx = value;
                        // Despite its name, boneidx holds the vertex index i.
                        boneidx = i;
                        distance = value.arrdistboneverts[i];
                    }
                }  
                if (boneandidx != null && boneidx != -1)
                {
                    if (!dictboneverts.ContainsKey(boneandidx))
                        dictboneverts.Add(boneandidx, new List<int>());
                    // Stored one-based, the form written by writeDictToFile.
                    dictboneverts[boneandidx].Add(boneidx + 1);
                }
            }
            return dictboneverts;
        }

        /// <summary>
        /// Takes one-based face numbers; numbers not in the list, or already removed, are ignored.
        /// </summary>
        public void removeSetFaces(int[] inarrfaceidx)
        {
            foreach (int value in inarrfaceidx)
            {
                if (listfaceamount.Contains(value - 1))
                    listfaceamount.Remove(value - 1);
            }
        }

        /// <summary>
        /// Greedy matching in input order: each region point gets the one-based number of the bone
        /// with the nearest midpoint, and that bone is then taken out so no two points share a
        /// bone. Points beyond the bone count, or a call with no bones, keep -1.
        /// </summary>
        public int[] getClosestBone(double[][] arrregpos)
        {
            int[] returnarray = new int[arrregpos.Length];
            for (int i = 0; i < arrregpos.Length; i++)
                returnarray[i] = -1;
             
            if (this.listbones == null)
                return returnarray;

            // Snapshot taken before removals, so the returned numbers refer to the bone order at
            // the start of the call.
            Bone[] arrbones = this.listbones.ToArray();

            for (int i = 0; i < arrregpos.Length; i++)
            {
                Vector3D value = new Vector3D(arrregpos[i][0], arrregpos[i][1], arrregpos[i][2]);
                double squareddistance = double.MaxValue;
                Bone bone = null;
                for (int j = 0; j < this.listbones.Count; j++)
                {
                    // Squared length ranks the same as length and skips the square root.
                    double temp = (value - ((this.listbones[j].boneendpos + this.listbones[j].bonestartpos)/2)).LengthSquared;
                    if (temp < squareddistance)
                    {
                        squareddistance = temp;
                        bone = this.listbones[j];
                    }
                }
                if (bone != null)
                {
                    // FindIndex compares references, locating the chosen bone in the snapshot.
                    returnarray[i] = Array.FindIndex<Bone>(arrbones, x => x == bone) + 1;
                    this.listbones.Remove(bone);
                }
            }
            // Bones are consumed here, so startCalculation will not run until bones are added
            // again.
            this.listbones = null;
            return returnarray;
        }

        /// <summary>
        /// Groups vertex IDs by color. A new color joins the first existing group, in dictionary
        /// enumeration order, whose key lies within threshold·√3 in RGB space; otherwise it starts
        /// its own group. An exact key match goes straight to its group.
        /// </summary>
        public Dictionary<Tuple<int, int, int>, List<ulong>> importVertColor(string strfile, int inthreshold)
        {
            // Diagonal of a cube with the threshold as edge: threshold 10 gives 17.32051 after
            // rounding to five places.
            double testlength = Math.Round((new Vector3D(inthreshold, inthreshold, inthreshold)).Length, 5);
            FileStream fs = new FileStream(strfile, FileMode.Open);
            Dictionary<Tuple<int, int, int>, List<ulong>> returndict = new Dictionary<Tuple<int, int, int>, List<ulong>>();
            if (fs.Length <= 7)//kein, 1 oder zu wenig Element an Vertexfarben definiert
            {
                fs.Close();
                return returndict;
            }

            int cursor = 0;
            byte[] data8 = new byte[8];
            byte[] data2 = new byte[2];

            // Only whole 14-byte records are read; a shorter tail is left out.
            while (cursor + 14 <= fs.Length)
            {
                fs.ReadExactly(data8, 0, 8);
                ulong vertexID = BitConverter.ToUInt64(data8, 0);     
                cursor += 8;

                fs.ReadExactly(data2, 0, 2);
                ushort red = BitConverter.ToUInt16(data2, 0);
                cursor += 2;

                fs.ReadExactly(data2, 0, 2);
                ushort green = BitConverter.ToUInt16(data2, 0);
                cursor += 2;

                fs.ReadExactly(data2, 0, 2);
                ushort blue = BitConverter.ToUInt16(data2, 0);
                cursor += 2;

                Tuple<int, int, int> color = new Tuple<int,int,int>(red, green, blue);

                if (!returndict.ContainsKey(color))
                {
                    bool inbetween = false;
                    foreach (KeyValuePair<Tuple<int, int, int>, List<ulong>> dictvalue in returndict)
                    {
                         
                        // Both sides are rounded to five places, so a distance equal to the
                        // threshold diagonal counts as within range.
                        if (Math.Round((new Vector3D(dictvalue.Key.Item1, dictvalue.Key.Item2, dictvalue.Key.Item3) - new Vector3D(color.Item1, color.Item2, color.Item3)).Length, 5) <= testlength)
                        {                                 
                            inbetween = true;
                            returndict[dictvalue.Key].Add(vertexID);
                            break;
                        }                                                                                    
                    }

                    if (!inbetween)
                    {
                        returndict.Add(color, new List<ulong>());
                        returndict[color].Add(vertexID);
                    }
                }
                else
                    returndict[color].Add(vertexID);                                               
            }
            fs.Close();
            return returndict;
        }

        /// <summary>
        /// Finds, for each region of vertex numbers, vertices on the other side of a mirror plane
        /// whose absolute offsets from the pivot match within inthresh. It consumes the added
        /// vertices. The result lists are one-based and may be shorter than their regions where no
        /// match is found.
        /// </summary>
        public List<List<int>> getMirrorRegions(int[][] inarrregions, double[] inplanepos, double[] inplanenorm, double inthresh, double[] inobjpivot)
        {
            List<List<int>> alltheMirrorIndices = new List<List<int>>();

            if (listverts == null || inarrregions.Length <= 0)
                return alltheMirrorIndices;

            // arrverts keeps every vertex for reading region positions; newlist is the shrinking
            // pool of candidates.
            this.arrverts = Vertex.getAllVerts(listverts);
            List<Vertex> newlist = new List<Vertex>(listverts);
            this.listverts = null;

            Vector3D planepos = new Vector3D(inplanepos[0], inplanepos[1], inplanepos[2]);
            Vector3D planenorm = new Vector3D(inplanenorm[0], inplanenorm[1], inplanenorm[2]);
            Vector3D objpivot = new Vector3D(inobjpivot[0], inobjpivot[1], inobjpivot[2]);
            foreach (int[] value in inarrregions)
            {
                Predicate<Vertex> pred;
                for (int i = 0; i < value.Length; i++)
                {
                    // Changes the caller's arrays in place from one-based to zero-based; passing
                    // the same arrays again shifts them a second time.
                    value[i] -= 1;
                    pred = element => element.vertID == value[i];
                    try
                    {
                        // Removes the first vertex whose ID equals the region entry, so region
                        // vertices can never be their own mirror. When no vertex has that ID, Find
                        // returns null and Remove finds nothing to remove.
                        Vertex firstvertex = newlist.Find(pred);
                        newlist.Remove(firstvertex);
                    }
                    catch (ArgumentNullException)
                    { }
                }
            } //alle Vertexe, die in Regionen sind, aus Liste entfernen.
            
            // Walks backwards so RemoveAt does not shift entries still to be checked.
            for (int i = newlist.Count - 1; i > -1; i--)
            {
                // Removes candidates where n·(vertex − plane point) is negative, keeping those on
                // the plane or on the side the normal points to.
                if (this.planeDist(planepos, planenorm, newlist[i].vertpos) < 0)
                    newlist.RemoveAt(i);//alle Vertexe, die nicht auf der korrekten Seite der Spiegelungsplane sind aus der Liste entfernen
            }

            for (int i = 0; i < inarrregions.Length; i++)
            {
                List<int> mirrorregion = new List<int>();
                for (int j = 0; j < inarrregions[i].Length; j++)
                {
                    int value = inarrregions[i][j];
                    // Compares absolute distances from the pivot per axis: with the pivot at the
                    // origin, region vertex (2,1,0) and candidate (-2,1,0) give diff (0,0,0) and
                    // match for any positive inthresh.
                    Predicate<Vertex> pred = element =>
                    {
                        Vector3D diff = new Vector3D();
                        diff.X = Math.Abs(this.arrverts[value].vertpos.X - objpivot.X) - Math.Abs(element.vertpos.X - objpivot.X);
                        diff.Y = Math.Abs(this.arrverts[value].vertpos.Y - objpivot.Y) - Math.Abs(element.vertpos.Y - objpivot.Y);
                        diff.Z = Math.Abs(this.arrverts[value].vertpos.Z - objpivot.Z) - Math.Abs(element.vertpos.Z - objpivot.Z);
                        return diff.Length < inthresh;
                    };
                    // The first match in list order is taken, then removed below, so a candidate
                    // serves at most one region vertex.
                    Vertex temp = newlist.Find(pred);
                    if (temp != null)
                    {
                        mirrorregion.Add(temp.vertID + 1);                       
                        newlist.Remove(temp);
                    }
                }
                alltheMirrorIndices.Add(mirrorregion);
            }            
            return alltheMirrorIndices;
        }        
    }
}
