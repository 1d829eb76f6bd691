/*
 * Places a downloaded water tank model on the selected cabinet. The constructor hooks LoadWTModel
 * to WaterTankMgr.DownloadWaterTank, and each event's model id starts a load. LoadCpl then
 * destroys any earlier tank on that cabinet, positions and rotates the new one against the
 * cabinet's "pingbanmen" part, parents it and records it in cupBoardDic.
 */
using Alchemy;
using script.common;
using System.Collections.Generic;
using UnityEngine;

public class WaterTankCreator
{
    /// <summary>
    /// Keyed by cabinet; slot 0 of each two-slot array holds the tank placed last.
    /// </summary>
    private Dictionary<GameObject, GameObject[]> cupBoardDic = new Dictionary<GameObject, GameObject[]>();

    /// <summary>
    /// Each instance adds its own handler to the event.
    /// </summary>
    public WaterTankCreator()
    {
        WaterTankMgr.DownloadWaterTank += LoadWTModel;
    }

    private void LoadWTModel(int modelID)
    {
        AssetDownloadMgr.LoadModel(IUrl.goods_info + modelID, LoadCpl, null);
    }

    /// <summary>
    /// Called by AssetDownloadMgr when the model is ready. The cabinet is read from SelectionMgr at
    /// this point, so a selection change during the download puts the tank on the newly selected
    /// cabinet.
    /// </summary>
    void LoadCpl(GameObject waterTank, object data)
    {
        // Rotation is cleared first; the cabinet's rotation is applied at the end.
        waterTank.transform.rotation = Quaternion.identity;

        BoxData waterTankData = ClosetTools.GetData(waterTank);
        waterTankData.lockSizePos = true;
        GameObject cupBoard = SelectionMgr.selectedCupboard;
        Quaternion _rot = cupBoard.transform.rotation;

        Init_KeyPair(cupBoard);

        Vector3 pCupboard = cupBoard.transform.position;
        BoxCollider colliderCupboard = cupBoard.GetComponent<BoxCollider>();
        Vector3 sizeCupboard = colliderCupboard.size * 0.5f;
        Vector3 scaleCupboard = cupBoard.transform.localScale;

        BoxCollider colliderDT = waterTank.GetComponent<BoxCollider>();
        Vector3 sizeDT = colliderDT.size * 0.5f;
        Vector3 scaleDT = waterTank.transform.localScale;


        // Height above the cabinet's pivot: 0.18 for a model named "chutai36", 0.39 for any other.
        if (waterTank.name == "chutai36")
        {
            pCupboard.y += 0.18f;
        }
        else
        {
            pCupboard.y += 0.39f;
        }

        Transform C_cupfix = null;
        BoxCollider _collider = null;
        // The first child BoxCollider whose name contains "pingbanmen" sets how far the tank moves
        // back.
        BoxCollider[] boxs = cupBoard.GetComponentsInChildren<BoxCollider>();
        for (int i = 0; i < boxs.Length; i++)
        {
            if (boxs[i].name.Contains("pingbanmen"))
            {
                C_cupfix = boxs[i].transform;
                _collider = boxs[i];
                break;
            }
        }
        Vector3 size = _collider.size * 0.5f;
        Vector3 scale = C_cupfix.localScale;
        // Moves back along the cabinet's forward axis by half the collider depth times its z
        // scale. Example: depth 0.04 and scale 1 give 0.02 behind the raised pivot.
        waterTank.transform.position = pCupboard - cupBoard.transform.forward * size.z * scale.z;
        waterTank.transform.rotation = _rot;

        // SetParent keeps the world pose just set.
        waterTank.transform.SetParent(cupBoard.transform);
        cupBoardDic[cupBoard][0] = waterTank;
    }

    /// <summary>
    /// Creates two empty slots for a new cabinet. For a known cabinet, it destroys whatever its
    /// slots hold.
    /// </summary>
    void Init_KeyPair(GameObject cupBoard)
    {
        if (!cupBoardDic.ContainsKey(cupBoard))
        {
            cupBoardDic.Add(cupBoard, new GameObject[2]);
        }
        else
        {
            foreach (var item in cupBoardDic[cupBoard])
            {
                GameObject.Destroy(item);
            }
        }
    }
}
