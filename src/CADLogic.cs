/*
 * Turns one or more cabinet JSON strings into a single output file, handling one JSON per round.
 * LoadAllCAD builds a hidden model from the string, adds five CadDrawLogic face components and
 * starts each one loading. AllWbsLoaded counts completions, and on the fifth, ThisJsonCompleted
 * appends one Orders entry per page to orderData. Between rounds the model and the face components
 * are destroyed and commandLine is asked for the next JSON. After totalJsons rounds, the
 * accumulated orderData is written to disk and the application quits.
 */
using UnityEngine;
using CAD.CAD_Plugin.Scripts;

using System.IO;


using ClipperLib;

using System;

using Newtonsoft.Json;


using RALMEREL;







[Serializable]
public class CADLogic : MonoBehaviour
{
    public OrderData orderData;
    public Transform origRoot;
    public CommandLine commandLine;

    private CadDrawLogic _frontFace, _structFace, _topFace, _leftFace, _3dFace;
    public LookingPoints lookingPoints = new LookingPoints();
    /// <summary>
    /// Face completions for the current JSON; Reset sets it to zero, and the fifth completion
    /// triggers ThisJsonCompleted.
    /// </summary>
    public int faceLoaded;
    public int jsonLoaded;

    /// <summary>
    /// Number of JSON rounds expected; ThisJsonCompleted compares jsonLoaded with it to choose
    /// between loading the next JSON and writing the file.
    /// </summary>
    public int totalJsons;

    private RALMEREL.RalmeRelClass _ggClass;

    public void LoadAllCAD(string json_data, CommandLine commandLine)
    {
        // Reset must run first, because it creates the model root and the face components that
        // LoadFace is called on.
        Reset(json_data, commandLine);
        _frontFace.LoadFace(origRoot, lookingPoints);
        _structFace.LoadFace(origRoot, lookingPoints);
        _topFace.LoadFace(origRoot, lookingPoints);
        _3dFace.LoadFace(origRoot, lookingPoints);
        _leftFace.LoadFace(origRoot, lookingPoints);
    }

    public void AllWbsLoaded()
    {
        faceLoaded++;
        if (faceLoaded >= 5)
        {
            ThisJsonCompleted();
        }
    }

    private void ThisJsonCompleted()
    {
        // The front face's page count drives the loop. The other four faces and the models list
        // must each have at least that many entries, or indexing throws. With three pages, three
        // Orders entries are appended.
        int wbpart = _frontFace.JsonData.Pages.Count;
        jsonLoaded++;
        print("Total " + wbpart + " wbs in json " + jsonLoaded);
        for (int i = 0; i < wbpart; i++)
        {
            Orders order = new Orders();
            RoomCAD room = new RoomCAD();



            order.oid = _ggClass.Json_Data.orderid;
            order.roomid = _ggClass.Json_Data.roomid;
            order.wardrobeName = _ggClass.Json_Data.models[i].partName;
            room._3dView.Points = _3dFace.JsonData.Pages[i].Data.Points;
            room.frontView.Points = _frontFace.JsonData.Pages[i].Data.Points;
            room.sideView.Points = _leftFace.JsonData.Pages[i].Data.Points;
            room.topView.Points = _topFace.JsonData.Pages[i].Data.Points;
            room.structureView.Points = _structFace.JsonData.Pages[i].Data.Points;

            room._3dView.Dimensions = _3dFace.JsonData.Pages[i].Dimensions;
            room.frontView.Dimensions = _frontFace.JsonData.Pages[i].Dimensions;
            room.sideView.Dimensions = _leftFace.JsonData.Pages[i].Dimensions;
            room.topView.Dimensions = _topFace.JsonData.Pages[i].Dimensions;
            room.structureView.Dimensions = _structFace.JsonData.Pages[i].Dimensions;

            order.views = room;
            orderData.orders.Add(order);
        }
        if (jsonLoaded >= totalJsons)
            AllJsonCompleted();
        else
        {
            // This JSON's hidden cabinet and face components are released before the next loads.
            Destroy(origRoot.gameObject);
            foreach (var face in new[] { _frontFace, _structFace, _topFace, _leftFace, _3dFace }) Destroy(face);
            // Receives the number of finished JSONs, for example 1 after the first round.
            commandLine.LoadAllCads(jsonLoaded);
        }
    }

    private void AllJsonCompleted()
    {
        string path = CADData.GetPath("ggcad");
        print(path);
        // orderData accumulates across all rounds, so the file holds every order from every JSON,
        // and any existing file contents are overwritten.
        string json = JsonUtility.ToJson(orderData);

        //写入文件
        File.WriteAllText(path, json);
        Application.Quit();
    }

    private void Reset(string json_data, CommandLine commandLine)
    {
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 300;
        _ggClass = GetComponent<RalmeRelClass>();
        faceLoaded = 0;
        this.commandLine = commandLine;
        // The loaded model stays inactive; each face receives it as origRoot.
        origRoot = new RalmeRelModel().LoadCADCabinet(json_data);
        origRoot.gameObject.SetActive(false);

        // New components are added on every Reset; the previous JSON's five are destroyed when it
        // completes.
        _frontFace = gameObject.AddComponent<CadDrawLogic>();
        _structFace = gameObject.AddComponent<CadDrawLogic>();
        _topFace = gameObject.AddComponent<CadDrawLogic>();
        _leftFace = gameObject.AddComponent<CadDrawLogic>();
        _3dFace = gameObject.AddComponent<CadDrawLogic>();
        _frontFace.SetData("F", this);
        _structFace.SetData("S", this);
        _topFace.SetData("T", this);
        _leftFace.SetData("L", this);
        _3dFace.SetData("3", this);
    }
}
