using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the room lighting solutions used for a render. Illumination takes the room, the light
/// fixtures found in it and the root the lights hang under, then runs PreInit (the solution's
/// factors) and OnInit (it builds its lights under m_SelfLightRoot). Clear destroys every light
/// the solution made and lets the solution release its own state.
/// </summary>
public abstract class RenderSolution
{
    /// <summary>
    /// Root of the lights made by this solution; OnInit creates it, Clear destroys it.
    /// </summary>
    protected Transform m_SelfLightRoot;
    /// <summary>
    /// Light fixtures placed in the room; each gets its own light when there are any.
    /// </summary>
    protected List<GameObject> m_LightFixedObjList;
    protected List<GameObject> m_PointLights = new List<GameObject>();
    protected List<GameObject> m_SpotLights = new List<GameObject>();
    /// <summary>
    /// Height of the ceiling lights: just above the walls, as RenderSet places the render lights.
    /// </summary>
    protected float m_LightHigh;
    /// <summary>
    /// The room being lit; polygon y is world z.
    /// </summary>
    protected Polygon MainRoom;

    /// <summary>
    /// Sets the solution's factors before its lights are built.
    /// </summary>
    public virtual void PreInit() { }

    /// <summary>
    /// Builds the solution's lights; it must create m_SelfLightRoot first.
    /// </summary>
    public abstract void OnInit();

    /// <summary>
    /// Releases what the solution keeps beside the shared light lists.
    /// </summary>
    protected virtual void Realse() { }

    /// <summary>
    /// Lights room: the lights of an earlier call are cleared first, so only one room is lit at a
    /// time. The solution's root is parented under lightRoot when one is given.
    /// </summary>
    public void Illumination(Transform lightRoot, Polygon room, List<GameObject> lightTargets)
    {
        Clear();
        MainRoom = room;
        m_LightFixedObjList = lightTargets;
        m_LightHigh = DHConfig.WallHeight + 0.05f;
        PreInit();
        OnInit();
        if (lightRoot != null && m_SelfLightRoot != null)
        {
            m_SelfLightRoot.SetParent(lightRoot, true);
        }
    }

    /// <summary>
    /// Destroys the lights of the last Illumination and the root they hang under.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < m_PointLights.Count; i++)
        {
            if (m_PointLights[i] != null)
            {
                Object.Destroy(m_PointLights[i]);
            }
        }
        m_PointLights.Clear();
        for (int i = 0; i < m_SpotLights.Count; i++)
        {
            if (m_SpotLights[i] != null)
            {
                Object.Destroy(m_SpotLights[i]);
            }
        }
        m_SpotLights.Clear();
        if (m_SelfLightRoot != null)
        {
            Object.Destroy(m_SelfLightRoot.gameObject);
            m_SelfLightRoot = null;
        }
        Realse();
        MainRoom = null;
        m_LightFixedObjList = null;
    }
}
