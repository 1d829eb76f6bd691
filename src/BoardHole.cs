/*
 * Cuts openings into a generated slab. For each selected cabinet child whose name contains
 * "chutai", a cube sized to that child's BoxCollider is placed at the child and subtracted from
 * the slab's mesh with CSG, then destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardHole : MonoBehaviour
{
    public void CreateHole(List<GameObject> objs)
    {
        for (int i = 0; i < objs.Count; i++)
        {
            for (int j = 0; j < objs[i].transform.childCount; j++)
            {
                if (objs[i].transform.GetChild(j).name.Contains("chutai"))
                {
                    // The cube is parented to the child and set at its local origin. Its
                    // localScale becomes the collider's world-space bounds size, which the child's
                    // own scale then multiplies.
                    GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    obj.transform.SetParent(objs[i].transform.GetChild(j));
                    BoxCollider boxCollider = objs[i].transform.GetChild(j).GetComponent<BoxCollider>();
                    // A child without a BoxCollider ends the whole method, so later children and
                    // cabinets get no hole.
                    if (boxCollider == null)
                    {
                        Destroy(obj);
                        return;
                    }
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = boxCollider.bounds.size;
                    // Each result replaces the slab's sharedMesh.
                    GetComponent<MeshFilter>().sharedMesh = CSG.Subtract(gameObject, obj, false, false);
                    // Destroy takes effect at the end of the frame, after the subtraction has used
                    // the cube.
                    Destroy(obj);
                }
            }
        }
    }
}
