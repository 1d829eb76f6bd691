/*
 * A plain value pairing a position with a snap status.
 */
using UnityEngine;

namespace Zenrovik.EditPloy
{
	public struct SCandidateForSnap
	{
		public Vector3 pos;
		public ESnapStatus snapStatus;

		public SCandidateForSnap(Vector3 _pos, ESnapStatus _snapStatus)
		{
			pos = _pos;
			snapStatus = _snapStatus;
		}
	}
}
