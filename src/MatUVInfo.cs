/*
 * Holds the texture layout of a surface (tile size, line width, offset, rotation, alignment), and
 * a wrapper that ties that layout to a GameObject, its textures and a material slot index. The
 * copy constructors give each copy its own MatUVInfo but share the texture list and image id list
 * by reference. MainTex is built lazily through HouseDeco when it is empty, so setting it to null
 * forces a rebuild on the next read.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatUVInfo
{
    public List<string> mainTexIds;//图片ID数组
    public Enums.ProgramMapType programMapType;//程序自带贴图类型
    public Enums.AlignmentType aliType;
    public float width;
    public float height;
    public float lineWidth;
    public float ofstX;
    public float ofstY;
    public float angle;

    public MatUVInfo() { }
    public MatUVInfo(MatUVInfo info)
    {
        // The list reference is shared with the source, so ids added or removed through either
        // object show in both.
        mainTexIds = info.mainTexIds;
        programMapType = info.programMapType;
        aliType = info.aliType;
        width = info.width;
        height = info.height;
        lineWidth = info.lineWidth;
        ofstX = info.ofstX;
        ofstY = info.ofstY;
        angle = info.angle;
    }
}

public class MatInfoEx
{
    public Enums.YZ_type YZ_Type;
    public GameObject obj;
    public List<Texture> texs;
    public Texture origTex;
    public Texture profileTex;
    public float Scale_x;
    public float Scale_y;
    public MatUVInfo matUVInfo = new MatUVInfo();
    private Texture mainTex;

    private int matID;

    /// <summary>
    /// Copies the source's settings but binds them to another object; MatID, Scale_x and Scale_y
    /// are not copied and start at 0.
    /// </summary>
    public MatInfoEx(GameObject obj, MatInfoEx info)
    {
        YZ_Type = info.YZ_Type;
        this.obj = obj;
        this.texs = info.texs;
        // Reading info.MainTex builds the source's tile texture first if it has none, so the copy
        // takes whatever that build returns.
        this.MainTex = info.MainTex;
        this.profileTex = info.profileTex;
        this.origTex = info.origTex;
        matUVInfo = new MatUVInfo(info.matUVInfo);
    }

    /// <summary>
    /// With only the list and object given, the layout is a 0.6 by 0.6 tile, line width 1, no
    /// offset or rotation, aligned left-up.
    /// </summary>
    public MatInfoEx(List<Texture> _textures, GameObject _obj, Enums.YZ_type _YZType = Enums.YZ_type.ProgramTex,
                     Enums.AlignmentType _alignment = Enums.AlignmentType.LeftUp, float offsetX = 0f, float offsetY = 0f, float _angle = 0f,
                     float _lineWidth = 1, float _width = 0.6f, float _height = 0.6f, Texture2D _mainTex = null)
    {
        YZ_Type = _YZType;
        obj = _obj;
        matUVInfo.width = _width;
        matUVInfo.height = _height;
        matUVInfo.aliType = _alignment;
        matUVInfo.lineWidth = _lineWidth;
        matUVInfo.ofstX = offsetX;
        matUVInfo.ofstY = offsetY;
        matUVInfo.angle = _angle;
        MainTex = _mainTex;
        texs = _textures;
    }

    /// <summary>
    /// Leaves obj null; the brush passes this copy to SetMat together with the clicked object,
    /// which fills it in.
    /// </summary>
    public MatInfoEx(MatInfoEx info)
    {
        YZ_Type = info.YZ_Type;
        texs = info.texs;
        MainTex = info.MainTex;
        profileTex = info.profileTex;
        origTex = info.origTex;
        matUVInfo = new MatUVInfo(info.matUVInfo);
    }

    public Texture MainTex
    {
        get
        {
            if (mainTex == null)
            {
                mainTex = HouseDeco.CreareTileTex(this);
            }
            return mainTex;
        }

        set
        {
            mainTex = value;
        }
    }

    public int MatID
    {
        get
        {
            // Negative ids are reset to 0 when read, so callers that index render.materials with
            // MatID get 0 instead.
            if (matID < 0) matID = 0;
            return matID;
        }

        set
        {
            matID = value;
        }
    }
}
