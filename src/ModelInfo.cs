/*
 * Attaches a CurrentGoodInfo record to a game object as a component.
 */
using UnityEngine;
using script;
using script.common;
using LitJson;


public class ModelInfo : MonoBehaviour {

	public CurrentGoodInfo info = new CurrentGoodInfo();
	
}
