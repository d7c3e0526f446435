/*
 * A CAD_Class face that SetData tags with a face code and its CADLogic. LoadFace then starts a
 * coroutine that runs InitCAD with them and then LoadCadNow(0). Because StartCoroutine runs the
 * body up to its first yield, both calls finish inside LoadFace.
 */
using System;
using System.Collections;


using CAD.CAD_Plugin.Scripts;
using UnityEngine;

[Serializable]
public class CadDrawLogic : CAD_Class
{
    public string faceType;

    public CADLogic logic;

    public void SetData(string face, CADLogic logic)
    {
        faceType = face;
        this.logic = logic;
    }

    public void LoadFace(Transform origRoot, LookingPoints lookingPoints)
    {
        StartCoroutine(LoadModel(origRoot, lookingPoints));
    }

    private IEnumerator LoadModel(Transform origRoot, LookingPoints lookingPoints)
    {
        InitCAD(faceType, origRoot, lookingPoints, logic);
        LoadCadNow(0);
        yield return null;
    }
}
