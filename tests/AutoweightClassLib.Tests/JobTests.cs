/*
 * xUnit tests that run each AWCore job and the Vertex, Bone, Face and Voxel readers and helpers on
 * small inputs, mostly written to temporary files by WriteFile. The AWCore constructor that takes
 * three paths runs the batch job at once, so tests read its out file afterwards. The tests named
 * as refused without licence expect empty, null or unchanged results, since
 * LicenseServer.RequestLicense returns null.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Media3D;
using AutoweightClassLib;
using Xunit;

namespace AutoweightClassLib.Tests
{
    /// <summary>One short test for each job the library offers; the DorviNor types have no behaviour to test.</summary>
    public class JobTests
    {
        /// <summary>Writes the lines to a new temporary file and returns its path.</summary>
        internal static string WriteFile(params string[] lines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void BatchWritesEachBonesVertexNumbers()
        {
            string outfile = Path.GetTempFileName();
            var core = new AWCore(WriteFile("0,0,0", "0,5,0", "1.5,9,0"),
                                  WriteFile("Hip,0,0,0,0,1,0", "Head,0,8,0,0,10,0"), outfile);

            // The out file numbers vertices from 1: (0,0,0) lies on Hip, and (0,5,0) is 3 from
            // Head's start but 4 from Hip's end.
            Assert.Equal(new[] { "Hip,1", "Head,2,3" }, File.ReadAllLines(outfile));
            Assert.Equal(2, core.dictboneverts.Count);
        }

        [Fact]
        public void FedCalculationIsRefusedWithoutLicence()
        {
            var core = new AWCore();
            core.addVertexValueToVertList(0, 0, 0, 0);
            core.addBoneValueToBoneList("Hip", 0, 0, 0, 0, 1, 0, 1);
            // Without a licence, dictboneverts is expected to stay null, not empty.
            core.startCalculation();

            Assert.Null(core.dictboneverts);
        }

        [Fact]
        public void UnsolvedFaceListStaysWhenRemovalIsRefused()
        {
            var core = new AWCore();
            core.addFaceBitArray(3);
            core.removeSetFaces(new[] { 1 });

            // addFaceBitArray(3) fills listfaceamount with 0, 1 and 2, and face 1 must remain
            // after the removal is refused.
            Assert.Equal(new List<int> { 0, 1, 2 }, core.listfaceamount);
        }

        [Fact]
        public void CoreClosestBoneIsRefusedWithoutLicence()
        {
            var core = new AWCore();
            core.addBoneValueToBoneList("Hip", 0, 0, 0, 0, 1, 0, 1);

            Assert.Equal(new[] { 1 }, core.getClosestBone(new[] { new double[] { 0, 9, 0 }, new double[] { 0, 0, 0 } }));
        }

        [Fact]
        public void BoneListClosestBoneTakesEachBoneOnce()
        {
            var bones = new List<Bone>
            {
                new Bone("A", new Vector3D(0, 0, 0), new Vector3D(0, 2, 0), 0),
                new Bone("B", new Vector3D(0, 4, 0), new Vector3D(0, 6, 0), 0),
                new Bone("C", new Vector3D(0, 8, 0), new Vector3D(0, 10, 0), 0),
            };
            var positions = new[] { new double[] { 0, 5, 0 }, new double[] { 0, 9, 0 }, new double[] { 0, 9, 0 }, new double[] { 0, 0, 0 } };

            // Each match removes its bone, so indices refer to the shortened list: (0,5,0) takes B
            // at 1, (0,9,0) takes C at 1, the next (0,9,0) takes A at 0, and (0,0,0), with no bone
            // left, gets -1.
            Assert.Equal(new[] { 1, 1, 0, -1 }, Bone.getClosestBone(bones, positions));
            Assert.Empty(bones);
        }

        [Fact]
        public void ColourMapImportIsRefusedWithoutLicence()
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 1, 0, 0, 0, 0, 0, 0, 0, 255, 0, 0, 0, 0, 0 });

            Assert.Empty(new AWCore().importVertColor(file, 10));
        }

        [Fact]
        public void MirrorRegionsAreRefusedWithoutLicence()
        {
            var core = new AWCore();
            core.addVertexValueToVertList(0, -1, 0, 0);
            core.addVertexValueToVertList(1, 1, 0, 0);

            Assert.Empty(core.getMirrorRegions(new[] { new[] { 0 } }, new double[] { 0, 0, 0 }, new double[] { 1, 0, 0 }, 0.1, new double[] { 0, 0, 0 }));
        }

        [Fact]
        public void ReadersBuildVerticesBonesAndFaces()
        {
            // The line x in badfile doesn't parse as a number, so getAllVerts throws on it.
            string vertfile = WriteFile("0,0,0", "1,0,0", "0,2.5,0"), badfile = WriteFile("0,0,0", "x");
            Vertex[] verts = Vertex.getAllVerts(vertfile);
            Bone[] bones = Bone.getAllBones(WriteFile("Arm,0,1,0,0,2,0"), verts.Length);
            // The face line is an ID counted from 1, then the normal, then three vertex numbers
            // counted from 1, giving faceID 4 and indices 0, 1 and 2.
            Face[] faces = Face.getAllFaces(WriteFile("5,0,0,1,1,2,3"), verts);

            Assert.Equal(new[] { 0, 1, 2 }, new[] { verts[0].vertID, verts[1].vertID, verts[2].vertID });
            Assert.Equal(2.5, verts[2].vertpos.Y);
            Assert.Equal("Arm", bones[0].name);
            Assert.Equal(new Vector3D(0, 2, 0), bones[0].boneendpos);
            // The array has one slot per vertex, three here, each set to -1.
            Assert.Equal(new[] { -1, -1, -1 }, bones[0].arrboneverts);
            Assert.Equal(4, faces[0].faceID);
            Assert.Equal(new Vector3D(0, 0, 1), faces[0].facenorm);
            Assert.Equal(new[] { 0, 1, 2 }, faces[0].arrvertsIdx);
            Assert.Equal(new[] { verts[0].vertpos, verts[1].vertpos, verts[2].vertpos }, faces[0].arrverts);

            // The vertex reader closes its file, also when a line fails to parse.
            Assert.Throws<System.FormatException>(() => Vertex.getAllVerts(badfile));
            // Opening with FileShare.None fails while another handle is open, so this passes only
            // if the reader closed both files.
            File.Open(vertfile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            File.Open(badfile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void BoneVoxelsAreTheSampledCellsInsideTheGrid()
        {
            // Size (2,2,1) has a diagonal of 3, so the 4-long bone is sampled at 0, 1.5, 3 and 4.5.
            var bone = new Bone("Arm", new Vector3D(0.5, 0.5, 0.5), new Vector3D(4.5, 0.5, 0.5), 0);
            List<Voxel> voxels = bone.getAllBoneVoxels(new Vector3D(2, 1, 1), new Vector3D(2, 2, 1), new Vector3D(0, 0, 0));

            // Samples at x 0.5, 2, 3.5 and 5 fall in cells 0, 0, 1 and 2; x = 2 lies on a cell's
            // upper face and counts to the lower cell, and cell 2 is outside the grid, which is 2
            // wide.
            Assert.Equal(new[] { new Vector3D(0, 0, 0), new Vector3D(0, 0, 0), new Vector3D(1, 0, 0) }, voxels.ConvertAll(v => v.voxelpos));
        }

        [Fact]
        public void VoxelHelpersPlacePointsFacesAndPlanes()
        {
            var size = new Vector3D(2, 2, 2);
            var origin = new Vector3D(0, 0, 0);
            var face = new Face(0, new Vector3D(0, 0, 1), 0, 1, 2, new Vector3D(1, 1, 1), new Vector3D(5, 1, 1), new Vector3D(3, 7, 3));

            // Each coordinate is divided by the cell size and rounded down: 5/2, 7/2 and 3/2 give
            // 2, 3 and 1.
            Assert.Equal(new Vector3D(2, 3, 1), Voxel.getVoxelPosFromPointPos(new Vector3D(5, 7, 3), size, origin));
            Assert.Equal(new[] { new Vector3D(0, 0, 0), new Vector3D(2, 3, 1) }, Voxel.getVoxelBBFromFace(face, size, origin));
            // The expected -3 is the signed z offset of (0,0,-3), not scaled by the length 2 of
            // (0,0,2).
            Assert.Equal(-3, Voxel.getPointPlaneDistance(origin, new Vector3D(0, 0, 2), new Vector3D(0, 0, -3)));
            Assert.True(Voxel.isValidVoxel(new Vector3D(1, 0, 0), new Vector3D(2, 1, 1)));
            // An index must stay below the grid size, so 2 in a grid 2 wide is out.
            Assert.False(Voxel.isValidVoxel(new Vector3D(2, 0, 0), new Vector3D(2, 1, 1)));
        }

        [Fact]
        public void LicenceServerRefusesSoNoLicenceIsGranted()
        {
            // RequestLicense returns null, so expiry stays null, which IsExpired counts as
            // expired.
            LicenseGuard.RefreshLicense();

            Assert.False(LicenseGuard.IsLicensed());
            Assert.True(LicenseGuard.IsExpired());
        }
    }
}
