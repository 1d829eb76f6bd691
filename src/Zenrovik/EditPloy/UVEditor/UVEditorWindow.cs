/*
 * Runs the UV editor as a single full-screen overlay. Open creates the one instance, sizes the
 * viewport to the screen, subscribes to editor messages and hooks OnGUI onto InputEvt.updateEvt;
 * Close undoes those steps in reverse. Each OnGUI pass draws toolbar buttons, lets keys switch the
 * gizmo or tool, maps the mouse to UV space and forwards presses, drags, moves and wheel input to
 * the current tool, then redraws. Display sets the orthographic camera from its distance and
 * layers the preview texture, grid, axis labels, tool overlay, axes, gizmo and cursor. The preview
 * texture is cached in UVEditor.previewTexture and rebuilt only after it is cleared.
 */
using System;
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{

internal class UVEditorWindow
{
	public UVEditorWindow()
	{
	}

	public static void EditorMsgCallback(UModelerMessage message)
	{
		switch (message)
		{
		case UModelerMessage.EnterEditor:
			UVEditor.Init();
			UVEditorWindow.UpdatePreview();
			break;
		case UModelerMessage.LeaveEditor:
			UVEditor.Leave();
			break;
		case UModelerMessage.UndoRecord:
			UVEditorSettings.UndoRecord();
			break;
		case UModelerMessage.UndoRedoPerformed:
			UVEditor.UndoRedoPerformed();
			break;
		case UModelerMessage.Unwrapped:
		case UModelerMessage.SelectedElements:
			UVEditor.SyncSelection();
			break;
		// The cached preview is cleared first, since UpdatePreview returns early while one exists.
		case UModelerMessage.MaterialChanged:
			UVEditor.previewTexture = null;
			UVEditorWindow.UpdatePreview();
			break;
		}
	}

	/// <summary>
	/// The single instance. Null means closed, and Open reuses it rather than making another.
	/// </summary>
	static UVEditorWindow window_;

	/// <summary>
	/// True while the window is open; it then covers the screen and takes the mouse.
	/// </summary>
	public static bool IsOpen
	{
		get { return window_ != null; }
	}

	/// <summary>
	/// Opens the window over the screen for the model being edited, on the last UV tool (the
	/// polygon tool at first), with the UVs of the mesh selection selected.
	/// </summary>
	public static void Open()
	{
		if (EditPolyEx.Context == null)
		{
			return;
		}
		if (window_ == null)
		{
			window_ = new UVEditorWindow();
			UVEditor.viewPort = new Rect(0f, 0f, Screen.width, Screen.height);
			window_.OnEnable();
			// OnGUI runs on each update event of InputEvt from here until Close removes it.
			InputEvt.updateEvt += window_.OnGUI;
		}
		// A repeated Open skips the setup above but still restores a tool when none is current and
		// resyncs the selection.
		if (UVEditor.currentTool == null)
		{
			UVEditor.SwitchToPrevTool();
		}
		UVEditor.SyncSelection();
	}

	public static void Close()
	{
		if (window_ == null)
		{
			return;
		}
		// Unhooked first so OnGUI is not called during or after the teardown below.
		InputEvt.updateEvt -= window_.OnGUI;
		UVEditor.Leave();
		window_.OnDisable();
		window_ = null;
	}

	public static void RepaintAll()
	{
	}

	private void OnEnable()
	{
		UVEditor.Init();
		UModelerEditor.EditorMsgCallback += new UModelerEditor.UModelerEditorCallback(EditorMsgCallback);
	}

	private void OnDisable()
	{
		UModelerEditor.EditorMsgCallback -= new UModelerEditor.UModelerEditorCallback(EditorMsgCallback);
		UVEditor.Release();
	}

	/// <summary>
	/// Returns true when the key was consumed, which makes OnGUI skip mouse handling and drawing
	/// for that event. OnGUI calls this only when a tool is current, so currentTool is non-null
	/// here. Delete switches to the cancel tool, and W, E, R and T pick the translation, rotate,
	/// scale and rect gizmos. Other keys go to the tool first, and Space is swallowed even when the
	/// tool ignores it.
	/// </summary>
	private bool ReceiveKeyInput()
	{
		Event current = Event.current;
		if (current.type != EventType.KeyDown)
		{
			return false;
		}
		if (current.keyCode == KeyCode.Delete)
		{
			UVEditor.SwitchTool(UVToolFactory.FindToolIdentifier(typeof(CancelTool)));
			return true;
		}
		if (current.keyCode == KeyCode.W)
		{
			UVEditorSettings.gizmoType = EUVGizmoType.Translation;
			UVEditor.currentTool.UpdateGizmo();
			return true;
		}
		if (current.keyCode == KeyCode.E)
		{
			UVEditorSettings.gizmoType = EUVGizmoType.Rotate;
			UVEditor.currentTool.UpdateGizmo();
			return true;
		}
		if (current.keyCode == KeyCode.R)
		{
			UVEditorSettings.gizmoType = EUVGizmoType.Scale;
			UVEditor.currentTool.UpdateGizmo();
			return true;
		}
		if (current.keyCode == KeyCode.T)
		{
			UVEditorSettings.gizmoType = EUVGizmoType.Rect;
			UVEditor.currentTool.UpdateGizmo();
			return true;
		}
		
		if (UVEditor.currentTool.OnKeyDown(current.keyCode))
		{
			return true;
		}
		if (current.keyCode == KeyCode.Space)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// One pass a frame: the toolbar (a button for each UV tool), the keys, then the mouse in UV
	/// space for the current tool, and the drawing.
	/// </summary>
	private void OnGUI()
	{
		for (int i = 0; i < ToolbarPanel.tools.Count; i++)
		{
			if (GUILayout.Button(ToolbarPanel.tools[i].displayName))
			{
				UVEditor.SwitchTool(ToolbarPanel.tools[i].Identifier);
			}
		}
		UVBaseTool tool = UVEditor.currentTool;
		Event current = Event.current;
		// The short-circuit keeps ReceiveKeyInput from running without a tool.
		if (tool == null || ReceiveKeyInput())
		{
			return;
		}
		Vector2 uv = UVEditor.ToWorldCoord(current.mousePosition);
		switch (current.type)
		{
		case EventType.MouseDown:
			// LMBDown_ records a left press seen here, so drags and the release reach the tool
			// only after a matching press.
			if (current.button == 0)
			{
				LMBDown_ = true;
				tool.OnLMBDown(uv);
			}
			break;
		case EventType.MouseDrag:
			// A middle-button drag pans the view even while a left press is active.
			if (current.button == 2)
			{
				OnWheelDrag();
			}
			else if (LMBDown_)
			{
				tool.OnMouseDrag(uv);
			}
			break;
		case EventType.MouseUp:
			if (current.button == 0 && LMBDown_)
			{
				LMBDown_ = false;
				tool.OnLMBUp(uv);
			}
			break;
		case EventType.MouseMove:
			tool.OnMouseMove(uv);
			break;
		case EventType.ScrollWheel:
			OnScrollWheel();
			break;
		}
		// Reached for every event not consumed by a key, including layout and repaint events.
		UVGizmoHandler.Update();
		Display();
	}

	private void Update()
	{
	}

	public void Display()
	{
		UVEditorWindow.UpdatePreview();
		UVEditor.mainCamera.aspect = UVEditor.viewPort.width / UVEditor.viewPort.height;
		// The orthographic size equals the camera's distance from the z = 0 plane, so moving the
		// camera along z is the zoom.
		UVEditor.mainCamera.orthographicSize = Mathf.Abs(UVEditor.mainCamera.gameObject.transform.position.z);
		
		this.ClearBackground();
		DrawTexture();
		GL.PushMatrix();
		// Later calls draw over earlier ones, so the grid lies under the tool overlay, axes, gizmo
		// and cursor.
		DrawGrid();
		DisplayAxisText();
		if (UVEditor.currentTool != null)
		{
			UVEditor.currentTool.Display();
		}
		DrawAxes();
		UVGizmoHandler.Display();
		UVCrossCursor.Display();
		GL.PopMatrix();
	}

	private void ClearBackground()
	{
	}

	private void OnScrollWheel()
	{
		if (UVEditor.currentTool != null)
		{
			UVEditor.currentTool.OnMouseScrollWheel(Event.current.delta.y);
		}
		// Step size scales with camera distance and is clamped to the zoom speed limits, and its
		// sign follows the wheel. Example: delta 3 at distance 2 gives 0.06 before clamping.
		float zoomStep = Mathf.Sign(Event.current.delta.y) * Mathf.Clamp(Mathf.Abs(Event.current.delta.y * UVEditor.cameraDistance * 0.01f), UVEditor.kMinZoomSpeed, UVEditor.kMaxZoomSpeed);
		UVEditor.mainCamera.gameObject.transform.position -= UVEditor.mainCamera.gameObject.transform.forward * zoomStep;
		// Keeps z negative and its magnitude just inside the camera limits, which in turn bounds
		// the orthographic size set in Display.
		UVEditor.mainCamera.gameObject.transform.position = new Vector3(UVEditor.mainCamera.gameObject.transform.position.x, UVEditor.mainCamera.gameObject.transform.position.y, -Mathf.Clamp(Mathf.Abs(UVEditor.mainCamera.gameObject.transform.position.z), UVEditor.kMinCameraZ + 0.001f, UVEditor.kMaxCameraZ - 0.001f));
		// Marks the event used so later GUI code does not act on the same wheel input.
		Event.current.Use();
	}

	private void OnWheelDrag()
	{
		if (Event.current.button != 2)
		{
			return;
		}
		if (UVEditor.currentTool != null)
		{
			UVEditor.currentTool.OnWheelDrag();
		}
		// Converts the pixel delta to a fraction of the screen, with x widened by the aspect, then
		// scales by twice the camera distance. Example: 100 px across a 1000 px screen at aspect
		// 1.6 and distance 2 gives 1.6*0.1*4 = 0.64 units.
		Vector2 panDelta = new Vector2(UVEditor.mainCamera.aspect * Event.current.delta.x / (float)Screen.width, Event.current.delta.y / (float)Screen.height) * UVEditor.cameraDistance * 2f;
		UVEditor.mainCamera.gameObject.transform.position += -(UVEditor.mainCamera.gameObject.transform.right * panDelta.x) + UVEditor.mainCamera.gameObject.transform.up * panDelta.y;
		Event.current.Use();
	}

	private void DrawAxes()
	{
		if (!UVEditorSettings.showAxes)
		{
			return;
		}
		UVEditor.colorMaterial.SetPass(0);
		// GL.Begin(1) is GL.LINES and GL.Begin(4) is GL.TRIANGLES, matching DrawLine's two
		// vertices and DrawTriangle's three.
		GL.Begin(1);
		GL.Color(Color.red);
		UVEditorUtil.DrawLine(Vector3.zero, Vector3.right);
		GL.Color(Color.green);
		UVEditorUtil.DrawLine(Vector3.zero, Vector3.up);
		GL.End();
		GL.Begin(4);
		GL.Color(Color.red);
		UVEditorUtil.DrawArrowHead(Vector3.zero, Vector3.right, -0.9f, -0.4f);
		GL.Color(Color.green);
		UVEditorUtil.DrawArrowHead(Vector3.zero, Vector3.up, -0.9f, -0.4f);
		GL.End();
	}

	private void DrawGrid()
	{
		UVEditor.colorMaterial.SetPass(0);
		GL.Begin(1);
		float orthographicSize = UVEditor.mainCamera.orthographicSize;
		float halfViewWidth = orthographicSize * UVEditor.mainCamera.aspect;
		float gridSpacing = 0.0625f * (float)MathUtil.ComputeClosest2Power(UVEditor.cameraDistance);
		Vector3 viewCenter = new Vector3(UVEditor.mainCamera.gameObject.transform.position.x, UVEditor.mainCamera.gameObject.transform.position.y, 0f);
		GL.Color(Color.white * UVEditor.gridLightness);
		// Each of the four loops starts at 0 and steps outward to the view edge. A line therefore
		// always passes through the UV origin and the lines stay fixed in UV space as the view
		// pans; the lines at 0 are drawn twice.
		for (float lineUpY = 0f; lineUpY < viewCenter.y + orthographicSize; lineUpY += gridSpacing)
		{
			UVEditorUtil.DrawLine(new Vector3(viewCenter.x - halfViewWidth, lineUpY, 0f), new Vector3(viewCenter.x + halfViewWidth, lineUpY, 0f));
		}
		for (float lineDownY = 0f; lineDownY > viewCenter.y - orthographicSize; lineDownY -= gridSpacing)
		{
			UVEditorUtil.DrawLine(new Vector3(viewCenter.x - halfViewWidth, lineDownY, 0f), new Vector3(viewCenter.x + halfViewWidth, lineDownY, 0f));
		}
		for (float lineRightX = 0f; lineRightX < viewCenter.x + halfViewWidth; lineRightX += gridSpacing)
		{
			UVEditorUtil.DrawLine(new Vector3(lineRightX, viewCenter.y - orthographicSize, 0f), new Vector3(lineRightX, viewCenter.y + orthographicSize, 0f));
		}
		for (float lineLeftX = 0f; lineLeftX > viewCenter.x - halfViewWidth; lineLeftX -= gridSpacing)
		{
			UVEditorUtil.DrawLine(new Vector3(lineLeftX, viewCenter.y - orthographicSize, 0f), new Vector3(lineLeftX, viewCenter.y + orthographicSize, 0f));
		}
		GL.End();
	}

	private void DrawTexture()
	{
		int selectedMaterialIdx = UVEditorSettings.selectedMaterialIdx;
		// Nothing is drawn when the texture is hidden, the index is -1 or past the material list,
		// or no preview exists yet.
		if (!UVEditorSettings.showTexture || selectedMaterialIdx == -1)
		{
			return;
		}
		if (selectedMaterialIdx >= EditPolyEx.Context.editablePoly.materials.Count)
		{
			return;
		}
		Texture previewTexture = UVEditor.previewTexture;
		if (previewTexture == null)
		{
			return;
		}
		// Ratio of short to long side, 0..1; the long side fills one UV unit. For 512×256: shortToLongRatio =
		// 0.5, shown over (0,0)-(1,0.5).
		float shortToLongRatio = (float)((previewTexture.width <= previewTexture.height) ? previewTexture.width : previewTexture.height) / (float)((previewTexture.width <= previewTexture.height) ? previewTexture.height : previewTexture.width);
		Vector3 zero = UVEditor.ToScreenCoord(Vector3.zero);
		Vector3 farCorner = UVEditor.ToScreenCoord((previewTexture.width <= previewTexture.height) ? new Vector3(shortToLongRatio, 1f, 0f) : new Vector3(1f, shortToLongRatio, 0f));
		
		// Screen y runs downward, so the UV top (farCorner.y) is the rect's top and the height is zero.y
		// - farCorner.y.
		GUI.DrawTexture(new Rect(zero.x, farCorner.y, farCorner.x - zero.x, zero.y - farCorner.y), previewTexture);
	}


	/// <summary>
	/// Builds the preview once and keeps it in UVEditor.previewTexture, and callers that need a
	/// rebuild set that to null first. The snapshot takes the size of the material's _MainTex or
	/// _NormalMap, or 128×128 when it has neither.
	/// </summary>
	public static void UpdatePreview()
	{
		if (UVEditor.previewTexture != null)
		{
			return;
		}
		int selectedMaterialIdx = UVEditorSettings.selectedMaterialIdx;
		// The last test guards a stale index after materials were removed, as DrawTexture does.
		if (selectedMaterialIdx == -1 || EditPolyEx.Context == null || EditPolyEx.Context.MeshRenderer == null || EditPolyEx.Context.MeshRenderer.sharedMaterials == null
			|| selectedMaterialIdx >= EditPolyEx.Context.MeshRenderer.sharedMaterials.Length)
		{
			return;
		}
		Material material = EditPolyEx.Context.MeshRenderer.sharedMaterials[selectedMaterialIdx];
		if (material == null)
		{
			return;
		}
		Texture texture = UVEditorUtil.FindValidTexture(material);
		int texWidth  = texture != null ? texture.width  : 128;
		int texHeight = texture != null ? texture.height : 128;
		UVEditor.previewTexture = UVEditor.matSnapShot.Shot(material, texWidth, texHeight);
	}

	private void DisplayAxisText()
	{
		if (!UVEditorSettings.showAxes)
		{
			return;
		}
		GUIStyle guistyle = new GUIStyle();
		guistyle.normal.textColor = Color.white * 0.75f;
		// Label offsets are multiplied by cameraDistance, so they stay proportional to it rather
		// than fixed in UV units.
		Vector3 xLabelPos = UVEditor.ToScreenCoord(Vector3.right + UVEditor.cameraDistance * (Vector3.up * 0.02f + Vector3.right * 0.01f));
		GUI.Label(new Rect(xLabelPos.x, xLabelPos.y, 50f, 10f), "(1,0)", guistyle);
		Vector3 yLabelPos = UVEditor.ToScreenCoord(Vector3.up + UVEditor.cameraDistance * (Vector3.up * 0.033f - Vector3.right * 0.03f));
		GUI.Label(new Rect(yLabelPos.x, yLabelPos.y, 50f, 10f), "(0,1)", guistyle);
	}

	private static uint refreshCounter_;
	private bool LMBDown_;

}
}
