/*
 * Adds a cylinder height to the disk properties, clamped to 0–1000 before the base checks run.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	public class CylinderToolProperties : DiskToolProperties
	{
		[Tooltip("A height of a cylinder")]
		public float	height = 0.0f;

		public override void OnValidate() 
		{ 	
			height  = Mathf.Clamp(height, 0f, 1000f);
			
			base.OnValidate();
		}
	}
}
