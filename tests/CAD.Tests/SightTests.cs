/*
 * Checks the sight and line-splitting helpers against box colliders made by RalmeRel.BoxGeometry.
 * The objects sit at y = 5000, with x and z near 5000, away from other tests' colliders in the
 * shared Physics list. See, SeeCast and TestSee must give the nearest box between two points, or
 * null. A CAD_Profile point on a plank's face must be destroyed only when another box stands
 * between it and the camera. SplitList must make one line per unbroken run of live points.
 */
using System.Collections.Generic;
using System.Linq;
using CAD.CAD_Plugin.Scripts;
using RALMEREL;
using UnityEngine;
using Xunit;

namespace CAD.Tests
{
    /// <summary>Visibility and line splitting, as CAD_Class uses them; far from any other test's objects.</summary>
    public class SightTests
    {
        private static Transform Box(string name, float x, float z, float depth = 1)
        {
            // A 1 × 1 × depth box centred where it is moved to.
            var box = new RalmeRel().BoxGeometry(1, 1, depth, name, null, true).transform;
            box.position = new Vector3(x, 5000, z);
            return box;
        }

        private static Transform Point(float x, float z)
        {
            var point = new GameObject("spot").transform;
            point.position = new Vector3(x, 5000, z);
            return point;
        }

        [Fact]
        public void SeeSeeCastAndTestSeeReturnTheNearerBoxOrNull()
        {
            var far = Box("far", 5000, 5006);
            // The near box spans z 5002.5 to 5003.5, so the segment from 5000 to 5010 enters it
            // before the far one at 5005.5.
            var near = Box("near", 5000, 5003);
            var point = Point(5000, 5000);
            var target = Point(5000, 5010);
            var operations = new CADOperations();

            Assert.Same(near, operations.See(point, target));
            Assert.Same(near, operations.See(point, target.position));
            Assert.Same(near, operations.TestSee(point, target));
            // SeeCast runs past a target that lies short of the boxes.
            Assert.Same(near, operations.SeeCast(point, new Vector3(5000, 5000, 5001)));
            // A target at z 5001 stops short of the near box's face at 5002.5.
            Assert.Null(operations.See(point, new Vector3(5000, 5000, 5001)));

            var behind = Point(5000, 4990);
            // Nothing lies in the −z direction from the point.
            Assert.Null(operations.See(point, behind));
            Assert.Null(operations.TestSee(point, behind));
            Assert.Null(operations.SeeCast(point, behind.position));
        }

        [Fact]
        public void APointOnABoxFaceIsHiddenOnlyByABoxInFrontOfIt()
        {
            var camera = new GameObject("camera").AddComponent<Camera>();
            camera.transform.position = new Vector3(5100, 5000, 5150);
            var henry = Box("HENRY", 5100, 5150);
            henry.parent = camera.transform;
            // A plank 0.018 thick has its camera-side face at z 5000.009, where both points are
            // placed.
            var plank = Box("plank", 5100, 5000, .018f);
            var onFace = Point(5100, 5000.009f);
            // A cast from the point starts on the plank's face, and Physics.Cast does not hit a
            // box holding its start point, so the plank can't hide its own point.
            onFace.parent = plank;
            var behindDoor = Point(5100.2f, 5000.009f);
            behindDoor.parent = plank;
            // The door spans x 5100.1 to 5101.1 and z 5000.021 to 5000.039, between the plank and
            // the camera; it covers x = 5100.2 but not 5100.
            var door = Box("door", 5100.6f, 5000.03f, .018f);
            foreach (var point in new[] { onFace, behindDoor })
            {
                point.gameObject.AddComponent<CAD_Profile>().SetProfile(point.localPosition, camera, true);
                point.GetComponent<CAD_Profile>().CheckPoint();
            }

            Assert.True(behindDoor.gameObject, "Destroy waits for the end of the frame phase");
            FrameLoop.RunFrame();
            Assert.True(onFace.gameObject);
            Assert.False(behindDoor.gameObject);
            // The destroyed object also compares equal to null.
            Assert.True(behindDoor.gameObject == null);
        }

        [Fact]
        public void SplitListMakesOneLinePerLiveRunAfterAFrame()
        {
            var face = new GameObject("face").AddComponent<CadDrawLogic>();
            face.operations.lines3D = new List<Lines3D>();
            var plank = Box("plank", 5200, 5000);
            // Six points 0.1 apart along the plank's local z.
            var series = Enumerable.Range(0, 6).Select(i =>
            {
                var point = new GameObject("E");
                point.transform.parent = plank;
                point.transform.localPosition = new Vector3(0, 0, i * .1f);
                return point;
            }).ToList();
            // Removing points 0 and 3 leaves the live runs 1–2 and 4–5.
            Object.Destroy(series[0]);
            Object.Destroy(series[3]);
            // The destroyed objects are only gone after a frame.
            FrameLoop.RunFrame();

            var runs = face.SplitList(series);

            Assert.Equal(new[] { (1, 2), (4, 5) }, runs.Select(r => (series.IndexOf(r[0]), series.IndexOf(r[1]))));
            // Each line runs from the first point of its run to the last one.
            Assert.Equal(new[] { series[1].transform.position, series[4].transform.position }, face.operations.lines3D.Select(l => l.start.position));
            Assert.Equal(new[] { series[2].transform.position, series[5].transform.position }, face.operations.lines3D.Select(l => l.end.position));
        }
    }
}
