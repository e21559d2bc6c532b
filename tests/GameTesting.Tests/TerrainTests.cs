/*
 * Checks the terrain's level-of-detail triangles inside a running game and by driving
 * TerrainTriangle directly. Grid point (x, z) has vertex index x + z * Size, which
 * AssertConformingCover undoes with % and / to check that the leaves tile all 512 by 512 cells
 * with no vertex inside another leaf's edge. The first test moves the camera and reads Terrain's
 * private lists by reflection; the second builds two root triangles and runs Pass, which replays
 * one update, under two views.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using GFramework.Base;
using GFramework.Environment;
using GFramework.Environment.LOD;
using GFramework.Vertices;
using Xunit;

namespace GameTesting.Tests
{
    public class TerrainTests
    {
        /// <summary>
        /// 513 vertices per side make 512 cells, hence the 512 * 512 area of a full cover.
        /// </summary>
        private const int Size = 513;

        /// <summary>
        /// A missing field name makes GetField return null, so a renamed field fails here with
        /// NullReferenceException.
        /// </summary>
        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// The leaves cover the grid once, all facing up, and no leaf has another's vertex in
        /// the middle of one of its edges.
        /// </summary>
        private static void AssertConformingCover(IList<TerrainTriangle> leaves)
        {
            // A duplicate leaf would count its area twice.
            Assert.Equal(leaves.Count, new HashSet<TerrainTriangle>(leaves).Count);
            var indices = new List<int>();
            foreach (var leaf in leaves)
                leaf.AddIndices(indices);
            var vertices = new HashSet<int>(indices);
            double area = 0;
            for (int i = 0; i < indices.Count; i += 3)
            {
                int[] t = { indices[i], indices[i + 1], indices[i + 2] };
                // Twice the signed area in grid x, z. Example: indices 0, 512 and 512 + 512 * 513
                // are (0,0), (512,0), (512,512), giving 512 * 512 = 262144, area 131072, half the
                // grid.
                int cross = (t[1] % Size - t[0] % Size) * (t[2] / Size - t[0] / Size) - (t[1] / Size - t[0] / Size) * (t[2] % Size - t[0] % Size);
                Assert.True(cross > 0, "a leaf faces down");
                area += cross / 2.0;
                for (int e = 0; e < 3; e++)
                {
                    int a = t[e], b = t[(e + 1) % 3];
                    int dx = b % Size - a % Size, dz = b / Size - a / Size;
                    // Walks the edge one grid point per step. Example: (0,0) to (4,4) gives steps
                    // 4 and tests (1,1), (2,2), (3,3); a leaf vertex there would be a T-junction.
                    int steps = Math.Max(Math.Abs(dx), Math.Abs(dz));
                    for (int s = 1; s < steps; s++)
                        Assert.DoesNotContain(a + dx / steps * s + dz / steps * s * Size, vertices);
                }
            }
            Assert.Equal(512.0 * 512.0, area);
        }

        [Fact]
        public void TerrainRefinesNearTheCameraAndMergesBackAway()
        {
            int nearCount = 0;
            var camera = (GFramework.Camera.Camera)null;
            var terrain = (Terrain)null;
            // Reads the lists afresh each call, so it needs terrain set by the first step and sees
            // what the latest frames left.
            Func<List<TerrainTriangle>> checkedLeaves = () =>
            {
                var leaves = (List<TerrainTriangle>)Field(terrain, "_triangleList");
                AssertConformingCover(leaves);
                Assert.Equal(3 * leaves.Count, ((List<int>)Field(terrain, "_indexList")).Count);
                Assert.Equal(leaves.Count, terrain.TrianglesCount);
                return leaves;
            };
            GameRun.Play(
                GameRun.Do(() =>
                {
                    camera = (GFramework.Camera.Camera)GameManager.Instance.CameraManager.Current;
                    var environment = GameManager.Instance.Game.Components.OfType<GFramework.Environment.Environment>().Single();
                    terrain = (Terrain)Field(environment, "_terrain");
                    camera.Position = new Vector3(-900, 80, -900);
                    camera.Direction = new Vector3(1, -0.4f, 0.6f);
                }),
                GameRun.Wait(60),
                GameRun.Do(() =>
                {
                    nearCount = checkedLeaves().Count;
                    Assert.True(nearCount > 2);
                    // The buffer has outgrown its first size; a device reset still refills it.
                    var indexBuffer = (ListConnectedIndexBuffer<int>)Field(terrain, "_cBuffer");
                    var grown = indexBuffer.Buffer;
                    GameManager.Instance.Game.GraphicsDevice.Reset();
                    Assert.NotSame(grown, indexBuffer.Buffer);
                    Assert.Equal(3 * nearCount, indexBuffer.Buffer.IndexCount);
                    // The last step expects fewer leaves than nearCount once the terrain has
                    // merged away from the raised camera.
                    camera.Position = new Vector3(0, 6000, 0.001f);
                }),
                GameRun.Wait(100),
                GameRun.Do(() => Assert.True(checkedLeaves().Count < nearCount)));
        }

        private static Matrix ViewProjection(Vector3 position, Vector3 target)
        {
            // The translation alone maps grid coordinate 0 to -1282.5 and 512 to -770.5 on x and
            // z, before the look-at and a 45 degree perspective clipped at 0.1 and 3000.
            return Matrix.CreateTranslation(-Size * 5 / 2.0f, 0, -Size * 5 / 2.0f) * Matrix.CreateLookAt(position, target, Vector3.Up) *
                Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 800 / 480f, 0.1f, 3000);
        }

        /// <summary>
        /// One refinement pass, in Terrain.UpdateTriangles' order.
        /// </summary>
        private static List<TerrainTriangle> Pass(List<TerrainTriangle> leaves, Matrix wvp)
        {
            var frustum = new BoundingFrustum(wvp);
            // The triangle methods fill these stacks and the loops below drain them phase by
            // phase; next receives the leaf set from the split, merge and leftover phases.
            var split = new ConcurrentStack<TerrainTriangle>();
            var remainder = new ConcurrentStack<TerrainTriangle>();
            var merge = new ConcurrentStack<TerrainTriangle>();
            var leftOver = new ConcurrentStack<TerrainTriangle>();
            var next = new List<TerrainTriangle>();
            foreach (var t in leaves)
                t.FillSplitList(split, remainder, wvp, frustum);
            foreach (var t in split)
                t.ProcessSplitList(next);
            foreach (var t in remainder)
                t.CreateMergeList(merge, leftOver, wvp, frustum);
            foreach (var t in merge)
                t.ProcessMergeList(next, wvp, frustum);
            foreach (var t in leftOver)
                t.ProcessRemainders(next);
            return next;
        }

        [Fact]
        public void SplitsForceCoarserNeighboursAndMergesWaitForSplitChildren()
        {
            var heights = new float[Size, Size];
            // The roots share the diagonal from (0,0) to (512,512) and name each other as third
            // neighbour; all heights are zero.
            var first = new TerrainTriangle(null, new Vector2(512, 0), new Vector2(0, 0), new Vector2(512, 512), heights);
            var second = new TerrainTriangle(null, new Vector2(0, 512), new Vector2(512, 512), new Vector2(0, 0), heights);
            first.SetNeighbours(null, null, second);
            second.SetNeighbours(null, null, first);
            var leaves = new List<TerrainTriangle> { first, second };

            // Close over one corner only: splits there force their coarser neighbours, which
            // would leave cracks otherwise; then the view moves to the opposite corner, so the
            // first corner merges back beside leaves that are still split.
            var near = ViewProjection(new Vector3(-1100, 30, -1100), new Vector3(-1200, 0, -1150));
            var opposite = ViewProjection(new Vector3(1100, 30, 1100), new Vector3(1200, 0, 1150));
            var views = Enumerable.Repeat(near, 40).Concat(Enumerable.Repeat(opposite, 40));
            int nearCount = 0;
            foreach (var wvp in views)
            {
                leaves = Pass(leaves, wvp);
                AssertConformingCover(leaves);
                // Matrix equality compares values, so nearCount ends as the count after the last
                // near pass.
                if (wvp == near)
                    nearCount = leaves.Count;
            }
            // Over 100 leaves shows the near view refined well past the two roots.
            Assert.True(nearCount > 100);
            var corner = new List<int>();
            foreach (var leaf in leaves)
                leaf.AddIndices(corner);
            // The first corner is coarse again: no vertex left inside its quarter of the grid.
            Assert.DoesNotContain(corner, i => i % Size > 0 && i % Size < 256 && i / Size > 0 && i / Size < 256);
        }
    }
}
