/*
 * Adds a box height to the rectangle settings, clamped to 0..1000 before the base validation runs.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	public class BoxToolProperties : RectangleToolProperties
	{
		[TooltipAttribute("Height of a box")]
		public float height = 0.0f;

		public override void OnValidate()
		{
			height = Mathf.Clamp(height, 0.0f, 1000.0f);
			base.OnValidate();
		}
	}
}
