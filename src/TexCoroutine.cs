/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using AnalyticGeometry2D;
using Zenrovik.EditPloy;

public class TexCoroutine : MonoBehaviour
{

}
