// The start: a short host that does the engine's part for the game's scripts, on the engine
// stand-in in stubs/. It lays out the three scenes with the objects the scripts reference, runs
// frames and takes typed commands, one a line (see README).
using System.Globalization;
using System.Reflection;
using Invector.CharacterController;
using Polybrush;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// Each simulated frame is 1/64 s, so "wait 0.5" runs 0.5 / (1/64) = 32 frames; 1/64 is exact
    /// in binary, so whole and half seconds divide evenly.
    /// </summary>
    const float Frame = 1 / 64f;
    /// <summary>
    /// Cache behind Obj, so every builder asking for a name gets one shared object; entries may
    /// hold destroyed objects, which Obj replaces.
    /// </summary>
    static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

    public static void Main()
    {
        Start();
        // Commands are read until input ends, a line reads "quit", or Application.Quit sets
        // Engine.quit.
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null && line.Trim() != "quit") Execute(line);
    }

    public static void Start()
    {
        // The invariant culture makes float.Parse, Convert.ChangeType and printed numbers use a
        // dot on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The builders must be registered before Engine.Start, since a load calls scenes[name] and
        // an unknown name throws.
        Engine.scenes["Preloader"] = PreloaderScene;
        Engine.scenes["MainMenu"] = MainMenuScene;
        Engine.scenes["GamePlay"] = GamePlayScene;
        Engine.Start("Preloader");
    }

    public static void Execute(string line)
    {
        // Empty entries are dropped, so repeated spaces make no empty words; ElementAtOrDefault
        // gives null for a missing argument, which the commands then reject by throwing.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        var arg = words.ElementAtOrDefault(1);
        // Any failure prints one error line and leaves the loop running; an exception thrown by a
        // method called through reflection comes wrapped, so the inner message is printed.
        try
        {
            switch (words[0])
            {
                case "wait":
                    // Stops early when a script quits; a missing or non-numeric argument makes
                    // float.Parse throw.
                    for (int i = 0; i < float.Parse(arg) / Frame && !Engine.quit; i++) Engine.Frame(Frame);
                    break;
                case "click":
                    // A tap needs the object to exist (Find throws otherwise), to carry a Button,
                    // to be active in the hierarchy and to be interactable.
                    var button = Find(arg).GetComponent<Button>();
                    if (button != null && button.gameObject.activeInHierarchy && button.interactable) button.onClick.Invoke();
                    else Console.WriteLine(arg + " can't be tapped");
                    break;
                case "call":
                    Call(arg, words.ElementAtOrDefault(2));
                    break;
                case "key":
                    // Case-insensitive, so "u" gives KeyCode.U; the key is held for exactly one
                    // frame, so Input.GetKeyDown sees it only in that frame.
                    Engine.key = Enum.Parse<KeyCode>(arg, true);
                    Engine.Frame(Frame);
                    Engine.key = null;
                    break;
                case "set":
                    var (owner, member) = Resolve(arg);
                    // The word is converted to the field's or property's own type, so "0.5"
                    // becomes 0.5f for a float member.
                    var value = Convert.ChangeType(words[2], member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType);
                    if (member is FieldInfo field) field.SetValue(owner, value);
                    else ((PropertyInfo)member).SetValue(owner, value);
                    break;
                case "destroy":
                    Object.Destroy(Find(arg));
                    break;
                case "get":
                    var (o, m) = Resolve(arg);
                    Console.WriteLine($"{arg} = {Value(o, m)}");
                    break;
                case "show":
                    Show(arg);
                    break;
                default:
                    Console.WriteLine("unknown command " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
    }

    static void PreloaderScene()
    {
        // Objects are built while Engine.loading is set, so AddComponent wakes nothing; Load then
        // wakes them in creation order, so Preloader gets Awake first and UnityAdsManager last.
        Add<Preloader>("Preloader");
        Add<SaveManager>("SaveManager");
        Add<SoundManager>("SoundManager");
        Add<AudioManager>("AudioManager");
        Add<GoogleMobileAdsManager>("GoogleMobileAdsManager");
        Add<HeyzapAdsManager>("HeyzapAdsManager");
        Add<UnityAdsManager>("UnityAdsManager");
    }

    static void MainMenuScene()
    {
        // Obj returns this same object below, so if MainMenuManager has an unset AudioSource
        // field, Fill finds this component instead of adding a second.
        Obj("MainMenuManager").AddComponent<AudioSource>();
        Obj("shareRateMorePanel").AddComponent<Animator>();
        var model = Add<rotator>("playerModel");
        model.direction = new Vector3(0, 1, 0);
        model.speed = 90;
        Add<MainMenuManager>("MainMenuManager");
        // Built with AddComponent rather than Add, so powerUpDescription and lockImage can be set
        // before Fill, which fills only fields still null.
        var weapons = Obj("weaponManager").AddComponent<WeaponManager>();
        weapons.powerUpDescription = Arr("powerUpDescription", 2);
        // The LockImage child of each locked button Weapon0..Weapon3, in order.
        weapons.lockImage = Buttons(Obj("weaponContentPanel").transform, "Weapon", 4, true).Select(b => b.transform.Find("LockImage").gameObject).ToArray();
        Buttons(Obj("powerUpContentPanel").transform, "PowerUp", 2);
        Fill(weapons, 4);
        // n = 5 gives each of its GameObject[] fields five objects; levelSelectionPanel is filled
        // with the Transform that Obj("levelSelectionPanel") already has.
        var levels = Add<LevelManager>("LevelManager", 5);
        Buttons(levels.levelSelectionPanel, "Level", 5, true);
        Buttons(Add<MapManager>("MapManager").mapContentPanel, "Map", 2);
        Add<SelectionPanelManager>("SelectionPanelManager");
        var promotion = Obj("IACP").AddComponent<IACP>();
        promotion.gameIcons = Enumerable.Range(0, 3).Select(i => new Sprite { name = "gameIcon" + i }).ToArray();
        promotion.gameLinks = Enumerable.Range(0, 3).Select(i => "https://example.com/game" + i).ToArray();
        Fill(promotion);
        // Hidden while loading, so their scripts get no Awake until SetActive(true) wakes them;
        // their children are inactive in the hierarchy too.
        Hide(new[] { "weaponSelectionPanel", "mapSelectionPanel", "creditsPanel", "loadingPanel", "musicOffButton", "equippedImage" }.Select(Obj)
            .Concat(levels.description).Concat(weapons.weaponDescriptionPanel).Concat(weapons.powerUpDescription));
    }

    static void GamePlayScene()
    {
        // The tag lets GameObject.FindGameObjectWithTag("Player") find this object.
        var player = Add<vThirdPersonController>("player");
        player.gameObject.tag = "Player";
        player.maxHealth = player.currentHealth = 100;
        var game = Obj("GameManager").AddComponent<GameManager>();
        // Set before Fill(game, 5), which then leaves it alone; GameManager's other null arrays
        // get five objects each.
        game.currentReward = 100;
        game.tutorialImages = Arr("tutorialImages", 3);
        Fill(game, 5);
        // Fill only creates the Button, so the click handler is wired here.
        game.multiplyRewardButton.onClick.AddListener(game.OnMultiplayRewardButton);
        Obj("tutorialPanel").AddComponent<TutorialManager>();
        var spawn = Add<PlayerSpawnPosition>("SpawnPosition");
        spawn.gameObject.tag = "SpawnPosition";
        spawn.transform.position = new Vector3(4, 0, 7);
        Obj("Enemy0").tag = Obj("Enemy1").tag = "Enemy";
        Add<ObjectiveManager>("ObjectiveManager", 5);
        Obj("ground").AddComponent<MeshRenderer>();
        // The MeshRenderer is on the shared "ground" object before this script is added and
        // filled.
        Add<z_AdditionalVertexStreams>("ground");
        // Arr reuses cached names, so these are the same objects that ObjectiveManager's
        // levelObjectives field got if it was filled with n = 5.
        Hide(new[] { Obj("tutorialPanel") }.Concat(game.tutorialImages).Concat(Arr("levelObjectives", 5)));
    }

    // The scene object of that name, made when the scene has none.
    static GameObject Obj(string name)
    {
        // g == null uses the engine's operator, which is true for a destroyed object, so after a
        // scene load a name gets a fresh object while kept objects are returned as they are.
        if (!named.TryGetValue(name, out var g) || g == null) named[name] = g = new GameObject(name);
        return g;
    }

    /// <summary>
    /// Arr("tutorialImages", 3) gives tutorialImages0, tutorialImages1, tutorialImages2.
    /// </summary>
    static GameObject[] Arr(string name, int n) => Enumerable.Range(0, n).Select(i => Obj(name + i)).ToArray();

    /// <summary>
    /// n is only the length of the script's GameObject[] fields; the default 0 gives empty arrays.
    /// </summary>
    static T Add<T>(string name, int n = 0) where T : Component => Fill(Obj(name).AddComponent<T>(), n);

    /// <summary>
    /// Fills a script's unset public fields as a scene does: each with the object named after the
    /// field (an AudioSource with the script's own), an array with n objects named field0, field1,
    /// ..., and an asset with a blank placeholder of that name.
    /// </summary>
    static T Fill<T>(T script, int n = 0) where T : Component
    {
        // The null test is a plain reference check; value-type fields are never null and stay
        // untouched, and fields set before Fill are kept.
        foreach (var field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetValue(script) == null))
        {
            var type = field.FieldType;
            if (type == typeof(GameObject)) field.SetValue(script, Obj(field.Name));
            else if (type == typeof(GameObject[])) field.SetValue(script, Arr(field.Name, n));
            else if (typeof(Component).IsAssignableFrom(type))
            {
                // GetComponent is tried first, so a Transform field gets the Transform every
                // object already has.
                var holder = type == typeof(AudioSource) ? script.gameObject : Obj(field.Name);
                field.SetValue(script, holder.GetComponent(type) ?? holder.AddComponent(type));
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                // Assets such as Sprite, AudioClip or Mesh come from their parameterless
                // constructor.
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = field.Name;
                field.SetValue(script, asset);
            }
        }
        return script;
    }

    // Buttons prefix0, prefix1, ... as the children of panel, each with a LockImage child if locked.
    static GameObject[] Buttons(Transform panel, string prefix, int n, bool locked = false)
    {
        // Buttons(panel, "Level", 5, true) makes Level0..Level4 under panel, each with a Button
        // and a LockImage child.
        var buttons = Arr(prefix, n);
        foreach (var b in buttons)
        {
            b.AddComponent<Button>();
            b.transform.SetParent(panel);
            // LockImage objects bypass Obj, so each call makes new ones and they are reachable
            // only through their parent.
            if (locked) new GameObject("LockImage").transform.SetParent(b.transform);
        }
        return buttons;
    }

    static void Hide(IEnumerable<GameObject> objects)
    {
        foreach (var g in objects) g.SetActive(false);
    }

    // A name, or a parent/child path.
    static GameObject Lookup(string path)
    {
        var names = path.Split('/');
        // The first object of that name in creation order, active or not; each later segment is a
        // direct child, and any missing step gives null.
        var t = Engine.objects.FirstOrDefault(g => g.name == names[0])?.transform;
        foreach (var name in names.Skip(1)) t = t?.Find(name);
        return t?.gameObject;
    }

    static GameObject Find(string path) => Lookup(path) ?? throw new ArgumentException("no object " + path);

    /// <summary>
    /// Looks through the game's assembly and the engine's by simple name and takes the first match.
    /// </summary>
    static Type TypeNamed(string name) => new[] { typeof(SaveManager).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name)
        ?? throw new ArgumentException("no type " + name);

    /// <summary>
    /// The first component of that type on any object, active or not; null when none exists, which
    /// leaves only static members usable.
    /// </summary>
    static Component Loaded(Type type) => Engine.objects.SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(type.IsInstanceOfType);

    /// <summary>Type.member[.member]: from the loaded component of that type, or a static member.</summary>
    static (object owner, MemberInfo member) Resolve(string path)
    {
        var names = path.Split('.');
        var type = TypeNamed(names[0]);
        object owner = Loaded(type);
        MemberInfo member = null;
        foreach (var name in names.Skip(1))
        {
            // "A.b.c": owner starts as the loaded A and member as b; then owner becomes b's value
            // and c is looked up on its runtime type; a null value throws here.
            if (member != null) type = (owner = Value(owner, member)).GetType();
            // Takes the first member of that name of any kind, public or not, instance or static.
            member = type.GetMember(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).FirstOrDefault()
                ?? throw new ArgumentException("no member " + name);
        }
        return (owner, member);
    }

    static object Value(object owner, MemberInfo member) => member is FieldInfo f ? f.GetValue(owner) : ((PropertyInfo)member).GetValue(owner);

    // As a UI event wired in a scene: ARG is a number, or the name of a scene object.
    static void Call(string path, string arg)
    {
        var names = path.Split('.');
        var target = Loaded(TypeNamed(names[0])) ?? throw new ArgumentException("no loaded " + names[0]);
        // Candidates are public methods of that name taking nothing, or one argument when one is
        // given. A GameObject parameter gets Lookup(arg), any other parameter a number converted
        // to its type. The first candidate whose arguments are all non-null is chosen, so "2"
        // suits an int parameter and "Weapon0" a GameObject one.
        var call = target.GetType().GetMethods().Where(m => m.Name == names[1] && m.GetParameters().Length == (arg == null ? 0 : 1))
            .Select(m => (method: m, args: m.GetParameters().Select(p => p.ParameterType == typeof(GameObject) ? Lookup(arg)
                : double.TryParse(arg, out var d) ? Convert.ChangeType(d, p.ParameterType) : null).ToArray()))
            .FirstOrDefault(c => c.args.All(a => a != null));
        // With no candidate left, the default tuple has a null method.
        if (call.method == null) throw new ArgumentException($"no {path} that takes {arg ?? "nothing"}");
        call.method.Invoke(target, call.args);
    }

    static void Show(string path)
    {
        if (path == null)
        {
            // Without a path, lists the names of all objects active in the hierarchy.
            Console.WriteLine(string.Join(", ", Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.name)));
            return;
        }
        var g = Find(path);
        var image = g.GetComponent<Image>();
        // Each part is printed only when its component is present; the override sprite is shown in
        // preference to the sprite.
        Console.WriteLine(path + ": " + (g.activeInHierarchy ? "active" : "inactive")
            + (g.GetComponent<Text>() is Text t ? $", text \"{t.text}\"" : "")
            + (g.GetComponent<Slider>() is Slider s ? $", value {s.value}" : "")
            + (image != null ? $", sprite {(image.overrideSprite ?? image.sprite)?.name}" : "")
            + (g.GetComponent<Button>() is Button b ? $", interactable {b.interactable}" : ""));
    }
}
