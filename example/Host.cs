// The host's part, playing the engine's part for the game's scripts: it builds the two scenes in
// code, as the scene files would hold them (missing art is a blank texture), runs the frames, takes
// a player's commands from standard input and prints what the screen shows.
using System;
using System.Linq;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// The screen text last printed. Frames prints only when the screen differs from it, and Start
    /// resets it to null so that the first screen after a start always prints.
    /// </summary>
    static string shown;

    public static void Main()
    {
        Start();
        // Reading stops at end of input (ReadLine gives null) or once the game has quit; HasQuit
        // is checked first, so no line is read after a quit.
        for (string line; !Engine.HasQuit && (line = Console.ReadLine()) != null;) Do(line);
    }

    // Loads scene 0 and runs the frames that bring up the menu of scene 1.
    public static void Start()
    {
        Screen.width = 1280;
        Screen.height = 720;
        // Input, the banner flag and the quit flag are static and outlive a run, so every start,
        // each test's included, resets them.
        Input.held.Clear();
        Input.touches = new Touch[0];
        Input.gyro.attitude = Quaternion.identity;
        OSHookBridge.OpenBanner(false);
        Engine.HasQuit = false;
        Engine.Levels = new Action[] { SceneZero, SceneOne };
        Engine.Load(0);
        shown = null;
        // A level asked for during a frame loads only at that frame's end, after OnGUI, so its
        // first screen is drawn a frame later.
        Frames(2);
    }

    public static void Do(string line)
    {
        // The count of 2 keeps all text after the first space as one argument: "click Main menu"
        // gives arg "Main menu".
        var words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "frames": Frames(int.Parse(arg)); break;
            // Takes the first control of any kind whose text starts with arg, so "click Gyro" hits
            // "Gyro: False". Typed stays null, so a text field hit this way keeps its text.
            case "click": Click(Centre(c => c.text.StartsWith(arg)), null); break;
            case "type":
                var field = arg.Split(' ', 2);
                // Fields count from 1 in drawing order: "type 2 x" skips one field and types "x".
                // With no text given, the empty string is typed and clears the field.
                Click(Centre(c => c.kind == "TextField", int.Parse(field[0]) - 1), field.Length > 1 ? field[1] : "");
                break;
            // Down is cleared at each frame's end, so GetKeyDown sees the key for one frame and
            // GetKey until release. Key names ignore case.
            case "hold": Input.held.Add(Enum.Parse<KeyCode>(arg, true)); Input.down.Add(Enum.Parse<KeyCode>(arg, true)); break;
            case "release": Input.held.Remove(Enum.Parse<KeyCode>(arg, true)); break;
            case "press": Do("hold " + arg); Frames(1); Do("release " + arg); break;
            case "touch":
                // GUI y counts from the top and touch y from the bottom, so a centre at y 432 on
                // the 720-high screen is touched at 288.
                if (Centre(c => c.kind == "Texture" && c.text == arg) is Vector2 p)
                    Input.touches = Input.touches.Append(new Touch { position = new Vector2(p.x, Screen.height - p.y) }).ToArray();
                break;
            case "untouch": Input.touches = new Touch[0]; break;
            case "tilt":
                var angles = arg.Split(' ').Select(float.Parse).ToArray();
                Input.gyro.attitude = Quaternion.Euler(angles[0], 0, angles[1]);
                break;
            case "enter": Contact("Enter", arg); break;
            case "leave": Contact("Exit", arg); break;
            case "look": Look(); break;
            default:
                Console.WriteLine("commands: frames N, click TEXT, type N TEXT, hold KEY, release KEY, press KEY, touch NAME, untouch, tilt X Z, enter NAME, leave NAME, look");
                break;
        }
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.HasQuit; i++) Engine.Frame();
        // One line per control, with inner line breaks shown as " | ".
        var screen = string.Join("\n", GUI.screen.Select(c => c.kind + ": " + c.text.TrimEnd().Replace("\n", " | ")));
        if (screen != shown) Console.WriteLine("-- screen --\n" + (shown = screen));
        if (Engine.HasQuit) Console.WriteLine("The application has quit.");
    }

    // The middle of the control that the last frame drew, in GUI coordinates (y from the top).
    static Vector2? Centre(Func<(string kind, Rect rect, string text), bool> which, int skip = 0)
    {
        // Skip passes over that many earlier matches. With none left, the result is null and the
        // callers do nothing; for example, Rect(100, 50, 200, 40) gives (200, 70).
        var found = GUI.screen.Where(which).Skip(skip).Select(c => c.rect).ToList();
        if (found.Count == 0) Console.WriteLine("No such control on the screen.");
        return found.Count == 0 ? null : new Vector2(found[0].x + found[0].width / 2, found[0].y + found[0].height / 2);
    }

    static void Click(Vector2? at, string typed)
    {
        if (at == null) return;
        GUI.click = at;
        GUI.typed = typed;
        Frames(1);
    }

    static void Contact(string phase, string name)
    {
        var other = GameObject.Find(name).GetComponent<Collider>();
        var car = GameObject.Find("CarObj");
        // A trigger gets OnTriggerEnter or OnTriggerExit with itself. Any other collider, such as
        // Terrain, gets the OnCollision message with a Collision naming its object.
        if (other.isTrigger) car.SendMessage("OnTrigger" + phase, other);
        else car.SendMessage("OnCollision" + phase, new Collision { gameObject = other.gameObject });
    }

    static void Look()
    {
        var car = GameObject.Find("CarObj");
        Console.WriteLine($"car: {Show(car)}, speed {car.GetComponent<Rigidbody>().velocity.magnitude:F1}");
        Console.WriteLine($"cube: {Show(GameObject.Find("Cube"))}");
        // Find gives null for an inactive camera, and the implicit bool makes null false, so this
        // picks the first active camera in this order.
        var camera = new[] { "Main Camera", "Fixed Camera", "Cinema Camera" }.Select(GameObject.Find).First(g => g);
        Console.WriteLine($"{camera.name}: {Show(camera)}");
    }

    static string Show(GameObject g) => $"at {Show(g.transform.position)}, turned {Show(g.transform.eulerAngles)}";
    static string Show(Vector3 v) => $"({v.x:F1}, {v.y:F1}, {v.z:F1})";

    static void SceneZero() => new GameObject("Start Scene").AddComponent<StartScene>();

    static void SceneOne()
    {
        var logic = new GameObject("Main Logic").AddComponent<MainLogicGameObj>();
        logic.leftText = new Texture { name = "left" };
        logic.rightText = new Texture { name = "right" };
        logic.fwdText = new Texture { name = "fwd" };
        logic.backText = new Texture { name = "back" };

        var score = new GameObject("Score");
        score.AddComponent<Animation>();
        var service = score.AddComponent<InterfaceScoreService>();
        service.MessageGstyleLeft = new GUIStyle();
        service.MessageGstyleRight = new GUIStyle();
        service.MessageGstyleCenter = new GUIStyle();

        var follow = Place("Main Camera", 0, 5, -15).AddComponent<Follow>();
        Place("Fixed Camera", 0, 30, -40).AddComponent<FixedCameraScript>().transform.rotation = Quaternion.Euler(30, 0, 0);
        var cinema = Place("Cinema Camera", 20, 10, 0).AddComponent<CinemaCamScript>();

        // The car prefab stays outside the scene.
        var car = new GameObject("CarObj");
        // Kept out of the scene, the prefab is missed by Find, FindObjectsOfType and the frames,
        // and gets no Awake. Its wheels stay out too, being its children.
        Engine.Scene.Remove(car);
        car.AddComponent<Rigidbody>();
        // Only the wheels at z 1.5 are handed over as FWheels; the two at -1.5 are just children
        // of the car.
        car.AddComponent<CarScript>().FWheels = new[] { Wheel(car, -1, 1.5f), Wheel(car, 1, 1.5f) };
        Wheel(car, -1, -1.5f);
        Wheel(car, 1, -1.5f);

        var loader = Place("Car Loader", 0, 0.5f, 0).AddComponent<CarLoader>();
        loader.ccs = cinema;
        loader.followCam = follow;
        loader.carPrefab = car;
        loader.SetPrefabCar();

        var road = Trigger("Trace1");
        foreach (var name in new[] { "1", "2", "3", "Finish" }) Trigger(name).gameObject.tag = "CheckPoint";
        new GameObject("Terrain").AddComponent<Collider>();

        var cube = Place("Cube", 10, 1, 10);
        cube.AddComponent<Rigidbody>();
        cube.AddComponent<geometry>();
        cube.AddComponent<CubeScript>();

        // The car has settled on the road.
        GameObject.Find("CarObj").SendMessage("OnTriggerEnter", road);
    }

    static GameObject Place(string name, float x, float y, float z)
    {
        var g = new GameObject(name);
        g.transform.position = new Vector3(x, y, z);
        return g;
    }

    static GameObject Wheel(GameObject car, float x, float z)
    {
        var wheel = new GameObject("Wheel", car);
        wheel.transform.localPosition = new Vector3(x, 0, z);
        wheel.AddComponent<WheelRotate>();
        return wheel;
    }

    static Collider Trigger(string name)
    {
        var trigger = new GameObject(name).AddComponent<Collider>();
        trigger.isTrigger = true;
        return trigger;
    }
}
