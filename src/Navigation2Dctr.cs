/*
 * Sits on the minimap camera and runs once per InputEvt update, casting a ray from this camera
 * onto the floor layer. While the mouse is over the minimap and the minimap is open, the floor
 * under it gets the highlight colour in _SpecColor0, and its own colour is kept in color. That
 * colour goes back when the hover moves to another floor or the mouse leaves the minimap. A click
 * restores the colour and marks the minimap closed.
 */
using UnityEngine;

public class Navigation2Dctr : MonoBehaviour {
    /// <summary>
    /// Floor object currently highlighted.
    /// </summary>
    GameObject current;
    /// <summary>
    /// The hovered floor's own colour, while one is saved.
    /// </summary>
    Color32? color = null;
  
	// Use this for initialization
	void Start ()
    {
        // This subscribes here and unsubscribes in OnDestroy, so the handler is removed when this
        // object is destroyed.
        InputEvt.updateEvt += RayCheck;
    }

    void OnDestroy()
    {
        InputEvt.updateEvt -= RayCheck;
    }


    void RayCheck()
    {
        // The ray comes from this camera, so a point in the minimap maps onto the floor below it.
        Ray ray = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("FloorLayer"))) //只计算地板层碰撞点
        {
            if (Navigation2DView.InView())
            {
                Navigation2DView.NavigationType type = Navigation2DView.GetNav();
                // Once the minimap is closed, hovering does nothing.
                if (type == Navigation2DView.NavigationType.CLOSE)
                    return;

                if (hit.collider.gameObject.name.Contains("Floor"))
                {
                    // A different name means a new floor, so the old one gets its saved colour
                    // back first. Floors with the same name count as one.
                    if (current 
                        && current.name!= hit.collider.name)
                    { 
                        current.GetComponent<MeshRenderer>().material.SetColor("_SpecColor0", color.Value);
                        color = null;
                        current = null;
                    }
                    current = hit.collider.gameObject;
                    // The colour is read only while none is saved, so the highlight set in earlier
                    // frames is never saved as the floor's own colour.
                    if (color == null)
                    {
                        color = current.GetComponent<MeshRenderer>().material.GetColor("_SpecColor0");
                    }
                    current.GetComponent<MeshRenderer>().material.SetColor("_SpecColor0",ColorMgr.inCubeColor);
                    if (Input.GetMouseButtonDown(0))
                    {
                        Navigation2DView.SetNav(Navigation2DView.NavigationType.CLOSE);
                        if (current)
                        {   
                            {
                                // The colour is put back, but current and color stay set.
                                current.GetComponent<MeshRenderer>().material.SetColor("_SpecColor0", color.Value);
                            }
                        }
                        CommonUtils.SetErrorLog("点击选中区域，切换相机只显示此区域");
                    }
                }
                
            }
            else
            {
                // 恢复原先状态
                if (current )
                {
                    // Reached when the floor is hit but the mouse is outside the minimap; only a
                    // floor has a saved colour to restore. A ray that hits nothing leaves the
                    // highlight on.
                    if(current.name.Contains("Floor")) {
                        current.GetComponent<MeshRenderer>().material.SetColor("_SpecColor0", color.Value);
                        color = null;
                        current = null;
                    }
                }
            }
        }
    }
}
