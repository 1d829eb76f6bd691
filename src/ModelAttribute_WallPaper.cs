using System.Linq.Expressions;
using LitJson;
using script;
using script.common;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Holds no members.
/// </summary>
public class ModelAttribute_WallPaper
{
}
