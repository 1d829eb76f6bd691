/*
 * Single shared entry point that swaps the scene's tagged directional light for generated room
 * lighting and back. Reload disables that light, creates a StandarRenderSolution on first use and
 * asks it to light the given room. Clear hands cleanup to the same solution and turns the
 * directional light back on.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightRenderManager
{
    private RenderSolution rhandler;
    private Light DefualtLight;
    private static LightRenderManager m_intance;
    public LightRenderManager() { }
    public static LightRenderManager Intance
    {
        get
        {
            if (m_intance == null)
            {
                m_intance = new LightRenderManager();
            }
            return m_intance;
        }
    }
    public void Reload(Transform LightRoot,Polygon room, List<GameObject> lightTargets=null)
    {
        if (DefualtLight==null)
        {
            // The light is looked up by tag once and cached, so later Reload calls reuse it.
            DefualtLight = GameObject.FindWithTag("LightDirectional").gameObject.GetComponent<Light>();
        }
        DefualtLight.enabled = false ;
        if (rhandler==null)
        {
            rhandler = new StandarRenderSolution();
        }
        rhandler.Illumination(LightRoot,room, lightTargets);
    }
    public void Clear()
    {
        if (rhandler!=null)
        {
            rhandler.Clear();
        }
        if (DefualtLight!=null)
        {
            DefualtLight.enabled = true ;
        }
    }
}
