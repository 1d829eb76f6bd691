/*
 * Runs a small inset panel whose range camera looks down at the floor near the cursor. Start sizes
 * and places the panel, wires its two buttons, creates the camera from a Resources prefab if none
 * is assigned, fits the camera's viewport to the panel and measures its footprint. Each Update, in
 * the 2D view or under YingZhuang, casts from the cursor onto FloorLayer and moves the camera
 * according to DrawHouseUnit's draw type.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchWindow : UIBase
{
    public static TouchWindow instance;
    public bool isDraPoint = false;

    [SerializeField] Image rangeImage;

    public Button drawLineBut;
    public Button setPointBut;
    public GameObject touchRangeCam;

    RectTransform rangeImageRectTran;
    Vector2 scrennWH;
    //初始化位置
    int dev = 20;
    /// <summary>
    /// Panel size in UI units; with dev 20, the panel's anchored position becomes (320, 20).
    /// </summary>
    Vector2 parenRectSize = new Vector2(300, 250);
    public float RangeCamHight = 4f;
    float minDis = 0.1f;
    RaycastHit hit;
    Vector2 touchCamFileDis;
    private void Awake()
    {
        instance = this;
    }

    public override bool Init(UIData data)
    {
        return true;
    }

    protected override void Start()
    {
        base.Start();
        rangeImageRectTran = rangeImage.GetComponent<RectTransform>();
        scrennWH = transform.parent.GetComponent<RectTransform>().sizeDelta;
        RectTransform selfRectTran = this.GetComponent<RectTransform>();
        selfRectTran.sizeDelta = parenRectSize;
        selfRectTran.anchoredPosition = new Vector2(selfRectTran.sizeDelta.x + dev, dev);
        Vector2 parentRectTranSize = selfRectTran.sizeDelta;
        float rangeImageAnChorY = rangeImageRectTran.anchorMax.y;
        // Subtracting the width gives the panel's lower-left corner: (320 - 300, 20) = (20, 20).
        Vector2 selfRectPos = new Vector2(selfRectTran.anchoredPosition.x - parentRectTranSize.x, selfRectTran.anchoredPosition.y);
        //rangeCaMRectPos(Viewport rect)  0~1  左下角为起始（0,0） pos从左下角开始算起的位置
        drawLineBut.onClick.AddListener(delegate { Message_Deal.OnDrawHouseHold(); });
        setPointBut.onClick.AddListener(delegate
        {
            DrawHouseUnit.SetActive(false);
        });
        if (touchRangeCam == null)
        {
            GameObject obj = Resources.Load("TouchRangeCamera/TouchRangeCamera") as GameObject;
            Resources.UnloadUnusedAssets();
            touchRangeCam = GameObject.Instantiate(obj);
            touchRangeCam.name = "touchRangeCam";
            touchRangeCam.transform.position = Vector3.zero;
            // Tilting 90 degrees about X points the camera straight down, so its right maps to
            // world X and its up to world Z, which Update relies on.
            touchRangeCam.transform.eulerAngles = new Vector3(90f, 0f, 0f);
        }
        // Converts to 0..1 viewport units. On a 1920 by 1080 parent, the origin is (20/1920,
        // 20/1080) and the width is 300/1920. The height keeps only the part below rangeImage's
        // top anchor, so an anchorMax.y of 0.8 gives 200/1080.
        Vector2 rangeRectPos = new Vector2(selfRectPos.x / scrennWH.x, selfRectPos.y / scrennWH.y);
        Vector2 rangeCamRectSize = new Vector2(parentRectTranSize.x / scrennWH.x, (parentRectTranSize.y * rangeImageAnChorY) / scrennWH.y);
        touchRangeCam.GetComponent<Camera>().rect = new Rect(rangeRectPos, rangeCamRectSize);

        Vector3[] camFileDisPoints = GetCorners(1f);
        // The footprint is the full width and height of the view one unit from the camera, taken
        // from corners 0 to 1 and 0 to 2. With a 60 degree field of view and aspect 1.2, it is
        // about 1.39 by 1.15.
        touchCamFileDis = new Vector2(Vector3.Distance(camFileDisPoints[0], camFileDisPoints[1]), Vector3.Distance(camFileDisPoints[0], camFileDisPoints[2]));
    }

    private void Update()
    {
        if (EnumList.viewMode == Enums.ViewType.TwoD ||
            EnumList.payProject == EnumList.PayProjec.YingZhuang)
        {
            Vector3 mousePos = Input.mousePosition;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(mousePos), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("FloorLayer")))
            {
                // When not drawing, it jumps when the cursor is far away; otherwise it creeps toward the
                // cursor once it leaves the footprint.
                if (DrawHouseUnit.unique.drawType == Enums.DrawType.None)
                {
                    Vector3 camPos = touchRangeCam.transform.position;//相机的位置
                    // The footprint diagonal plus minDis; with the 1.39 by 1.15 footprint this is
                    // about 1.81 + 0.1 = 1.91.
                    float offHypotenuse = Mathf.Sqrt(touchCamFileDis.x * touchCamFileDis.x + touchCamFileDis.y * touchCamFileDis.y) + minDis;
                    //update cam pos 
                    if (Vector3.Distance(touchRangeCam.transform.position, new Vector3(hit.point.x, touchRangeCam.transform.position.y, hit.point.z)) > offHypotenuse)
                    {
                        touchRangeCam.transform.position = new Vector3(hit.point.x, hit.point.y + RangeCamHight, hit.point.z);
                    }
                    else
                    {
                        // X is checked against the footprint width and Z against its height. A
                        // cursor 0.8 to the right of the camera passes the 0.69 half width, so the
                        // camera steps 0.1 toward it each frame.
                        if (hit.point.x > camPos.x + touchCamFileDis.x / 2f || hit.point.x < camPos.x - touchCamFileDis.x / 2f
                            || hit.point.z > camPos.z + touchCamFileDis.y / 2f || hit.point.z < camPos.z - touchCamFileDis.y / 2f)
                        {
                            Vector3 camPosOff = new Vector3(hit.point.x, touchRangeCam.transform.position.y, hit.point.z) - touchRangeCam.transform.position;
                            Vector3 dir = camPosOff.normalized;
                            touchRangeCam.transform.position += dir * minDis;
                        }
                    }
                }
                else if (DrawHouseUnit.unique.drawType == Enums.DrawType.Free)
                {
                    // While free drawing, the camera follows the cursor exactly; any other draw
                    // type leaves it still.
                    touchRangeCam.transform.position = new Vector3(hit.point.x, hit.point.y + RangeCamHight, hit.point.z);
                }
            }
        }
    }
    /// <summary>
    /// Builds the view-plane corners at the given distance along the camera's forward from half the
    /// vertical field of view and the aspect ratio, so their spacing depends only on those values
    /// and the distance.
    /// </summary>
    Vector3[] GetCorners(float distance)
    {
        var corners = new Vector3[4]; // Left Top, Right Top, Left Bottom, Right Bottom
        var fieldOfView = touchRangeCam.GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad;
        var aspectRatio = touchRangeCam.GetComponent<Camera>().aspect;
        var height = distance * Mathf.Tan(fieldOfView);
        var width = height * aspectRatio;
        corners[0] = touchRangeCam.transform.position - touchRangeCam.transform.right * width;
        corners[0] += touchRangeCam.transform.up * height;
        corners[0] += touchRangeCam.transform.forward * distance;
        corners[1] = touchRangeCam.transform.position + touchRangeCam.transform.right * width;
        corners[1] += touchRangeCam.transform.up * height;
        corners[1] += touchRangeCam.transform.forward * distance;
        corners[2] = touchRangeCam.transform.position - touchRangeCam.transform.right * width;
        corners[2] -= touchRangeCam.transform.up * height;
        corners[2] += touchRangeCam.transform.forward * distance;
        corners[3] = touchRangeCam.transform.position + touchRangeCam.transform.right * width;
        corners[3] -= touchRangeCam.transform.up * height;
        corners[3] += touchRangeCam.transform.forward * distance;
        return corners;
    }
}
