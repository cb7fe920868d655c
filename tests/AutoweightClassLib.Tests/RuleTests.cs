/*
 * Pins down three rules with xUnit. An equidistant vertex goes to the earlier bone, and the
 * readers treat <x_>, <y_> and <z_> like commas. Voxel lookup puts a point on a cell boundary in
 * the lower cell and gives cell 0 below the grid.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Media3D;
using AutoweightClassLib;
using Xunit;

namespace AutoweightClassLib.Tests
{
    /// <summary>The rules the jobs rest on: nearest-bone tie-break, reader tags, voxel cell boundary.</summary>
    public class RuleTests
    {
        [Fact]
        public void EarlierBoneWinsATie()
        {
            string outfile = Path.GetTempFileName();
            new AWCore(JobTests.WriteFile("0,0,0"), JobTests.WriteFile("Left,-1,0,0,-1,0,0", "Right,1,0,0,1,0,0"), outfile);
            // The origin is 1 from both Left and Right, and the out file gets Left, which is
            // listed first.
            Assert.Equal(new[] { "Left,1" }, File.ReadAllLines(outfile));

            var bones = new List<Bone>
            {
                new Bone("Left", new Vector3D(-1, 0, 0), new Vector3D(-1, 0, 0), 0),
                new Bone("Right", new Vector3D(1, 0, 0), new Vector3D(1, 0, 0), 0),
            };
            Assert.Equal(new[] { 0 }, Bone.getClosestBone(bones, new[] { new double[] { 0, 0, 0 } }));
            // Left is removed once matched, so Right moves to index 0.
            Assert.Equal("Right", bones[0].name);
        }

        [Fact]
        public void ReadersSplitOnTheAxisTagsAsOnCommas()
        {
            // A tag may open the line or mix with commas: <x_>1.5<y_>2<z_>3 gives (1.5,2,3), and
            // 0<y_>1,0 gives (0,1,0).
            Vertex[] verts = Vertex.getAllVerts(JobTests.WriteFile("<x_>1.5<y_>2<z_>3", "0<y_>1,0", "0,0<z_>1"));
            Bone[] bones = Bone.getAllBones(JobTests.WriteFile("Arm<x_>0<y_>1<z_>0,0<y_>2<z_>0"), verts.Length);
            Face[] faces = Face.getAllFaces(JobTests.WriteFile("1<x_>0<y_>0<z_>1,1,2,3"), verts);

            Assert.Equal(new Vector3D(1.5, 2, 3), verts[0].vertpos);
            Assert.Equal(new Vector3D(0, 1, 0), verts[1].vertpos);
            Assert.Equal(new Vector3D(0, 1, 0), bones[0].bonestartpos);
            Assert.Equal(new Vector3D(0, 2, 0), bones[0].boneendpos);
            Assert.Equal(new[] { 0, 1, 2 }, faces[0].arrvertsIdx);
            Assert.Equal(new Vector3D(0, 0, 1), faces[0].facenorm);
        }

        [Fact]
        public void PointOnACellsUpperFaceGoesToTheLowerCellAndBelowTheGridToZero()
        {
            var size = new Vector3D(2, 2, 2);
            var origin = new Vector3D(0, 0, 0);

            // 4/2 is exactly 2, the upper face of cell 1, so 1 is expected.
            Assert.Equal(new Vector3D(1, 1, 1), Voxel.getVoxelPosFromPointPos(new Vector3D(4, 4, 4), size, origin));
            // -5/2 and -0.5/2 both fall below 0, and each gives cell 0.
            Assert.Equal(new Vector3D(0, 0, 0), Voxel.getVoxelPosFromPointPos(new Vector3D(-5, 0, -0.5), size, origin));
        }
    }
}
