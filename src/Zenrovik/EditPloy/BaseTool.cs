namespace Zenrovik.EditPloy
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using System.IO;
	/// <summary>
	/// Base for every editing tool: Start and End bracket its active life, input arrives through
	/// the OnXxx hooks, and settings live in two ScriptableObjects that are loaded on Start and
	/// saved on End.
	/// </summary>
	public abstract class BaseTool : ScriptableObject, IPropertiesChanged, IRulerEdges
	{
		 protected BaseToolProperties properties_;
		 ScriptableObject propertiesNoValidate_;

		 /// <summary>
		 /// Cast goes through object so any T compiles; a T that does not match the stored instance
		 /// throws InvalidCastException, and a null properties_ yields null for reference types.
		 /// </summary>
		 public T Properties<T>()
		 {
			 return (T)(object)properties_;
		 }

		 public T PropertiesNoValidate<T>()
		 {
			 return (T)(object)propertiesNoValidate_;
		 }

		 Transform cursorIcon;
		 /// <summary>
		 /// Created lazily on first read, so touching this property always yields an instance and
		 /// never returns null.
		 /// </summary>
		 protected Transform CursorIcon
		 {
			 get {
				if (cursorIcon == null)
				{
					var obj = Resources.Load<GameObject>("WallLine2D/VirtualCursor");
					cursorIcon = GameObject.Instantiate(obj).transform;
					cursorIcon.transform.SetParent(CommonUtils.SetCanvas());
					cursorIcon.localScale = new Vector3(0.65f,0.65f,0.65f);
				}
				return cursorIcon;
			}
		 }

		 
		 // Add a hook to properly initialize a tool.
		 public virtual void Start () { 
			// Clears the previous tool's gizmo, vertex boxes and camera before this tool's saved
			// settings are loaded.
			EditorUtil.HideGlobalGizmo();
			EditPolyEx.SelectedElements.ClearVertexBoxes();
		    EditPolyEx.CurrentCamera = null;
			GizmoHandler.Destroy();

			if (properties_ != null)
				EditorUtil.LoadObject(properties_);
			if (propertiesNoValidate_ != null)
				EditorUtil.LoadObject(propertiesNoValidate_);
			// Paired with Ruler.Remove in End; a tool that skips base.Start never supplies guide
			// lines.
			Ruler.Add((IRulerEdges)this);
			UModelerSettings.GatherUModelers();
		}
		 
		 // Add a hook to clean up after a tool is chosen and no longer current.
		 public virtual void End () {
			if (properties_ != null)
				EditorUtil.SaveObject(properties_);
			if (propertiesNoValidate_ != null)
				EditorUtil.SaveObject(propertiesNoValidate_);
			
			// Reading CursorIcon here instantiates the icon if it was never made, so End always
			// creates and then destroys one.
			if(CursorIcon)
				GameObject.Destroy(CursorIcon.gameObject);
			// Clear runs after Remove, so guide lines from every source are dropped, not just this
			// tool's.
			Ruler.Remove((IRulerEdges)this);
			Ruler.Clear();
		}
		 
		 //Add a hook to update per frame.
		 public virtual void Update () { }
		 public virtual void OnLMBDown() { }
		 public virtual void OnLMBUp() {}
		 public virtual void OnMouseDrag() { }
		 public virtual void OnMouseMove() {
			if (EditPolyEx.Context == null)
				return;

			// The canvas is switched for the test below; the using block is expected to restore it
			// on exit.
			using(new CanvasReconstructor(null)){
				EditPolyEx.Context.EditableMesh.Canvas = 1;
				if(EditPolyEx.Context.EditableMesh.GetPolygonCount() == 0)
				{
					EditPolyEx.Context.EditableMesh.Canvas = 0;
					//获取一个最近的距离。
					float distance = 3e+10f;
					EditPolyEx.Context.EditableMesh.FindPolygon(EditPolyEx.LocalRay, out distance, EditPolyEx.Context.LocalToWorldMatrix);

					// Holding Shift keeps the current object instead of picking another one under
					// the cursor.
					if(!EditorUtil.IsShiftDown())
						EditorUtil.SelectOtherUModelerObject(distance);
				}
			}
			
		}

		 public virtual bool OnMouseScrollWheel(float delta) { return false; }
		 public virtual bool OnKeyUp(KeyCode keycode) { return false; }
		 /// <summary>
		 /// Escape cancels and Space finishes; any other key is reported as unhandled so callers
		 /// can pass it on.
		 /// </summary>
		 public virtual bool OnKeyDown( KeyCode keycode ) 
		 { 
			if ( keycode == KeyCode.Escape )
			{
				Cancel();
				return true;
			}
			else if ( keycode == KeyCode.Space )
			{
				Done();
				return true;
			}
			else
			{
				return false;
			}
		 }

		 //Add a hook to render the tool in OnGUI. 
		 // e.g. To show the mouse position or selctor.   
		 public virtual void Display() { }

		 //Add a hook to render the tool in OnRenderObject. 
		 // e.g. To show Outlining the picked polygon.   
		 public virtual void DisplayGL() { }

		 //Determines whether the gizmo should be repositioned upon undo or redo operation. 
		 // Implementing this function is strongly recommended.
		 public virtual bool ShouldUpdatePivot() { return false; }

		 // Add a hook when a value of properties has been changed in tool settings panel
		 public virtual void OnPropertiesChanged() { }
		 
		 public virtual void UpdateGizmo() {
			GizmoHandler.Destroy();
		}
		 
		// Add a hook to perform nesessary jobs after an undo or redo operation has been performed.
		// e.g. Reset vertex boxes.     
		public virtual void JobsAfterUndo() { 
			// Undo may leave the ruler list without this tool, so it is added again.
			UpdateGizmo();
			Ruler.Add((IRulerEdges)this);
		}

		// Used to display guteline during editing by mouse.
		// return ruler or guideline array for current editing state
		public virtual List<RulerEdge> GetRulerEdges() { return null; }

		// Determines whether this tool is an edit tool or not.
		// The vertex boxes are not displayed if the tool is not an edit tool. 
		public virtual ToolMode GetToolMode() { return ToolMode.EditMode; }

		
		 public virtual bool OnInspectorGUI(bool display = true) 
		 { 
			return false;
		 }

		 public virtual BaseTool Tool { get { return this; } }

		 protected virtual void Done () { }
		 protected virtual void Cancel () { }
		 public virtual void ResetVertexBoxes() { }

		 /// <summary>
		 /// With nothing selected the gizmo is removed rather than placed at an empty centre.
		 /// </summary>
		 protected virtual void CreateGizmo(EGizmoType gizmoType)
		 {
			 if ( EditPolyEx.SelectedElements.Count == 0 )
			 {
				 GizmoHandler.Destroy();
				 return;
			 }
			 UModelerSettings.gizmoType = gizmoType;
			 GizmoHandler.Create( gizmoType,
				 EditPolyEx.SelectedElements.CalculateCenterPos(),
				 EditPolyEx.SelectedElements.CalculateAverageNormal(),
				 StartTransform, this.Transform, FinishTransform );
		 }
		 protected virtual void StartTransform() { }
		 protected virtual void FinishTransform() { }
		 protected virtual void Transform(Vector3 move_offset, Quaternion rot_offset, Vector3 scale_offset) { }

		 /// <summary>
		 /// Either type may be null to go without that settings object; only the first gets a back
		 /// link to the tool, so only it raises OnPropertiesChanged.
		 /// </summary>
		 protected void SetProperties(System.Type propertiesType)
		 {
			SetProperties(propertiesType, null);
		 }

		 protected void SetProperties(System.Type propertiesType, System.Type properties1Type)
		 {
			properties_ = propertiesType == null ? null : CreateInstance(propertiesType) as BaseToolProperties;
			if ( properties_ != null )
				properties_.tool = this;
				
			propertiesNoValidate_ = properties1Type == null ? null : CreateInstance(properties1Type);
		 }

		public virtual void OnInputRefresh() {
		}


		 // You can give arguments via string.    
		 // e.g. mode quad     
		 public virtual void SetPropertie(string str) {
			Debug.Log("未实现重写");
		}
	}
}
