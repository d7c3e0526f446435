/*
 * Defines the serializable data model for a CAD export (orders, per-view dimension and line data,
 * and pages with bounds), plus runtime helpers that test visibility with physics line casts.
 * CAD_Profile holds a target taken from a camera and destroys its own GameObject unless a line
 * cast to that target first hits an object named HENRY. CADOperations supplies the See, SeeCast
 * and TestSee casts. CADData builds the CAD folder paths; GetPaths must run before GetPath,
 * because GetPath reads DirPath, which only GetPaths sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace CAD.CAD_Plugin.Scripts
{
    /// <summary>
    /// Top-level container of orders; the list is not created here, so it stays null until assigned
    /// or deserialized.
    /// </summary>
    [Serializable]
    public class OrderData
    {
        public List<Orders> orders;
    }

    [Serializable]
    public class Orders
    {
        public int oid;
        public int roomid;
        public string wardrobeName;
        /// <summary>
        /// Stays null unless assigned, while a new RoomCAD itself starts with all five views
        /// created.
        /// </summary>
        public RoomCAD views = null;
    }

    [Serializable]
    public class RoomCAD
    {
        /// <summary>
        /// Each view starts as an empty ViewData whose two lists are still null.
        /// </summary>
        public ViewData _3dView = new ViewData();
        public ViewData frontView = new ViewData();
        public ViewData sideView = new ViewData();
        public ViewData topView = new ViewData();
        public ViewData structureView = new ViewData();
    }

    [Serializable]
    public class ViewData
    {
        public List<Dimensions> Dimensions;
        public List<Points> Points;
    }

    [Serializable]
    public class JsonData
    {
        public List<Pages> Pages;

        /// <summary>
        /// Creates an empty page list so pages can be added right away.
        /// </summary>
        public JsonData()
        {
            Pages = new List<Pages>();
        }
    }

    [Serializable]
    public class Dimensions
    {
        public Label labelInfo;
        public List<DimensionLines> DimensionLines;

        /// <summary>
        /// DimensionLines starts empty, but labelInfo stays null until set.
        /// </summary>
        public Dimensions()
        {
            DimensionLines = new List<DimensionLines>();
        }
    }

    [Serializable]
    public class DimensionLines
    {
        public Label sizeInfo;
        /// <summary>
        /// Stored as float arrays, which serialize as JSON number arrays; their length is not
        /// checked anywhere here.
        /// </summary>
        public float[] start;
        public float[] end;
    }

    [Serializable]
    public class Label
    {
        public string text;
        public float[] textPos;
    }

    [Serializable]
    public class Pages
    {
        public int page;
        public float width;
        public float height;
        public float depth;

        public string name;
        public string anchor;

        public List<Dimensions> Dimensions;
        public Data Data;

        public float minX;
        public float maxX;
        public float minY;
        public float maxY;

        /// <summary>
        /// Starts the page with zero bounds, an empty Data and an empty Dimensions list; width,
        /// height, depth, name and anchor keep their defaults until set.
        /// </summary>
        public Pages(int page)
        {
            this.page = page;
            minX = 0;
            maxX = 0;
            minY = 0;
            maxY = 0;
            Data = new Data();
            Dimensions = new List<Dimensions>();
        }
    }

    [Serializable]
    public class Data
    {
        public int TotalPoints;
        public float TimeElapsed;
        public float Cabinet_Time;
        public List<Points> Points = new List<Points>();
    }

    [Serializable]
    public class Points
    {
        public float[] start;
        public float[] end;
    }

    [Serializable]
    public class Lines2D
    {
        public Vector2 start;
        public Vector2 end;
    }

    /// <summary>
    /// Component that records a joint, the transform that was hit and a 3D position; SetData
    /// overwrites all three at once.
    /// </summary>
    [Serializable]
    public class Lines2DData : MonoBehaviour
    {
        public Transform joint;
        public Transform hittedAt;
        public Vector3 _3D_Position;

        public void SetData(Transform joint, Transform hittedAt, Vector3 _3D_Position)
        {
            this.joint = joint;
            this.hittedAt = hittedAt;
            this._3D_Position = _3D_Position;
        }
    }

    [Serializable]
    public class Lines3D
    {
        public Transform start;
        public Transform end;
    }

    [Serializable]
    public class Lines3DData : MonoBehaviour
    {
        public Transform joint;
        public Transform _2D_Start;
        public Transform _2D_End;
        public bool test;

        public void SetData(Transform joint)
        {
            this.joint = joint;
        }

        /// <summary>
        /// While test is on, draws a line from this object to joint each frame: red if any collider
        /// lies between them, white if the path is clear. joint must be assigned before test is
        /// enabled.
        /// </summary>
        private void Update()
        {
            if (test)
            {
                Vector3 start = transform.position;
                Vector3 end = joint.position;

                if (Physics.Linecast(start, end, out RaycastHit hit))
                {
                    Debug.DrawLine(start, end, Color.red);
                    return;
                }

                Debug.DrawLine(start, end, Color.white);
            }
        }
    }

    [Serializable]
    public class Series
    {
        public List<GameObject> Data = new List<GameObject>();
    }

    [Serializable]
    public class CADSeries
    {
        public List<Transform> Series = new List<Transform>();
    }

    /// <summary>
    /// Groups series of GameObjects under one LookingPoint and offset; the constructor starts with
    /// an empty series list.
    /// </summary>
    [Serializable]
    public class MyPointsData
    {
        public Transform LookingPoint;
        public Vector3 difference;
        public List<Series> Series;

        public MyPointsData(Transform LookingPoint, Vector3 difference)
        {
            this.LookingPoint = LookingPoint;
            this.difference = difference;
            Series = new List<Series>();
        }
    }

    [Serializable]
    public class CAD_Profile : MonoBehaviour
    {
        public Vector3 position;

        public Camera MyCamera;
        [HideInInspector] public Transform target;
        public Transform lookingAt;

        public List<MyPointsData> myPointsDatas = new List<MyPointsData>();

        public bool isExtra;

        /// <summary>
        /// Takes the camera's first child as target, so the camera must already have at least one
        /// child when this is called.
        /// </summary>
        public void SetProfile(Vector3 position, Camera MyCamera, bool isExtra)
        {
            this.position = position;
            this.isExtra = isExtra;
            this.MyCamera = MyCamera;
            target = MyCamera.transform.GetChild(0);
        }


        /// <summary>
        /// Adds to the passed pointsData, which does not have to be one of myPointsDatas.
        /// </summary>
        public void AddSeries(Series series, MyPointsData pointsData)
        {
            pointsData.Series.Add(series);
        }

        /// <summary>
        /// Line casts from this object to target and keeps the object only when the first collider
        /// hit is named HENRY; it is destroyed when nothing is hit or something else is hit first.
        /// </summary>
        public void CheckPoint()
        {
            CADOperations operations = new CADOperations();
            lookingAt = operations.See(transform, target);

            if (lookingAt && lookingAt.name == "HENRY") return;

            Destroy(gameObject);
        }
    }

    public class CADOperations
    {
        public int totalWBs;
        public int loadedWBs;

        public int nowWB;

        public List<CADSeries> series;
        public List<Transform> Vertices;
        public List<Transform> Extras;

        public List<Lines3D> lines3D;
        public List<Lines2D> lines2D;

        /// <summary>
        /// Returns the transform of the first collider on the segment from point to target, or null
        /// when the segment is clear; the white debug line is drawn only on a hit.
        /// </summary>
        public Transform See(Transform point, Transform target)
        {
            var startPoint = point.position;
            var endPoint = target.position;

            if (Physics.Linecast(startPoint, endPoint, out RaycastHit hit))
            {
                Debug.DrawLine(startPoint, endPoint, Color.white);
                return hit.transform;
            }

            return null;
        }

        /// <summary>
        /// Same as the overload above, but the end is a world position instead of a transform.
        /// </summary>
        public Transform See(Transform point, Vector3 target)
        {
            var startPoint = point.position;
            var endPoint = target;

            if (Physics.Linecast(startPoint, endPoint, out RaycastHit hit))
            {
                Debug.DrawLine(startPoint, endPoint, Color.white);
                return hit.transform;
            }

            return null;
        }

        /// <summary>
        /// Unlike See, the ray does not stop at target: it runs up to 1000 units from point, so it
        /// can return an object beyond target. Unity normalizes the ray direction, so 1000 is a
        /// distance in world units.
        /// </summary>
        public Transform SeeCast(Transform point, Vector3 target)
        {
            Vector3 direction = target - point.position;

            var ray = new Ray(point.position, direction);

            if (Physics.Raycast(ray, out RaycastHit hit, 1000))
            {
                Debug.DrawRay(ray.origin, ray.direction * 1000, Color.white);
                return hit.transform;
            }

            return null;
        }

        /// <summary>
        /// Colors the debug line by result: red when the first hit has target's name, white when
        /// another object is hit first, cyan when nothing is hit. Matching is by name, so a
        /// different object with the same name also shows red.
        /// </summary>
        public Transform TestSee(Transform point, Transform target)
        {
            var startPoint = point.position;
            var endPoint = target.position;

            if (Physics.Linecast(startPoint, endPoint, out RaycastHit hit))
            {
                if (hit.transform.name == target.name)
                {
                    Debug.DrawLine(startPoint, endPoint, Color.red);
                }
                else Debug.DrawLine(startPoint, endPoint, Color.white);

                return hit.transform;
            }
            Debug.DrawLine(startPoint, endPoint, Color.cyan);

            return null;
        }
    }



    public static class CADData
    {
        public static string DirPath;
        public static string ErrFilePath;
        public static string InputPath;

        /// <summary>
        /// Builds the paths inside a CAD folder beside the data folder and creates it if needed. It
        /// then deletes any existing ggcad.json and Message.txt, so both can only come from the
        /// current run.
        /// </summary>
        public static void GetPaths()
        {
            string cadPath = Application.dataPath + $"/../CAD";
            DirPath = cadPath;
            ErrFilePath = cadPath + $"/Message.txt";
            InputPath = cadPath + $"/Input.txt";

            if (!Directory.Exists(cadPath))
                Directory.CreateDirectory(cadPath);

            if (File.Exists(GetPath("ggcad")))
                File.Delete(GetPath("ggcad"));

            if (File.Exists(ErrFilePath))
                File.Delete(ErrFilePath);
        }

        /// <summary>
        /// Example: face "front" gives DirPath followed by /front.json.
        /// </summary>
        public static string GetPath(string face)
        {
            return DirPath + "/" + face + ".json";
        }
    }
}
