using UnityEngine;

namespace Zenrovik.EditPloy
{
	/// <summary>
	/// Shared static colors for tool drawing; orange, for example, draws the clone tool's ruler
	/// edge.
	/// </summary>
	public class ColorSet
	{
		public static Color orange		= new Color(1f, 0.65f, 0f);
		public static Color lightRed	= new Color(1f, 0.5f, 0.5f);
		public static Color lightBlue	= new Color(0.25f, 0.25f, 0.7f);
		public static Color strongBlue	= new Color(0.1f, 0.1f, 0.8f);
		public static Color darkGray	= new Color(0.25f, 0.25f, 0.25f);

		public ColorSet()
		{
		}
	}
}
