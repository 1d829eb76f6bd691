/*
 * Implements an on-screen joystick. A press claims one pointer, dragging moves the thumb by the
 * offset from where the press began (clamped to half the pad width), and release recentres it.
 * Each LateUpdate turns that offset into values for two ETCAxis objects and runs their direct
 * actions while either value is non-zero.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TouchJoy : UIBase, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public static TouchJoy instance;
    /// 触摸区域的大小
    private Vector2 touchUiSize = new Vector2(250f, 250f);
    private float deviation = 20f;

    public RectTransform thisRectTrans;
    public RectTransform thumb;
    private Vector2 thumbPosition;
    /// <summary>
    /// -1 means no pointer owns the joystick; only events from the owning pointer move or release
    /// it.
    /// </summary>
    public int pointId = -1;

    ETCAxis axisX;
    ETCAxis axisY;
    private void Awake()
    {
        instance = this;
        thisRectTrans = this.transform as RectTransform;
        // The thumb must be the first child of the pad.
        thumb = transform.GetChild(0).GetComponent<RectTransform>();
    }

    public override bool Init(UIData data)
    { 
        return true;
    }

    protected override void Start()
    {
        base.Start();
        axisX = new ETCAxis();
        axisY = new ETCAxis();
        SetSizeAndPosition();
    }
    public void SetSizeAndPosition()
    {
        RectTransform panel = UIMain.share_panelTrans.parent.GetComponent<RectTransform>();
        //设置大小
        thisRectTrans.sizeDelta = touchUiSize;
        //设置位置
        thisRectTrans.anchoredPosition = new Vector2(panel.sizeDelta.x + deviation, deviation);
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        pointId = eventData.pointerId;
        OnDrag(eventData);
    }
    Vector2 tmpAxis;
    public void OnDrag(PointerEventData eventData)
    {
        if (pointId == eventData.pointerId)
        {
            float range = thisRectTrans.sizeDelta.x * 0.5f;
            // The offset is measured from the press point, not from the pad centre, and is floored
            // to whole pixels.
            thumbPosition = eventData.position - eventData.pressPosition;
            thumbPosition.x = Mathf.FloorToInt(thumbPosition.x);
            thumbPosition.y = Mathf.FloorToInt(thumbPosition.y);
            // Clamps the length to the radius: with the 250-wide pad, a drag of (300, 0) becomes
            // (125, 0).
            if (thumbPosition.magnitude > range)
            {
                thumbPosition = thumbPosition.normalized * range;
            }

            thumb.anchoredPosition = thumbPosition;
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (pointId == eventData.pointerId)
        {
            OnUp(true);
        }
    }
    void OnUp(bool real = true)
    {
        thumbPosition = Vector2.zero;
        thumb.anchoredPosition = Vector2.zero;

        pointId = -1;
    }

    // Set the joystick Axis
    void LateUpdate()
    {
        // Division happens before the 0.5 factor, so a full 125-pixel offset on a 250 pad gives
        // 125 / 250 * 0.5 = 0.25; X drives the X axis and Y drives Z.
        tmpAxis = thumbPosition / thisRectTrans.sizeDelta.x * 0.5f;
        axisX.UpdateAxis(tmpAxis.x, ETCAxis.AxisInfluenced.X);
        axisY.UpdateAxis(tmpAxis.y, ETCAxis.AxisInfluenced.Z);
         
        if (axisX.axisValue != 0f || axisY.axisValue != 0f)
        {
            axisX.DoDirectAction();
            axisY.DoDirectAction();
        }
    }
}
