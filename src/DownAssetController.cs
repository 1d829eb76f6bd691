using UnityEngine;

/// <summary>
/// Holds the root object that every downloaded model is placed under ("Model").
/// </summary>
public class DownAssetController
{
    public static GameObject Model { get; set; }
}
