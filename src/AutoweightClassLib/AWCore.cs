/*
 * Assigns each vertex of a mesh to the bone whose midpoint lies closest to it, and offers helpers
 * that match region positions to bones, group colour-map records and filter vertices against a
 * mirror plane. Data arrives in one of two ways. The batch constructor reads files, computes the
 * result and writes it out at once. The add methods fill pending vertex, face and bone lists,
 * which startCalculation, getClosestBone and getMirrorRegions then consume and reset to null. A
 * calculation result is kept in dictboneverts, keyed by Bone with 1-based vertex numbers.
 * removeSetFaces shrinks the face index list, which addFaceBitArray must build first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Diagnostics;
using System.IO;

namespace AutoweightClassLib
{
    //==================================================================
    /// <summary>
    /// This is the AutoWeight core class to use AutoWeight function.
    /// </summary>
    //==================================================================
    public class AWCore
    {
        /// <summary>
        /// Vertices used by calculatePointProbability; a vertex's array position k, not its vertID,
        /// gives its vertex number k+1 in the result.
        /// </summary>
        private Vertex[] vertices;
        /// <summary>
        /// Pending vertices from addVertexValueToVertList; null until the first add, and set back
        /// to null once startCalculation or getMirrorRegions consumes them.
        /// </summary>
        private List<Vertex> setvertices;
        /// <summary>
        /// Pending faces; each one copies its vertex positions out of ListSetVertices at the moment
        /// it is added.
        /// </summary>
        private List<Face> setfaces;
        /// <summary>
        /// Pending bones from addBoneValueToBoneList; startCalculation and getClosestBone reset it
        /// to null, and getClosestBone also removes matched bones from it first.
        /// </summary>
        private List<Bone> setbones;
        private Bone[] arrbones;
        /// <summary>
        /// 0-based indices of faces not yet solved, filled by addFaceBitArray and shrunk by
        /// removeSetFaces.
        /// </summary>
        private List<int> setfaceamount;
        /// <summary>
        /// Vertex numbers in each list are 1-based, and a bone that is closest to no vertex has no
        /// entry at all.
        /// </summary>
        private Dictionary<Bone, List<int>> listboneverts;     // key = Bone ; value = List<vert#>
        

        #region Constructor

        //--------------------------------
        /// <summary>
        /// This is usually use when we need to do batch processing.
        /// </summary>
        //--------------------------------
        public AWCore(string vertfile, string bonefile, string outfile)
        {
            // Order matters: the vertex count read here sizes every bone's per-vertex arrays, and
            // calculatePointProbability indexes those arrays by vertex position.
            this.ArrVertices = Vertex.getAllVerts(vertfile);
            this.ArrBones = Bone.getAllBones(bonefile, this.ArrVertices.Length);
            this.dictboneverts = this.calculatePointProbability();
            // The StreamWriter in sendToFile replaces any existing file at outfile.
            this.sendToFile(outfile);
            return;
        }

        //----------------------
        /// <summary>
        /// Use this constructor when the data is fed through the add methods.
        /// </summary>
        public AWCore()
        {
            // Because && binds tighter than ||, the refresh runs when the network is off and the
            // licence has expired, or when the product is not licensed at all; the same condition
            // guards the public operations below.
            if (!LicenseGuard.IsNetworkEnabled() && LicenseGuard.IsExpired() || !LicenseGuard.IsLicensed())
            {
                LicenseGuard.RefreshLicense();
            }
        }
        #endregion

        #region Getter and Setter
        //------------------------------------------
        // Getter / Setter
        //------------------------------------------
        private Vertex[] ArrVertices
        {
            get { return this.vertices; }
            set { this.vertices = value; }
        }

        private List<Vertex> ListSetVertices
        {
            get { return this.setvertices; }
            set { this.setvertices = value; }
        }

        private List<Face> ListSetFaces
        {
            get { return this.setfaces; }
            set { this.setfaces = value; }
        }


        private List<Bone> ListSetBones
        {
            get { return this.setbones; }
            set { this.setbones = value; }
        }

        private Bone[] ArrBones
        {
            get { return this.arrbones; }
            set { this.arrbones = value; }
        }

        /// <summary>
        /// Exposes the unsolved face index list; it stays null until addFaceBitArray runs, and only
        /// the private ListFaceAmount setter replaces it.
        /// </summary>
        public List<int> listfaceamount
        {
            get { return this.setfaceamount; }
        }
        private List<int> ListFaceAmount
        {
            set { this.setfaceamount = value; }
        }

        public Dictionary<Bone, List<int>> dictboneverts
        {
            get { return this.listboneverts; }
            set { this.listboneverts = value; }
        }
        #endregion


        /// <summary>
        /// Writes one line per dictionary entry: the bone name, then its vertex numbers, all
        /// comma-separated. dictboneverts must already be computed, or the foreach throws
        /// NullReferenceException.
        /// </summary>
        private void sendToFile(string outfile)
        {
            TextWriter tw = new StreamWriter(outfile);
            foreach (var kvp in dictboneverts)
            {
                tw.WriteLine(kvp.Key.name + "," + string.Join(",", kvp.Value));
            }

            tw.Close();
        }


        //=====================================================================
        // Calculate a point on a vector that is closet to a given point
        //=====================================================================
        private Vector3D getPointFromVectorClosestToGivenPoint(Vector3D point, Vector3D vector, Vector3D invectorPos)
        {
            // Vector3D is a struct, so normalizing this parameter does not change the caller's
            // value.
            vector.Normalize();

            // Projects point onto the line through invectorPos along the unit direction; e.g.
            // point (3,4,0) and a line through the origin along (2,0,0), normalized to (1,0,0),
            // give (3,0,0).
            return invectorPos + Vector3D.DotProduct(point - invectorPos, vector) * vector;
        }
        /// <summary>
        /// Returns the signed distance of vertpos from the plane through planepos with normal
        /// planenorm. After normalization Length is 1, so the result is dot(planenorm, vertpos -
        /// planepos). E.g. a plane at the origin with normal (1,0,0) and vertpos (-2,5,0) give -2.
        /// Positive values lie on the side the normal points to.
        /// </summary>
        private double getPointPlaneDistance(Vector3D planepos, Vector3D planenorm, Vector3D vertpos)
        {
            planenorm.Normalize();

            Vector3D dist = planepos - vertpos;

            return (-Vector3D.DotProduct(planenorm, dist) / planenorm.Length);
        }


        //---------------------------------------------------
        /// <summary>
        /// Starting of weightting calculation of each point's weight probability value. 
        /// As well as return the bone name and its corresponding weight value in percentage of the total vertices.
        /// </summary>
        //---------------------------------------------------
        public void startCalculation()
        {
            //--- Check whether this operation exceed the maximum allowed trial time
            if (!LicenseGuard.IsNetworkEnabled() && LicenseGuard.IsExpired() || !LicenseGuard.IsLicensed())
            {
                // When the licence check fails nothing is computed, and dictboneverts keeps its
                // previous value.
                return;
            }

            //----------------------------------
            /// Settings for AutoWeighting
            //----------------------------------
            if (this.ListSetVertices != null && this.ListSetBones != null)
            {
                // Runs only when both vertices and bones were added; faces are not needed.
                // Clearing the pending lists means a second call without new adds does nothing,
                // and bones must be added again before getClosestBone can use them.
                this.ArrVertices = Vertex.getAllVerts(this.ListSetVertices);
                this.ListSetVertices = null;
                this.ArrBones = Bone.getAllBones(this.ListSetBones);
                this.ListSetBones = null;
                // Every bone's vertcount must equal the number of added vertices, because
                // calculatePointProbability reads each bone's distance array at every vertex
                // position.
                this.dictboneverts = calculatePointProbability();
            }
        }



        //---------------------------
        // Add Value to Vertex list
        //---------------------------
        public void addVertexValueToVertList(int invertID, double invertposX, double invertposY, double invertposZ)
        {
            // The list is created lazily and keeps the order of the calls. That order, not
            // invertID, decides the vertex number reported by calculatePointProbability, while
            // getMirrorRegions matches by invertID.
            if (this.ListSetVertices == null)
                this.ListSetVertices = new List<Vertex>();

            this.ListSetVertices.Add(new Vertex(invertID, new Vector3D(invertposX, invertposY, invertposZ)));
        }

        //---------------------------
        // Add Value to Face list
        //---------------------------
        public void addFaceValueToFaceList(int infaceID, double infacenormX, double infacenormY, double infacenormZ, int inv1, int inv2, int inv3)
        {
            // Faces can only be added after their vertices; with no vertex list the call is
            // dropped silently.
            if (this.ListSetVertices == null)
                return;

            if (this.ListSetFaces == null)
                this.ListSetFaces = new List<Face>();

            // inv1..inv3 are 1-based, so inv1 = 1 reads the first added vertex. They are stored
            // unchanged, unlike Face.getAllFaces, which stores 0-based indices. An index beyond
            // the added vertices throws ArgumentOutOfRangeException.
            this.ListSetFaces.Add(new Face(infaceID, new Vector3D(infacenormX, infacenormY, infacenormZ), inv1, inv2, inv3, this.ListSetVertices[inv1 - 1].vertpos, this.ListSetVertices[inv2 - 1].vertpos, this.ListSetVertices[inv3 - 1].vertpos));
        }


        //---------------------------
        // Add Value to Bone list
        //---------------------------
        public void addBoneValueToBoneList(string inname, double instartposX, double instartposY, double instartposZ, double inendposX, double inendposY, double inendposZ, int vertcount)
        {
            if (this.ListSetBones == null)
                this.ListSetBones = new List<Bone>();

            Vector3D tmpstartpos = new Vector3D(instartposX, instartposY, instartposZ);
            Vector3D tmpendpos = new Vector3D(inendposX, inendposY, inendposZ);

            // vertcount sizes the bone's per-vertex arrays. It must equal the vertex count that
            // startCalculation will use, otherwise calculatePointProbability throws
            // IndexOutOfRangeException.
            this.ListSetBones.Add(new Bone(inname, tmpstartpos, tmpendpos, vertcount));
        }


        //---------------------------
        // Build Face Array
        //---------------------------
        public void addFaceBitArray(int infaceamount)
        {
            // List every face index as not solved yet
            this.ListFaceAmount = new List<int>(infaceamount);
            // Replaces any previous list; e.g. infaceamount 3 gives {0, 1, 2}, and 0 gives an
            // empty list.
            for (int i = 0; i < infaceamount; i++)
                this.listfaceamount.Add(i);
        }

    
        /// <summary>
        /// Calculate the distances of all verts with all bone lines and find the closet bone by comparing their distances from the whole bone array. 
        /// </summary>
        /// <returns>The vertices's attached to the bone dictionary</returns>
        public Dictionary<Bone, List<int>> calculatePointProbability()
        {
            int j, k;
            Bone tmpBone;

            int vertindex;
            double lasttmpdist;
            
            // Create array size of NumOfVerts
            for (j = 0; j < this.ArrBones.Length; j++)
            {
                // The distance array is sized by the vertcount given when the bone was built, not
                // by ArrVertices. It starts at Double.MaxValue before being overwritten below.
                this.ArrBones[j].createDistanceArray();

                // Fill single Bone's arrdistboneverts with the distance from the bone's midpoint
                for (k = 0; k < this.ArrBones[j].arrdistboneverts.Length; k++)
                {
                    // Distance is measured to the bone's midpoint, not to the segment. E.g. a bone
                    // from (0,0,0) to (0,2,0) has midpoint (0,1,0), so vertices at (0,1,3) and
                    // (0,4,0) both get 3.
                    this.ArrBones[j].arrdistboneverts[k] = ((this.ArrBones[j].boneendpos + this.ArrBones[j].bonestartpos) / 2.0 - this.ArrVertices[k].vertpos).Length;
                }
            }

            Dictionary<Bone, List<int>> tempListBoneVerts = new Dictionary<Bone, List<int>>();
            for (k = 0; k < this.ArrVertices.Length; k++)
            {
                // Strict < below means that on equal distances the bone earlier in ArrBones wins.
                // A vertex whose distances are all NaN finds no bone and is left out of the
                // result.
                lasttmpdist = Double.MaxValue;
                tmpBone = null;
                vertindex = -1;

                // Loop through all arrdistboneverts and find the closet one (which represent the closet bone) to all verts
                foreach (Bone tmpsinglebone in this.ArrBones)
                {
                    if (tmpsinglebone.arrdistboneverts[k] < lasttmpdist)
                    {
                        tmpBone = tmpsinglebone;
                        // vertindex only records that some bone was found; once set it always
                        // equals k.
                        vertindex = k;
                        lasttmpdist = tmpsinglebone.arrdistboneverts[k];
                    }
                }

                // Create lists of verts based on each bone, that's the goal that we want to accomplish.
                if (tmpBone != null && vertindex != -1)
                {
                    if (!tempListBoneVerts.ContainsKey(tmpBone))
                    {
                        tempListBoneVerts.Add(tmpBone, new List<int>());
                    }

                    // Stored 1-based, so the first vertex in ArrVertices is reported as 1; each
                    // vertex number lands in at most one bone's list.
                    tempListBoneVerts[tmpBone].Add(vertindex + 1);
                }
            }
            return tempListBoneVerts;
        }


        
        //-----------------------------------------------------
        /// <summary>
        /// Remove solved faces from listfaceamount
        /// </summary>
        /// <param name="inarrfaceidx">The index of faces that are going to remove</param>
        //-----------------------------------------------------
        public void removeSetFaces(int[] inarrfaceidx)
        {
            if (!LicenseGuard.IsNetworkEnabled() && LicenseGuard.IsExpired() || !LicenseGuard.IsLicensed())
            {
                // On licence failure the face list is left unchanged.
                return;
            }

            // listfaceamount must have been built by addFaceBitArray, otherwise the Contains call
            // throws NullReferenceException unless inarrfaceidx is empty.
            foreach (int faceindex in inarrfaceidx)
            {
                // Face ids arrive 1-based and are stored 0-based. After addFaceBitArray(3) gives
                // {0,1,2}, passing {2, 2, 7} removes 1 once and ignores both the repeat and the
                // unknown 7.
                if (this.listfaceamount.Contains(faceindex - 1))
                    this.listfaceamount.Remove(faceindex - 1);
            }
        }



        //-----------------------------------
        // Use this method to get closet vert and return the bone index that closet to.
        /// <summary>
        /// Search and return the closest bone index.
        /// </summary>
        /// <param name="arrregpos">Input a vertex array of region positions. Format = [x][y][z]</param>
        /// <returns> Index of the closest bone </returns>
        //-----------------------------------
        public int[] getClosestBone(double[][] arrregpos)
        {
            if (!LicenseGuard.IsNetworkEnabled() && LicenseGuard.IsExpired() || !LicenseGuard.IsLicensed())
            {
                // On licence failure a one-element array holding 1 is returned, whatever the
                // number of positions passed.
                return new int[] { 1 };
            }

            int i, j;
            int[] arrBoneIndex = new int[arrregpos.Length];

            // Initialize bone index as -1
            for (j = 0; j < arrregpos.Length; j++)
            {
                // -1 marks a position that got no bone, either because no bones were added or
                // because earlier positions had already taken every bone.
                arrBoneIndex[j] = -1;
            }


            if (this.ListSetBones == null)
                return arrBoneIndex;

            // The snapshot is taken before any removal, so returned indices refer to the bones'
            // original 1-based positions in the added list.
            Bone[] arrlistbones = this.ListSetBones.ToArray();

            for (i = 0; i < arrregpos.Length; i++ )
            {
                // Each position needs at least three entries, read as x, y, z.
                Vector3D tmpregpos = new Vector3D( arrregpos[i][0], arrregpos[i][1], arrregpos[i][2] );
                double closestdist = Double.MaxValue;
                double currdist = 0.0;

                Bone thebone = null;

                // We should always use SqLength if only for comparing lengths.
                for (j = 0; j < this.setbones.Count; j++)
                {
                    // Squared distance to the bone midpoint orders bones the same way as plain
                    // distance without a square root; strict < keeps the earliest bone on ties.
                    currdist = ( (setbones[j].bonestartpos + setbones[j].boneendpos) / 2.0 - tmpregpos).LengthSquared;

                    //--- Compare and get the smallest ---
                    if (currdist < closestdist)
                    {
                        closestdist = currdist;
                        thebone = setbones[j];
                    }
                }

                if (thebone != null)
                {
                    // FindIndex compares references, so the match is that exact bone object. E.g.
                    // with bones A, B, C, a first position nearest B gets 2; B is then removed,
                    // and a later position nearest C still gets 3.
                    arrBoneIndex[i] = Array.FindIndex(arrlistbones, x => x == thebone ) + 1;
                    // Removing the bone makes assignment greedy in input order, so each bone goes
                    // to at most one position.
                    this.setbones.Remove(thebone);
                }
            }

            // The pending bone list is cleared, so bones must be added again before another call
            // or startCalculation.
            this.ListSetBones = null;
            return arrBoneIndex;
        }


        /// <summary>
        /// Input color weight map to get list of index based on indicated thereshold.
        /// </summary>
        /// <param name="strfile">The filename.</param>
        /// <param name="inthreshold">The threshold.</param>
        /// <returns>
        /// <para>Dictionary<Tuple.RGB, List.Indexes of faces></para>
        /// </returns>
        public Dictionary<Tuple<int, int, int>, List<ulong>> importVertColor(string strfile, int inthreshold)
        {
            // Check whether this operation exceed the maximum allowed trial time
            if (!LicenseGuard.IsNetworkEnabled() && LicenseGuard.IsExpired() || !LicenseGuard.IsLicensed())
            {
                // On licence failure an empty dictionary is returned.
                return new Dictionary<Tuple<int, int, int>, List<ulong>>();
            }


            int bytesread = 0;
            Dictionary<Tuple<int, int, int>, List<ulong>> tmpdict;
            // maxdist is the length of a colour difference of inthreshold in every channel, i.e.
            // inthreshold·√3 rounded to 5 places; e.g. 10 gives 17.32051. A negative threshold
            // behaves like its absolute value.
            double maxdist = Math.Round(new Vector3D(inthreshold, inthreshold, inthreshold).Length, 5);
            
            // Normal loading
            FileStream reader = new FileStream(strfile, FileMode.Open);
            tmpdict = new Dictionary<Tuple<int, int, int>, List<ulong>>();
            
            // Files of 7 bytes or fewer cannot hold one record index and give an empty result.
            if (reader.Length <= 7)
            {
                reader.Close();
                return tmpdict;
            }

            //-------------------------------
            // Trace the vertex in the file
            //-------------------------------
            byte[] buffer8 = new byte[8];
            byte[] buffer2 = new byte[2];
            // Each record is 14 bytes: an 8-byte unsigned index followed by 16-bit unsigned R, G
            // and B, decoded by BitConverter in the machine's byte order. bytesread counts the
            // bytes consumed; only whole records are read, so a shorter tail is left out.
            while (bytesread + 14 <= reader.Length)
            {
                // Read index (8 bytes)
                reader.ReadExactly(buffer8, 0, 8);
                ulong index = BitConverter.ToUInt64(buffer8, 0);
                bytesread += 8;

                // Read R (2 bytes)
                reader.ReadExactly(buffer2, 0, 2);
                int red = BitConverter.ToUInt16(buffer2, 0);
                bytesread += 2;
                // Read G (2 bytes)
                reader.ReadExactly(buffer2, 0, 2);
                int green = BitConverter.ToUInt16(buffer2, 0);
                bytesread += 2;
                // Read B (2 bytes)
                reader.ReadExactly(buffer2, 0, 2);
                int blue = BitConverter.ToUInt16(buffer2, 0);
                bytesread += 2;


                Tuple<int, int, int> t = new Tuple<int, int, int>(red, green, blue);

                // An exact colour match joins its key directly. Otherwise the colour joins the
                // first existing key, in dictionary enumeration order, whose rounded distance is
                // within maxdist, and becomes a new key only when none is. Keys therefore stay the
                // first colour seen in each group.
                if (!tmpdict.ContainsKey(t))
                {
                    //--- Merge similar color keys ---
                    bool flag = false;
                    foreach (var kvp in tmpdict)
                    {
                        var va = new Vector3D(kvp.Key.Item1, kvp.Key.Item2, kvp.Key.Item3);
                        var vb = new Vector3D(t.Item1, t.Item2, t.Item3);

                        // Both sides are rounded to 5 places, so a difference of exactly
                        // inthreshold per channel is merged. E.g. with threshold 10, the distance
                        // from (100,0,0) to (110,10,10) and maxdist both come to 17.32051.
                        double colordist = Math.Round((va - vb).Length, 5);

                        if (colordist <= maxdist)
                        {
                            flag = true;
                            tmpdict[kvp.Key].Add(index);
                            // Stopping at the first match adds the index to one group only.
                            break;
                        }
                    }

                    // With inthreshold 0 no merge can happen, since distance 0 means the same
                    // colour, which the exact-key branch already handled.
                    if (!flag)
                    {
                        tmpdict.Add(t, new List<ulong>());
                        tmpdict[t].Add(index);
                    }

                }
                else
                {
                    tmpdict[t].Add(index);
                }
            }

            reader.Close();

            return tmpdict;
        }


        /// <summary>
        /// Search thorugh vertices and return paired vert idx which is in an array of mirrored regions.
        /// </summary>
        /// <param name="inarrregions">The in array regions.</param>
        /// <param name="inplanepos">The inplanepos.</param>
        /// <param name="inplanenorm">The inplanenorm.</param>
        /// <param name="inthresh">The inthresh.</param>
        /// <param name="inobjpivot">The inobjpivot.</param>
        /// <returns>An array of paired vert idx which is in an array of mirrored regions.</returns>
        public List<List<int>> getMirrorRegions(int[][] inarrregions, double[] inplanepos, double[] inplanenorm, double inthresh, double[] inobjpivot)
        {
            if (!LicenseGuard.IsNetworkEnabled() && LicenseGuard.IsExpired() || !LicenseGuard.IsLicensed())
            {
                // On licence failure an empty list is returned.
                return new List<List<int>>();
            }

            List<List<int>> arrregs = new List<List<int>>();

            // Needs vertices added through addVertexValueToVertList and at least one region;
            // otherwise an empty list is returned and the pending vertices are kept.
            if (this.ListSetVertices != null && inarrregions.Length > 0)
            {
                this.ArrVertices = Vertex.getAllVerts(this.ListSetVertices);
                // tempverts is the candidate set: a copy in the added vertices' order that the
                // passes below shrink.
                var tempverts = new List<Vertex>(this.ListSetVertices);
                // The pending list is cleared, so vertices must be added again before another call
                // or startCalculation.
                this.ListSetVertices = null;
                
                //--- Pre-Calculation ---
                Vector3D planePos = new Vector3D(inplanepos[0], inplanepos[1], inplanepos[2]);
                Vector3D planeNorm = new Vector3D(inplanenorm[0], inplanenorm[1], inplanenorm[2]);
                Vector3D objectPivot = new Vector3D(inobjpivot[0], inobjpivot[1], inobjpivot[2]);

                //--- Trim off the vertices ---
                foreach (int[] inregs in inarrregions)
                {
                    //--- Find off the vert ID that is in region ---
                    for (int idx = 0; idx < inregs.Length; idx++)
                    {
                        // Region ids arrive 1-based and are decremented in place, so the caller's
                        // arrays hold 0-based ids after the call, and the later pass reuses them.
                        // They are compared with vertID, so vertices must have been added with
                        // 0-based ids to match.
                        inregs[idx]--;
                        int vertidx = inregs[idx];
                        try
                        {
                            // Find returns null for an unknown id, and removing null from the list
                            // finds nothing, so such ids are simply skipped.
                            var foundvert = tempverts.Find(x => x.vertID == vertidx);
                            tempverts.Remove(foundvert);
                        }
                        catch (ArgumentNullException)
                        {
                            continue;
                        }
                    }
                }


                //--- Leave only mirrored wounded vertices ---
                for (int i = tempverts.Count - 1; i > -1; i--)
                {
                    // Check the length of vert and mirror plane. (exclude)
                    double lengthplanevert = getPointPlaneDistance(planePos, planeNorm, tempverts[i].vertpos);

                    // Vertices with a negative signed distance, on the side opposite the plane
                    // normal, are dropped, while vertices on the plane (0) stay. Iterating
                    // backwards keeps RemoveAt from skipping elements.
                    if (lengthplanevert < 0.0)
                    {
                        tempverts.RemoveAt(i);
                    }
                }

                //--- Find paired verts ---
                foreach (int[] inregs in inarrregions)
                {
                    // One output list is built per region, in region order, so arrregs lines up
                    // with inarrregions.
                    var tlist = new List<int>();

                    //--- Find the mirrored vert of each vert in region ---
                    foreach (int vertidx in inregs)
                    {
                        // Each 0-based region id indexes ArrVertices, so vertices must have been
                        // added in id order from 0. The first remaining candidate whose absolute
                        // per-axis offsets from the pivot match the region vertex's within inthresh
                        // is reported 1-based and removed, so it can appear in only one region's
                        // list.
                        Vector3D regionpos = this.ArrVertices[vertidx].vertpos;
                        var foundvert = tempverts.Find(x => new Vector3D(
                            Math.Abs(regionpos.X - objectPivot.X) - Math.Abs(x.vertpos.X - objectPivot.X),
                            Math.Abs(regionpos.Y - objectPivot.Y) - Math.Abs(x.vertpos.Y - objectPivot.Y),
                            Math.Abs(regionpos.Z - objectPivot.Z) - Math.Abs(x.vertpos.Z - objectPivot.Z)).Length < inthresh);
                        if (foundvert != null)
                        {
                            tlist.Add(foundvert.vertID + 1);
                            tempverts.Remove(foundvert);
                        }
                    }

                    arrregs.Add(tlist);
                }

            }
            else
            {
                return arrregs;
            }

         
            return arrregs;
        }
    }
}
