/*
 * Builds the demo scene in code, wiring each script's fields by reflection as the editor's
 * inspector would, and keeps handles on the widgets and transforms it later drives or reports on.
 * Run turns one command line into frames stepped on Engine, a mouse frame, a widget change or a
 * report. It answers not understood for unknown commands and for the parse and lookup failures it
 * catches. Use refuses widgets under a non-interactable CanvasGroup or on an inactive object, and
 * Show reads back the state that Build's handles reach.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The host's part: builds the scene's objects as the editor would set them, takes the typed
// commands and tells what the screen shows. Shaders and the splash are blank placeholders.
public class Scene
{
    public FPSController player;
    public Animator animator;
    public Transform playerCamera;
    public BloomEffect bloom;
    public Camera depthCamera;
    public Image fadeMask;
    public TextMeshProUGUI tutorialText;
    public CanvasGroup bloomPanel;
    public CanvasGroup fountainPanel;
    public TMP_Dropdown viewMode;
    public Toggle shoot;
    public GameObject menu;
    public ProjectileShooter shooter;
    public Rigidbody box;
    public Transform orbiter;
    /// <summary>
    /// Keyed by the serialized field each row fills, which is the same word a set command takes;
    /// two panels using one field name would leave only the later row here.
    /// </summary>
    public readonly Dictionary<string, SettingsController> sliders = new Dictionary<string, SettingsController>();
    public readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();

    public void Build()
    {
        // Engine.Load calls Build again on a reload, so both maps start empty instead of holding
        // rows from the killed scene.
        sliders.Clear();
        buttons.Clear();

        // Depth camera, rendering into the texture that the bloom reads
        RenderTexture depthTexture = new RenderTexture(640, 360, 24);
        // Engine.Frame sizes each camera's source texture from its target, so this camera renders
        // at 640x360. The player camera has no target, so it gets 1280x720 and draws to the
        // screen.
        depthCamera = new GameObject("DepthCamera").AddComponent<Camera>();
        depthCamera.farClipPlane = 100f;
        depthCamera.targetTexture = depthTexture;
        DepthTextureRender depthRender = depthCamera.gameObject.AddComponent<DepthTextureRender>();
        depthRender.depthShader = new Shader();

        // Player, its animator off, and its camera with the bloom
        GameObject body = new GameObject("Player");
        body.AddComponent<CharacterController>();
        player = body.AddComponent<FPSController>();
        animator = body.AddComponent<Animator>();
        animator.enabled = false;
        GameObject cam = Child(body, "Camera");
        playerCamera = cam.transform;
        player.playerCamera = cam.AddComponent<Camera>();
        bloom = cam.AddComponent<BloomEffect>();
        bloom.bloomShader = new Shader();
        Set(bloom, "depthTextureRender", depthRender);
        Set(bloom, "depthTexture", depthTexture);

        // Fades
        GameObject canvas = new GameObject("Canvas");
        UIManager ui = canvas.AddComponent<UIManager>();
        fadeMask = Child(canvas, "FadeMask").AddComponent<Image>();
        tutorialText = Child(canvas, "TutorialText").AddComponent<TextMeshProUGUI>();

        // Panels, faded out
        BloomUIManager bloomUI = Panel("BloomPanel", out bloomPanel).AddComponent<BloomUIManager>();
        ProjectileDemoUIManager fountainUI = Panel("FountainPanel", out fountainPanel).AddComponent<ProjectileDemoUIManager>();
        Set(ui, "playerController", player);
        Set(ui, "playerAnimator", animator);
        Set(ui, "fadeMask", fadeMask);
        Set(ui, "tutorialText", tutorialText);
        Set(ui, "bloomUICanvasGroup", bloomPanel);
        Set(ui, "projectileDemoCanvasGroup", fountainPanel);

        Set(bloomUI, "bloomEffect", bloom);
        Set(bloomUI, "projectileDemoUIManager", fountainUI);
        // Each name must be a SettingsController field of BloomUIManager, or Set fails on it.
        Rows(bloomUI, "blurIterations", "threshold", "softThreshold", "intensity", "attenuation", "attenuationDistanceScale", "maxBloomReduction", "uiScale");
        viewMode = Child(bloomUI.gameObject, "ViewMode").AddComponent<TMP_Dropdown>();
        Set(bloomUI, "viewModeDropdown", viewMode);
        Set(bloomUI, "xButton", Press(bloomUI.gameObject, "bloomX"));
        Set(bloomUI, "defaultsButton", Press(bloomUI.gameObject, "bloomDefaults"));

        // Fountain, its shooter turned by the parent, and the projectile and splash prefabs
        GameObject fountain = new GameObject("Fountain");
        fountain.transform.position = new Vector3(10f, 1f, 10f);
        shooter = Child(fountain, "Shooter").AddComponent<ProjectileShooter>();
        shooter.fireDelay = 0.2f;
        shooter.speed = 20f;
        shooter.spread = 0.2f;
        // Prefab takes the template out of the scene's list, so it never gets Awake or Update and
        // FindObjectsOfType does not count it; only copies made by Instantiate run.
        GameObject projectile = Engine.Prefab(new GameObject("Projectile"));
        ProjectileController controller = projectile.AddComponent<ProjectileController>();
        Set(controller, "splashPrefab", Engine.Prefab(new GameObject("Splash")));
        // These point at the template's own components; Instantiate redirects them to each copy's
        // own.
        Set(controller, "rb", projectile.AddComponent<Rigidbody>());
        Set(controller, "light", projectile.AddComponent<Light>());
        Set(controller, "ps", projectile.AddComponent<ParticleSystem>());
        Set(shooter, "projectilePrefab", projectile);

        Set(fountainUI, "projectileShooter", shooter);
        shoot = Child(fountainUI.gameObject, "Shoot").AddComponent<Toggle>();
        Set(fountainUI, "shootToggle", shoot);
        Rows(fountainUI, "fireDelay", "speed", "spread", "angle");
        Set(fountainUI, "xButton", Press(fountainUI.gameObject, "fountainX"));
        Set(fountainUI, "defaultsButton", Press(fountainUI.gameObject, "fountainDefaults"));

        // Escape menu, closed
        EscapeMenu escape = new GameObject("EscapeMenu").AddComponent<EscapeMenu>();
        // Left inactive, so Use reports resume and quit as unreachable until the menu is opened.
        menu = Child(escape.gameObject, "Menu");
        menu.SetActive(false);
        Set(escape, "playerController", player);
        Set(escape, "escapeMenuParent", menu);
        Set(escape, "resumeButton", Press(menu, "resume"));
        Set(escape, "quitButton", Press(menu, "quit"));

        // A box in front of the player, resting (its floor is not modelled)
        GameObject crate = new GameObject("Box");
        crate.transform.position = new Vector3(0f, 0f, 3f);
        crate.AddComponent<Collider>();
        box = crate.AddComponent<Rigidbody>();
        // If it were not kinematic and had gravity on, each Engine.Frame would add 0.1962 of
        // downward velocity with no floor to stop it; from rest, it would drop about 5.0 units in
        // 50 frames.
        box.useGravity = false;

        // An object orbiting its target
        GameObject target = new GameObject("OrbitTarget");
        target.transform.position = new Vector3(-5f, 2f, 5f);
        orbiter = new GameObject("Orbiter").transform;
        orbiter.position = new Vector3(-3f, 2f, 5f);
        orbiter.gameObject.AddComponent<RotateAround>().target = target;
    }

    /// <summary>
    /// Only the parent is set, so the child's local position stays zero and it sits at its parent's
    /// world position.
    /// </summary>
    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static GameObject Panel(string name, out CanvasGroup group)
    {
        GameObject panel = new GameObject(name);
        panel.AddComponent<RectTransform>();
        group = panel.AddComponent<CanvasGroup>();
        group.alpha = 0f;
        group.interactable = false;
        group.blocksRaycasts = false;
        return panel;
    }

    // A slider with its label for each of the panel's SettingsController fields.
    private void Rows(MonoBehaviour panel, params string[] fields)
    {
        foreach (string field in fields)
        {
            // Each row is a direct child of the panel, which is how Panel(CanvasGroup) later finds
            // the rows to print.
            SettingsController row = Child(panel.gameObject, field).AddComponent<SettingsController>();
            row.slider = row.gameObject.AddComponent<Slider>();
            row.valueDisplay = row.gameObject.AddComponent<TextMeshProUGUI>();
            Set(panel, field, row);
            sliders[field] = row;
        }
    }

    private Button Press(GameObject parent, string name)
    {
        return buttons[name] = Child(parent, name).AddComponent<Button>();
    }

    // Sets a serialized field, private ones too, as the editor does.
    private static void Set(object target, string field, object value)
    {
        // GetField searches the target's runtime type, where a private field declared on a base
        // class is not found. An unknown name gives a null FieldInfo, and SetValue on it throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    // Runs one typed command and returns what it has to say.
    public string Run(string line)
    {
        // A blank line gives no words, so words[0] throws IndexOutOfRangeException and the reply
        // is not understood.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Only the four exception types in the filter are caught; an OverflowException, such as
        // from int.Parse of a count that is too large, leaves Run.
        try
        {
            switch (words[0])
            {
                case "run":
                    return Frames(int.Parse(words[1]));
                // For example, key W+LeftShift 10 holds both keys for 10 frames and then runs one
                // frame with none, 11 in all. An unknown key name makes Enum.Parse throw
                // ArgumentException.
                case "key":
                    // Held for the frames, then released for one, so the next key command is a new press.
                    return Frames(words.Length > 2 ? int.Parse(words[2]) : 1, words[1].Split('+').Select(Enum.Parse<KeyCode>).ToArray()) + Frames(1);
                case "mouse":
                    // Runs one frame with the given mouse deltas and no keys; the invariant
                    // culture makes 0.5 parse the same in any locale.
                    Engine.Frame(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                    return "";
                case "set":
                case "click":
                    // click looks the name up among the buttons. set takes shoot and viewMode as
                    // the toggle and the dropdown, and any other name as a slider row, where an
                    // unknown name throws KeyNotFoundException.
                    return Use(words[0] == "click" ? buttons[words[1]] : words[1] == "shoot" ? shoot : words[1] == "viewMode" ? viewMode : sliders[words[1]].slider, words);
                case "show":
                    return Show();
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is KeyNotFoundException)
        {
        }
        return "not understood: " + line;
    }

    private static string Frames(int count, params KeyCode[] keys)
    {
        for (int i = 0; i < count && !Engine.quit; i++)
        {
            Engine.Frame(keys);
        }
        return "";
    }

    // A widget on a panel that is not interactable, or on an inactive object, cannot be reached.
    private static string Use(Component widget, string[] words)
    {
        for (Transform t = widget.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && !group.interactable)
            {
                return words[1] + " cannot be reached: its panel is closed";
            }
        }
        if (!widget.gameObject.activeInHierarchy)
        {
            return words[1] + " cannot be reached: the menu is closed";
        }
        // The reach checks run before words[2] is parsed, so a missing or bad value on a closed
        // panel is reported as unreachable rather than not understood.
        switch (widget)
        {
            case Button button:
                button.onClick.Invoke();
                break;
            case Toggle toggle:
                // bool.Parse takes true or false in any letter case; anything else throws
                // FormatException, which Run turns into not understood.
                toggle.isOn = bool.Parse(words[2]);
                break;
            case TMP_Dropdown dropdown:
                dropdown.value = int.Parse(words[2]);
                break;
            case Slider slider:
                slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
                break;
        }
        return "";
    }

    public string Show()
    {
        // Euler angles come in 0 to 360, so the pitch is mapped below zero past 180: 350 prints as
        // -10.0.
        Vector3 look = playerCamera.localRotation.eulerAngles;
        // The drew line lists only the last frame's blits, since Engine.Frame clears
        // Graphics.blits before its cameras render.
        return string.Join("\n",
            $"cursor {Cursor.lockState}, visible {Cursor.visible}; hotkeys {(UIManager.b_enableHotkeys ? "on" : "off")}; escape menu {(menu.activeSelf ? "open" : "closed")}",
            $"fade mask alpha {fadeMask.color.a:F2}{(fadeMask.gameObject.activeSelf ? "" : " (off)")}; tutorial text alpha {tutorialText.color.a:F2}",
            $"player {player.transform.position}, yaw {player.transform.rotation.eulerAngles.y:F1}, camera pitch {(look.x > 180f ? look.x - 360f : look.x):F1}; controller {On(player.enabled)}, animator {On(animator.enabled)}",
            "bloom panel: " + Panel(bloomPanel),
            "fountain panel: " + Panel(fountainPanel) + $", shoot {On(shoot.isOn)}",
            $"view mode {viewMode.value}; iterations {bloom.iterations}, threshold {bloom.threshold}, soft threshold {bloom.softThreshold}, intensity {bloom.intensity}, attenuation {bloom.attenuation}, distance scale {bloom.attenuationDistanceScale}, max reduction {bloom.maxBloomReduction}",
            "drew: " + string.Join("; ", Graphics.blits.Select(b => $"{Size(b.source)} to {Size(b.destination)} pass {b.pass}")) + $"; depth camera far plane {depthCamera.farClipPlane}",
            $"fountain: {UnityEngine.Object.FindObjectsOfType<Rigidbody>().Count(r => r.GetComponent<ProjectileController>() != null && !r.isKinematic)} projectiles in flight, {UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "Splash(Clone)")} splashes",
            $"box {box.transform.position}; orbiter {orbiter.position}");
    }

    private string Panel(CanvasGroup group)
    {
        // A panel's rows are the sliders whose parent is its own transform, each labelled with its
        // value text.
        IEnumerable<string> labels = sliders.Where(s => s.Value.transform.parent == group.transform).Select(s => s.Key + " " + s.Value.valueDisplay.text);
        return $"alpha {group.alpha:F2}, interactable {group.interactable}, scale {group.transform.localScale.x}; " + string.Join(", ", labels);
    }

    private static string On(bool state) => state ? "on" : "off";

    /// <summary>
    /// A null texture means the blit went to the screen, as for the player camera, whose missing
    /// target Engine.Frame passes along as null.
    /// </summary>
    private static string Size(RenderTexture texture) => texture == null ? "screen" : texture.width + "x" + texture.height;
}
