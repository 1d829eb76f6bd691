/*
 * Draws a status panel in the top-left corner of the scene view. It shows the current tool name,
 * the selected vertex, edge and polygon counts, and the total polygon and triangle counts. It
 * draws only when the status HUD setting is on and edit mode is active. The three text styles are
 * created on the first draw and reused by later calls.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	public class StatusViewer
	{
		private static void InitGUIStyle()
		{
			StatusViewer.titleStyle_ = new GUIStyle
			{
				normal = new GUIStyleState
				{
					textColor = Color.white
				},
				fontSize = 16,
				fontStyle = FontStyle.Bold
			};
			StatusViewer.itemStyle_ = new GUIStyle
			{
				normal = new GUIStyleState
				{
					textColor = Color.white
				},
				fontSize = 14
			};
			StatusViewer.valueStyle_ = new GUIStyle
			{
				normal = new GUIStyleState
				{
					textColor = Color.white
				},
				fontSize = 14,
				fontStyle = FontStyle.Bold
			};
		}

		public static void OnSceneGUI()
		{
			if (!UModelerSettings.displayStatusHud || !EditPolyEx.IsEditMode())
			{
				return;
			}
			// Only titleStyle_ is checked because InitGUIStyle creates all three styles together.
			if (StatusViewer.titleStyle_ == null)
			{
				StatusViewer.InitGUIStyle();
			}
			string text = string.Empty;
			// Without a current tool the name cell stays empty.
			if (EditPolyEx.CurrentTool)
			{
				text = ToolFactory.FindDisplayName(ToolFactory.FindToolIdentifier(EditPolyEx.CurrentTool));
			}
			// Labels and values are parallel arrays paired by index in the loops below, so both
			// must keep the same length and order.
			string[] array = new string[]
			{
				"Current Tool",
				"Selected Vertices",
				"Selected Edges",
				"Selected Polygons",
				"Total Polygons",
				"Total Tris"
			};
			string[] array2 = new string[]
			{
				text,
				EditPolyEx.SelectedElements.VertexCount.ToString(),
				EditPolyEx.SelectedElements.EdgeCount.ToString(),
				EditPolyEx.SelectedElements.PolygonCount.ToString(),
				EditPolyEx.Context.GetTotalPolygonCount().ToString(),
				EditPolyEx.Context.totalTriangleCount.ToString()
			};
			// The height grows with the row count: 45 plus 15.1 per row, which is 135.6 for six
			// rows.
			Rect rect = new Rect(2f, 2f, 280f, 45f + (float)array.Length * 15.1f);
			Color backgroundColor = GUI.backgroundColor;
			GUI.backgroundColor = StatusViewer.bgColor_;
			// A button with no text serves as the translucent panel background. The previous
			// background colour is restored right after, so later GUI keeps its colour.
			GUI.Button(rect, string.Empty);
			GUI.backgroundColor = backgroundColor;
			// The contents are inset 3 units from the panel's corner.
			rect.x += 3f;
			rect.y += 3f;
			GUILayout.BeginArea(rect);
			GUILayout.Label(EditorDecl.Name + " Status", StatusViewer.titleStyle_, new GUILayoutOption[0]);
			GUILayout.Space(6f);
			GUILayout.BeginHorizontal(new GUILayoutOption[0]);
			GUILayout.BeginVertical(new GUILayoutOption[0]);
			for (int i = 0; i < array.Length; i++)
			{
				GUILayout.Label(array[i], StatusViewer.itemStyle_, new GUILayoutOption[0]);
			}
			GUILayout.EndVertical();
			GUILayout.BeginVertical(new GUILayoutOption[0]);
			for (int j = 0; j < array2.Length; j++)
			{
				GUILayout.Label(array2[j], StatusViewer.valueStyle_, new GUILayoutOption[0]);
			}
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}

		private static GUIStyle titleStyle_ = null;

		private static GUIStyle itemStyle_ = null;

		private static GUIStyle valueStyle_ = null;

		private static Color bgColor_ = new Color(0.3f, 0.3f, 0.3f, 0.5f);
	}
}
