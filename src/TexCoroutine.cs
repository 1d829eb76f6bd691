using System;
using UnityEngine;
using WELVEBEX;
using PDollarGestureRecognizer;
using Object = UnityEngine.Object;
using AnalyticGeometry2D;
using Zenrovik.EditPloy;
using MyClass;

/// <summary>
/// Empty component kept as an attachable host.
/// </summary>
public class TexCoroutine : MonoBehaviour
{

}
