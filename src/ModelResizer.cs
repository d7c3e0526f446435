/*
 * Downloads cabinet text from url, builds a model from it and shows all its meshes. It then
 * detaches and shrinks the model's first child tenfold and places this object relative to that
 * child.
 */
using RALMEREL;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModelResizer : MonoBehaviour
{
    public string url;
    public Transform Root;

    private IEnumerator Start()
    {
        using WWW www = new WWW(url);

        yield return www;

        if (www.error != null)
        {
            Debug.LogError(www.error);
            yield break;
        }

        Root = new RalmeRelModel().LoadCADCabinet(www.text);

        foreach (var x in Root.GetComponentsInChildren<MeshRenderer>())
            x.enabled = true;

        var RootChild = Root.GetChild(0);
        var modelData = RootChild.GetComponent<GG_Model_Data>();

        RootChild.parent = null;
        RootChild.localScale /= 10;

        // Parenting briefly lets the offset be given in the child's scaled local space; after
        // unparenting, the object keeps its world position. Example: width 50, height 200, depth
        // 60 give local (-50, 200, 70).
        transform.parent = RootChild;

        Vector3 newPos = new Vector3(-modelData.width, modelData.height, modelData.depth + 10);
        transform.localPosition = newPos;
        transform.parent = null;
    }
}
