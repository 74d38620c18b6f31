/*
 * Tests the game's tools and helpers outside any game scene: mesh triangulation, Bezier points,
 * JSON and BSON data loading, inventory counts, road point lists, texture downloads from a local
 * HTTP server, network object keys and a real-time wait. EmptyScene gives component tests a fresh
 * frame loop. ContextMenu invokes a menu entry by reflection, and WithChildren builds the point
 * hierarchies the road tests read. Tests that change shared state (resources root, file format,
 * time scale) restore it in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Dravetix.ColorRoad;
using Dravetix.Network;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The tools and helpers: editor context-menu entries, data reading and small rules.</summary>
    public class ToolTests
    {
        /// <summary>
        /// Smallest INetworkObject: it carries only the instance ID that the keying helpers read
        /// and write.
        /// </summary>
        class Record : INetworkObject
        {
            public int InstanceID { get; set; }
        }

        /// <summary>
        /// Empty behaviour that exists only so a test has a component on which to start a
        /// coroutine.
        /// </summary>
        class CoroutineHost : MonoBehaviour
        {
        }

        /// <summary>A running frame loop with no scene objects, for tools that no scene of the game holds.</summary>
        static void EmptyScene()
        {
            // Registers a scene whose setup does nothing, stops whatever loop was running, then
            // starts that empty scene, so each component test begins from the same state.
            EngineHost.RegisterScene("Tools", () => { });
            EngineHost.Quit();
            EngineHost.Start("Tools");
        }

        /// <summary>Runs a [ContextMenu] entry as the editor does.</summary>
        static void ContextMenu(Component component, string entry)
        {
            // Non-public methods are searched because a menu entry need not be public; Single
            // throws when no method, or more than one, carries the entry, so a renamed or
            // duplicated entry fails here.
            var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(m => m.GetCustomAttributes<ContextMenu>().Any(a => a.menuItem == entry));
            method.Invoke(component, null);
        }

        static GameObject WithChildren(string name, int count)
        {
            var parent = new GameObject(name);
            // Children are named Point0 upward and parented in order, so sibling order matches
            // creation order for the road tests to compare against.
            for (int i = 0; i < count; i++) new GameObject("Point" + i).transform.SetParent(parent.transform);
            return parent;
        }

        [Fact]
        public void ConcavePolygonIsCutIntoUpFacingTrianglesInsideIt()
        {
            // A ground polygon (x, z) with a notch at (2, 1): area 10, and (2, 3) lies outside it.
            var polygon = new[] { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 0, 4), new Vector3(2, 0, 1), new Vector3(0, 0, 4) };
            // The second pass lists the same polygon in the other winding, so up-facing triangles
            // must come out whichever way the points run.
            foreach (var points in new[] { polygon, polygon.Reverse().ToArray() })
            {
                var mesh = RoguelikeTriangulator.BuildMesh(points, 1);
                var t = mesh.triangles;
                // Five vertices give 5 - 2 = 3 triangles, so 9 indices.
                Assert.Equal(9, t.Length);
                float area = 0f;
                for (int i = 0; i < t.Length; i += 3)
                {
                    Vector3 a = points[t[i]], b = points[t[i + 1]], c = points[t[i + 2]];
                    // Y part of the cross product (b - a) × (c - a): positive means the normal
                    // points up, and half of it is the triangle's area; for a = (0,0,0), b =
                    // (0,0,1), c = (1,0,0) it is 1·1 - 0·0 = 1, area 0.5.
                    float up = (b.z - a.z) * (c.x - a.x) - (b.x - a.x) * (c.z - a.z);
                    Assert.True(up > 0f, "triangle faces down");
                    area += up / 2f;
                    Assert.False(MathUtility.CheckPointInTriangle(new Vector3(2, 0, 3), a, b, c), "triangle covers the notch");
                }
                // The 4 × 4 square has area 16; the notch triangle (4,4), (2,1), (0,4) has base 4
                // and height 3, so area 6, leaving 10, compared to 3 decimal places.
                Assert.Equal(10f, area, 3);
                // Array.IndexOf finds the notch vertex in either winding; the expected UV equals
                // its x and z over the polygon's 4-unit width, 2/4 and 1/4.
                Assert.Equal(new Vector2(0.5f, 0.25f), mesh.uv[Array.IndexOf(points, new Vector3(2, 0, 1))]);
            }
        }

        [Fact]
        public void BezierRunsFromItsFirstEndToItsLast()
        {
            Vector3 p0 = new Vector3(0, 0, 0), t0 = new Vector3(0, 4, 0), t1 = new Vector3(8, 4, 0), p1 = new Vector3(8, 0, 2);
            // Arguments run first tangent, first end, last end, last tangent, then the parameter;
            // t = 0 must give p0 and t = 1 must give p1.
            Assert.Equal(p0, BezierCurvy.Bezier(t0, p0, p1, t1, 0f));
            Assert.Equal(p1, BezierCurvy.Bezier(t0, p0, p1, t1, 1f));
            // At t = 0.5 the cubic weights are 1/8, 3/8, 3/8, 1/8 on p0, t0, t1, p1: (0,0,0) +
            // (0,12,0) + (24,12,0) + (8,0,2) = (32,24,2), times 0.125 gives (4, 3, 0.25).
            Assert.Equal((p0 + 3 * t0 + 3 * t1 + p1) * 0.125f, BezierCurvy.Bezier(t0, p0, p1, t1, 0.5f));
        }

        [Fact]
        public void DataSetIsReadBackFromJsonAndFromBson()
        {
            // Json.NET's parser accepts the single quotes; the weaponDictionary key is the string
            // '7', which must be read back as the int key 7 checked below.
            const string json = "{'items':[{'id':1,'name':'cup'}],'weapons':[{'id':2,'name':'bat','attack':3.5,'defence':1}]," +
                "'itemArrays':[{'id':3},{'id':4,'name':'box'}],'weaponArrays':[{'id':5,'attack':2}]," +
                "'itemDictionary':{'a':{'id':6,'name':'lamp'}},'weaponDictionary':{'7':{'id':7,'defence':9}}}";
            var oldRoot = EngineHost.ResourcesRoot;
            var root = GameRun.NewSaveFolder();
            // Load is given Tools/DataSet plus the format's name, Json or Bson, so the two files
            // sit under Data/Tools with the extension each format is read from, .json or .bytes.
            Directory.CreateDirectory(Path.Combine(root, "Data/Tools"));
            File.WriteAllText(Path.Combine(root, "Data/Tools/DataSetJson.json"), json);
            using (var file = File.Create(Path.Combine(root, "Data/Tools/DataSetBson.bytes")))
            using (var writer = new BsonWriter(file))
            {
                // The same document is written as BSON, so both passes must read identical values;
                // the using blocks close the file before it is loaded.
                JObject.Parse(json).WriteTo(writer);
            }
            EngineHost.ResourcesRoot = root;
            try
            {
                foreach (var format in new[] { DataManager.FileFormat.Json, DataManager.FileFormat.Bson })
                {
                    // DataManager.Instance is shared, so the format is set per pass and reset to
                    // Json afterwards.
                    DataManager.Instance.fileFormat = format;
                    var data = DataManager.Instance.Load<DataSet>("Tools/DataSet" + format);
                    Assert.Equal("cup", data.items[0].name);
                    Assert.Equal(3.5f, data.weapons[0].attack);
                    Assert.Equal("box", data.itemArrays[1].name);
                    Assert.Equal(2f, data.weaponArrays[0].attack);
                    Assert.Equal("lamp", data.itemDictionary["a"].name);
                    Assert.Equal(9f, data.weaponDictionary[7].defence);
                }
            }
            finally
            {
                DataManager.Instance.fileFormat = DataManager.FileFormat.Json;
                EngineHost.ResourcesRoot = oldRoot;
            }
        }

        [Fact]
        public void InventoryCountsWhatIsCollectedAndConsumed()
        {
            EmptyScene();
            var inventory = new GameObject("Inventory").AddComponent<PlayerInventory>();
            // One frame runs so the new component has started before items are added.
            EngineHost.RunFrame();
            // 2 + 1 collected gives 3; consuming 2 leaves 1, so the item is still held, and
            // consuming the last 1 removes it; an item never collected is not held either.
            inventory.CollectNewItem("magnet", ItemType.Currency, 2);
            inventory.CollectNewItem("magnet", ItemType.Currency, 1);
            inventory.ConsumeItem("magnet", 2);
            Assert.True(inventory.CheckContainsItem("magnet"));
            inventory.ConsumeItem("magnet", 1);
            Assert.False(inventory.CheckContainsItem("magnet"));
            Assert.False(inventory.CheckContainsItem("bomb"));
        }

        [Fact]
        public void RoadPositionsListTheChildPointsInOrder()
        {
            EmptyScene();
            var walkway = WithChildren("Walkway", 3);
            var human = walkway.AddComponent<HumanRoadPositions>();
            // The walkway list is filled by its menu entry, while the car list is read straight
            // after AddComponent with no menu call; both must equal the child transforms in
            // sibling order.
            ContextMenu(human, "GetPositions");
            Assert.Equal(walkway.transform.Cast<Transform>(), human.humanRoadPointsPositions);
            var road = WithChildren("Road", 4);
            Assert.Equal(road.transform.Cast<Transform>(), road.AddComponent<CarRoadPositions>().CarRoadPointsPositions);
        }

        [Fact]
        public void DownLoadFetchesEachPlainHttpLineIntoTheSaveFolder()
        {
            // Binding port 0 lets the system choose a free port, which is read and released so
            // HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            // Background server answering every request with "image " plus the requested path, so
            // each saved file shows which URL was fetched.
            Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    var context = await server.GetContextAsync();
                    var body = Encoding.UTF8.GetBytes("image " + context.Request.Url.AbsolutePath);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            try
            {
                var folder = GameRun.NewSaveFolder();
                Directory.CreateDirectory(folder);
                var url = "http://127.0.0.1:" + port + "/";
                // Only the two plain http lines should be fetched; the https line and "no address"
                // are skipped. Files are numbered by successful downloads, so a becomes head0 and
                // c head1, with .jpg added to the request and .png to the file.
                File.WriteAllLines(Path.Combine(folder, "HeadFile.txt"), new[] { url + "a", "https://127.0.0.1/b", "no address", url + "c" });
                EmptyScene();
                var tool = new GameObject("DownLoad").AddComponent<DownLoadTexture>();
                tool.fileName = Path.Combine(folder, "HeadFile.txt");
                tool.savaPath = Path.Combine(folder, "head");
                ContextMenu(tool, "DownLoad");
                Assert.Equal("image /a.jpg", File.ReadAllText(Path.Combine(folder, "head0.png")));
                Assert.Equal("image /c.jpg", File.ReadAllText(Path.Combine(folder, "head1.png")));
                Assert.False(File.Exists(Path.Combine(folder, "head2.png")));
            }
            finally
            {
                // Stopping ends the listening loop and frees the port even when an assertion
                // failed.
                server.Stop();
            }
        }

        [Fact]
        public void NetworkObjectsAreKeyedByTheirInstanceId()
        {
            // CreateObject sets the instance ID, so the entries stored under keys 1 and 2 carry
            // IDs 5 and 9.
            var first = NetworkObjectUtility.CreateObject<Record>(5);
            var dictionary = new Dictionary<int, Record> { { 1, first }, { 2, NetworkObjectUtility.CreateObject<Record>(9) } };
            // Rebuilding rekeys each entry by its instance ID and keeps the same objects, as
            // Assert.Same checks.
            NetworkObjectUtility.RebuildDictionary(dictionary);
            Assert.Equal(new[] { 5, 9 }, dictionary.Keys.OrderBy(k => k));
            Assert.Same(first, dictionary[5]);
            // The new key must be positive, differ from 1, which is passed as excluded, and not
            // collide with a key already used.
            int key = NetworkObjectUtility.GenerateKey(dictionary.Keys, new[] { 1 });
            Assert.True(key > 0 && key != 1 && !dictionary.ContainsKey(key));
        }

        [Fact]
        public void WaitForRealSecondsEndsOnRealTimeWhileTheGameIsPaused()
        {
            EmptyScene();
            bool done = false;
            // Local iterator; done is captured, so the test sees when the wait has ended.
            IEnumerator Wait()
            {
                yield return new WaitForRealSeconds(1f);
                done = true;
            }
            new GameObject("Waiter").AddComponent<CoroutineHost>().StartCoroutine(Wait());
            // Time scale 0 stops scaled time, so only unscaled time can end the wait: after 0.9 s
            // it is still waiting, after 1.1 s it is done.
            Time.timeScale = 0f;
            try
            {
                EngineHost.RunFor(0.9f);
                Assert.False(done);
                EngineHost.RunFor(0.2f);
                Assert.True(done);
            }
            finally
            {
                // Time.timeScale is global, so it is restored whatever the asserts did.
                Time.timeScale = 1f;
            }
        }
    }
}
