using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALMEREL
{
    /// <summary>
    /// The scene's holder of the last order loaded.
    /// </summary>
    public class RalmeRelClass : MonoBehaviour
    {
        public CabinetOrder Json_Data;
    }

    /// <summary>
    /// A wardrobe's sizes and where it stands, in metres.
    /// </summary>
    public class GG_Model_Data : MonoBehaviour
    {
        public float width;
        public float height;
        public float depth;
        public string anchor;
    }

    /// <summary>
    /// What kind of part a box is; "CurvePlank" switches CAD_Class to free linking.
    /// </summary>
    public class Children_Data : MonoBehaviour
    {
        public string partType;
    }

    /// <summary>
    /// The order JSON: metres, in a cabinet's own space (x from -width to 0, y from 0 to height, z
    /// from 0 at the back to depth at the front).
    /// </summary>
    [Serializable]
    public class CabinetOrder
    {
        public int orderid;
        public int roomid;
        public List<CabinetModel> models;
    }

    [Serializable]
    public class CabinetModel
    {
        public string partName;
        public string anchor;
        public float width;
        public float height;
        public float depth;
        public List<CabinetPart> children;
    }

    /// <summary>
    /// One part: its size and the position of its centre.
    /// </summary>
    [Serializable]
    public class CabinetPart
    {
        public string name;
        public string partType;
        public float[] size;
        public float[] position;
    }
}
