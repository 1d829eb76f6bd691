/*
 * Sphere tool settings: defaults to 12 segments and clamps segments to 3 through 64 before base
 * validation.
 */
using System;

namespace Zenrovik.EditPloy
{
	[Serializable]
	public class SphereToolProperties : DiskToolProperties
	{
		public SphereToolProperties()
		{
			this.segment = 12;
		}

		public override void OnValidate()
		{
			this.segment = UnityEngine.Mathf.Clamp(this.segment, 3, 64);
			base.OnValidate();
		}
	}
}
