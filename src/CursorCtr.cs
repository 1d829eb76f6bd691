/*
 * Holds one custom cursor texture per style, loaded once from Resources, and shows the system
 * cursor instead while the pointer is over UI. Apply stores the texture and hotspot in static
 * fields, and RayCheck reapplies them on every mouse move, so the choice survives leaving UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CursorCtr
{

    private static Texture2D mouseCursor;
    private static Vector2 offset = Vector2.zero;
    private static System.Collections.Generic.Dictionary<Enums.CursorStyle, Texture2D> cursor = new System.Collections.Generic.Dictionary<Enums.CursorStyle, Texture2D>();


    static System.Action wj;
	static CursorCtr(){
        // None maps to null, so applying it restores the system default cursor.
        cursor.Add(Enums.CursorStyle.None, null);
        cursor.Add(Enums.CursorStyle.Wait, Resources.Load<Texture2D>("Cursor/m_wait"));
        cursor.Add(Enums.CursorStyle.Drag, Resources.Load<Texture2D>("Cursor/m_drag"));
        cursor.Add(Enums.CursorStyle.Draw, Resources.Load<Texture2D>("Cursor/m_draw"));
        cursor.Add(Enums.CursorStyle.DrawMini, Resources.Load<Texture2D>("Cursor/m_draw_Mini"));
        cursor.Add(Enums.CursorStyle.Ruler, Resources.Load<Texture2D>("Cursor/ruler"));
        cursor.Add(Enums.CursorStyle.Brush, Resources.Load<Texture2D>("Cursor/m_brush"));
        cursor.Add(Enums.CursorStyle.Straw, Resources.Load<Texture2D>("Cursor/straw"));
        cursor.Add(Enums.CursorStyle.Extrude, Resources.Load<Texture2D>("Cursor/m_stretching"));
        cursor.Add(Enums.CursorStyle.Offset, Resources.Load<Texture2D>("Cursor/m_offset"));
       
        Resources.UnloadUnusedAssets();
        // Subscribing here means RayCheck only starts reacting once some CursorCtr member is first
        // used.
        InputEvt.OnMouseMove += RayCheck;
    }

	public static void Apply(Enums.CursorStyle style, float xOffset = 0f, float yOffset = 0f){
        // A style with no entry in the table throws KeyNotFoundException.
        Apply(cursor[style], xOffset, yOffset);
	}

    public static void Apply(Texture2D tex,float xOffset=0f, float yOffset = 0f)
    {
        mouseCursor = tex;
        offset.x = xOffset;
        offset.y = yOffset;
        Cursor.SetCursor(mouseCursor, offset, CursorMode.Auto);
    }

    static void RayCheck()
	{
        if (EventSystem.current.IsPointerOverGameObject())
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
        else
        {
            // Restores the stored cursor and hotspot after the pointer leaves UI.
            Cursor.SetCursor(mouseCursor, offset, CursorMode.Auto);
        }
	}
}
