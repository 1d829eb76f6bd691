using UnityEngine;

/// <summary>
/// Moves the orthographic camera it sits on while the closet views are shown: the right or middle
/// mouse button drags the view, the wheel zooms it.
/// </summary>
public class YiGuiCamerCtr : MonoBehaviour
{
    public float zoomSpeed = 2f;
    public float minSize = 1f;
    public float maxSize = 50f;
    Camera cam;
    Vector3 lastMouse;

    void Awake()
    {
        cam = GetComponent<Camera>();
    }

    void Update()
    {
        if (cam == null || !cam.orthographic)
        {
            return;
        }
        if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
        {
            lastMouse = Input.mousePosition;
        }
        if (Input.GetMouseButton(1) || Input.GetMouseButton(2))
        {
            Vector3 delta = cam.ScreenToWorldPoint(lastMouse) - cam.ScreenToWorldPoint(Input.mousePosition);
            transform.position += delta;
            lastMouse = Input.mousePosition;
        }
        float wheel = Input.GetAxis("Mouse ScrollWheel");
        if (wheel != 0)
        {
            cam.orthographicSize = Mathf.Clamp(cam.orthographicSize - wheel * zoomSpeed, minSize, maxSize);
        }
    }
}
