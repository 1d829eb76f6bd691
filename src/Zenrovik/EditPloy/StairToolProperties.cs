/*
 * Stair settings added to the box properties: wide-step and reverse toggles and the rise per step.
 * Validation keeps the rise at 0.05 or more before the base checks run.
 */
using System;
using UnityEngine;

namespace Zenrovik.EditPloy
{
	[Serializable]
	internal class StairToolProperties : BoxToolProperties
	{
		public override void OnValidate()
		{
			this.rise = Mathf.Max(this.rise, 0.05f);
			base.OnValidate();
		}

		[Tooltip("Rotates the stair by 90 degrees.")]
		public bool wideStep;

		[Tooltip("Reverses the front and back.")]
		public bool reverse;

		[Tooltip("Distance between two neighbor treads.")]
		public float rise = 0.33f;
	}
}
