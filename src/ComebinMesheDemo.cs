/*
 * Merges the child meshes of this object into one mesh per material name under a new "Combine"
 * child and destroys the source objects; StartInit does nothing once that child exists. Parts
 * named "Cube", parts without a MeshRenderer and parts with other than one shared material are
 * left as they are. The materials of the merged groups are collected in returnMaterial for other
 * code.
 */
using System.Collections.Generic;
using UnityEngine;
public class ComebinMesheDemo : MonoBehaviour
{
    public Dictionary<string, Material> returnMaterial = new Dictionary<string, Material>();

    public void StartInit()
    {
        if (transform.Find("Combine"))
            return;
        MeshFilter[] Filters = gameObject.GetComponentsInChildren<MeshFilter>();
        Dictionary<string, Material> materials = new Dictionary<string, Material>();
        Dictionary<string, List<CombineInstance>> combine = new Dictionary<string, List<CombineInstance>>();
        for (int i = 0; i < Filters.Length; i++)
        {
            CombineInstance tmpCom;
            tmpCom = new CombineInstance();
            if (Filters[i].transform.name == "Cube")
            {
                // A "Cube" part is lifted out while this object's scale is reset to one and then
                // put back; assigning parent keeps world transforms, so the cube keeps its world
                // size.
                Filters[i].transform.parent = transform.parent;
                transform.localScale = Vector3.one;
                Filters[i].transform.parent = transform;
                continue;
            }
            else
            {
                tmpCom.mesh = Filters[i].mesh;
                // World matrices bake each part into world space. The Combine object starts at the
                // world origin with unit scale and is parented at the end keeping its world
                // transform, so the merged geometry stays where the parts were.
                tmpCom.transform = Filters[i].transform.localToWorldMatrix;
                if (Filters[i].GetComponent<MeshRenderer>())
                {
                    MeshRenderer ren = Filters[i].GetComponent<MeshRenderer>();
                    Material[] mats = ren.sharedMaterials;
                    if (mats.Length != 1)
                        continue;

                    if (!materials.ContainsKey(mats[0].name))
                    {
                        materials.Add(mats[0].name, mats[0]);
                    }

                    if (combine.ContainsKey(mats[0].name))
                    {
                        combine[mats[0].name].Add(tmpCom);
                    }
                    else
                    {
                        List<CombineInstance> ls = new List<CombineInstance>();
                        ls.Add(tmpCom);
                        combine[mats[0].name] = ls;
                    }

                    // Destroy waits until the end of the frame, so the Filters array still refers
                    // to live objects for the rest of this call.
                    Destroy(Filters[i].gameObject);
                }
            }
        }
        GameObject combineObj = new GameObject("Combine");
        combineObj.transform.localScale = Vector3.one;
        combineObj.transform.localPosition = Vector3.zero;
        // Only moved when there are at least three mesh filters.
        if (Filters.Length > 2)
            Filters[2].gameObject.transform.parent = combineObj.transform;  //因为两个浮框的坐标不同.
        int index = 0;
        foreach (var list in materials)
        {
            index++;
            GameObject obj = new GameObject(list.Key);
            obj.transform.parent = combineObj.transform;
            obj.transform.localPosition = Vector3.zero;
            var mf = obj.AddComponent<MeshFilter>();
            mf.mesh = new Mesh();
            if (!combine.ContainsKey(list.Key))
                continue;
            string name = list.Key.ToString();
            try
            {
                // This builds one submesh per group with each matrix applied; a failure is only
                // printed, and the renderer is still added.
                mf.mesh.CombineMeshes(combine[name].ToArray(), true, true);
            }
            catch (System.Exception e)
            {
                print(e);
            }
            MeshRenderer mr = obj.AddComponent<MeshRenderer>();
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            mr.sharedMaterial = list.Value;
            mr.receiveShadows = true;
            // Groups whose material name contains "Instance" are not recorded in returnMaterial,
            // and any existing "Default-Material (Instance)" child of Combine is destroyed.
            if (list.Key.Contains("Instance"))
            {
                if (combineObj.transform.Find("Default-Material (Instance)"))
                {
                    Destroy(combineObj.transform.Find("Default-Material (Instance)").gameObject);
                    index--;
                }
                continue;
            }
            if (!returnMaterial.ContainsKey(list.Key))
            {
                returnMaterial.Add(list.Key, list.Value);
            }
        }
        combineObj.transform.parent = transform;
    }
}
