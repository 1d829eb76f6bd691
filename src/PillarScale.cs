/*
 * Keeps a selected pillar matched to the cabinet or frame next to it. Selection events set or
 * clear the tracked pillar, and each UFrame update casts rays from the pillar's collider centre
 * along its local ±right axis. When a Closet or Frame collider lies within 0.1 squared distance of
 * that centre, the pillar's y and z scale are set so it matches that neighbour's height and depth.
 */
using Alchemy;
using UnityEngine;

public class PillarScale {

    private GameObject obj;

    public PillarScale() {
        // Both the Pillar-typed selection callback and the general selection event set obj; the
        // general one also clears it for any non-pillar.
        SelectionMgr.AddSelectionEvtListener(PillarSelected, BoxType.Pillar);
        SelectionMgr.SelectingObjEvt += SelectedObj;
        UFrame.UpdateEvt += Update;
    }

    void Update() {
        if (obj) {
            RayCheck();
        }
    }

    private void SelectedObj(GameObject _obj) {
        if (ClosetTools.GetData(_obj).type != BoxType.Pillar) {
            obj = null;
        }
        else {
            obj = _obj;
        }
    }

    private void RayCheck() {
        Quaternion rot = obj.transform.rotation;
        BoxCollider boxColl = obj.GetComponent<BoxCollider>();
        Vector3 center = obj.transform.TransformPoint(boxColl.center);

        Ray rayNeg = new Ray(center, -obj.transform.right);
        Ray rayPos = new Ray(center, obj.transform.right);

        // Only Closet and Frame layers count as neighbours.
        int _layerMask = 1 << LayerMask.NameToLayer("Closet") | 1 << LayerMask.NameToLayer("Frame");
        Collider collider = null;
        RaycastHit hit;
        if (Physics.Raycast(rayNeg, out hit, Mathf.Infinity, _layerMask) &&
            (rayNeg.origin - hit.point).sqrMagnitude < 0.1f) {
            collider = hit.collider;
        }
        RaycastHit hit2;
        if (Physics.Raycast(rayPos, out hit2, Mathf.Infinity, _layerMask) &&
            (rayPos.origin - hit2.point).sqrMagnitude < 0.1f) {
            collider = hit2.collider;
        }

        if (collider) {
            Vector3 hitSize = ClosetTools.GetCabinetSize(collider.gameObject, new ClosetGeometryTool(), null);
            Vector3 theScale = obj.transform.localScale;
            // boxColl.size is in unscaled local units, so target over size gives the scale, e.g.
            // neighbour depth 0.6 over collider depth 0.3 gives z scale 2; x is left unchanged.
            theScale.z = hitSize.z / boxColl.size.z;
            theScale.y = hitSize.y / boxColl.size.y;
            obj.transform.localScale = theScale;
        }
    }

    private void PillarSelected(GameObject _obj) {
        obj = _obj;
    }
}
