/*
 * Gives scene objects tag-based behaviour: a static field holds the one selected instance, and a
 * mouse release in the 2D view toggles selection. Selecting a FLOOR object opens the room panel
 * for its index, and deselecting it closes the panel. While Tile's tiling mode is active,
 * rendering runs the optional RendAction and outlines the object Tile is dragging or has selected.
 * Ceramic tiles register as Tile snap points in Start. On destroy they are removed from the snap
 * set and from the current edit region's created objects, and Tile.num is decremented.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenrovik.EditPloy;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;
using AnalyticGeometry2D;
using Enums;

public class ObjectMeta : MonoBehaviour
{
    public Action RendAction;
    public AnalyticGeometry2D.Point index;
    private static ObjectMeta selected;
    /// <summary>
    /// 要切换材质的物体
    /// key:obj的名字
    /// value:材质编号
    /// </summary>
    static Dictionary<string, int> vg;

    void Start()
    {
        switch (tag)
        {
            case "YZ_ceramicTile":
                Tile.AddAttachPoint(gameObject);
                break;
        }
    }
    /// <summary>
    /// Releases over a UI element are ignored, so clicks on panels do not select objects behind
    /// them; only the TwoD view mode reaches selection.
    /// </summary>
    private void OnMouseUp()
    {
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        switch (EnumList.viewMode)
        {
            case Enums.ViewType.TwoD:
                Selecte();
                break;
            case Enums.ViewType.ThreeD:
                {
                    break;
                }
            default:
                break;
        }
    }

    void Selecte()
    {
        if (UModelerEditor.twoD)
        {
            return;
        }
        // Clicking the selected object again deselects it; clicking another first deselects the
        // previous one, so at most one room panel is open at a time.
        if (this == selected)
        {
            UnSelecte();
            return;
        }
        else
        {
            if (selected != null)
            {
                selected.UnSelecte();
            }
            selected = this;
        }
        switch (tag)
        {
            case "FLOOR":
                HouseMng.OpenRoomPanel(index);
                break;
            case "tile_floor":
            case "tile_cube":
                break;
        }
    }
    public void UnSelecte()
    {
        if (selected != this)
            return;
        selected = null;
        switch (tag)
        {
            case "FLOOR":
                HouseMng.CloseRoomPanel();
                break;
            case "tile_floor":
            case "tile_cube":
                break;
        }
    }

    void OnRenderObject()
    {
        if (Tile.Active)
        {
            if (RendAction != null)
                RendAction();
            if (gameObject == Tile.dragObj || gameObject == Tile.seltObj)
            {
                Tile.DrawGird(gameObject);
            }
        }
    }

    void OnDestroy()
    {

        MatsUtil.Remove(name);
        switch (tag)
        {
            case "tile_cube":
            case "tile_floor":
            case "PinHua":
            case "YZ_DecoratingLine":
            case "YZ_KickingLine":
            case "YZ_BoDa":
                break;
            case "YZ_ceramicTile":
                {
                    if (EditRegion.curEditRg != null && EditRegion.curEditRg.createdObjs.ContainsKey(name))
                        EditRegion.curEditRg.createdObjs.Remove(name);
                    Tile.num--;
                    Tile.DeleteAttachPoint(gameObject);
                }
                break;

        }
    }
}
