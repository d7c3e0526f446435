/*
 * Startup driver for a CAD export run. In Awake it reads a comma-separated URL list from a
 * command-line argument ending in ggcad and saves that list to Input.txt. It then downloads every
 * URL concurrently and, once all have arrived, hands the first file to CADLogic. Any failure
 * writes its message to Message.txt and quits.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using CAD.CAD_Plugin.Scripts;

[Serializable]
public class CommandLine : MonoBehaviour
{
    public string file_path;
    public string[] urls;

    [HideInInspector]
    public long startTime;
    [HideInInspector]
    public float downTime;
    [HideInInspector]
    public float cabTime;
    [HideInInspector]
    public float vertTime;
    [HideInInspector]
    public float pointTime;
    [HideInInspector]
    public float totalTime;
    public int totalFiles;

    [DllImport("user32.dll")]
    static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    public List<string> allFiles;
    public CADLogic logic;
    public string[] args = Environment.GetCommandLineArgs();


    private void Awake()
    {
        logic = GetComponent<CADLogic>();
        allFiles = new List<string>();
        startTime = DateTime.Now.Ticks;

        // Must run first, because the input and error paths used below are set here.
        CADData.GetPaths();

        bool foundCmd = false;

        args = Environment.GetCommandLineArgs();

        foreach (var x in args)
        {
            if (x.EndsWith("ggcad"))
            {
                foundCmd = true;

                // Replace removes every occurrence of ggcad, not only the suffix; for u1,u2ggcad
                // the result is u1,u2, giving two URLs and totalFiles 2.
                string replace_ggcad = x.Replace("ggcad", "");

                string[] url = replace_ggcad.Split(',');

                totalFiles = url.Length;

                File.WriteAllText(CADData.InputPath, replace_ggcad);

                DownloadAll(url);
            }
        }

        if (foundCmd) return;

        // Reached only when no argument ends with ggcad.
        Error("Can't find json data");
    }


    public void LoadAllCads(int jsonNow = 0)
    {
        // Loads only the entry at jsonNow, which defaults to the first one.
        string url = allFiles[jsonNow];
        OpenFile(url);
    }


    private void OpenFile(string fileData)
    {
        try
        {
            downTime = TimeCalculate();
            LoadRalmeRel(fileData);
        }
        catch (Exception e)
        {
            Error(e.Message);
        }
    }

    private void LoadRalmeRel(string jsonData)
    {
        logic.LoadAllCAD(jsonData, this);
    }


    private void DownloadAll(IEnumerable<string> allUrls)
    {
        foreach (var url in allUrls)
            StartCoroutine(Download(url));
    }

    private IEnumerator Download(string url)
    {
        using WWW www = new WWW(url);

        yield return www;

        if (www.error == null)
        {
            FileDownloaded(www.text);
        }
        else
        {
            Error(www.error);
        }
    }

    /// <summary>
    /// Downloads complete in any order, so allFiles follows arrival order. The CADLogic counters
    /// are reset on every arrival, and loading starts only when the count reaches totalFiles.
    /// </summary>
    private void FileDownloaded(string fileData)
    {
        allFiles.Add(fileData);
        logic.orderData.orders = new List<Orders>();
        logic.jsonLoaded = 0;
        logic.totalJsons = totalFiles;
        if (allFiles.Count >= totalFiles) LoadAllCads();
    }


    private void Error(string message)
    {
        // GetPaths deleted this file at startup, so if it exists after exit, this run failed.
        File.WriteAllText(CADData.ErrFilePath, message);
        Application.Quit();
    }


    public float TimeCalculate()
    {
        // Ticks are 100 ns each: dividing by 10000 gives milliseconds and by 1000 gives seconds,
        // rounded to two places; 25,000,000 elapsed ticks give 2.5.
        return (float)Math.Round((DateTime.Now.Ticks - startTime) / 10000f / 1000f, 2);
    }


    public void MinimizeWindow()
    {
        // 2 is the Win32 show command that minimizes the window.
        ShowWindow(GetActiveWindow(), 2);
    }
}
