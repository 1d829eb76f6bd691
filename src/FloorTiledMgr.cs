using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paving patterns (拼法) of the hard-decoration mode. Each method lays the tile textures it is given
/// in its pattern and returns one repeat of the pattern as a texture, which MatsUtil tiles over the
/// surface (one repeat per matUVInfo.width x height). lineWidth is the grout (砖缝) width in pixels of
/// the returned texture, shared half and half by the two tiles on each side of a joint; the same
/// repeat without grout is handed back through noBorderImage. The texture is named after the object
/// it is laid on and the pattern.
/// </summary>
public static class FloorTiledMgr
{
    /// <summary>Pixels of one layout unit at most (a unit is usually the smallest whole tile).</summary>
    const float MaxUnitPixels = 256f;
    /// <summary>Pixels of the longer side of one repeat at most.</summary>
    const float MaxRepeatPixels = 1024f;

    /// <summary>Colour of the grout between the tiles.</summary>
    public static Color32 groutColor = new Color32(222, 220, 214, 255);

    #region 布局
    /// <summary>One tile of a pattern: a rectangle or a convex polygon in layout units, the index of
    /// its texture and the quarter turns of the texture on it.</summary>
    class Piece
    {
        public bool isRect;
        public float x, y, w, h;
        public Vector2[] poly;
        public int tex;
        public int rot;
    }

    /// <summary>One repeat of a pattern: w x h layout units holding its tiles; tiles may reach over
    /// the border, the part outside comes back on the other side.</summary>
    class Layout
    {
        public readonly float w, h;
        public readonly List<Piece> pieces = new List<Piece>();

        public Layout(float w, float h)
        {
            this.w = w;
            this.h = h;
        }

        public Layout R(float x, float y, float pw, float ph, int tex, int rot = 0)
        {
            pieces.Add(new Piece { isRect = true, x = x, y = y, w = pw, h = ph, tex = tex, rot = rot });
            return this;
        }

        public Layout P(int tex, int rot, params float[] xy)
        {
            Vector2[] pts = new Vector2[xy.Length / 2];
            for (int i = 0; i < pts.Length; i++)
            {
                pts[i] = new Vector2(xy[2 * i], xy[2 * i + 1]);
            }
            pieces.Add(new Piece { isRect = false, poly = pts, tex = tex, rot = rot });
            return this;
        }

        public Layout P(int tex, int rot, Vector2[] pts)
        {
            pieces.Add(new Piece { isRect = false, poly = pts, tex = tex, rot = rot });
            return this;
        }
    }

    /// <summary>A grid of cw x ch tiles, n x m of them; pick gives each cell its texture and turn.</summary>
    static Layout Grid(int n, int m, float cw, float ch, Func<int, int, int> tex, Func<int, int, int> rot = null)
    {
        Layout l = new Layout(n * cw, m * ch);
        for (int y = 0; y < m; y++)
        {
            for (int x = 0; x < n; x++)
            {
                l.R(x * cw, y * ch, cw, ch, tex(x, y), rot == null ? 0 : rot(x, y));
            }
        }
        return l;
    }

    /// <summary>Rows of bw x bh bricks, each row moved on by shift (in units) from the one below;
    /// cols bricks per row, rows rows. tex picks the texture of brick (col,row).</summary>
    static Layout Running(float bw, float bh, int cols, int rows, float shift, Func<int, int, int> tex)
    {
        Layout l = new Layout(cols * bw, rows * bh);
        for (int r = 0; r < rows; r++)
        {
            float off = (r * shift) % bw;
            for (int c = 0; c < cols; c++)
            {
                l.R(off + c * bw, r * bh, bw, bh, tex(c, r));
            }
        }
        return l;
    }

    /// <summary>Hopscotch (跳房子) lay: squares of side a and of side b, the big ones on the lattice
    /// (a,b),(-b,a), the small one beside each big one. One repeat is n x n with n = a*a+b*b.</summary>
    static Layout Hopscotch(int a, int b, int bigTex, int smallTex)
    {
        int n = a * a + b * b;
        Layout l = new Layout(n, n);
        for (int k = 0; k < n; k++)
        {
            int x = (k * a) % n;
            int y = (k * b) % n;
            l.R(x, y, a, a, bigTex);
            l.R(x + a, y, b, b, smallTex, k % 4);
        }
        return l;
    }

    /// <summary>Pinwheel (风车) block: four a x b rectangles turning around a (a-b) square; the block is
    /// (a+b) square. rects gives the four textures (bottom, right, top, left).</summary>
    static Layout Pinwheel(Layout l, float ox, float oy, float a, float b, int[] rects, int center)
    {
        l.R(ox, oy, a, b, rects[0], 0);
        l.R(ox + a, oy, b, a, rects[1], 1);
        l.R(ox + b, oy + a, a, b, rects[2], 2);
        l.R(ox, oy + b, b, a, rects[3], 3);
        if (center >= 0)
        {
            l.R(ox + b, oy + b, a - b, a - b, center);
        }
        return l;
    }

    /// <summary>Square tile with its corners cut (octagon) and a small square set diamond-wise in
    /// the cut corners where four tiles meet.</summary>
    static void Octagon(Layout l, float ox, float oy, float s, float cut, int tex, int dotTex, int rot = 0)
    {
        l.P(tex, rot,
            ox + cut, oy, ox + s - cut, oy, ox + s, oy + cut, ox + s, oy + s - cut,
            ox + s - cut, oy + s, ox + cut, oy + s, ox, oy + s - cut, ox, oy + cut);
        if (dotTex >= 0)
        {
            l.P(dotTex, 0, ox, oy - cut, ox + cut, oy, ox, oy + cut, ox - cut, oy);
        }
    }

    /// <summary>Pointy-topped hexagon of circumradius r round c.</summary>
    static Vector2[] Hexagon(Vector2 c, float r)
    {
        float s = Mathf.Sqrt(3f) / 2f * r;
        return new[]
        {
            c + new Vector2(0, -r), c + new Vector2(s, -r / 2f), c + new Vector2(s, r / 2f),
            c + new Vector2(0, r), c + new Vector2(-s, r / 2f), c + new Vector2(-s, -r / 2f)
        };
    }

    /// <summary>Hexagon lay: hexagons of circumradius 1 in offset rows; each centre gets tex(i).</summary>
    static Layout Hexagons(Action<Layout, Vector2, float> lay)
    {
        float r = 1f;
        float s = Mathf.Sqrt(3f) / 2f * r;
        Layout l = new Layout(2f * s, 3f * r);
        lay(l, new Vector2(0, 0), r);
        lay(l, new Vector2(s, 1.5f * r), r);
        return l;
    }

    /// <summary>Tumbling blocks: each hexagon split in three rhombi (top, right, left).</summary>
    static void Cube(Layout l, Vector2 c, float r, int top, int right, int left)
    {
        Vector2[] v = Hexagon(c, r);
        // v: 0 bottom, 1 lower right, 2 upper right, 3 top, 4 upper left, 5 lower left
        l.P(top, 0, new[] { c, v[2], v[3], v[4] });
        l.P(right, 1, new[] { c, v[0], v[1], v[2] });
        l.P(left, 3, new[] { c, v[4], v[5], v[0] });
    }
    #endregion

    #region 合成
    /// <summary>Lays layout with texs and returns the repeat with grout; noBorderImage gets it without.</summary>
    static Texture2D Compose(string pattern, Layout layout, Texture2D[] texs, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        float ppu = Mathf.Min(MaxUnitPixels, MaxRepeatPixels / Mathf.Max(layout.w, layout.h));
        int W = Mathf.Max(1, Mathf.RoundToInt(layout.w * ppu));
        int H = Mathf.Max(1, Mathf.RoundToInt(layout.h * ppu));
        float sx = W / layout.w;
        float sy = H / layout.h;
        int grout = Mathf.Max(0, lineWidth);

        Color32[] withGrout = new Color32[W * H];
        Color32[] noGrout = new Color32[W * H];
        for (int i = 0; i < withGrout.Length; i++)
        {
            withGrout[i] = groutColor;
            noGrout[i] = groutColor;
        }

        Sampler[] samplers = new Sampler[texs.Length];
        for (int i = 0; i < texs.Length; i++)
        {
            samplers[i] = new Sampler(texs[i]);
        }

        foreach (Piece p in layout.pieces)
        {
            Sampler smp = samplers[Mathf.Clamp(p.tex, 0, samplers.Length - 1)];
            if (p.isRect)
            {
                DrawRect(p, smp, sx, sy, W, H, grout, withGrout, noGrout);
            }
            else
            {
                DrawPoly(p, smp, sx, sy, W, H, grout, withGrout, noGrout);
            }
        }

        string texName = (obj != null ? obj.name + "_" : "") + pattern;
        noBorderImage = new Texture2D(W, H, TextureFormat.RGBA32, false);
        noBorderImage.name = texName + "_noBorder";
        noBorderImage.wrapMode = TextureWrapMode.Repeat;
        noBorderImage.SetPixels32(noGrout);
        noBorderImage.Apply();

        Texture2D result = new Texture2D(W, H, TextureFormat.RGBA32, false);
        result.name = texName;
        result.wrapMode = TextureWrapMode.Repeat;
        result.SetPixels32(withGrout);
        result.Apply();
        return result;
    }

    static int Wrap(int v, int n)
    {
        v %= n;
        return v < 0 ? v + n : v;
    }

    static void DrawRect(Piece p, Sampler smp, float sx, float sy, int W, int H, int grout, Color32[] withGrout, Color32[] noGrout)
    {
        int x0 = Mathf.RoundToInt(p.x * sx), x1 = Mathf.RoundToInt((p.x + p.w) * sx);
        int y0 = Mathf.RoundToInt(p.y * sy), y1 = Mathf.RoundToInt((p.y + p.h) * sy);
        if (x1 <= x0 || y1 <= y0) return;
        // A joint of `grout` pixels: the tile on its left/bottom gives grout/2, the other the rest.
        int gLow = grout - grout / 2, gHigh = grout / 2;
        float iw = 1f / (x1 - x0), ih = 1f / (y1 - y0);
        for (int py = y0; py < y1; py++)
        {
            int row = Wrap(py, H) * W;
            float v = (py - y0 + 0.5f) * ih;
            bool gy = py < y0 + gLow || py >= y1 - gHigh;
            for (int px = x0; px < x1; px++)
            {
                float u = (px - x0 + 0.5f) * iw;
                Color32 c = smp.Sample(u, v, p.rot);
                int idx = row + Wrap(px, W);
                noGrout[idx] = c;
                withGrout[idx] = gy || px < x0 + gLow || px >= x1 - gHigh ? groutColor : c;
            }
        }
    }

    static void DrawPoly(Piece p, Sampler smp, float sx, float sy, int W, int H, int grout, Color32[] withGrout, Color32[] noGrout)
    {
        int n = p.poly.Length;
        Vector2[] pts = new Vector2[n];
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        for (int i = 0; i < n; i++)
        {
            pts[i] = new Vector2(p.poly[i].x * sx, p.poly[i].y * sy);
            minX = Mathf.Min(minX, pts[i].x);
            minY = Mathf.Min(minY, pts[i].y);
            maxX = Mathf.Max(maxX, pts[i].x);
            maxY = Mathf.Max(maxY, pts[i].y);
        }
        // Convex polygons in either winding: a point is inside when it is on the same side of all edges.
        float area = 0f;
        for (int i = 0; i < n; i++)
        {
            Vector2 a = pts[i], b = pts[(i + 1) % n];
            area += a.x * b.y - b.x * a.y;
        }
        float sign = area >= 0 ? 1f : -1f;
        float half = grout / 2f;
        float iw = 1f / Mathf.Max(1e-4f, maxX - minX), ih = 1f / Mathf.Max(1e-4f, maxY - minY);

        for (int py = Mathf.FloorToInt(minY); py < Mathf.CeilToInt(maxY); py++)
        {
            float cy = py + 0.5f;
            int row = Wrap(py, H) * W;
            for (int px = Mathf.FloorToInt(minX); px < Mathf.CeilToInt(maxX); px++)
            {
                float cx = px + 0.5f;
                float minDist = float.MaxValue;
                bool inside = true;
                for (int i = 0; i < n && inside; i++)
                {
                    Vector2 a = pts[i], b = pts[(i + 1) % n];
                    Vector2 e = b - a;
                    float len = e.magnitude;
                    if (len < 1e-6f) continue;
                    // signed distance of the pixel centre from the edge, positive inside
                    float d = sign * (e.x * (cy - a.y) - e.y * (cx - a.x)) / len;
                    if (d < 0f) inside = false;
                    else if (d < minDist) minDist = d;
                }
                if (!inside) continue;
                Color32 c = smp.Sample((cx - minX) * iw, (cy - minY) * ih, p.rot);
                int idx = row + Wrap(px, W);
                noGrout[idx] = c;
                withGrout[idx] = minDist < half ? groutColor : c;
            }
        }
    }

    /// <summary>Reads a tile texture by its own coordinates (0..1), turned by quarter turns.</summary>
    class Sampler
    {
        readonly Color32[] pixels;
        readonly int w, h;

        public Sampler(Texture2D tex)
        {
            if (tex != null && tex.width > 0 && tex.height > 0)
            {
                pixels = tex.GetPixels32();
                w = tex.width;
                h = tex.height;
            }
            else
            {
                // a tile whose texture did not come: plain light grey
                pixels = new[] { new Color32(200, 200, 200, 255) };
                w = 1;
                h = 1;
            }
        }

        public Color32 Sample(float u, float v, int rot)
        {
            float s = u, t = v;
            switch (((rot % 4) + 4) % 4)
            {
                case 1: s = v; t = 1f - u; break;
                case 2: s = 1f - u; t = 1f - v; break;
                case 3: s = 1f - v; t = u; break;
            }
            int x = Mathf.Clamp((int)(s * w), 0, w - 1);
            int y = Mathf.Clamp((int)(t * h), 0, h - 1);
            return pixels[y * w + x];
        }
    }

    static Texture2D[] T(params Texture2D[] texs)
    {
        return texs;
    }
    #endregion

    #region 1种
    /// <summary>连续直铺: square tiles in straight rows and columns.</summary>
    public static Texture2D ZhiPu(Texture2D tex, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("ZhiPu", new Layout(1, 1).R(0, 0, 1, 1, 0), T(tex), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>工字铺: 2:1 bricks, each row moved on by half a brick.</summary>
    public static Texture2D GongZiPu(Texture2D tex, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("GongZiPu", Running(2, 1, 1, 2, 1, (c, r) => 0), T(tex), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>三六九铺: 3:1 bricks, each row moved on by a third of a brick.</summary>
    public static Texture2D SanLiuJiuPu(Texture2D tex, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("SanLiuJiuPu", Running(3, 1, 1, 3, 1, (c, r) => 0), T(tex), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>旋风铺: four 2:1 tiles turning round a square of the same tile.</summary>
    public static Texture2D XuanFengPu(Texture2D tex, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("XuanFengPu", Pinwheel(new Layout(3, 3), 0, 0, 2, 1, new[] { 0, 0, 0, 0 }, 0), T(tex), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>六角铺: hexagons.</summary>
    public static Texture2D LiuBianPu(Texture2D tex, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("LiuBianPu", Hexagons((l, c, r) => l.P(0, 0, Hexagon(c, r))), T(tex), obj, ref noBorderImage, lineWidth);
    }
    #endregion

    #region 2种
    /// <summary>交错铺: 2:1 bricks moved on by half a brick, the two textures alternating.</summary>
    public static Texture2D JiaoCuoPu(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("JiaoCuoPu", Running(2, 1, 2, 2, 1, (c, r) => (c + r) % 2), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>三角形铺法: each square cut corner to corner into two triangles of the two textures.</summary>
    public static Texture2D SanJiaoPu(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(1, 1)
            .P(0, 0, 0, 0, 1, 0, 0, 1)
            .P(1, 2, 1, 0, 1, 1, 0, 1);
        return Compose("SanJiaoPu", l, T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>三角形铺法2: as SanJiaoPu, the cut turning the other way in every other square.</summary>
    public static Texture2D SanJiaoPu_2(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(2, 2);
        for (int y = 0; y < 2; y++)
        {
            for (int x = 0; x < 2; x++)
            {
                if ((x + y) % 2 == 0)
                {
                    l.P(0, 0, x, y, x + 1, y, x, y + 1);
                    l.P(1, 2, x + 1, y, x + 1, y + 1, x, y + 1);
                }
                else
                {
                    l.P(0, 1, x, y, x + 1, y, x + 1, y + 1);
                    l.P(1, 3, x, y, x + 1, y + 1, x, y + 1);
                }
            }
        }
        return Compose("SanJiaoPu_2", l, T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>间隔铺: square tiles of the first texture spaced by strips of the second.</summary>
    public static Texture2D JianGePu(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(1.25f, 1.25f)
            .R(0, 0, 1, 1, 0)
            .R(1, 0, 0.25f, 1.25f, 1, 1)
            .R(0, 1, 1, 0.25f, 1);
        return Compose("JianGePu", l, T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>风车铺: big squares of the first texture and small squares of the second (half the
    /// side) turning round them.</summary>
    public static Texture2D FengChePu(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("FengChePu", Hopscotch(2, 1, 0, 1), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>风车铺2: four 2:1 tiles of the first texture turning round a square of the second.</summary>
    public static Texture2D FengChePu_2(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("FengChePu_2", Pinwheel(new Layout(3, 3), 0, 0, 2, 1, new[] { 0, 0, 0, 0 }, 1), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>风车铺3: big squares (3) and small squares (1) turning round them.</summary>
    public static Texture2D FengChePu3(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("FengChePu3", Hopscotch(3, 1, 0, 1), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>风车铺4: four squares, each turned a quarter more than the last, the textures
    /// alternating; the quadrants need no offset.</summary>
    public static Texture2D FengChePu4(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(2, 2)
            .R(0, 0, 1, 1, 0, 0)
            .R(1, 0, 1, 1, 1, 1)
            .R(1, 1, 1, 1, 0, 2)
            .R(0, 1, 1, 1, 1, 3);
        return Compose("FengChePu4", l, T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>风车铺7: big squares (3) and middle squares (2) of the second texture, laid in
    /// proportion.</summary>
    public static Texture2D FengChePu7(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("FengChePu7", Hopscotch(3, 2, 0, 1), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>大砖嵌小砖: square tiles with cut corners and a small square set in each corner.</summary>
    public static Texture2D DaZhuanQianXiaoZhuan(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(1, 1);
        Octagon(l, 0, 0, 1, 0.2f, 0, 1);
        return Compose("DaZhuanQianXiaoZhuan", l, T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>大砖嵌小砖3.4: as DaZhuanQianXiaoZhuan with smaller corners, the big tiles turned a
    /// quarter in every other place.</summary>
    public static Texture2D DaZhuanQianXiaoZhuan_304(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(2, 2);
        for (int y = 0; y < 2; y++)
        {
            for (int x = 0; x < 2; x++)
            {
                Octagon(l, x, y, 1, 0.15f, 0, 1, (x + y) % 2);
            }
        }
        return Compose("DaZhuanQianXiaoZhuan_304", l, T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>错位铺: 2:1 bricks, each row moved on by a quarter of a brick, the rows alternating.</summary>
    public static Texture2D CuoWeiPu(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("CuoWeiPu", Running(2, 1, 1, 4, 0.5f, (c, r) => r % 2), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>编织铺: pairs of 2:1 bricks, the pairs lying crosswise in turn like a weave.</summary>
    public static Texture2D BianZhiPu(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("BianZhiPu", Basket(2, 2, new[] { 0, 0 }, new[] { 1, 1 }), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>Blocks of n bricks (len x 1) lying across each other in turn; a 2 x 2 of blocks.</summary>
    static Layout Basket(int n, int len, int[] hTex, int[] vTex)
    {
        Layout l = new Layout(2 * len, 2 * len);
        for (int by = 0; by < 2; by++)
        {
            for (int bx = 0; bx < 2; bx++)
            {
                float ox = bx * len, oy = by * len;
                bool horizontal = (bx + by) % 2 == 0;
                for (int i = 0; i < n; i++)
                {
                    float t = (float)len / n;
                    if (horizontal) l.R(ox, oy + i * t, len, t, hTex[i % hTex.Length], 0);
                    else l.R(ox + i * t, oy, t, len, vTex[i % vTex.Length], 1);
                }
            }
        }
        return l;
    }

    /// <summary>星光璀璨: each square holds a diamond of the second texture with corners of the first.</summary>
    public static Texture2D XingGuangCuiCan(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(1, 1);
        Star(l, 0, 0, 0, 1);
        return Compose("XingGuangCuiCan", l, T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    static void Star(Layout l, float x, float y, int cornerTex, int diamondTex)
    {
        l.P(diamondTex, 0, x + 0.5f, y, x + 1, y + 0.5f, x + 0.5f, y + 1, x, y + 0.5f);
        l.P(cornerTex, 0, x, y, x + 0.5f, y, x, y + 0.5f);
        l.P(cornerTex, 1, x + 0.5f, y, x + 1, y, x + 1, y + 0.5f);
        l.P(cornerTex, 2, x + 1, y + 0.5f, x + 1, y + 1, x + 0.5f, y + 1);
        l.P(cornerTex, 3, x, y + 0.5f, x + 0.5f, y + 1, x, y + 1);
    }

    /// <summary>平行错位2.1: 2:1 bricks moved on by half a brick, the rows alternating.</summary>
    public static Texture2D PingXingCuoWei21(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("PingXingCuoWei21", Running(2, 1, 1, 2, 1, (c, r) => r % 2), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>井字铺2.1: big squares of the first texture framed by strips of the second, with
    /// small squares of the first where the strips cross.</summary>
    public static Texture2D JingZiPu21(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("JingZiPu21", JingZi(0, 1, 0), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    static Layout JingZi(int big, int strip, int cross)
    {
        return new Layout(3, 3)
            .R(0, 0, 2, 2, big)
            .R(2, 0, 1, 2, strip, 1)
            .R(0, 2, 2, 1, strip)
            .R(2, 2, 1, 1, cross);
    }

    /// <summary>紧紧相依: 2:1 bricks in herringbone, lying ones of the first texture, standing ones
    /// of the second.</summary>
    public static Texture2D JinJinXiangYi(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("JinJinXiangYi", Herringbone(0, 1), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    static Layout Herringbone(int hTex, int vTex)
    {
        Layout l = new Layout(4, 4);
        for (int i = 0; i < 4; i++)
        {
            l.R(i, i, 2, 1, hTex, 0);
            l.R(i + 3, i, 1, 2, vTex, 1);
        }
        return l;
    }

    /// <summary>平行铺1.1: squares of the two textures in turn, the second turned a quarter, so that
    /// their grain shows a diamond.</summary>
    public static Texture2D PingXingPu1(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("PingXingPu1", Grid(2, 2, 1, 1, (x, y) => (x + y) % 2, (x, y) => (x + y) % 2), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>梯子铺3: a standing rail of the first texture with rungs of the second beside it.</summary>
    public static Texture2D TiZiPu3(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(3, 2)
            .R(0, 0, 1, 2, 0, 1)
            .R(1, 0, 2, 1, 1)
            .R(1, 1, 2, 1, 1);
        return Compose("TiZiPu3", l, T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>梯子铺（双）: two standing rails of the first texture with rungs of the second.</summary>
    public static Texture2D TiZiPuShuang(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(4, 2)
            .R(0, 0, 1, 2, 0, 1)
            .R(1, 0, 1, 2, 0, 1)
            .R(2, 0, 2, 1, 1)
            .R(2, 1, 2, 1, 1);
        return Compose("TiZiPuShuang", l, T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>交错铺2.8.2: 4:1 planks moved on by half a plank, the rows alternating; the picture
    /// in the picture with wide sides.</summary>
    public static Texture2D JiaoCuoPu282(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("JiaoCuoPu282", Running(4, 1, 1, 2, 2, (c, r) => r % 2), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>交错铺2.1.1: squares moved on by half a square, the two textures alternating.</summary>
    public static Texture2D JiaoCuoPu211(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("JiaoCuoPu211", Running(1, 1, 2, 2, 0.5f, (c, r) => (c + r) % 2), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>交错铺2.2.2: big squares (2) moved on by half a square, the two textures alternating.</summary>
    public static Texture2D JiaoCuoPu222(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("JiaoCuoPu222", Running(2, 2, 2, 2, 1, (c, r) => (c + r) % 2), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>交错铺2.4.2: 2:1 big planks (4 x 2) moved on by half a plank, the textures alternating.</summary>
    public static Texture2D JiaoCuoPu242(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("JiaoCuoPu242", Running(4, 2, 2, 2, 2, (c, r) => (c + r) % 2), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>交错铺2.8.1: 4:1 planks, each row moved on by a quarter plank, the rows alternating.</summary>
    public static Texture2D JiaoCuoPu281(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("JiaoCuoPu281", Running(4, 1, 1, 4, 1, (c, r) => r % 2), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>魔方2.1.1: squares of the two textures one to one, turned in turn like a cube's faces.</summary>
    public static Texture2D MoFangPu211(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("MoFangPu211", Grid(2, 2, 1, 1, (x, y) => (x + y) % 2, (x, y) => (x + 2 * y) % 4), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>Magic-square lays (魔方): an n x n grid of squares where cell (x,y) takes the texture of
    /// its class (x + step*y) mod n; counts[i] classes in a row go to texture i, so the textures
    /// keep the pattern's proportions and scatter evenly.</summary>
    static Layout MoFang(int n, int step, params int[] counts)
    {
        return Grid(n, n, 1, 1, (x, y) =>
        {
            int k = (x + step * y) % n;
            for (int i = 0; i < counts.Length; i++)
            {
                if (k < counts[i]) return i;
                k -= counts[i];
            }
            return counts.Length - 1;
        }, (x, y) => (x * 3 + y) % 4);
    }

    /// <summary>魔方2.4.1: four of the first texture to one of the second.</summary>
    public static Texture2D MoFangPu241(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("MoFangPu241", MoFang(5, 2, 4, 1), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>魔方2.4.6: four of the first texture to six of the second.</summary>
    public static Texture2D MoFangPu246(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("MoFangPu246", MoFang(5, 2, 2, 3), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>魔方2.5.3: five of the first texture to three of the second.</summary>
    public static Texture2D MoFangPu253(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("MoFangPu253", MoFang(8, 3, 5, 3), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>双拼工字铺1: pairs of 2:1 bricks of the two textures, the pairs in running bond.</summary>
    public static Texture2D ShuangPinGongZi1(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("ShuangPinGongZi1", DoubleBond(), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>双拼工字铺2: as ShuangPinGongZi1, standing.</summary>
    public static Texture2D ShuangPinGongZi2(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("ShuangPinGongZi2", DoubleBond().Transposed(), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>Pairs of 2:1 bricks (first texture under the second), each pair of rows moved on by half a brick.</summary>
    static Layout DoubleBond()
    {
        return new Layout(2, 4)
            .R(0, 0, 2, 1, 0).R(0, 1, 2, 1, 1)
            .R(1, 2, 2, 1, 0).R(1, 3, 2, 1, 1);
    }

    /// <summary>横竖拼: blocks of three 3:1 bricks, lying blocks of the first texture crossing
    /// standing blocks of the second.</summary>
    public static Texture2D HengShuPin1(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("HengShuPin1", Basket(3, 3, new[] { 0 }, new[] { 1 }), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>横竖铺3.2: rows of lying pairs of the first texture over rows of standing pairs of the second.</summary>
    public static Texture2D HengShuPu32(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(4, 4);
        for (int bx = 0; bx < 2; bx++)
        {
            l.R(bx * 2, 0, 2, 1, 0).R(bx * 2, 1, 2, 1, 0);
            l.R(bx * 2, 2, 1, 2, 1, 1).R(bx * 2 + 1, 2, 1, 2, 1, 1);
        }
        return Compose("HengShuPu32", l, T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>横竖铺4.3: blocks of four 4:1 planks crossing each other, the two textures in turn.</summary>
    public static Texture2D HengShuPu43(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("HengShuPu43", Basket(4, 4, new[] { 0 }, new[] { 1 }), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>平行铺2.2.3: 2:1 bricks, each row moved on by a third of a brick, the rows alternating.</summary>
    public static Texture2D PingXingPu223(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("PingXingPu223", Running(2, 1, 1, 6, 2f / 3f, (c, r) => r % 2), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>平行铺2.2.1: 2:1 bricks in stack bond, the rows alternating.</summary>
    public static Texture2D PingXingPu221(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("PingXingPu221", Running(2, 1, 1, 2, 0, (c, r) => r % 2), T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>三角形铺法3: equilateral triangles in rows, pointing up (first texture) and down (second).</summary>
    public static Texture2D SanJiaoXingPuFa3(Texture2D tex1, Texture2D tex2, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        float h = Mathf.Sqrt(3f) / 2f;
        Layout l = new Layout(1, 2 * h)
            .P(0, 0, 0, 0, 1, 0, 0.5f, h)
            .P(1, 2, 0.5f, h, 1, 0, 1.5f, h)
            .P(0, 0, 0.5f, h, 1.5f, h, 1, 2 * h)
            .P(1, 2, 0, 2 * h, 0.5f, h, 1, 2 * h);
        return Compose("SanJiaoXingPuFa3", l, T(tex1, tex2), obj, ref noBorderImage, lineWidth);
    }
    #endregion

    #region 3种及以上
    /// <summary>大砖嵌小砖2.1: cut-corner squares of the first two textures in turn, small squares of the third.</summary>
    public static Texture2D DaZhuanQianXiaoZhuan_201(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("DaZhuanQianXiaoZhuan_201", Octagons(0.2f, (x, y) => (x + y) % 2, 2), T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>大砖嵌小砖2.2: cut-corner squares in rows of the first two textures, small squares of the third.</summary>
    public static Texture2D DaZhuanQianXiaoZhuan_202(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("DaZhuanQianXiaoZhuan_202", Octagons(0.2f, (x, y) => y % 2, 2), T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>大砖嵌小砖3.1: as 2.1 with bigger corners.</summary>
    public static Texture2D DaZhuanQianXiaoZhuan_301(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("DaZhuanQianXiaoZhuan_301", Octagons(0.3f, (x, y) => (x + y) % 2, 2), T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>大砖嵌小砖3.2: as 2.2 with bigger corners.</summary>
    public static Texture2D DaZhuanQianXiaoZhuan_302(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("DaZhuanQianXiaoZhuan_302", Octagons(0.3f, (x, y) => y % 2, 2), T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>大砖嵌小砖3.3: cut-corner squares in columns of the first two textures, the columns
    /// pointing across (arrow direction).</summary>
    public static Texture2D DaZhuanQianXiaoZhuan_303(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("DaZhuanQianXiaoZhuan_303", Octagons(0.3f, (x, y) => x % 2, 2, 1), T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    static Layout Octagons(float cut, Func<int, int, int> tex, int dotTex, int rot = 0)
    {
        Layout l = new Layout(2, 2);
        for (int y = 0; y < 2; y++)
        {
            for (int x = 0; x < 2; x++)
            {
                Octagon(l, x, y, 1, cut, tex(x, y), dotTex, rot);
            }
        }
        return l;
    }

    /// <summary>大砖嵌小三角砖: squares of the first texture with the upper right corner filled by a
    /// triangle of the second and the lower left by one of the third.</summary>
    public static Texture2D DaZhuanQianXiaoSanJiaoZhuan(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        float c = 0.3f;
        Layout l = new Layout(1, 1)
            .P(0, 0, c, 0, 1, 0, 1, 1 - c, 1 - c, 1, 0, 1, 0, c)
            .P(1, 0, 1 - c, 1, 1, 1 - c, 1, 1)
            .P(2, 0, 0, 0, c, 0, 0, c);
        return Compose("DaZhuanQianXiaoSanJiaoZhuan", l, T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>立体砖: tumbling blocks, each hexagon of three rhombi (top, right, left).</summary>
    public static Texture2D LiTiPu(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("LiTiPu", Hexagons((l, c, r) => Cube(l, c, r, 0, 1, 2)), T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>三位一体: squares of three 3:1 strips of the three textures, lying and standing in turn.</summary>
    public static Texture2D SanWeiYiTi(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("SanWeiYiTi", Basket(3, 3, new[] { 0, 1, 2 }, new[] { 0, 1, 2 }), T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>三位一体2: squares of three standing strips, each row of squares moved on by a strip,
    /// so the textures run slanting to the right.</summary>
    public static Texture2D SanWeiYiTi2(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(3, 9);
        for (int row = 0; row < 3; row++)
        {
            for (int i = 0; i < 3; i++)
            {
                l.R(row + i, row * 3, 1, 3, i, 1);
            }
        }
        return Compose("SanWeiYiTi2", l, T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>交错铺3.2.2.2: 2:1 bricks, each row of its own texture, moved on by a third of a brick.</summary>
    public static Texture2D JiaoCuoPu3222(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("JiaoCuoPu3222", Running(2, 1, 1, 3, 2f / 3f, (c, r) => r), T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>鱼骨拼: planks cut at 45 degrees meeting in a chevron; the left arm alternates the
    /// first two textures, the right arm the third and the first.</summary>
    public static Texture2D YuGuPin(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        float t = 0.5f;
        Layout l = new Layout(2, 1);
        for (int i = 0; i < 2; i++)
        {
            float y = i * t;
            l.P(i == 0 ? 0 : 1, 0, 0, y, 1, y + 1, 1, y + 1 + t, 0, y + t);
            l.P(i == 0 ? 2 : 0, 0, 1, y + 1, 2, y, 2, y + t, 1, y + 1 + t);
        }
        return Compose("YuGuPin", l, T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>魔方3.1.8.4: one of the first texture to eight of the second and four of the third.</summary>
    public static Texture2D MoFangPu3184(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("MoFangPu3184", MoFang(13, 5, 1, 8, 4), T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>魔方3.8.12.2: eight to twelve to two (4 : 6 : 1).</summary>
    public static Texture2D MoFangPu38122(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("MoFangPu38122", MoFang(11, 3, 4, 6, 1), T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>魔方3.9.8.4: nine to eight to four.</summary>
    public static Texture2D MoFangPu3984(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("MoFangPu3984", MoFang(21, 4, 9, 8, 4), T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>魔方-矩形2: a lying pair of the first texture beside standing bricks of the second and third.</summary>
    public static Texture2D MoFangJuXing2(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(4, 2)
            .R(0, 0, 2, 1, 0)
            .R(0, 1, 2, 1, 0)
            .R(2, 0, 1, 2, 1, 1)
            .R(3, 0, 1, 2, 2, 1);
        return Compose("MoFangJuXing2", l, T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>魔方-矩形1: 2:1 bricks of the four textures, two by two, each row of pairs moved on by a brick.</summary>
    public static Texture2D MoFangJuXing1(Texture2D tex1, Texture2D tex2, Texture2D tex3, Texture2D tex4, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(4, 4)
            .R(0, 0, 2, 1, 0).R(2, 0, 2, 1, 1)
            .R(0, 1, 2, 1, 2).R(2, 1, 2, 1, 3)
            .R(1, 2, 2, 1, 1).R(3, 2, 2, 1, 0)
            .R(1, 3, 2, 1, 3).R(3, 3, 2, 1, 2);
        return Compose("MoFangJuXing1", l, T(tex1, tex2, tex3, tex4), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>梯子铺2: a standing rail of the first texture, rungs of the second and third in turn.</summary>
    public static Texture2D TiZiPu2(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(3, 2)
            .R(0, 0, 1, 2, 0, 1)
            .R(1, 0, 2, 1, 1)
            .R(1, 1, 2, 1, 2);
        return Compose("TiZiPu2", l, T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>梯子铺4: a standing rail of the first texture, long rungs (3:1) of the second and third.</summary>
    public static Texture2D TiZiPu4(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(4, 2)
            .R(0, 0, 1, 2, 0, 1)
            .R(1, 0, 3, 1, 1)
            .R(1, 1, 3, 1, 2);
        return Compose("TiZiPu4", l, T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>梯子铺5: two ladders side by side, the second moved up by a rung.</summary>
    public static Texture2D TiZiPu5(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(6, 4);
        for (int k = 0; k < 2; k++)
        {
            l.R(0, k * 2, 1, 2, 0, 1);
            l.R(3, k * 2 + 1, 1, 2, 0, 1);
        }
        for (int r = 0; r < 4; r++)
        {
            l.R(1, r, 2, 1, 1 + r % 2);
            l.R(4, r + 1, 2, 1, 1 + r % 2);
        }
        return Compose("TiZiPu5", l, T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>梯子铺7: a lying rail of the first texture, standing rungs of the second and third.</summary>
    public static Texture2D TiZiPu7(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(2, 3)
            .R(0, 0, 2, 1, 0)
            .R(0, 1, 1, 2, 1, 1)
            .R(1, 1, 1, 2, 2, 1);
        return Compose("TiZiPu7", l, T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>梯子铺8 (三大一小): three big squares of the first three textures and a square of four
    /// small ones of the fourth.</summary>
    public static Texture2D TiZiPu8(Texture2D tex1, Texture2D tex2, Texture2D tex3, Texture2D tex4, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(2, 2)
            .R(0, 0, 1, 1, 0)
            .R(1, 0, 1, 1, 1)
            .R(0, 1, 1, 1, 2)
            .R(1, 1, 0.5f, 0.5f, 3).R(1.5f, 1, 0.5f, 0.5f, 3, 1)
            .R(1, 1.5f, 0.5f, 0.5f, 3, 3).R(1.5f, 1.5f, 0.5f, 0.5f, 3, 2);
        return Compose("TiZiPu8", l, T(tex1, tex2, tex3, tex4), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>井字铺3.1: as JingZiPu21, the crossing squares of the third texture.</summary>
    public static Texture2D JingZiPu31(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("JingZiPu31", JingZi(0, 1, 2), T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>横竖铺2.5: lying pairs of the first two textures crossing standing pairs of the last two.</summary>
    public static Texture2D HengShuPu25(Texture2D tex1, Texture2D tex2, Texture2D tex3, Texture2D tex4, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("HengShuPu25", Basket(2, 2, new[] { 0, 1 }, new[] { 2, 3 }), T(tex1, tex2, tex3, tex4), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>平行铺3.5.1.1: squares of the first two textures in turn with a small square of the
    /// third set where four meet (with a centre point).</summary>
    public static Texture2D PingXingPu3511(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = Grid(2, 2, 1, 1, (x, y) => (x + y) % 2);
        l.R(0.8f, 0.8f, 0.4f, 0.4f, 2);
        return Compose("PingXingPu3511", l, T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>平行铺4.1.1.1.1: four rows of 4:1 planks, one texture each, each row moved on by a quarter.</summary>
    public static Texture2D PingXingPu41111(Texture2D tex1, Texture2D tex2, Texture2D tex3, Texture2D tex4, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("PingXingPu41111", Running(4, 1, 1, 4, 1, (c, r) => r), T(tex1, tex2, tex3, tex4), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>平行铺7.1: seven rows of long planks, one texture each.</summary>
    public static Texture2D PingXing71(Texture2D tex1, Texture2D tex2, Texture2D tex3, Texture2D tex4, Texture2D tex5, Texture2D tex6, Texture2D tex7,
        GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("PingXing71", Running(4, 1, 1, 7, 0, (c, r) => r), T(tex1, tex2, tex3, tex4, tex5, tex6, tex7), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>风车铺3.1: four 2:1 tiles of the first four textures turning round a square of the fifth.</summary>
    public static Texture2D FengChePu31(Texture2D tex1, Texture2D tex2, Texture2D tex3, Texture2D tex4, Texture2D tex5,
        GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("FengChePu31", Pinwheel(new Layout(3, 3), 0, 0, 2, 1, new[] { 0, 1, 2, 3 }, 4), T(tex1, tex2, tex3, tex4, tex5), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>风车铺3.2: four 3:1 tiles of the first four textures turning round a square of four
    /// small tiles of the last three.</summary>
    public static Texture2D FengChePu32(Texture2D tex1, Texture2D tex2, Texture2D tex3, Texture2D tex4, Texture2D tex5, Texture2D tex6, Texture2D tex7,
        GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = Pinwheel(new Layout(4, 4), 0, 0, 3, 1, new[] { 0, 1, 2, 3 }, -1)
            .R(1, 1, 1, 1, 4).R(2, 1, 1, 1, 5)
            .R(1, 2, 1, 1, 6).R(2, 2, 1, 1, 4);
        return Compose("FengChePu32", l, T(tex1, tex2, tex3, tex4, tex5, tex6, tex7), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>风车铺8: four 2:1 tiles of the four textures turning round a square of the first.</summary>
    public static Texture2D FengChePu8(Texture2D tex1, Texture2D tex2, Texture2D tex3, Texture2D tex4, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        return Compose("FengChePu8", Pinwheel(new Layout(3, 3), 0, 0, 2, 1, new[] { 0, 1, 2, 3 }, 0), T(tex1, tex2, tex3, tex4), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>风车铺嵌小砖3.4.4.8: 3:1 tiles of the first texture turning round a square of the
    /// second, with a small square of the third where the blocks meet.</summary>
    public static Texture2D FengCheQianXiaoZhuan3448(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = Pinwheel(new Layout(4, 4), 0, 0, 3, 1, new[] { 0, 0, 0, 0 }, 1)
            .R(-0.25f, -0.25f, 0.5f, 0.5f, 2);
        return Compose("FengCheQianXiaoZhuan3448", l, T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }

    /// <summary>星光璀璨2: star squares, the diamonds of the second and third textures in turn, the
    /// corners of the first.</summary>
    public static Texture2D XingGuangCuiCan2(Texture2D tex1, Texture2D tex2, Texture2D tex3, GameObject obj, ref Texture2D noBorderImage, int lineWidth)
    {
        Layout l = new Layout(2, 2);
        for (int y = 0; y < 2; y++)
        {
            for (int x = 0; x < 2; x++)
            {
                Star(l, x, y, 0, (x + y) % 2 == 0 ? 1 : 2);
            }
        }
        return Compose("XingGuangCuiCan2", l, T(tex1, tex2, tex3), obj, ref noBorderImage, lineWidth);
    }
    #endregion

    /// <summary>The layout mirrored on its diagonal: lying tiles stand up.</summary>
    static Layout Transposed(this Layout l)
    {
        Layout r = new Layout(l.h, l.w);
        foreach (Piece p in l.pieces)
        {
            if (p.isRect)
            {
                r.R(p.y, p.x, p.h, p.w, p.tex, p.rot + 1);
            }
            else
            {
                Vector2[] pts = new Vector2[p.poly.Length];
                for (int i = 0; i < pts.Length; i++)
                {
                    pts[i] = new Vector2(p.poly[i].y, p.poly[i].x);
                }
                r.P(p.tex, p.rot + 1, pts);
            }
        }
        return r;
    }
}
