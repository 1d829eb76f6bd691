/*
 * Carries the plan texture that UICeramicTilePlans shows and saves.
 */
using UnityEngine;


public class UICeramicTilePlansData : UIData
{
    public Texture m_mainTexture;
    public UICeramicTilePlansData(Texture _mainTexture)
    {
        m_mainTexture = _mainTexture;
    }
}
