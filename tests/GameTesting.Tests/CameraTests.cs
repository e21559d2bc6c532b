/*
 * Checks camera movement, turning and projection by running each test as a one-step script inside
 * the shared game through Play and Do, so the game's viewport aspect ratio can be used in the
 * expected matrices. The first test drives a camera made by a CameraManager; the second drives a
 * FollowingCamera that copies another camera's position and direction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GFramework.Base;
using GFramework.Camera;
using Xunit;
using static GameTesting.Tests.GameRun;

namespace GameTesting.Tests
{
    public class CameraTests
    {
        private static void AssertNear(Matrix expected, Matrix actual)
        {
            // The Matrix indexer reads all 16 elements in turn; each may differ by under 0.001,
            // since the camera's float math need not match the expected matrix bit for bit.
            for (int i = 0; i < 16; i++)
                Assert.True(Math.Abs(expected[i] - actual[i]) < 0.001f, $"expected {expected}, got {actual}");
        }

        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 0.001f, $"expected {expected}, got {actual}");
        }

        [Fact]
        public void CamerasMoveTurnAndProject()
        {
            Play(Do(() =>
            {
                var manager = new CameraManager();
                // With no camera added yet, reading Current throws.
                Assert.ThrowsAny<Exception>(() => manager.Current);
                var camera = (Camera)manager.AddDefaultCamera(new Vector3(0, 100, 0), new Vector3(100, 50, 100));
                // Adding a second camera does not take over Current: the first one added stays
                // current, as the next assertion checks.
                manager.AddDefaultCamera(Vector3.Zero, Vector3.One);
                Assert.Same(camera, manager.Current);

                var start = camera.Position;
                camera.MoveForward(10);
                AssertNear(start + 10 * camera.Direction, camera.Position);
                camera.StrafeRight(10);
                AssertNear(start + 10 * camera.Direction + 10 * camera.Right, camera.Position);
                // Strafing left and moving back by the same 10 units undo the two earlier moves,
                // so the camera ends at its start within tolerance.
                camera.StrafeLeft(10);
                camera.MoveBackward(10);
                AssertNear(start, camera.Position);
                AssertNear(Matrix.CreateLookAt(camera.Position, camera.Position + camera.Direction, camera.Up), camera.View);

                var turns = new List<PositionChangedEventArgs>();
                camera.DirectionChanged += (s, e) => turns.Add(e);
                var direction = camera.Direction;
                camera.Rotate(0, 0.3f, 0);
                camera.RotateUp(0.2f);
                // Each turn raises DirectionChanged once: the first event's old value is the
                // direction before both turns, the second's new value the direction after them.
                Assert.Equal(2, turns.Count);
                AssertNear(direction, turns[0].OldValue);
                AssertNear(camera.Direction, turns[1].NewValue);
                Assert.True(Vector3.Distance(direction, camera.Direction) > 0.1f);
                // After turning, Direction stays perpendicular to Up.
                Assert.True(Math.Abs(Vector3.Dot(camera.Direction, camera.Up)) < 0.001f);

                float aspect = GameManager.Instance.Game.GraphicsDevice.Viewport.AspectRatio;
                camera.Angle = MathHelper.PiOver2;
                // The expected matrix pins the near plane at 0.1 and the far plane at 3000;
                // setting MinDistance to 1 then changes only the near plane.
                AssertNear(Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, aspect, 0.1f, 3000), camera.Projection);
                camera.MinDistance = 1;
                AssertNear(Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, aspect, 1, 3000), camera.Projection);
            }));
        }

        [Fact]
        public void FollowingCameraTakesItsSourcesPositionAndDirection()
        {
            Play(Do(() =>
            {
                var source = new Camera(new Vector3(0, 100, 0), new Vector3(100, 50, 100));
                var follower = new CameraManager().AddFollowingCamera(source);
                var moves = new List<PositionChangedEventArgs>();
                follower.PositionChanged += (s, e) => moves.Add(e);
                source.MoveForward(30);
                source.Rotate(0, 0.4f, 0);
                // Turning moves no position, so the first move event already carries the source's
                // final position.
                Assert.Equal(source.Position, moves[0].NewValue);
                AssertNear(source.Position, follower.Position);
                // Its view looks from the source's position along the source's direction.
                AssertNear(Vector3.Forward, Vector3.Transform(source.Position + source.Direction, follower.View));

                float aspect = GameManager.Instance.Game.GraphicsDevice.Viewport.AspectRatio;
                var limited = new FollowingCamera(source, 500, 2);
                // The extra arguments give a far plane of 500 and a near plane of 2, with a
                // PiOver4 angle.
                AssertNear(Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspect, 2, 500), limited.Projection);
            }));
        }
    }
}
