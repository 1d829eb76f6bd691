/*
 * Places a pair of downloaded doors into the currently selected frame. A door id from
 * YiMenMgr.DownYiMen triggers a model download, and the loaded door is scaled to half the frame's
 * bottom board width and the clear height above that board, with a fixed 0.02 depth. The door is
 * then placed on the bottom board's top face at its left edge. A clone is made for the right half
 * and the two are linked through BoxData.hasClone, so deleting one removes both. Doors placed for
 * a frame are kept per frame and destroyed when that frame gets new doors; their local positions
 * are recorded in posFrameDoor.
 */
using Alchemy;
using script.common;
using System;
using System.Collections.Generic;
using UnityEngine;


public class FrameDoorCreator {

    /// <summary>
    /// Per frame, the door objects last placed in it; Init_KeyPair destroys them before new ones
    /// are put in.
    /// </summary>
    private Dictionary<GameObject, GameObject[]> dicFrameDoor = new Dictionary<GameObject, GameObject[]>();
    public static Dictionary<GameObject, Vector3> posFrameDoor = new Dictionary<GameObject, Vector3>();

    public FrameDoorCreator() {
        // Subscribes on construction; nothing shown here unsubscribes, so each instance keeps
        // handling door confirmations.
        YiMenMgr.DownYiMen += new Action<int, EnumList.Shannumber>(ConfirmHdl);
    }

    void ConfirmHdl(int modelID, EnumList.Shannumber number) {
        AssetDownloadMgr.LoadModel(IUrl.goods_info + modelID, LoadCpl, null);
    }

    /// <summary>
    /// Download callback. SelectionMgr.selectedFrame must already be set, which happens when a
    /// Frame-type object is clicked, and the frame needs a child named "difengban".
    /// </summary>
    void LoadCpl(GameObject door, object dep) {
        // Rotation is cleared first so the size and scale maths below run in an unrotated door;
        // the frame rotation is applied again at the end.
        door.transform.rotation = Quaternion.identity;
        door.layer = LayerMask.NameToLayer("Board");
        BoxData doorBd = ClosetTools.GetData(door);
        doorBd.type = BoxType.DoorFrame;
        doorBd.lockSizePos = true;

        GameObject frame = SelectionMgr.selectedFrame;
        Quaternion oriRot = frame.transform.rotation;
        Init_KeyPair(frame);

        Transform bot = frame.transform.Find("difengban");
        Vector3 frameSize = SpaceAlgrim.RoByMtx(frame.GetComponent<Collider>().bounds.size, oriRot, true, true);
        Vector3 botBoardSize = SpaceAlgrim.RoByMtx(bot.GetComponent<Collider>().bounds.size, oriRot, true, true);
        // Clear height is the frame height minus the bottom board height and minus the gap between
        // the bottom board's lower face and the frame's lower face.
        frameSize.y = frameSize.y - botBoardSize.y - (bot.gameObject.GetSidePos(true).yMinus - frame.GetSidePos(true).yMinus);

        Vector3 doorLocalScale = door.transform.localScale;
        FrameSize fs = ClosetTools.CalculateFrameSize(door);
        UFrame.ZDebug(fs.size, fs.offset, "___bef");
        // fs.size / localScale is the door size per unit scale, so target over that gives the new
        // scale; e.g. a 1.2 bottom board gives a 0.6 door, and a 0.3 door at scale 1 becomes
        // scale.x 2.
        doorLocalScale.x = botBoardSize.x / 2 / (fs.size.x / doorLocalScale.x);
        doorLocalScale.y = frameSize.y / (fs.size.y / doorLocalScale.y);
        doorLocalScale.z = 0.02f / (fs.size.z / doorLocalScale.z);
        door.transform.localScale = doorLocalScale;
        // Measured again so the placement below uses the scaled size.
        fs = ClosetTools.CalculateFrameSize(door);
        UFrame.ZDebug(fs.size, fs.offset, "___aft");

        SidePos bottomSP = bot.gameObject.GetSidePos(true);
        Vector3 worldDoorPos = new Vector3();
        // The left edge sits on the bottom board's xMinus, the lower edge on its top face (yPlus),
        // and depth is centred on the board.
        worldDoorPos.x = bottomSP.xMinus + fs.size.x / 2;
        worldDoorPos.y = bottomSP.yPlus + fs.size.y / 2;
        worldDoorPos.z = bottomSP.zMinus + botBoardSize.z / 2;
        door.transform.position = SpaceAlgrim.RoByMtx(worldDoorPos, oriRot, false, false);
        door.transform.rotation = oriRot;

        // Only a freshly loaded door with no partner gets a clone; the clone's BoxData points back
        // to this door, so the Delete handler in SelectionMgr removes both.
        if (doorBd.hasClone == null) {
            GameObject otherDoor = GameObject.Instantiate(door);
            BoxData frameDoor = new BoxData();
            frameDoor.type = BoxType.DoorFrame;
            frameDoor.hasClone = door;
            frameDoor.box = otherDoor;
            frameDoor.lockSizePos = true;
            ClosetTools.dicClosets.Add(otherDoor, frameDoor);
            otherDoor.transform.rotation = oriRot;
            // Shifts the clone one door width along x and one door depth along z from the first
            // door.
            worldDoorPos.x += fs.size.x;
            worldDoorPos.z += fs.size.z;
            otherDoor.transform.position = SpaceAlgrim.RoByMtx(worldDoorPos, oriRot, false, false);

            doorBd.hasClone = otherDoor;
            otherDoor.transform.SetParent(frame.transform);
            // Local position is recorded after parenting, so it stays relative to the frame.
            posFrameDoor.Add(otherDoor, otherDoor.transform.localPosition);
            otherDoor.layer = LayerMask.NameToLayer("Board");
            ReloadKeyPair(frame, door, otherDoor);
        }

        door.transform.SetParent(frame.transform);
        posFrameDoor.Add(door, door.transform.localPosition);
    }


    /// <summary>
    /// Creates an empty two-slot entry the first time a frame is seen; after that it destroys the
    /// doors currently stored for the frame.
    /// </summary>
    void Init_KeyPair(GameObject frame) {
        if (!dicFrameDoor.ContainsKey(frame)) {
            dicFrameDoor.Add(frame, new GameObject[2]);
        }
        else {
            foreach (var item in dicFrameDoor[frame]) {
                GameObject.Destroy(item);
            }
        }
    }

    /// <summary>
    /// Runs Init_KeyPair again and then stores exactly the given doors, so the next load into this
    /// frame destroys them.
    /// </summary>
    void ReloadKeyPair(GameObject frame, params GameObject[] doors) {
        Init_KeyPair(frame);
        dicFrameDoor[frame] = new GameObject[doors.Length];
        int i = 0;
        foreach (var item in doors) {
            dicFrameDoor[frame][i] = item;
            i++;
        }
    }

}
