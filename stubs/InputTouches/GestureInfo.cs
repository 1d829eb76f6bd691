// Stand-in for the Input.Touches gesture asset, written for this project: the drag and pinch event data that the camera's gesture handlers take.

/// <summary>A drag gesture: how far the touch moved this frame, in pixels.</summary>
public class DragInfo
{
    public UnityEngine.Vector2 delta;
}

/// <summary>A pinch gesture: how much the distance between the two touches changed this frame.</summary>
public class PinchInfo
{
    public float magnitude;
}
