/*
 * Handles two input paths for picking a replacement material. On UI Button objects, hovering
 * previews the material of the combineObj child that shares this object's name, and clicking
 * commits it by setting EnumList.tihuan to YES; previews stop once that flag is YES. On objects
 * with a Renderer in the Free editor style, mouse hover tints the material and a press hands it to
 * UITihuanMaterial.mat. mBackTex puts back the texture captured in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class MouseEnter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public GameObject combineObj;
    public String m_name;
    public Color iniColor;
    public Color inColor;
    public Color uicolor;
    [NonSerialized]
    public Texture2D mInitTex;
    // Use this for initialization
    void Start()
    {
        // Overrides any inspector value for the hover tint.
        inColor = new Color32(184, 255, 190, 255);
        if (gameObject.GetComponent<Renderer>())
        {
            mInitTex = gameObject.GetComponent<Renderer>().material.mainTexture as Texture2D;
        }
    }
    /// <summary>
    /// Restores the main texture captured in Start and returns it. The result is null if there was
    /// no Renderer or if its texture was not a Texture2D.
    /// </summary>
    public Texture2D mBackTex()
    {
        if (gameObject.GetComponent<Renderer>())
        {
            gameObject.GetComponent<Renderer>().material.mainTexture = mInitTex;
        }
        return mInitTex;
    }
    public void OnPointerEnter(PointerEventData data)
    {
        if (EnumList.payProject != EnumList.PayProjec.YiGui && gameObject.GetComponent<Button>() && EnumList.tihuan == EnumList.TiHuanMaterial.NO && combineObj)
        {
            // combineObj must have a child named exactly like this object that holds a
            // MeshRenderer, or this lookup throws.
            MessageInterface<MessageDef.OnTiHuanMaterialMat>.Dispatch(new MessageDef.OnTiHuanMaterialMat() { arg_mat = combineObj.transform.Find(name).GetComponent<MeshRenderer>().material });
            UITihuanMaterial.Enter();
        }
    }
    public void OnPointerExit(PointerEventData data)
    {
        if (EnumList.payProject != EnumList.PayProjec.YiGui && gameObject.GetComponent<Button>() && EnumList.tihuan == EnumList.TiHuanMaterial.NO)
        {
            UITihuanMaterial.Exit(uicolor);
        }
    }
    public void OnPointerClick(PointerEventData data)
    {
        if (EnumList.payProject != EnumList.PayProjec.YiGui && gameObject.GetComponent<Button>())
        {
            EnumList.tihuan = EnumList.TiHuanMaterial.YES;
            MessageInterface<MessageDef.OnTiHuanMaterialMat>.Dispatch(new MessageDef.OnTiHuanMaterialMat() { arg_mat = combineObj.transform.Find(name).GetComponent<MeshRenderer>().material });
            UITihuanMaterial.Exit(uicolor);
        }
    }
    /// <summary>
    /// OnMouse callbacks need a Collider on this object; m_name records the last hovered object.
    /// </summary>
    void OnMouseEnter()
    {
        if (gameObject.GetComponent<Renderer>() && MaterialTiHuanController.styleModel == MaterialTiHuanController.EditorStyle.Free)
        {
            gameObject.GetComponent<Renderer>().material.SetColor("_Color", inColor);
            m_name = transform.name;
        }
    }
    void OnMouseExit()
    {
        if (gameObject.GetComponent<Renderer>() && MaterialTiHuanController.styleModel == MaterialTiHuanController.EditorStyle.Free)
        {
            gameObject.GetComponent<Renderer>().material.SetColor("_Color", iniColor);
        }
    }
    void OnMouseDown()
    {
        if (gameObject.GetComponent<Renderer>() && MaterialTiHuanController.styleModel == MaterialTiHuanController.EditorStyle.Free)
        {
            UITihuanMaterial.mat = gameObject.GetComponent<Renderer>().material;
            EnumList.tihuan = EnumList.TiHuanMaterial.YES;
        }
    }
}
