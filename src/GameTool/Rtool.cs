/*
 * Wires up the transform gizmo. GameToolMgr registers its own transform and the Target, Back and
 * Bar objects with OperateTool under their tool types, and attaches Ytool and Rtool to the two
 * handle objects, which then register themselves. Rtool forwards its mouse press, drag and release
 * to OperateTool.GameCtr as states 0, 1 and 2. A drag or release over a "hengliang" selection in
 * Free view also updates the run state.
 */
using UnityEngine;

namespace GameTool {
    public class GameToolMgr : MonoBehaviour
    {
        public GameObject Ytool;
        public GameObject Rtool;
        public GameObject Back;
        public GameObject Bar;
        public GameObject Target;
        /// <summary>
        /// Every object must be registered here before GameCtr is called on it, because GameCtr
        /// looks it up in the pool and the dictionary throws for unknown transforms; Back and Bar
        /// get a fully transparent initial color.
        /// </summary>
        void Awake()
        {
            Ytool.AddComponent<Ytool>();
            Rtool.AddComponent<Rtool>();
            OperateTool.AddDispatch(transform, new LisbaryData()
            {
                toolType = OperateTool.ToolType.None,
                InitColor = new Color32(0, 0, 0, 0),
            });
            OperateTool.AddDispatch(Target.transform, new LisbaryData()
            {
                toolType = OperateTool.ToolType.Target,
                InitColor = new Color32(0, 0, 0, 0),
            });
            OperateTool.AddDispatch(Back.transform, new LisbaryData()
            {
                toolType = OperateTool.ToolType.Back,
                InitColor = new Color32(0, 0, 0, 0),
            });
            OperateTool.AddDispatch(Bar.transform, new LisbaryData()
            {
                toolType = OperateTool.ToolType.Bar,
                InitColor = new Color32(0, 0, 0, 0),
            });
        }

        /// <summary>
        /// Start runs after every Awake, so Back and Bar are already registered here; state -1
        /// skips GameCtr's press logic and only hides them.
        /// </summary>
        void Start()
        {
            OperateTool.GameCtr(Back.transform, -1);
            OperateTool.GameCtr(Bar.transform, -1);
        }

    }
    public class Rtool : MonoBehaviour
    {
        void Awake()
        {

            // The current material color becomes the color OperateTool restores when the cursor
            // leaves this handle.
            OperateTool.AddDispatch(transform, new LisbaryData()
            {
                toolType = OperateTool.ToolType.Rtool,
                InitColor = GetComponent<Renderer>().material.color
            });
        }
        void OnMouseEnter()
        {
            OperateTool.OnMouseEnter(transform);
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
            OperateTool.GameCtr(transform, 1);
            // The run state is changed only for a "hengliang" selection in first-person (Free) view with
            // the cursor off the GUI.
            if (JieGouDrag.lastEelecObj == null) { return; }
            if (JieGouDrag.lastEelecObj.name.Contains("hengliang")&&EnumList.viewMode== Enums.ViewType.Free&& !ShareFunction.CursorOnGUI) {
                ModelAttribute_Struc.runingEnd = ModelAttribute_Struc.RuningEnd.Runing;
            }
        }
        void OnMouseUp()
        {
            OperateTool.GameCtr(transform, 2);
            if (JieGouDrag.lastEelecObj == null) { return; }
            // On release the JIEGOU visibility is switched back on and the run state is marked
            // End.
            if (JieGouDrag.lastEelecObj.name.Contains("hengliang") && EnumList.viewMode == Enums.ViewType.Free && !ShareFunction.CursorOnGUI) {
                MBaseEvent.Instane.mVisibleCtr(MEventType.EngineType.JIEGOU, true);
                ModelAttribute_Struc.runingEnd = ModelAttribute_Struc.RuningEnd.End;
            }
        }
    }


}
