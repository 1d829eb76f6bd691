/*
 * Declares shared enums for event kinds, GL drawing modes and editor tool kinds, plus the current
 * GL mode.
 */
using UnityEngine;
public class MEventType {

    public static GLType gLType = GLType.NONE;
    public enum EventType { MOUSE_DOWN, MOUSE_DRAG,MOUSE_UP, NUM_TWO, NUM_FOUR, NUM_SIX }

    public enum GLType {     NONE,             STROKE,      RAY_DIS }

    public enum EngineType {        DOOR_WINDOW,    JIEGOU,   HOLE,    NONE }



}
