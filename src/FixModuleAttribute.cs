/*
 * Fixes up custom cabinet meshes after loading. FixUV gives each renderer a texture picked by the
 * digits in its material name, then rebuilds each mesh's UVs as a flat projection of its vertex
 * positions. FixModule2 works through the boards recorded for a module in ClosetTools.dicClosets.
 * It undoes stretching along each board's thinnest axis and pulls the board back to the position
 * saved before scaling, using a temporary scale parent from ClosetTools.SetScaleParent.
 */
using Alchemy;
using System.Text.RegularExpressions;
using UnityEngine;

public class FixModuleAttribute  {

    // 定制模型 UV 调整
    public static void FixUV(GameObject module) {
        MeshRenderer[] rList = module.GetComponentsInChildren<MeshRenderer>();
        MeshFilter[] fList = module.GetComponentsInChildren<MeshFilter>();
        // Removes every non-digit from the material name and loads "objT/mat" plus those digits
        // from Resources, e.g. "wood_12 (Instance)" becomes "objT/mat12"; if nothing loads, the
        // as-cast leaves mainTexture null.
        for (int i = 0; i < rList.Length; i++) {
            MeshRenderer rend = rList[i];
            string mName = rend.material.name;
            mName = Regex.Replace(mName, "[^0-9]+", string.Empty);
            rend.material.mainTexture = Resources.Load("objT/mat" + mName) as Texture2D;
        }

        // Replaces each mesh's UVs with vertex x plus either y or z, so texture density follows
        // world-like units instead of the authored layout.
        for (int j = 0; j < fList.Length; j++) {
            MeshFilter mf = fList[j];
            Vector2[] uvs = mf.mesh.uv;
            Vector3 size = mf.mesh.bounds.size;
            // Picks the larger of the y and z bound extents as the second UV axis, e.g. size (1,
            // 2, 0.5) gives (x, y) and size (1, 0.5, 2) gives (x, z).
            bool isWH = size.y > size.z ? true : false;		// 以长高方向为主方向
            for (int i = 0; i < mf.mesh.uv.Length; i++) {
                Vector3 vertex = mf.mesh.vertices[i];
                uvs[i] = new Vector2(vertex.x, isWH ? vertex.y : vertex.z);
            }
            mf.mesh.uv = uvs;
        }
    }


    /// <summary>
    /// Requires the module to be a key in ClosetTools.dicClosets and each child renderer's object
    /// to be a key in its boards map; otherwise the Dictionary indexers throw KeyNotFoundException.
    /// </summary>
    public static void FixModule2(GameObject module) {
        MeshRenderer[] rEnds = module.GetComponentsInChildren<MeshRenderer>();
        BoxData mData = ClosetTools.dicClosets[module];
        foreach (MeshRenderer item in rEnds) {
            BoxData bd = mData.boards[item.gameObject];
            Vector3 befScalePos = bd.befScalePos;
            // The thinnest bound axis is taken as the board's thickness; only that axis gets its
            // scale reset to the original size.
            MinAxis minAxis = ClosetTools.GetMinAxisOfBoard(item.bounds.size);
            GameObject newScaleParent = ClosetTools.SetScaleParent(bd.box, true); 
            Vector3 scale = newScaleParent.transform.localScale;
            Vector3 oriSize = bd.oriSize;
            switch (minAxis) {
                case MinAxis.XAxis:
                    // Scale is original thickness over current thickness, e.g. oriSize.x 0.018 and
                    // bounds x 0.036 give scale.x 0.5.
                    scale.x = bd.oriSize.x / item.bounds.size.x; break;
                case MinAxis.YAxis:
                    scale.y = bd.oriSize.y / item.bounds.size.y; break;
                case MinAxis.ZAxis:
                    scale.z = bd.oriSize.z / item.bounds.size.z; break;
            }
            // Taken before the new scale is applied, so oriSize now holds the
            // original-minus-current size difference per axis.
            oriSize -= bd.box.GetComponent<MeshRenderer>().bounds.size;
            newScaleParent.transform.localScale = scale;
            float dis_x = befScalePos.x - newScaleParent.transform.position.x;
            float dis_y = befScalePos.y - newScaleParent.transform.position.y;
            float dis_z = befScalePos.z - newScaleParent.transform.position.z;
            // Drift beyond 0.0001 on the thickness axis is fixed by shifting the box by the size
            // difference; on any other axis it is fixed by shrinking the parent's scale there and
            // snapping it back to befScalePos.
            if (Mathf.Abs(dis_x) > 0.0001f) {
                Vector3 befPos = bd.box.transform.position;
                if (minAxis == MinAxis.XAxis) {
                    befPos.x -= oriSize.x;
                    bd.box.transform.position = befPos;
                } else {
                    Vector3 scale_tmp = newScaleParent.transform.localScale;
                    // World size divided by parent scale gives size per unit scale; e.g. bounds x
                    // 1.0 at scale 2 gives 0.5, so dis_x 0.05 lowers scale.x by 0.1 / 0.5 = 0.2,
                    // to 1.8.
                    float bSize_tmp = item.bounds.size.x / scale_tmp.x;
                    scale_tmp.x -= dis_x * 2 / bSize_tmp;
                    newScaleParent.transform.localScale = scale_tmp;
                    newScaleParent.transform.position = bd.befScalePos;
                }
            }
            if (Mathf.Abs(dis_y) > 0.0001f) {
                Vector3 befPos = bd.box.transform.position;
                if (minAxis == MinAxis.YAxis) {
                    befPos.y -= oriSize.y;
                    bd.box.transform.position = befPos;
                } else {
                    Vector3 scale_tmp = newScaleParent.transform.localScale;
                    float bSize_tmp = item.bounds.size.y / scale_tmp.y;
                    scale_tmp.y -= dis_y * 2 / bSize_tmp;
                    newScaleParent.transform.localScale = scale_tmp;
                    newScaleParent.transform.position = bd.befScalePos;
                }
            }
            if (Mathf.Abs(dis_z) > 0.0001f) {
                Vector3 befPos = bd.box.transform.position;
                if (minAxis == MinAxis.ZAxis) {
                    befPos.z -= oriSize.z;
                    bd.box.transform.position = befPos;
                } else {
                    Vector3 scale_tmp = newScaleParent.transform.localScale;
                    float bSize_tmp = item.bounds.size.z / scale_tmp.z;
                    scale_tmp.z -= dis_z * 2 / bSize_tmp;
                    newScaleParent.transform.localScale = scale_tmp;
                    newScaleParent.transform.position = bd.befScalePos;
                }
            }
            // Hands the temporary scale parent back with false, after every axis of this board is
            // adjusted.
            ClosetTools.SetScaleParent(newScaleParent, false);
        }
    }

}
