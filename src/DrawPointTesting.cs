/*
 * Debug tool that, when test is ticked, places a row of small cubes starting at PointA and
 * stepping toward PointB's depth.
 */
using RALMEREL;
using System.Collections.Generic;
using UnityEngine;

public class DrawPointTesting : MonoBehaviour
{
    public Transform PointA;
    public Transform PointB;

    public float distance = 0.0125f;
    public float size = 0.0125f;

    public float now;
    public bool test;

    public Vector3 posNow;
    public int total;

    public List<Vector3> points = new List<Vector3>();


    private void StartMake()
    {
        Vector3 posA = PointA.position;
        Vector3 posB = PointB.position;
        posNow = posA;

        print(posB + ":" + posA);

        // Only z advances; x and y stay at PointA's. With A.z 0, B.z 2 and distance 0.5, cubes go
        // at 0, 0.5, 1 and 1.5, and none if B.z is not greater than A.z. total is never reset
        // between runs.
        while (posNow.z < posB.z)
        {
            total++;

            var newObj = new RalmeRel().BoxGeometry(size, size, size, "point", new Material(Shader.Find("Standard")), false);
            newObj.transform.position = posNow;

            posNow.z += distance;
        }
    }


    private void Update()
    {
        if (test)
        {
            // Clearing test first makes it a one-shot trigger that builds once per tick.
            test = false;
            StartMake();
        }
    }
}
