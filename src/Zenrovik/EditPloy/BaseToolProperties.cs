/*
 * Tool settings asset that passes each validation on to its owning tool's change hook.
 */
namespace Zenrovik.EditPloy
{
	using UnityEngine;


	[System.Serializable]
	public class BaseToolProperties : ScriptableObject
	{
		[System.NonSerialized]
		public IPropertiesChanged tool;

		public virtual void OnValidate()
		{
			if ( tool != null )
				tool.OnPropertiesChanged();
		}
	}
}
