// Stand-in for the Easy Touch Controls asset's ETCAxis: one joystick axis; while it is deflected it moves the transform it directs, if any.
using UnityEngine;

public class ETCAxis
{
    public enum AxisInfluenced { X, Y, Z }

    public float axisValue;
    public AxisInfluenced axisInfluenced;
    public Transform directTransform;
    public float speed = 1f;

    public void UpdateAxis(float value, AxisInfluenced influenced)
    {
        axisValue = value;
        axisInfluenced = influenced;
    }

    public void DoDirectAction()
    {
        if (directTransform == null) return;
        Vector3 axis = axisInfluenced == AxisInfluenced.X ? Vector3.right : axisInfluenced == AxisInfluenced.Y ? Vector3.up : Vector3.forward;
        directTransform.Translate(axis * axisValue * speed * Time.deltaTime, Space.Self);
    }
}
