/*
 * Holds the inset tool's settings: a thickness that can be set from typed text, plus a grouping
 * type and a switch for bridge edges.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	public class InsetToolProperties : BaseToolProperties
	{
		[Tooltip("How smaller or bigger the polygon is. This is a distance between the starting point and the current point.")]
        public float thickness;

		/// <summary>
		/// Parses the text as a number divided by 1000, so "25" gives a thickness of 0.025; text
		/// that does not parse resets thickness to 0 and returns false.
		/// </summary>
		internal bool SetProperties(string str_)
        {
			if (float.TryParse(str_, out float f))
			{
				thickness = f / 1000f;
				return true;
			}
			
			thickness = 0;
			return false;
        }
    }

	public class InsetToolPropertiesNoValidate : ScriptableObject
	{
		[Tooltip("This property is only available in Multiple Inset\n\n" +
			"• <b>Individual</b> -Each selected face is inset on its own.\n" +
			"• <b>Group</b> - Inset Tool operates on the region around selected faces")]
		public InsetType type;

		[Tooltip("Links corresponding edges between the original polygon and the inset polygon.")]
		public bool bridgeEdges = false;
	}
}
