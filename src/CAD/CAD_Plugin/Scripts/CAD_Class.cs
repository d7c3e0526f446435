/*
 * Turns each top-level child of a cabinet model into 2D drawing data for one view, chosen by the
 * face code (F, S, T, L or 3). InitCAD copies the model root, hides the copy and lists its direct
 * children. LoadCadNow(0) then starts a coroutine chain that works through those children one at a
 * time, and each step ends by calling LoadCadNow with the next index. For each cabinet, the mesh
 * vertices become marker objects, and markers that differ on one axis are linked and filled with
 * sample points 0.005 apart. RemoveExtra splits each series at destroyed entries into line
 * segments, which a per-face camera projects into 2D coordinates, bounds, a label and dimension
 * lines. Each cabinet adds one page to JsonData, and after the last one myLogic.AllWbsLoaded is
 * called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RALMEREL;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CAD.CAD_Plugin.Scripts
{
    /// <summary>
    /// Per-face drawing state. The face code picks the camera, label text, placement offsets and
    /// linking rules. Codes other than F, S, T and L use the 3D camera and label, and several
    /// switches give them no case.
    /// </summary>
    public abstract class CAD_Class : MonoBehaviour
    {
        /// <summary>
        /// Supplies timestamps through commandLine.TimeCalculate, and is told through AllWbsLoaded
        /// when the last cabinet has been processed.
        /// </summary>
        public CADLogic myLogic;
        /// <summary>
        /// Compared against string literals everywhere, so the case and spelling of the code must
        /// match exactly.
        /// </summary>
        public string face;
        public string labelName;

        /// <summary>
        /// Picked in InitCAD and then moved twice per cabinet. CameraWorldPosition sets a viewing
        /// pose, and CameraScreenPosition sets the pose that every WorldToScreenPoint projection
        /// uses.
        /// </summary>
        public Camera myCamera;
        public LookingPoints lookingPoints;
        /// <summary>
        /// The instantiated copy of the model, deactivated in GetWbs and destroyed after the last
        /// cabinet. The original root passed to InitCAD is never modified here.
        /// </summary>
        public Transform root;
        /// <summary>
        /// The cabinet currently being processed, detached from root by SetWb and destroyed when
        /// the next cabinet loads.
        /// </summary>
        public Transform WB;
        /// <summary>
        /// Direct children of the root copy in hierarchy order, captured before any of them is
        /// detached. Indices into this list are the cabinet numbers passed to LoadCadNow.
        /// </summary>
        public List<Transform> allWbs = new List<Transform>();
        /// <summary>
        /// Collects one Pages entry per cabinet. ResetOperations does not clear it, so pages from
        /// every cabinet stay in it.
        /// </summary>
        public JsonData JsonData = new JsonData();

        /// <summary>
        /// Working lists for the current cabinet only. They are replaced with empty lists at the
        /// start of each LoadCadNow.
        /// </summary>
        public CADOperations operations = new CADOperations();
        /// <summary>
        /// After AddLablePoints runs, this holds the label object's world position, which
        /// CheckDimensions projects with V2Pos.
        /// </summary>
        public Vector3 lablePos;

        public Vector3 wPos;
        public Vector3 hPos;

        /// <summary>
        /// Number of cabinets, used by Draw_Vertices_And_Extras to decide whether to chain to the
        /// next one.
        /// </summary>
        private int total;

        private int wbNow;

        private int loaded;

        /// <summary>
        /// Order matters here. face and lookingPoints must be set before GetCamera and GetLabel
        /// read them. LoadCadNow needs this to have run and needs the root to have at least one
        /// child, because it reads allWbs[0].
        /// </summary>
        public void InitCAD(string face, Transform origRoot, LookingPoints lookingPoints, CADLogic myLogic)
        {
            this.face = face;
            this.myLogic = myLogic;
            this.lookingPoints = lookingPoints;
            myCamera = GetCamera();
            wbNow = 0;
            root = Instantiate(origRoot.gameObject).transform;
            root.name = face;
            allWbs = GetWbs(root);
            labelName = GetLabel();
            total = allWbs.Count;
        }

        /// <summary>
        /// Call this once with 0. Each cabinet's coroutine calls it again with the next index until
        /// all are done. Before a cabinet is processed, the previous cabinet's object is destroyed.
        /// </summary>
        public void LoadCadNow(int cabNow = 0)
        {
            if (cabNow > 0)
            {
                Destroy(allWbs[cabNow - 1].gameObject);
            }

            // Cabinet_Time is stamped before any mesh work, and TimeElapsed is stamped later in
            // DrawLines2_5D, so the two bracket this cabinet's processing.
            var page = new Pages(cabNow) { Data = { Cabinet_Time = myLogic.commandLine.TimeCalculate() } };
            // Must come before mesh processing so that series, extras and lines from the previous
            // cabinet are not mixed into this page.
            ResetOperations();
            WB = allWbs[cabNow];
            var meshes = GetMeshes(WB);
            SetWb(WB, page);
            // Applied after SetWb, so the camera and label placement were computed with the
            // unscaled cabinet.
            if (face == "3") WB.localScale /= 2;

            StartCoroutine(Draw_Vertices_And_Extras(meshes, cabNow, page));

        }

        /// <summary>
        /// For face S, every descendant named Door is destroyed and the renderers are queried
        /// again. Other faces return the first query. Destroy is deferred until the end of the
        /// frame, so door renderers can still appear in the array. Draw_Vertices_And_Extras waits a
        /// frame before each renderer and skips the ones that are gone.
        /// </summary>
        private MeshRenderer[] GetMeshes(Transform wb)
        {
            var renderers = wb.GetComponentsInChildren<MeshRenderer>();
            switch (face)
            {
                case "S":
                    foreach (var t in FindChildren(wb, "Door"))
                    {
                        Destroy(t.gameObject);
                    }

                    break;
                default:
                    return renderers;
            }

            return wb.GetComponentsInChildren<MeshRenderer>();
        }

        /// <summary>
        /// Searches the transform itself and all descendants, matching names exactly.
        /// </summary>
        private Transform[] FindChildren(Transform transform, string name)
        {
            return transform.GetComponentsInChildren<Transform>().Where(t => t.name == name).ToArray();
        }

        /// <summary>
        /// Deactivating the copy keeps it from showing while cabinets are taken out of it one by
        /// one. Casting the Transform enumerates direct children only.
        /// </summary>
        private static List<Transform> GetWbs(Transform Root)
        {
            Root.gameObject.SetActive(false);
            var transforms = Root.transform.Cast<Transform>().ToList();

            return transforms;
        }

        /// <summary>
        /// Places the cabinet at (width, 0, -2*depth) and then moves it 1500 units along one axis
        /// for F, S, T or L, so the per-face copies do not overlap. Face 3 is not shifted. For
        /// example, F with width 0.6 and depth 0.5 gives (0.6, 0, -1501). It also copies the model
        /// data into the page.
        /// </summary>
        private void SetWb(Transform wb, Pages page)
        {
            var wbData = wb.GetComponent<GG_Model_Data>();
            var position = new Vector3(wbData.width, 0, -wbData.depth * 2);
            switch (face)
            {
                case "F":
                    position.z += -1500;
                    break;
                case "S":
                    position.z += 1500;
                    break;
                case "T":
                    position.y += 1500;
                    break;
                case "L":
                    position.y -= 1500;
                    break;
            }

            // The cabinet is detached first, so the following localPosition and localRotation act
            // as world values.
            wb.parent = null;
            wb.localPosition = position;
            wb.localRotation = Quaternion.identity;
            page.name = wbData.name;
            page.anchor = wbData.anchor;
            page.width = wbData.width;
            page.height = wbData.height;
            page.depth = wbData.depth;
            // Runs after placement because the camera and label offsets are local to the cabinet's
            // final position.
            CameraWorldPosition(wb, wbData); // World Position
            AddLablePoints(wb, wbData);
        }

        /// <summary>
        /// The label offset grows with the label's character count. A 4-character label gives 4 /
        /// 7.755 ≈ 0.516. The label object stays a child of the cabinet, and a face with no case
        /// keeps the previous lablePos as its local position.
        /// </summary>
        private void AddLablePoints(Transform wb, GG_Model_Data wbData)
        {
            var labelObj = new GameObject(labelName);
            var labelOffset = labelName.Length / 7.755f;
            labelObj.transform.parent = wb;
            switch (face)
            {
                case "F":
                case "S":

                    lablePos = new Vector3(-wbData.width + labelOffset, -.5f, 0);
                    break;
                case "L":

                    lablePos = new Vector3(0, -.5f, wbData.depth - labelOffset / 2);
                    break;
                case "T":

                    lablePos = new Vector3(-wbData.width - labelOffset / 2, 0, -.5f);
                    break;
                case "3":
                    lablePos = new Vector3(-wbData.width / 2, -.25f, 0);
                    break;
            }

            labelObj.transform.localPosition = lablePos;
            // Converted to world space because V2Pos passes it to WorldToScreenPoint.
            lablePos = labelObj.transform.position;
        }

        /// <summary>
        /// The camera is parented to the cabinet, given a local offset and unparented. Setting
        /// parent keeps the world pose, so the camera stays at cabinet position plus offset. For
        /// example, F with width 0.6, height 0.8 and depth 0.5 gives a local position of (-0.6,
        /// 0.8, 2.65). Face 3 has no case, so its camera is not moved here.
        /// </summary>
        private void CameraWorldPosition(Transform wb, GG_Model_Data wb_data)
        {
            myCamera.transform.parent = wb;
            switch (face)
            {
                case "F":
                    myCamera.transform.localPosition = new Vector3(-wb_data.width,
                        wb_data.height, wb_data.depth * 5 + 150);
                    break;
                case "S":
                    myCamera.transform.localPosition = new Vector3(-wb_data.width,
                        wb_data.height, wb_data.depth * 5 + 150);
                    break;
                case "T":
                    myCamera.transform.localPosition = new Vector3(0, wb_data.height * 5 + 150, 0);
                    break;
                case "L":
                    myCamera.transform.localPosition = new Vector3(wb_data.width * 2 + 150, wb_data.height,
                        wb_data.depth);
                    break;
            }

            myCamera.transform.parent = null;
        }

        /// <summary>
        /// Sets the pose used for projecting lines, which replaces the pose set by
        /// CameraWorldPosition. x ≈ 5.832, y ≈ 4.095 and z = 10 * depth. For F with width 0.6,
        /// height 0.8 and depth 0.5, the camera goes to local (-6.132, 4.495, 5). S leaves out the
        /// x shift, and face 3 is not moved.
        /// </summary>
        private void CameraScreenPosition()
        {
            var wb_data = WB.GetComponent<GG_Model_Data>();
            var pixel = new Vector2(.94f, .66f);
            var x = pixel.x * 6.204f;
            var y = pixel.y * 6.204f;
            var z = wb_data.depth * 10;
            myCamera.transform.parent = WB;
            switch (face)
            {
                case "F":
                    myCamera.transform.localPosition = new Vector3(-wb_data.width / 2 - x,
                        wb_data.height / 2 + y, z);
                    break;
                case "S":
                    myCamera.transform.localPosition = new Vector3(-wb_data.width / 2,
                        wb_data.height / 2 + y, z);
                    break;
                case "T":
                    myCamera.transform.localPosition = new Vector3(x - wb_data.width, z, -y);
                    break;
                case "L":
                    myCamera.transform.localPosition = new Vector3(z, wb_data.height / 2 + y, -x);
                    break;
            }

            myCamera.transform.parent = null;
        }

        /// <summary>
        /// Drives one cabinet across several frames. Each plank is handled one frame after the
        /// previous one, then the extras are checked, then split and removed, then projected and
        /// measured. Every coroutine started here yields only at its end, so StartCoroutine runs
        /// its whole body before returning. Because of this, lines3D is already filled by
        /// RemoveExtra when DrawLines2_5D reads it.
        /// </summary>
        private IEnumerator Draw_Vertices_And_Extras(MeshRenderer[] renderers, int cabNow, Pages page)
        {
            foreach (var rend in renderers)
            {
                yield return new WaitForEndOfFrame();
                // Skips renderers destroyed since GetMeshes, such as door parts for face S.
                if (rend == null) continue;
                StartCoroutine(SetSinglePlankVertices(rend.transform));
            }
            yield return new WaitForEndOfFrame();
            
            StartCoroutine(CheckNotLookingPoints());
            
            yield return new WaitForEndOfFrame();

            StartCoroutine(RemoveExtra(renderers));
            
            DrawLines2_5D(page);
            CheckDimensions(page);
            
            
            // LoadCadNow for the next index destroys this cabinet and starts a fresh coroutine.
            // This one then finishes without further work.
            if (cabNow < total - 1)
            {
                cabNow++;
                LoadCadNow(cabNow);
            }

            else
            {
                // After the last cabinet, the hidden root copy and the last cabinet are destroyed
                // before myLogic is notified.
                Destroy(root.gameObject);
                Destroy(allWbs[cabNow].gameObject);
                SaveIntoJson();
            }

            yield return null;
        }

        /// <summary>
        /// Needs Children_Data and a MeshFilter on the plank. It creates marker children at chosen
        /// vertices in the plank's local space, and their list order gives the indices that the
        /// linking rules refer to. Face 3 and CurvePlank parts use every distinct vertex. F and S
        /// use the first four, T uses vertices 0, 1, 4 and 5, and L uses 1, 3, 4 and 6.
        /// </summary>
        public IEnumerator SetSinglePlankVertices(Transform plank)
        {
            var childrenData = plank.GetComponent<Children_Data>();
            var myMesh = plank.GetComponent<MeshFilter>().sharedMesh;
            var allPoints = new List<Vector3>();
            var seriesChildren = new List<Transform>();
            if (face == "3" || childrenData.partType == "CurvePlank")
            {
                foreach (var v in myMesh.vertices)
                {
                    // List.Contains compares with Vector3.Equals, which is exact. A position
                    // repeated across triangles therefore gets one marker.
                    if (allPoints.Contains(v)) continue;
                    var aPointObj = new GameObject("VP");
                    aPointObj.transform.parent = plank;
                    aPointObj.transform.localPosition = v;
                    allPoints.Add(v);
                    seriesChildren.Add(aPointObj.transform);

                    aPointObj.AddComponent<CAD_Profile>()
                        .SetProfile(v, myCamera, false);
                }
            }
            else
            {
                Vector3[] position = null;
                switch (face)
                {
                    case "F":
                    case "S":

                        // positions
                        for (var i = 0; i < 4; i++)
                        {
                            var point = myMesh.vertices[i];
                            if (allPoints.Contains(point)) continue;
                
                
                            var aPointObj = new GameObject($"{i}");
                            aPointObj.transform.parent = plank;
                            aPointObj.transform.localPosition = point;
                            allPoints.Add(point);
                            seriesChildren.Add(aPointObj.transform);
                
                            aPointObj.AddComponent<CAD_Profile>()
                                .SetProfile(point, myCamera, false);
                        }
                        break;
                    case "T":

                        // No duplicate check on this path. The mesh needs at least 6 vertices for
                        // T, or 7 for L (below).
                        position = new[] { myMesh.vertices[0], myMesh.vertices[1], myMesh.vertices[4], myMesh.vertices[5] };
                        break;
                    case "L":

                        position = new[] { myMesh.vertices[1], myMesh.vertices[3], myMesh.vertices[4], myMesh.vertices[6] };
                        break;
                }

                if (position != null)
                {
                    for (var i = 0; i < 4; i++)
                    {
                        var point = position[i];
                
                        var aPointObj = new GameObject($"{i}");
                        aPointObj.transform.parent = plank;
                        aPointObj.transform.localPosition = point;
                        seriesChildren.Add(aPointObj.transform);
                
                        aPointObj.AddComponent<CAD_Profile>()
                            .SetProfile(point, myCamera, false);
                    }
                }
            }

           
            
            
            // The same marker list is stored as a series, added to Vertices and passed on for
            // linking.
            var series = new CADSeries { Series = seriesChildren };
            operations.series.Add(series);
            seriesChildren.ForEach(pNow => operations.Vertices.Add(pNow));
            StartCoroutine(FindLookingPointsAndDrawExtras(seriesChildren, childrenData.partType));
            
            yield return null;
        }

        /// <summary>
        /// Must run after RemoveExtra has created the 3D lines and before CheckDimensions reads the
        /// bounds it sets. Each line's ends are projected, shifted for the 3D view and written both
        /// to lines2D and to the page's point data.
        /// </summary>
        private void DrawLines2_5D(Pages page)
        {
            print("Loading " + face + " face"); 

            CameraScreenPosition();

            page.Data.TotalPoints = operations.lines3D.Count;
            page.Data.TimeElapsed = myLogic.commandLine.TimeCalculate();
            for (var i = 0; i < operations.lines3D.Count; i++)
            {
                var item3D = operations.lines3D[i];
                var start2D = V3ToV25(item3D.start.position);
                var end2D = V3ToV25(item3D.end.position);
                if (face == "3") // 3D view
                {
                    // With a 1920x1080 screen and a page 0.6 wide and 0.8 high, this offset is
                    // (960 - 278, 20 - 540) = (682, -520).
                    var offset = new Vector2(
                        Screen.width / 2 - (248 + page.width * 50),
                        page.height * 25 - Screen.height / 2f);
                    start2D += offset;
                    end2D += offset;
                }

                var item2D = new Lines2D { start = start2D, end = end2D };

                // The first line seeds the bounds. Only start points update minX, maxX, minY and
                // maxY.
                if (i == 0)
                {
                    page.minX = start2D.x;
                    page.maxX = start2D.x;
                    page.minY = start2D.y;
                    page.maxY = start2D.y;
                }
                else
                {
                    if (start2D.x < page.minX) page.minX = start2D.x;
                    if (start2D.x > page.maxX) page.maxX = start2D.x;
                    if (start2D.y < page.minY) page.minY = start2D.y;
                    if (start2D.y > page.maxY) page.maxY = start2D.y;
                }

                operations.lines2D.Add(item2D);
                var point = new Points
                {
                    start = new[] { start2D.x, start2D.y },
                    end = new[] { end2D.x, end2D.y }
                };
                page.Data.Points.Add(point);
            }

            // Once projected, the Start and End objects are no longer needed. They survived plank
            // destruction because RemoveExtra unparented them.
            for (int i = 0; i < operations.lines3D.Count; i++)
            {
                Destroy(operations.lines3D[i].start.gameObject);
                Destroy(operations.lines3D[i].end.gameObject);    
            }

            JsonData.Pages.Add(page);
            
        }

        /// <summary>
        /// Maps a world point to page coordinates. A screen point of (718, 330) becomes (594, 420).
        /// Subtracting y from 420 flips the axis so that y grows downward, and depth is dropped.
        /// </summary>
        private Vector2 V3ToV25(Vector3 point)
        {
            var world_to_screen = new Vector2(1436, 660);
            var screen_pointer = myCamera.WorldToScreenPoint(point);
            screen_pointer -= new Vector3(world_to_screen.x / 2, world_to_screen.y / 2);
            screen_pointer += new Vector3(594, 0);
            screen_pointer = new Vector2(screen_pointer.x, 420 - screen_pointer.y);
            return screen_pointer;
        }

        /// <summary>
        /// Subtracts (124, -90) from the screen point, so (500, 300) becomes (376, 390). The label
        /// position is projected with this instead of V3ToV25.
        /// </summary>
        public Vector2 V2Pos(Vector3 point)
        {
            var world_to_screen = new Vector2(248, -180);
            var screen_pointer = myCamera.WorldToScreenPoint(point);
            screen_pointer -= new Vector3(world_to_screen.x / 2, world_to_screen.y / 2);
            return screen_pointer;
        }

        /// <summary>
        /// Runs after all extra points exist and before RemoveExtra splits them.
        /// </summary>
        private IEnumerator CheckNotLookingPoints()
        {
            foreach (var r in operations.Extras)
            {
                r.GetComponent<CAD_Profile>().CheckPoint();
            }

            yield return null;
        }

        /// <summary>
        /// Works in three phases. Every extra series is split into 3D lines, then all extras and
        /// vertex markers are destroyed, then the planks are destroyed after the line ends are
        /// detached.
        /// </summary>
        private IEnumerator RemoveExtra(MeshRenderer[] renderers)
        {
            // SplitList's return value is discarded. It is called for the Lines3D entries it adds
            // to operations.lines3D.
            foreach (var s in operations.series)
            foreach (var r in s.Series)
            foreach (var q in r.GetComponent<CAD_Profile>().myPointsDatas)
            foreach (var e in q.Series)
                SplitList(e.Data);

            foreach (var s in operations.series)
            {
                for (var i = 0; i < s.Series.Count; i++)
                {
                    var r = s.Series[i];
                    foreach (var q in r.GetComponent<CAD_Profile>().myPointsDatas)
                    foreach (var e in q.Series)
                    {
                        var extras = e.Data;

                        for (var j = 0; j < extras.Count; j++)
                        {
                            var g = extras[j];
                            if (g)
                            {
                                Destroy(g);
                            }
                        }
                    }

                    Destroy(r.gameObject);
                }
            }

            // Start and End objects are children of the planks. Detaching them keeps their world
            // position and stops the plank destruction below from removing them before
            // DrawLines2_5D projects them.
            foreach (var l in operations.lines3D)
            {
                l.start.transform.parent = null;
                l.end.transform.parent = null;
            }

            for (var i = 0; i < renderers.Length; i++)
            {
                if (renderers[i])
                {
                    Destroy(renderers[i].gameObject);
                }
            }

            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Finds runs of live objects separated by destroyed ones (Unity objects that compare
        /// false) and records each run's first and last object as a 3D line. For [A, B, C, x, D, E]
        /// with x destroyed, it yields (A, C) and (D, E). Lists with fewer than two entries yield
        /// nothing.
        /// </summary>
        public List<List<GameObject>> SplitList(List<GameObject> oldList)
        {
            var pairs = new List<List<GameObject>>();
            // Index where the current run starts, or -1 when no run is open. It starts at 0, so
            // index 0 begins the first run.
            var first = 0;
            if (oldList.Count >= 1)
            {
                for (var i = 1; i < oldList.Count; i++)
                    if (oldList[i])
                    {
                        if (i == oldList.Count - 1)
                        {
                            if (first >= 0 && first != i)
                            {
                                if (oldList[first] == null)
                                {
                                    for (var j = first + 1; j < oldList.Count; j++)
                                    {
                                        if (oldList[j] != null)
                                        {
                                            first = j;
                                            break;
                                        }
                                    }
                                }

                                if (oldList[first] != null)
                                {
                                    var group = new List<GameObject>
                                    {
                                        oldList[first],
                                        oldList[i]
                                    };
                                    pairs.Add(group);
                                }
                            }
                        }
                        else if (first < 0)
                        {
                            first = i;
                        }
                    }
                    else
                    {
                        if (!oldList[i])
                            if (i == oldList.Count - 1)
                            {
                                // The list ends in a destroyed entry, so an open run closes at i -
                                // 1.
                                if (first >= 0 && first != i - 1)
                                {
                                    if (oldList[first] == null)
                                    {
                                        for (var j = first + 1; j < oldList.Count; j++)
                                        {
                                            if (oldList[j] != null)
                                            {
                                                first = j;
                                                break;
                                            }
                                        }
                                    }

                                    if (oldList[first] != null)
                                    {
                                        var group = new List<GameObject>
                                        {
                                            oldList[first],
                                            oldList[i - 1]
                                        };
                                        pairs.Add(group);
                                    }
                                }
                            }
                            else if (oldList[i - 1] && first < 0)
                            {
                                first = i - 1;
                            }
                            else if (first >= 0)
                            {
                                // A gap closes the open run at i - 1. If the stored start has been
                                // destroyed, it moves forward to the next live entry, and first
                                // resets to -1 only when a pair is made.
                                if (oldList[first] == null)
                                {
                                    for (var j = first + 1; j < oldList.Count; j++)
                                    {
                                        if (oldList[j] != null)
                                        {
                                            first = j;
                                            break;
                                        }
                                    }
                                }

                                if (oldList[first] != null)
                                {
                                    var group = new List<GameObject>
                                    {
                                        oldList[first],
                                        oldList[i - 1]
                                    };
                                    first = -1;
                                    pairs.Add(group);
                                }
                            }
                    }
            }

            {
                // Each pair becomes a 3D line unless both ends are the same object or either end
                // is gone.
                var elements = pairs.Count;
                for (var i = 0; i < elements; i++)
                {
                    var li = pairs[i];

                    // A one-object run, such as [A, x, ...], gives the pair (A, A), which is
                    // dropped here.
                    if (li[0] == li[1])
                    {
                        pairs[i] = null;
                        continue;
                    }

                    if (li[0] == null || li[1] == null)
                    {
                        pairs[i] = null;
                        continue;
                    }
                    else
                    {
                        var startData = new GameObject("Start");
                        var endData = new GameObject("End");

                        // Each end's Lines3DData refers to the other end.
                        startData.AddComponent<Lines3DData>().SetData(endData.transform);
                        endData.AddComponent<Lines3DData>().SetData(startData.transform);
                        // The ends take the run ends' parents and local positions, so they
                        // coincide with the first and last sample points.
                        startData.transform.parent = li[0].transform.parent;
                        endData.transform.parent = li[1].transform.parent;
                        startData.transform.localPosition = li[0].transform.localPosition;
                        endData.transform.localPosition = li[1].transform.localPosition;

                        var line3D = new Lines3D
                        {
                            start = startData.transform,
                            end = endData.transform
                        };
                        operations.lines3D.Add(line3D);
                    }
                }
            }


            pairs.RemoveAll(item => item == null);
            return pairs;
        }

        /// <summary>
        /// Records which markers each marker links to. Face 3 and CurvePlank parts test every
        /// ordered pair. Other faces link the first four markers by index lists from lookingPoints:
        /// topRules for T and frontRules otherwise. Those rules need at least four markers and
        /// indices within range.
        /// </summary>
        private IEnumerator FindLookingPointsAndDrawExtras(List<Transform> CurrentPoints, string partType)
        {
            if (face == "3" || partType == "CurvePlank")
            {
                for (var i = 0; i < CurrentPoints.Count; i++)
                {
                    var start = CurrentPoints[i];
                    var point = start.GetComponent<CAD_Profile>();
                    for (var j = 0; j < CurrentPoints.Count; j++)
                    {
                        // A pair is linked only if the markers differ on exactly one axis and the
                        // reverse link is not already recorded. With i < j, the link is stored on
                        // the lower-index marker.
                        if (i == j) continue;
                        var end = CurrentPoints[j];
                        var difference = getDifference(start, end);
                        if (IsLooking(start, end, difference))
                        {
                            var myPointsData = new MyPointsData(end, difference);
                            point.myPointsDatas.Add(myPointsData);
                        }
                    }
                }
            }
            else
            {
                List<LookingRules> rules;
                switch (face)
                {
                    case "T":
                        rules = lookingPoints.topRules;
                        for (var i = 0; i < 4; i++)
                        {
                            var toWhere = rules[i].rule;
                            var start = CurrentPoints[i];
                            var point1 = start.GetComponent<CAD_Profile>();

                            for (var j = 0; j < toWhere.Count; j++)
                            {
                                var k = toWhere[j];
                                var end = CurrentPoints[k];
                                var difference = getDifference(start, end);
                                var myPointsData = new MyPointsData(end, difference);
                                point1.myPointsDatas.Add(myPointsData);
                            }
                        }

                        break;
                    default:
                        rules = lookingPoints.frontRules;
                        for (var i = 0; i < 4; i++)
                        {
                            var toWhere = rules[i].rule;
                            var start = CurrentPoints[i];
                            var point1 = start.GetComponent<CAD_Profile>();

                            for (var j = 0; j < toWhere.Count; j++)
                            {
                                var k = toWhere[j];
                                var end = CurrentPoints[k];
                                var difference = getDifference(start, end);
                                var myPointsData = new MyPointsData(end, difference);
                                point1.myPointsDatas.Add(myPointsData);
                            }
                        }

                        break;
                }
            }


            // Every marker, linked or not, gets its extras pass. Markers with no links produce
            // nothing.
            foreach (var point in CurrentPoints)
            {
                StartCoroutine(DrawExtraPoints(point));
            }


            yield return null;
        }


        /// <summary>
        /// Measured in the plank's local space, since markers and extras share that parent.
        /// </summary>
        private Vector3 getDifference(Transform start, Transform end)
        {
            var startPos = start.transform.localPosition;
            var endPos = end.transform.localPosition;
            return startPos - endPos;
        }

        /// <summary>
        /// Exactly two zero components means the points differ along one axis. For example, (0, 1,
        /// 0) - (0, 0, 0) = (0, 1, 0) has two zeros, so the pair is linked.
        /// </summary>
        private bool IsLooking(Transform start, Transform end, Vector3 difference)
        {
            var res = false;
            if (!alreadyDrawn(start, end))
                res = 3 - getZeros(difference) == 1;
            return res;
        }

        /// <summary>
        /// An end without a CAD_Profile counts as already drawn, so it is never linked.
        /// </summary>
        private bool alreadyDrawn(Transform start, Transform end)
        {
            if (end.GetComponent<CAD_Profile>())
            {
                var point = end.GetComponent<CAD_Profile>();
                var res = false;
                foreach (var d in point.myPointsDatas)
                    if (d.LookingPoint == start)
                    {
                        res = true;
                        break;
                    }

                return res;
            }

            return true;
        }

        /// <summary>
        /// Uses exact float comparison, so tiny nonzero differences count as nonzero.
        /// </summary>
        public int getZeros(Vector3 point)
        {
            var res = 0;
            if (point.x == 0) res++;
            if (point.y == 0) res++;
            if (point.z == 0) res++;
            return res;
        }

        /// <summary>
        /// For each link, it places a start point, sample points every 0.005 along the link's axis
        /// and an end point. These go under the plank and are added to Extras, and the list is
        /// stored as one series on the link.
        /// </summary>
        private IEnumerator DrawExtraPoints(Transform start)
        {
            var profile = start.GetComponent<CAD_Profile>();
            if (profile)
                foreach (var myPoint in profile.myPointsDatas)
                {
                    var end = myPoint.LookingPoint;
                    var difference = myPoint.difference;
                    var axis = GetAxis(difference);
                    float starter = 0;
                    float ender;
                    var myOffset = Vector3.zero;

                    // Ordering by coordinate makes the loop below always step in the positive
                    // direction.
                    var points = AlignPoints(start, end, axis);

                    var first = points[0];
                    end = points[1];


                    switch (axis)
                    {
                        case "x":
                            myOffset.x = .005f;
                            starter = first.transform.localPosition.x;
                            ender = end.transform.localPosition.x;
                            break;
                        case "y":
                            myOffset.y = .005f;
                            starter = first.transform.localPosition.y;
                            ender = end.transform.localPosition.y;
                            break;
                        default:
                            myOffset.z = .005f;
                            starter = first.transform.localPosition.z;
                            ender =end.transform.localPosition.z;
                            break;
                    }

                    var start_pos = first.transform.localPosition + myOffset;
                    var series = new List<GameObject>();

                    var startData = new GameObject("E:Start");
                    startData.transform.parent = start.parent;
                    startData.transform.localPosition = first.transform.localPosition;
                    startData.AddComponent<CAD_Profile>().SetProfile(startData.transform.localPosition,
                        myCamera, true);

                    series.Add(startData);
                    operations.Extras.Add(startData.transform);

                    // Runs while the accumulated coordinate is within the end. For an edge from x
                    // = 0 to x = 0.01, starter takes 0, 0.005 and, if rounding allows, 0.01. That
                    // gives E points at 0.005, 0.01 and possibly 0.015.
                    while (starter <= ender)
                    {
                        var extraPoint = new GameObject("E");
                        extraPoint.transform.parent = start.parent;
                        extraPoint.transform.localPosition = start_pos;
                        extraPoint.AddComponent<CAD_Profile>().SetProfile(start_pos, myCamera, true);
                        series.Add(extraPoint);
                        start_pos += myOffset;
                        starter += .005f;
                        operations.Extras.Add(extraPoint.transform);
                    }

                    var endData = new GameObject("E:End");
                    endData.transform.parent = start.parent;
                    endData.transform.localPosition = end.transform.localPosition;
                    endData.AddComponent<CAD_Profile>().SetProfile(endData.transform.localPosition, myCamera, true);

                    series.Add(endData);
                    operations.Extras.Add(endData.transform);

                    var serie = new Series { Data = series };
                    myPoint.Series.Add(serie);
                }

            yield return null;
        }

        /// <summary>
        /// Performs the same steps as DrawExtraPoints, producing start, sample and end points along
        /// each link's axis.
        /// </summary>
        private IEnumerator DrawExtraPointsNew(Transform start)
        {
            var profile = start.GetComponent<CAD_Profile>();
            if (profile)
                foreach (var myPoint in profile.myPointsDatas)
                {
                    var end = myPoint.LookingPoint;
                    var difference = myPoint.difference;
                    var axis = GetAxis(difference);
                    float starter = 0;
                    float ender;
                    var myOffset = Vector3.zero;

                    var points = AlignPoints(start, end, axis);

                    var first = points[0];
                    end = points[1];


                    switch (axis)
                    {
                        case "x":
                            myOffset.x = .005f;
                            starter = first.transform.localPosition.x;
                            ender = end.transform.localPosition.x;
                            break;
                        case "y":
                            myOffset.y = .005f;
                            starter = first.transform.localPosition.y;
                            ender = end.transform.localPosition.y;
                            break;
                        default:
                            myOffset.z = .005f;
                            starter = first.transform.localPosition.z;
                            ender =end.transform.localPosition.z;
                            break;
                    }

                    var start_pos = first.transform.localPosition + myOffset;
                    var series = new List<GameObject>();

                    var startData = new GameObject("E:Start");
                    startData.transform.parent = start.parent;
                    startData.transform.localPosition = first.transform.localPosition;
                    startData.AddComponent<CAD_Profile>().SetProfile(startData.transform.localPosition,
                        myCamera, true);

                    series.Add(startData);
                    operations.Extras.Add(startData.transform);

                    while (starter <= ender)
                    {
                        var extraPoint = new GameObject("E");
                        extraPoint.transform.parent = start.parent;
                        extraPoint.transform.localPosition = start_pos;
                        extraPoint.AddComponent<CAD_Profile>().SetProfile(start_pos, myCamera, true);
                        series.Add(extraPoint);
                        start_pos += myOffset;
                        starter += .005f;
                        operations.Extras.Add(extraPoint.transform);
                    }

                    var endData = new GameObject("E:End");
                    endData.transform.parent = start.parent;
                    endData.transform.localPosition = end.transform.localPosition;
                    endData.AddComponent<CAD_Profile>().SetProfile(endData.transform.localPosition, myCamera, true);

                    series.Add(endData);
                    operations.Extras.Add(endData.transform);


                    var serie = new Series { Data = series };
                    myPoint.Series.Add(serie);
                }

            yield return null;
        }

        /// <summary>
        /// Returns the lower point on the axis first. On a tie, start comes second.
        /// </summary>
        private Transform[] AlignPoints(Transform start, Transform end, string axis)
        {
            var res = new Transform[2];
            var a1 = start.localPosition;
            var a2 = end.localPosition;
            switch (axis)
            {
                case "x":
                    if (a1.x < a2.x)
                    {
                        res[0] = start;
                        res[1] = end;
                    }

                    else
                    {
                        res[1] = start;
                        res[0] = end;
                    }

                    break;
                case "y":
                    if (a1.y < a2.y)
                    {
                        res[0] = start;
                        res[1] = end;
                    }
                    else
                    {
                        res[1] = start;
                        res[0] = end;
                    }

                    break;
                default:
                    if (a1.z < a2.z)
                    {
                        res[0] = start;
                        res[1] = end;
                    }

                    else
                    {
                        res[1] = start;
                        res[0] = end;
                    }

                    break;
            }

            return res;
        }

        /// <summary>
        /// Returns an empty string for a z-only or zero difference, and the switches above then use
        /// z.
        /// </summary>
        private string GetAxis(Vector3 point)
        {
            if (point.x != 0) return "x";
            if (point.y != 0) return "y";
            return "";
        }

        /// <summary>
        /// Only notifies myLogic. The page data stays in JsonData.
        /// </summary>
        private void SaveIntoJson()
        {
            myLogic.AllWbsLoaded();
        }

        private void CheckDimensions(Pages page)
        {
            var minX = page.minX;
            var maxX = page.maxX;
            var minY = page.minY;
            var maxY = page.maxY;
            var lableP = V2Pos(lablePos);
            if (face == "3")
            {
                lableP.x += 208;
                lableP.y += 228 + (page.height * 50);
            }

            var label = new Label { text = labelName, textPos = new[] { lableP.x, lableP.y } };
            var dimension = new Dimensions { labelInfo = label };
            page.Dimensions.Add(dimension);

            switch (face)
            {
                case "3":
                case "S":
                    break;
                default:
                    var width = page.width * 1000;
                    var height = page.height * 1000;

                    var sizeX = new Label { text = width.ToString(), textPos = new[] { (maxX + minX) / 2, maxY } };
                    var sizeY = new Label { text = height.ToString(), textPos = new[] { maxX + 31, (maxY + minY) / 2 } };
                    var line_x = new DimensionLines
                        { sizeInfo = sizeX, start = new[] { minX, maxY + 20.625f }, end = new[] { maxX, maxY + 20.625f } };

                    var line_y = new DimensionLines
                        { sizeInfo = sizeY, start = new[] { maxX + 31, minY }, end = new[] { maxX + 31, maxY } };

                    dimension.DimensionLines.Add(line_y);
                    dimension.DimensionLines.Add(line_x);

                    break;
            }
        }


        /// <summary>
        /// Fixed caption per face. Any code other than F, S, T or L gets the 3D caption.
        /// </summary>
        private string GetLabel()
        {
            switch (face)
            {
                case "F":
                    return "前视图";
                case "S":
                    return "结构视图";

                case "T":
                    return "顶视图";
                case "L":
                    return "侧视图";
                default:
                    return "3D视图";
            }
        }


        /// <summary>
        /// Requires lookingPoints to be set. Unmatched codes get the 3D camera.
        /// </summary>
        private Camera GetCamera()
        {
            switch (face)
            {
                case "F":
                    return lookingPoints.FrontCamera;
                case "S":
                    return lookingPoints.StructCamera;

                case "T":
                    return lookingPoints.TopCamera;
                case "L":
                    return lookingPoints.LeftCamera;
                default:
                    return lookingPoints._3DCamera;
            }
        }

        /// <summary>
        /// Replaces rather than clears the lists, so lists still referenced elsewhere keep their
        /// contents.
        /// </summary>
        private void ResetOperations()
        {
            operations.series = new List<CADSeries>();
            operations.Extras = new List<Transform>();
            operations.Vertices = new List<Transform>();
            operations.lines3D = new List<Lines3D>();
            operations.lines2D = new List<Lines2D>();
        }
    }
}
