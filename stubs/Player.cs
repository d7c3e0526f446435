// The start, standing in for the Unity player (no engine scene is rebuilt): it builds the scene that
// the project's scripts expect, then runs frames until Application.Quit.
using System.Linq;
using CAD.CAD_Plugin.Scripts;
using RALMEREL;
using UnityEngine;

public static class Player
{
    public static void Main()
    {
        BuildScene();
        FrameLoop.RunUntilQuit();
    }

    /// <summary>
    /// The CAD object with CADLogic, RalmeRelClass and CommandLine (whose Awake reads the command
    /// line), five cameras and the rules that link a plank's corners in the front and top views.
    /// </summary>
    public static CADLogic BuildScene()
    {
        var cad = new GameObject("CAD");
        var logic = cad.AddComponent<CADLogic>();
        logic.orderData = new OrderData();
        var points = logic.lookingPoints;
        points.FrontCamera = AddCamera("Front", Quaternion.Euler(0, 180, 0));
        points.StructCamera = AddCamera("Struct", Quaternion.Euler(0, 180, 0));
        points.TopCamera = AddCamera("Top", Quaternion.Euler(90, 180, 0));
        points.LeftCamera = AddCamera("Left", Quaternion.Euler(0, -90, 0));
        // Obliquely from the front, right and above at where SetWb puts a cabinet for face "3".
        points._3DCamera = AddCamera("3D", Quaternion.Euler(30, 210, 0));
        var camera = points._3DCamera.transform;
        camera.position = new Vector3(.75f, .25f, -1.25f) - camera.rotation * Vector3.forward * 150;
        points.frontRules = new[] { new[] { 1, 2 }, new[] { 3 }, new[] { 3 }, new int[0] }.Select(Rule).ToList();
        points.topRules = new[] { new[] { 1, 3 }, new[] { 2 }, new[] { 3 }, new int[0] }.Select(Rule).ToList();
        cad.AddComponent<RalmeRelClass>();
        cad.AddComponent<CommandLine>();
        return logic;
    }

    /// <summary>An orthographic camera whose first child, HENRY, is what a visible point's line reaches.</summary>
    private static Camera AddCamera(string name, Quaternion rotation)
    {
        var camera = new GameObject(name).AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 6.204f;
        camera.transform.rotation = rotation;
        var henry = new GameObject("HENRY");
        henry.AddComponent<BoxCollider>();
        henry.transform.parent = camera.transform;
        return camera;
    }

    private static LookingRules Rule(int[] links) => new LookingRules { rule = links.ToList() };
}
