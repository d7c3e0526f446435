/*
 * Starts the built program under dotnet as a separate process, each run in a fresh temporary
 * folder, and reads the files it leaves in a CAD subfolder there. One test draws the example order
 * together with a copy moved to another order and room. It checks Input.txt and, in ggcad.json,
 * the wardrobes listed, the points of five views and some dimension lines. The other test covers a
 * missing argument, a missing file and an unreadable file. In each case it expects the reason in
 * Message.txt and no ggcad.json.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

// The engine stand-in keeps one scene and one frame loop per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CAD.Tests
{
    /// <summary>Runs the built program as the README says, in a temporary folder.</summary>
    public class ProgramTests
    {
        /// <summary>
        /// Five folders above the test binaries' folder, and shared with the other test classes as
        /// the order they all load.
        /// </summary>
        public static readonly string ExampleOrder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../examples/order.json"));

        private static string Run(params string[] args)
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            // The working directory decides where the CAD folder is written, so every run gets an
            // empty one.
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardOutput = true };
            // The argument list starts with the path of the assembly that holds Player, and the
            // test's own arguments follow it.
            start.ArgumentList.Add(typeof(Player).Assembly.Location);
            foreach (var a in args) start.ArgumentList.Add(a);
            using var process = Process.Start(start);
            // Output is redirected, so it is drained before waiting; a child that filled an unread
            // pipe could block and never exit.
            process.StandardOutput.ReadToEnd();
            // 120000 ms is two minutes.
            Assert.True(process.WaitForExit(120000), "the run did not end by itself");
            return Path.Combine(dir, "CAD");
        }

        [Fact]
        public void DrawsEveryWardrobeOfBothOrders()
        {
            var second = Path.Combine(Directory.CreateTempSubdirectory().FullName, "second.json");
            // If the example's text ever differs from this exact spacing, Replace changes nothing,
            // the copy keeps order 12 and room 3, and the expected list below fails.
            File.WriteAllText(second, File.ReadAllText(ExampleOrder).Replace("\"orderid\": 12, \"roomid\": 3", "\"orderid\": 7, \"roomid\": 9"));

            // The URLs are joined by a comma, with "ggcad" appended straight after the last one
            // and no separator.
            var cad = Run($"file://{ExampleOrder},file://{second}ggcad");

            Assert.Equal($"file://{ExampleOrder},file://{second}", File.ReadAllText(Path.Combine(cad, "Input.txt")));
            var orders = JObject.Parse(File.ReadAllText(Path.Combine(cad, "ggcad.json")))["orders"];
            // Each entry reads as "oid roomid name", and the list is sorted so the order of the
            // output doesn't matter.
            Assert.Equal(new[] { "12 3 Wardrobe A", "12 3 Wardrobe B", "7 9 Wardrobe A", "7 9 Wardrobe B" },
                orders.Select(o => $"{o["oid"]} {o["roomid"]} {o["wardrobeName"]}").OrderBy(s => s));
            foreach (var order in orders)
            foreach (var view in new[] { "_3dView", "frontView", "sideView", "topView", "structureView" })
                Assert.NotEmpty(order["views"][view]["Points"]);

            var a = orders.First(o => (string)o["wardrobeName"] == "Wardrobe A")["views"]["frontView"];
            var b = orders.First(o => (string)o["wardrobeName"] == "Wardrobe B")["views"]["frontView"];
            Assert.Equal("前视图", (string)a["Dimensions"][0]["labelInfo"]["text"]);
            // Wardrobe A's 0.8 and 0.6 metres, written as millimetres.
            Assert.Equal(new[] { "800", "600" }, a["Dimensions"][0]["DimensionLines"].Select(l => (string)l["sizeInfo"]["text"]));
            Assert.True(Extent(b, 0) > Extent(a, 0) && Extent(b, 1) > Extent(a, 1), "the wider, taller wardrobe gives a wider, taller view");
            Assert.Empty(orders.First()["views"]["structureView"]["Dimensions"][0]["DimensionLines"]);
        }

        private static float Extent(JToken view, int axis)
        {
            // Takes the given axis, 0 for x and 1 for y, from both ends of every line; Max throws
            // on an empty list, which the NotEmpty checks above rule out.
            var values = view["Points"].SelectMany(p => new[] { (float)p["start"][axis], (float)p["end"][axis] }).ToList();
            return values.Max() - values.Min();
        }

        [Theory]
        [InlineData(null, "Can't find json data")]
        [InlineData("file:///no/such/order.json", "order.json")]
        [InlineData("file://{0}", "Unexpected character")]
        public void WritesTheReasonToMessageTxtWhenItCannotDraw(string url, string reason)
        {
            var unreadable = Path.Combine(Directory.CreateTempSubdirectory().FullName, "bad.json");
            File.WriteAllText(unreadable, "not an order");

            // With null the program gets no argument at all; otherwise the path is formatted in
            // and "ggcad" appended, as in the drawing test.
            var cad = url == null ? Run() : Run(string.Format(url, unreadable) + "ggcad");

            Assert.Contains(reason, File.ReadAllText(Path.Combine(cad, "Message.txt")));
            Assert.False(File.Exists(Path.Combine(cad, "ggcad.json")));
        }
    }
}
