/*
 * Runs two scene scripts, each on a GameObject of its own, setting their public fields and then
 * driving the FrameLoop. ModelResizer loads the example order from its URL and must place itself
 * from the first wardrobe's size at a tenth of the scale. DrawPointTesting must place its boxes
 * between two points in one go and then clear its trigger.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace CAD.Tests
{
    /// <summary>ModelResizer and DrawPointTesting in scenes of their own, the test setting what the inspector would.</summary>
    public class SceneScriptTests
    {
        [Fact]
        public void ModelResizerPlacesItselfByTheShrunkenFirstWardrobe()
        {
            var resizer = new GameObject("resizer").AddComponent<ModelResizer>();
            resizer.url = "file://" + ProgramTests.ExampleOrder;

            // Frames run until Root appears or 30 seconds of wall time pass.
            var until = System.DateTime.Now.AddSeconds(30);
            while (resizer.Root == null && System.DateTime.Now < until) FrameLoop.RunFrame();

            // Wardrobe A is 0.6 wide, 0.8 high and 0.5 deep: (-0.6, 0.8, 10.5) at a tenth of the size.
            var position = resizer.transform.position;
            // −0.6 / 10 = −0.06, 0.8 / 10 = 0.08 and 10.5 / 10 = 1.05, each to four places.
            Assert.Equal(-.06f, position.x, 4);
            Assert.Equal(.08f, position.y, 4);
            Assert.Equal(1.05f, position.z, 4);
            Assert.Equal("Wardrobe B", resizer.Root.GetChild(0).name);
            Assert.All(resizer.Root.GetComponentsInChildren<MeshRenderer>(), r => Assert.True(r.enabled));
        }

        [Fact]
        public void DrawPointTestingPlacesBoxesAlongZOnce()
        {
            var testing = new GameObject("testing").AddComponent<DrawPointTesting>();
            testing.PointA = new GameObject("A").transform;
            testing.PointA.position = new Vector3(1, 2, 3);
            testing.PointB = new GameObject("B").transform;
            // Only z differs usefully: 3.045 − 3 = 0.045.
            testing.PointB.position = new Vector3(9, 9, 3.045f);
            testing.test = true;

            FrameLoop.RunFrame();
            // The second frame finds the trigger already cleared, so nothing is placed again.
            FrameLoop.RunFrame();

            Assert.False(testing.test);
            Assert.Equal(4, testing.total);
            var boxes = GameObject.all.Where(g => g && g.name == "point").Select(g => g.transform.position.z);
            // Boxes are 0.0125 apart from z = 3, and the fourth, at 3.0375, is the last short of
            // 3.045; rounding to four places absorbs float error.
            Assert.Equal(new[] { 3f, 3.0125f, 3.025f, 3.0375f }, boxes.Select(z => (float)System.Math.Round(z, 4)));
        }
    }
}
