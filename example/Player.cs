// The host's part: builds the objects that a scene would hold, adds the project's start components,
// runs the engine loop and takes typed commands (one a line) from stdin.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Player
{
    /// <summary>Builds the named objects that scene <paramref name="name"/> holds and that the code finds.</summary>
    public static void BuildScene(string name)
    {
        if (GameObject.Find("Canvas") == null)
        {
            var uiCamera = new GameObject("UI Camera", typeof(Camera)).GetComponent<Camera>();
            foreach (string canvas in new[] { "Canvas", "TopCanvas" })
            {
                var c = new GameObject(canvas, typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
                // The windows' canvas is drawn by the UI Camera (the code turns its points to the screen through it); the top
                // canvas (tips, progress) overlays it.
                c.renderMode = canvas == "Canvas" ? RenderMode.ScreenSpaceCamera : RenderMode.ScreenSpaceOverlay;
                c.worldCamera = uiCamera;
            }
        }
        if (EventSystem.current == null)
        {
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
        }
        if (name == "Login")
        {
            new GameObject("SystemEvt", typeof(SystemEvt));
            new GameObject("StartInit", typeof(StartInit));
        }
        else if (name == "Main")
        {
            var cam = new GameObject("Main Camera", typeof(Camera), typeof(UnityEngine.PostProcessing.PostProcessingBehaviour), typeof(Alchemy.UFrame));
            cam.tag = "MainCamera";
            // The plan view: looking straight down on the floor from above.
            cam.transform.position = new Vector3(0, 10, 0);
            cam.transform.eulerAngles = new Vector3(90, 0, 0);
            var sun = new GameObject("Directional Light", typeof(Light));
            sun.tag = "LightDirectional";
            sun.GetComponent<Light>().type = LightType.Directional;
            new GameObject("MainInit", typeof(MainInit));
        }
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>Starts the program: the login scene, with the scene builder handed to the engine.</summary>
    public static void Start()
    {
        SceneManager.sceneBuilder = BuildScene;
        BuildScene("Login");
    }

    public static GameObject FindPath(string path)
    {
        string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            if (root.name != parts[0]) continue;
            Transform t = parts.Length == 1 ? root.transform : Find(root.transform, parts[1]);
            if (t != null) return t.gameObject;
        }
        return null;
    }

    /// <summary>Transform.Find, where a part "name#n" names the n-th (from 0) of the children so named, and "#n" the n-th child
    /// (for names that hold a '/', like the render list's addresses).</summary>
    static Transform Find(Transform t, string path)
    {
        foreach (string part in path.Split('/'))
        {
            int hash = part.LastIndexOf('#');
            if (hash >= 0 && int.TryParse(part.Substring(hash + 1), out int n))
                t = t.Cast<Transform>().Where(c => hash == 0 || c.name == part.Substring(0, hash)).ElementAtOrDefault(n);
            else
                t = t.Find(part);
            if (t == null) return null;
        }
        return t;
    }

    /// <summary>Runs one command; returns false on quit. What it prints goes to <paramref name="output"/>.</summary>
    public static bool Run(string line, StringBuilder output)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 3);
        if (words[0].Length == 0) return true;
        switch (words[0])
        {
            case "quit":
                return false;
            case "echo":
                output.AppendLine(line.Substring(4).Trim());
                return true;
            case "color": // color PATH PROPERTY [N]: the colour PROPERTY of the object's renderer's N-th material
                string[] c = words[2].Split(' ');
                Color col = Need(words[1]).GetComponent<Renderer>().sharedMaterials[c.Length > 1 ? int.Parse(c[1]) : 0].GetColor(c[0]);
                output.AppendLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1:0.###} {2:0.###} {3:0.###} {4:0.###}", c[0], col.r, col.g, col.b, col.a));
                return true;
            case "frames":
                for (int i = int.Parse(words[1]); i > 0; i--)
                {
                    EngineLoop.RunFrame();
                    Thread.Sleep((int)(Time.frameLength * 1000));
                }
                return true;
            case "tree":
                foreach (GameObject root in words.Length > 1 ? new[] { Need(words[1]) } : SceneManager.GetActiveScene().GetRootGameObjects())
                    Tree(root.transform, "", output);
                return true;
            case "where":
                output.AppendLine(Where(Need(line.Substring(6).Trim())));
                return true;
            case "click":
                UIDriver.Click(Need(line.Substring(6).Trim()));
                break;
            case "hover":
                UIDriver.Enter(Need(line.Substring(6).Trim()));
                break;
            case "type":
                UIDriver.Type(Need(words[1]), words.Length > 2 ? words[2] : "");
                break;
            case "set":
                UIDriver.SetValue(Need(words[1]), words.Length > 2 ? words[2] : "");
                break;
            case "info":
                GameObject target = Need(words[1]);
                output.AppendLine(target.name + "  layer " + LayerMask.LayerToName(target.layer) + ", position " + target.transform.position
                    + ", components " + string.Join(", ", target.GetComponents<Component>().Select(c => c.GetType().Name)));
                return true;
            case "key":
                var keys = words[1].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray(); // LeftControl+Z
                foreach (KeyCode k in keys) Input.PressKey(k);
                EngineLoop.RunFrame();
                foreach (KeyCode k in keys) Input.ReleaseKey(k);
                break;
            case "mouse":
                Input.MoveMouse(ScreenPoint(line.Substring(5).Trim()));
                break;
            case "down":
                Input.PressKey(KeyCode.Mouse0 + int.Parse(words[1]));
                break;
            case "up":
                Input.ReleaseKey(KeyCode.Mouse0 + int.Parse(words[1]));
                break;
            case "controller": // controller X Y Z RX RY RZ: the right VR controller's world position and rotation (degrees)
                float[] pose = line.Substring(10).Trim().Split(' ').Select(f => float.Parse(f, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                Transform hand = VRTK.VRTK_SDKManager.instance.scriptAliasRightController.transform;
                hand.position = new Vector3(pose[0], pose[1], pose[2]);
                hand.eulerAngles = new Vector3(pose[3], pose[4], pose[5]);
                break;
            case "button": // button trigger|two down|up: presses or releases a button of the right VR controller
                var events = VRTK.VRTK_SDKManager.instance.scriptAliasRightController.GetComponent<VRTK.VRTK_ControllerEvents>();
                var press = new VRTK.ControllerInteractionEventArgs();
                bool down = words[2] == "down";
                if (words[1] == "trigger") { if (down) events.OnTriggerPressed(press); else events.OnTriggerReleased(press); }
                else if (down) events.OnButtonTwoPressed(press);
                else events.OnButtonTwoReleased(press);
                break;
            case "scroll": // scroll N: turns the mouse wheel by N (Mouse ScrollWheel) for the next frame
                float wheel = float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
                Input.SetAxis("Mouse ScrollWheel", wheel);
                Input.mouseScrollDelta = new Vector2(0, wheel);
                break;
            case "press": // press LABEL: presses the IMGUI button or selection-grid item so labelled (the modeller's tool panels) in the next frame
                GUI.Press(line.Trim().Substring(5).Trim());
                break;
            case "tool": // tool NAME: switches the modeller to the tool of this class name (the modeller's host window's tool list)
                Zenrovik.EditPloy.EditPolyEx.SwitchTool(Zenrovik.EditPloy.ToolFactory.FindTool(words[1]) ?? throw new ArgumentException("no tool " + words[1]));
                break;
            case "pick":
                SimpleFileBrowser.FileBrowser.PickedPath = line.Trim().Substring(4).Trim();
                break;
            default:
                output.AppendLine("unknown command: " + words[0]);
                return true;
        }
        EngineLoop.RunFrame();
        return true;
    }

    /// <summary>"X Y": a screen point; "X Y Z": the screen point of a point of the world, as the main camera shows it;
    /// otherwise the path of an object: the centre of its rect on the screen, or the screen point of its position.</summary>
    static Vector3 ScreenPoint(string arg)
    {
        string[] n = arg.Split(' ');
        var v = new float[n.Length];
        if (n.Length >= 2 && n.Length <= 3 && n.Select((s, i) => float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v[i])).All(ok => ok))
            return n.Length == 2 ? new Vector3(v[0], v[1], 0) : Camera.main.WorldToScreenPoint(new Vector3(v[0], v[1], v[2]));
        Transform t = Need(arg).transform;
        if (!(t is RectTransform rt)) return Camera.main.WorldToScreenPoint(t.position);
        var corners = new Vector3[4];
        rt.GetWorldCorners(corners);
        return (corners[0] + corners[2]) / 2f;
    }

    static GameObject Need(string path)
    {
        return FindPath(path) ?? throw new ArgumentException("no object at " + path);
    }

    /// <summary>An object's place in the world: position, rotation and scale, its mesh's vertex count, its box collider's size, a camera's culling mask and field of view, a light's type, intensity, range and colour, a renderer's colour and texture size.</summary>
    static string Where(GameObject go)
    {
        Transform t = go.transform;
        string s = go.name + " at " + t.position.ToString("0.###") + " rotation " + t.eulerAngles.ToString("0.#") + " scale " + t.localScale.ToString("0.###");
        MeshFilter mf = go.GetComponent<MeshFilter>();
        if (mf != null && mf.sharedMesh != null) s += " mesh " + mf.sharedMesh.vertexCount + " vertices bounds " + mf.sharedMesh.bounds.min.ToString("0.###") + " " + mf.sharedMesh.bounds.max.ToString("0.###");
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box != null) s += " box " + box.size.ToString("0.###");
        Camera cam = go.GetComponent<Camera>();
        if (cam != null) s += " culling mask " + cam.cullingMask + " fov " + cam.fieldOfView.ToString("0.##");
        Light light = go.GetComponent<Light>();
        if (light != null) s += " light " + light.type + (light.enabled ? "" : " off") + " intensity " + light.intensity.ToString("0.##") + " range " + light.range.ToString("0.##") + " color " + light.color.ToString("0.##");
        Renderer r = go.GetComponent<Renderer>();
        if (r != null && r.sharedMaterial != null) s += " color " + r.sharedMaterial.color.ToString("0.###");
        if (r != null && r.sharedMaterial != null && r.sharedMaterial.mainTexture != null) s += " texture " + r.sharedMaterial.mainTexture.width + "x" + r.sharedMaterial.mainTexture.height;
        if (r != null && r.sharedMaterial != null && r.sharedMaterial.mainTexture is Texture2D tex)
        {
            // The picture's name and a digest of its pixels, so that a re-laid picture shows.
            int digest = 17;
            foreach (Color32 c in tex.GetPixels32()) digest = digest * 31 + (c.r | c.g << 8 | c.b << 16);
            s += " picture \"" + tex.name + "\" #" + (digest & 0xffffff).ToString("x6");
        }
        if (mf != null && mf.sharedMesh != null && mf.sharedMesh.uv.Length > 0) s += " uv0 " + mf.sharedMesh.uv[0].ToString("0.###");
        return s;
    }

    static void Tree(Transform t, string indent, StringBuilder output)
    {
        string state = UIDriver.Describe(t.gameObject);
        output.AppendLine(indent + t.name + (t.gameObject.activeSelf ? "" : " (inactive)") + (state.Length > 0 ? "  " + state : ""));
        foreach (Transform child in t) Tree(child, indent + "  ", output);
    }

    public static void Main(string[] args)
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string l;
            while ((l = Console.ReadLine()) != null) lines.Add(l);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        Start();
        EngineLoop.RunFrame();
        while (!Application.quitRequested)
        {
            if (lines.TryTake(out string line, (int)(Time.frameLength * 1000)))
            {
                var output = new StringBuilder();
                bool go;
                try { go = Run(line, output); }
                catch (Exception e) { output.AppendLine("error: " + e.Message); go = true; }
                Console.Write(output);
                if (!go) break;
            }
            else if (lines.IsCompleted) break;
            else EngineLoop.RunFrame();
        }
    }
}
