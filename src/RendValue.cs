using UnityEngine;

/// <summary>
/// Material and light values of one shader type (or one light fixture type) while rendering.
/// LightingBoxValueManager loads them from LightingBox/RendValue/{type name} and writes them to
/// the materials (_Metallic, _Glossiness, emission) and to the fixtures' lights (intensity,
/// colour, range); it also builds them with new to keep a material's values from before the render.
/// </summary>
public class RendValue : ScriptableObject
{
    public float _Metallic;
    public float _Glossiness;
    /// <summary>
    /// Emission strength; the emission colour is _EmiColor times this, and zero or less turns it off.
    /// </summary>
    public float _Emission;
    public Color _EmiColor = Color.black;
    /// <summary>
    /// Intensity of the fixture's light.
    /// </summary>
    public float _Intensity;
    /// <summary>
    /// Range of the fixture's light in metres.
    /// </summary>
    public float _Range;
}
