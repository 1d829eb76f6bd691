/*
 * Routes mouse, bound and visibility events through static events. A lazily created single
 * instance subscribes its own Bound and VisibleCtr on first access. VisibleCtr, reached through
 * mVisibleCtr, switches the structure ray tool, the hole tool and the selected cube's outline in
 * 2D view, while Bound hands two-point bounds to DragRectMgr. CleanData destroys the objects
 * collected in BoundList.
 */
using System.Collections.Generic;
using UnityEngine;

public class MBaseEvent
{
    public static event MBaseDelegateEvent BaseEvent;
    public static event BoundPointDelegateEvent BoundEvent;
    public static event UnVisibleEvent VisiEvent;

    public List<GameObject> BoundList = new List<GameObject>();
    
    private float doorWindth;
    public float distance;
    private int cubeID;
    private GameObject cubeObj;
    public float DoorWindth
    {
        get { return doorWindth; }
        set
        {
            doorWindth = value;
        }
    }
    public int CubeID { get { return cubeID; } set { cubeID = value; } }

    public GameObject CubeObj
    {
        get { return cubeObj; }
        set { cubeObj = value; }
    }
    private static MBaseEvent instane;
    public static MBaseEvent Instane
    {
        get
        {
            // First access creates the instance and attaches its handlers to BoundEvent and
            // VisiEvent; later accesses reuse it, so they are attached once.
            if (instane == null)
            {
                instane = new MBaseEvent();
                BoundEvent += instane.Bound;
                VisiEvent += instane.VisibleCtr;
            }
            return instane;
        }
    }

    public bool mAttach(Object sender, MEventType.EventType type,Vector3 mousePosi)
    {
        // BaseEvent is invoked without a null check, so the call throws NullReferenceException
        // when nothing is subscribed.
        return BaseEvent(type, sender,mousePosi);
    }

    public void mBound(GameObject obj, MEventType.EventType type)
    {
        // Calls Bound directly rather than through BoundEvent.
        Bound(obj, type);
    }

    public void mVisibleCtr(MEventType.EngineType type, bool bl)
    {
        if (VisiEvent != null)
        {
            VisiEvent(type, bl);
        }
    }


    public void CleanData()
    {
        for (int i = 0; i < BoundList.Count; i++)
        {
            UnityEngine.Object.Destroy(BoundList[i]);
        }
        BoundList.Clear();
    }

    public void ScaleCtr(GameObject obj, Vector3 defaultSize)
    {
        float yG = 0f;
        float wallThickness = DHConfig.wallWidth;
        Vector3 size = obj.GetComponent<BoxCollider>().size;
        // Example: wallWidth 0.24 and collider depth 1 give a z scale of 0.24 + 0.12 = 0.36.
        yG = (wallThickness / size.z);
        obj.transform.localScale = new Vector3(defaultSize.x, defaultSize.y,
            yG + DHConfig.wallWidth / 2);
        Debug.Log("添加门洞+尺寸");
    }

    void Bound(GameObject obj, MEventType.EventType type)
    {
        switch (type)
        {
            case MEventType.EventType.NUM_TWO:
                DragRectMgr.GetTwoBoundPos(obj);
                break;
            case MEventType.EventType.NUM_FOUR:
                break;
            case MEventType.EventType.NUM_SIX:
                break;
            default:
                break;
        }
    }

    void VisibleCtr(MEventType.EngineType type, bool bl)
    {
        // Acts only in 2D view: NONE applies bl to both tools and to the cube outline, HOLE and
        // JIEGOU show one tool and hide the other, and DOOR_WINDOW does nothing.
        if (EnumList.viewMode == Enums.ViewType.TwoD)
        {
            switch (type)
            {
                case MEventType.EngineType.NONE:
                    JieGouRayline.InitMgr(bl);
                    JieGouAddHole.VisibleCtr(bl);
                    if (cubeObj)
                    {
                        if (cubeObj.GetComponent<OpenGLOutLine>())
                        {
                            cubeObj.GetComponent<OpenGLOutLine>().enabled = bl;
                        }
                    }
                    break;

                case MEventType.EngineType.HOLE:
                    JieGouAddHole.VisibleCtr(bl);
                    JieGouRayline.InitMgr(false);
                    break;

                case MEventType.EngineType.JIEGOU:
                    JieGouRayline.InitMgr(bl);
                    JieGouAddHole.VisibleCtr(false);
                    break;
                case MEventType.EngineType.DOOR_WINDOW:
                    break;
            }
        }

    }

    private void InitMgr()
    {
        JieGouRayline.InitMgr(false);
        JieGouAddHole.VisibleCtr(false);
        if (cubeObj)
        {
            if (cubeObj.GetComponent<OpenGLOutLine>())
            {
                cubeObj.GetComponent<OpenGLOutLine>().enabled = false;
            }
        }
    }


}
