/*
 * Flips every selected polygon as soon as the tool starts, then switches straight back to the
 * default tool; with no polygon selected it only shows a warning.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
	[Tool(EToolGroup.Tweak, true, "", shortcutKeycode=KeyCode.H, desc="Flips the selected polygon. Select Invert Face tool after selecting polygons you want to flip.", docwebsite= "https://tool-docs.example/tweaktools.html#invert-face-tool", priority = 0)]
	public class InvertFaceTool : BaseTool
	{
		public InvertFaceTool()
		{
		}

		public override void Start()
		{
			List<SimplePolygon> polygons = EditPolyEx.SelectedElements.GetPolygonList();
			if( polygons != null )
			{
				// Performs a flip sequentially.
				for( int i=0; i<polygons.Count; ++i )
					polygons[ i ].Invert();

				// Recompiles the mesh context and the selection after all flips so both reflect
				// the inverted polygons.
				EditPolyEx.Context.CompileAll();
                EditPolyEx.SelectedElements.Compile();
			}
			else
				EditorUtil.WarningDialog("Flip Tool : At least a polygon should be selected.");

			EditPolyEx.SwitchToolToDefault();
		}

		public override ToolMode GetToolMode()
		{
			// Immediate mode matches Start doing all of the work at once.
			return ToolMode.ImmediateMode;
		}
	}
}
