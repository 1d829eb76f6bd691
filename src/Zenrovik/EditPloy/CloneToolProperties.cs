using System;
using UnityEngine;

namespace Zenrovik.EditPloy
{
	[System.Serializable]
	public class CloneToolProperties : BaseToolProperties
	{
		/// <summary>
		/// The distance of an edge where the clones will be placed.
		/// </summary>
		[Tooltip("The distance of an edge where the clones will be placed.")]
		public float distance;
		/// <summary>
		/// Divide - Creates clones arranged evenly between the starting point and the end point of the edge.Multiply - Makes clones along the edge.The distance between the clones is the value of Distance property in Properties.
		/// </summary>
		[Tooltip("<b>Divide</b> - Creates clones arranged evenly between the starting point and the end point of the edge.\n<b>Multiply</b> - Makes clones along the edge.The distance between the clones is the value of Distance property in Properties.")]
		public CloneArrangement arrangement;
		/// <summary>
		/// The number of clones
		/// </summary>
		[Tooltip("The number of clones")]
		public int number = 1;

		public CloneToolProperties()
		{
		}

		public override void OnValidate()
		{
			base.OnValidate();
		}
	}
}
