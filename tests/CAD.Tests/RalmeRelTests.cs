/*
 * Tests the order loader and the drawing logic in the scene that Player.BuildScene sets up, built
 * once and shared by every test in the class. LoadCADCabinet parses the example order into a root
 * transform with one child per wardrobe and one grandchild per part. The parsed data is left on
 * the scene's RalmeRelClass component. The drawing test starts a load through CADLogic, runs
 * frames of the FrameLoop, and checks what the newest view faces collected. Because the scene is
 * shared, that test resets CADLogic's order list and counters first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CAD.CAD_Plugin.Scripts;
using RALMEREL;
using UnityEngine;
using Xunit;

namespace CAD.Tests
{
    /// <summary>The loader, in the scene that the start builds.</summary>
    public class RalmeRelTests
    {
        private static readonly CADLogic Logic = Player.BuildScene();
        private static readonly string Order = File.ReadAllText(ProgramTests.ExampleOrder);

        [Fact]
        public void LoadsEveryWardrobeInOrderWithItsParts()
        {
            var root = new RalmeRelModel().LoadCADCabinet(Order);

            // A fresh RalmeRelModel writes into the scene's RalmeRelClass, so the data is read
            // from there.
            var json = Logic.GetComponent<RalmeRelClass>().Json_Data;
            Assert.Equal((12, 3), (json.orderid, json.roomid));
            Assert.Equal(new[] { "Wardrobe A", "Wardrobe B" }, json.models.Select(m => m.partName));
            Assert.Equal(new[] { "Wardrobe A", "Wardrobe B" }, root.Cast<Transform>().Select(t => t.name));
            var a = root.GetChild(0).GetComponent<GG_Model_Data>();
            // Sizes are in metres.
            Assert.Equal((.6f, .8f, .5f, "wall-1"), (a.width, a.height, a.depth, a.anchor));
            var parts = root.GetChild(0).Cast<Transform>().ToList();
            Assert.Equal(new[] { "Side", "Side", "Top", "Bottom", "Shelf", "Back", "Door" }, parts.Select(p => p.name));
            Assert.All(parts, p => Assert.Equal("Plank", p.GetComponent<Children_Data>().partType));
            Assert.All(parts, p => Assert.False(p.GetComponent<MeshRenderer>().enabled));
            // The door's centre and size, in the cabinet's own space.
            Assert.Equal(new Vector3(-.3f, .4f, .512f), parts[6].position);
            // 0.6 and 0.8 less 0.004 each, with the door's 0.018 thickness in z.
            Assert.Equal(new Vector3(.596f, .796f, .018f), parts[6].localScale);
            Assert.NotNull(parts[6].GetComponent<BoxCollider>());
        }

        [Fact]
        public void AnUnreadableOrderThrows()
        {
            // The JSON breaks off inside the models array.
            Assert.ThrowsAny<Exception>(() => new RalmeRelModel().LoadCADCabinet("{\"models\": [oops"));
        }

        [Fact]
        public void EveryViewFindsItsCornersOfEachPlank()
        {
            // Cleared so that the orders counted at the end come from this load only, with one
            // JSON expected and none yet done.
            Logic.orderData.orders = new List<Orders>();
            Logic.totalJsons = 1;
            Logic.jsonLoaded = 0;
            Logic.LoadAllCAD(Order, Logic.GetComponent<CommandLine>());
            // The five views the load adds are the last CadDrawLogic components in the hierarchy.
            var faces = Logic.GetComponentsInChildren<CadDrawLogic>().TakeLast(5).ToList();
            for (var frame = 0; frame < 7; frame++) FrameLoop.RunFrame();

            foreach (var face in faces)
            {
                // The structure view leaves the door out.
                Assert.Equal(face.face == "S" ? 6 : 7, face.operations.series.Count);
                // A box seen in 3D shows all eight corners; each flat view shows four.
                var corners = face.face == "3" ? 8 : 4;
                // Positions are compared after Distinct, so corners found more than once count
                // once.
                Assert.All(face.operations.series, s => Assert.Equal(corners, s.Series.Select(p => p.position).Distinct().Count()));
                // Edges along z are sampled up to their far end too.
                if (face.face == "L") Assert.Contains(face.operations.Extras, e => e.name == "E" && e.localPosition.z > .49f && e.localPosition.z < .499f);
            }

            while (Logic.jsonLoaded < 1) FrameLoop.RunFrame();
            // One order entry for each of the example's two wardrobes.
            Assert.Equal(2, Logic.orderData.orders.Count);
        }

        [Fact]
        public void TimeCalculateGivesSecondsSinceTheStart()
        {
            var commandLine = Logic.GetComponent<CommandLine>();
            // A tick is 100 ns, so 25,000,000 ticks is 2.5 s; the last argument compares to one
            // decimal place.
            commandLine.startTime = DateTime.Now.Ticks - 25_000_000;
            Assert.Equal(2.5f, commandLine.TimeCalculate(), 1);
        }
    }
}
