/*
 * Serializable holders that CADLogic hands to every face: five camera fields, not set here, and
 * front, top and left lists of integer rule sets. The constructors start every list empty rather
 * than null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LookingPoints
{
    public UnityEngine.Camera _3DCamera;
    public UnityEngine.Camera FrontCamera;
    public UnityEngine.Camera StructCamera;
    public UnityEngine.Camera TopCamera;
    public UnityEngine.Camera LeftCamera;

    public List<LookingRules> frontRules;
    public List<LookingRules> topRules;
    public List<LookingRules> leftRules;

    public LookingPoints()
    {
        frontRules = new List<LookingRules>();
        topRules = new List<LookingRules>();
        leftRules = new List<LookingRules>();
    }
}

[Serializable]
public class LookingRules
{
    public List<int> rule = new List<int>();

    public LookingRules()
    {
    }
}
