/*
 * Y handle of the gizmo: it registers itself with OperateTool, forwards mouse press, drag and
 * release as GameCtr states 0, 1 and 2, and turns to face the camera each frame.
 */
using UnityEngine;

public class Ytool : MonoBehaviour
{
    void Awake()
    {
        OperateTool.AddDispatch(transform, new LisbaryData()
        {
            toolType = OperateTool.ToolType.Ytool,
            InitColor = GetComponent<Renderer>().material.color
        });
    }
    void OnMouseEnter()
    {
        OperateTool.OnMouseEnter(transform );
    }
    void OnMouseExit()
    {
        OperateTool.Exit(transform, 0);
    }
    void OnMouseDown()
    {
        OperateTool.GameCtr(transform, 0);
    }
    void OnMouseDrag()
    {
        // flag is shared by all instances and stays true from a drag until the button is released.
        flag = true;
        OperateTool.GameCtr(transform, 1);
    }
    void OnMouseUp()
    {
        flag = false;
        OperateTool.GameCtr(transform, 2);
    }
    public static bool flag=false;
    private void Update()
    {
        Vector3 formDir = new Vector3(Camera.main.transform.position.x - this.transform.position.x, 0, Camera.main.transform.position.z - this.transform.position.z);
        // Faces the horizontal direction to the camera, then the quaternion adds a 90 degree turn
        // about X.
        this.gameObject.transform.rotation = Quaternion.FromToRotation(Vector3.forward, formDir) * new Quaternion(0.7071068f, 0, 0, 0.7071068f);
    }
}
