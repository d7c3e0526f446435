using Newtonsoft.Json;
using UnityEngine;

namespace RALMEREL
{
    /// <summary>
    /// Makes the boxes that every part of a cabinet is drawn from.
    /// </summary>
    public class RalmeRel
    {
        /// <summary>
        /// The unit box's corners in the order CAD_Class's fixed vertex indices read: 0-3 the front
        /// face (z +), 0, 1, 4, 5 the bottom (y -), and 1, 3, 4, 6 the side at x -.
        /// </summary>
        private static readonly Vector3[] Corners =
        {
            new Vector3(.5f, -.5f, .5f), new Vector3(-.5f, -.5f, .5f), new Vector3(.5f, .5f, .5f), new Vector3(-.5f, .5f, .5f),
            new Vector3(-.5f, -.5f, -.5f), new Vector3(.5f, -.5f, -.5f), new Vector3(-.5f, .5f, -.5f), new Vector3(.5f, .5f, -.5f)
        };

        /// <summary>
        /// A unit box mesh scaled to the size, centred on its transform, with a matching collider
        /// when asked for.
        /// </summary>
        public GameObject BoxGeometry(float width, float height, float depth, string name, Material material, bool collider)
        {
            var box = new GameObject(name);
            box.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = Corners };
            box.AddComponent<MeshRenderer>().material = material;
            if (collider) box.AddComponent<BoxCollider>();
            box.transform.localScale = new Vector3(width, height, depth);
            return box;
        }
    }

    public class RalmeRelModel
    {
        /// <summary>
        /// Parses an order and builds one child of the returned root per model, in order, with a box
        /// per part at its position in the cabinet's own space. Renderers start off.
        /// </summary>
        public Transform LoadCADCabinet(string json)
        {
            var order = JsonConvert.DeserializeObject<CabinetOrder>(json);
            var scene = Object.FindObjectOfType<RalmeRelClass>();
            if (scene) scene.Json_Data = order;

            var root = new GameObject("RalmeRel").transform;
            var material = new Material(Shader.Find("Standard"));
            foreach (var model in order.models)
            {
                var cabinet = new GameObject(model.partName);
                cabinet.transform.parent = root;
                var data = cabinet.AddComponent<GG_Model_Data>();
                data.width = model.width;
                data.height = model.height;
                data.depth = model.depth;
                data.anchor = model.anchor;

                foreach (var part in model.children)
                {
                    var box = new RalmeRel().BoxGeometry(part.size[0], part.size[1], part.size[2], part.name, material, true);
                    box.AddComponent<Children_Data>().partType = part.partType;
                    box.GetComponent<MeshRenderer>().enabled = false;
                    box.transform.parent = cabinet.transform;
                    box.transform.localPosition = new Vector3(part.position[0], part.position[1], part.position[2]);
                }
            }

            return root;
        }
    }
}
