// The scenes the scripts load, built as the editor saved them: objects, components, serialized fields and prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FishNet.Managing;
using FishNet.Object;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Names[1], the scene whose builder is Managers, which makes the objects that keep themselves
    /// across scenes.
    /// </summary>
    public const string Kept = "Main";
    /// <summary>
    /// Position in this array is the build index: Register passes each name with its position and
    /// pairs it with the builder at the same position. This array and Register's builder array must
    /// stay equal in length and order.
    /// </summary>
    public static readonly string[] Names = { "LoadingGame", Kept, "HomeOnline", "GamePlay", "GamePlay_Bot", "GamePlay_Online" };
    /// <summary>
    /// Item names that get a special type in BuildPrefabs, matched without regard to case: "coin"
    /// or "COIN" gives "Coin", and a name not listed here gives "".
    /// </summary>
    static readonly string[] Specials = { "Bomb", "Flash", "Magnet", "Freeze", "UpSize", "Coin", "AddTime" };

    public static void Register()
    {
        // Same order as Names, so index 3 (GamePlay) runs Play(false) and index 4 (GamePlay_Bot)
        // runs Play(true). A name without a builder at its position would make builders[i] throw.
        Action[] builders = { Loading, Managers, Home, () => Play(false), () => Play(true), Online };
        for (int i = 0; i < Names.Length; i++) SceneManager.RegisterScene(Names[i], i, builders[i]);
    }

    /// <summary>
    /// Root objects made by Root during the current build, in creation order. End wires and
    /// activates them, and Begin empties the list for the next scene.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>
    /// Resets per-build state before each scene is built. Shared entries whose objects are still
    /// alive, such as those kept across scenes, stay reachable. Dead entries, skip names, the popup
    /// root, the roots list and every hook are dropped, so nothing set for one scene reaches the
    /// next.
    /// </summary>
    static void Begin()
    {
        // Keys are copied with ToList before removal, because removing from Wire.Shared while
        // enumerating it would throw.
        foreach (var k in Wire.Shared.Where(p => !Wire.Alive(p.Value)).Select(p => p.Key).ToList()) Wire.Shared.Remove(k);
        Wire.Skip.Clear(); Wire.PopupRoot = null; roots.Clear();
        // Entries are written as Type.field. Play adds more for its scenes after this baseline.
        Wire.Skip.UnionWith(new[] { "HoleControllerOn.uiRender", "PlayerNetwork.holeOwner" });
        Wire.Hooks.Clear();
        // After the transform is set, a duration of zero or less falls back to 0.5.
        Wire.Hooks[typeof(CoinFly)] = c => { Wire.Set(c, "rectTransform", c.transform); if (((CoinFly)c).duration <= 0) ((CoinFly)c).duration = 0.5f; };
        Wire.Hooks[typeof(Indicator)] = c => ((Indicator)c).rectIndicator = (RectTransform)c.transform;
        Wire.Hooks[typeof(PopupDailyReward)] = c =>
        {
            // Rewards by day in order: coins, flash, coins, add-time, two magnets, coins, then a
            // gift. The loop stops at the shorter of the list and this table, so a five-entry list
            // gets days one to five.
            var days = new[] { (TypeItem.COIN, 100), (TypeItem.FLASH, 1), (TypeItem.COIN, 200), (TypeItem.ADDTIME, 1), (TypeItem.BOOSTER_MAGNET, 2), (TypeItem.COIN, 500), (TypeItem.GIFT, 1) };
            var l = ((PopupDailyReward)c).dailyRewards;
            for (int i = 0; i < l.Count && i < days.Length; i++) { l[i].typeItem = days[i].Item1; l[i].amount = days[i].Item2; }
        };
        // The loading screen holds its slider and starts hidden.
        Wire.Hooks[typeof(ASyncLoader)] = c => { Nest(c, "LoadingScreen", "loadingSlider"); ((GameObject)Wire.Get(c, "LoadingScreen")).SetActive(false); };
        Wire.Hooks[typeof(CanvasLoading)] = c =>
        {
            // Each popup gets its own slider or animation under it. Only the start-game popup is
            // switched on, and its slider is set to run from 0 up to 100.
            Nest(c, "GO_PopupLoadingStartGame", "loadingSlider", "animLoadingStartGame");
            Nest(c, "GO_PopupLoadingGamePlay", "animLoadingGamePlay");
            Nest(c, "GO_PopupLoadingHome", "animLoadingHome");
            ((GameObject)Wire.Get(c, "GO_PopupLoadingStartGame")).SetActive(true);
            ((CanvasLoading)c).loadingSlider.maxValue = 100;
        };
        // The result text and the retry and leave buttons go under the result popup.
        Wire.Hooks[typeof(UIRender)] = c => Nest(c, "GO_ResultPopup", "txtResult", "btnRetry", "btnLeave");
        // the day's quests: noon ones in the noon tab, night ones in the night tab
        Wire.Hooks[typeof(PopupTreasure)] = c =>
        {
            // Quests at indexes 0 to 2 go under the noon tab, and index 3 onward under the night
            // tab. For example, five quests are split three and two. Passing false to SetParent
            // keeps each quest's local position and scale under its new tab.
            var q = ((PopupTreasure)c).itemQuestActives;
            for (int i = 0; i < q.Count; i++) q[i].transform.SetParent(((Component)Wire.Get(c, i < 3 ? "contentNoonActive" : "contentNightActive")).transform, false);
            foreach (var f in new[] { "contentNoonActive", "contentNightActive" }) ((Component)Wire.Get(c, f)).gameObject.SetActive(false);
        };
        // a hole's stun bar shows only while stunned, with its countdown
        Wire.Hooks[typeof(HoleController)] = Wire.Hooks[typeof(HoleControllerOn)] = c =>
        {
            // HoleController and HoleControllerOn share this hook: the stun text goes under the
            // stun bar, and the bar starts hidden.
            Nest(c, "sliderStun", "txttimeStun");
            ((Component)Wire.Get(c, "sliderStun")).gameObject.SetActive(false);
        };
        // Each garden item starts with its claim-coin object hidden.
        Wire.Hooks[typeof(ItemGarden)] = c => ((GameObject)Wire.Get(c, "GO_ClaimCoin")).SetActive(false);
        // The progress slider goes under the loading object and counts up to 100.
        Wire.Hooks[typeof(LoadingGame)] = c => { Nest(c, "GO_LoadingGame", "sliderProgress"); ((Slider)Wire.Get(c, "sliderProgress")).maxValue = 100; };
    }

    // Puts what the fields hold under the object the first field holds (the editor's nesting: a screen holds its bar).
    static void Nest(Component c, string parent, params string[] fields)
    {
        // The parent field may hold either a GameObject or a component, and for a component its
        // GameObject is used.
        var v = Wire.Get(c, parent); var p = v as GameObject ?? ((Component)v).gameObject;
        // Passing false keeps each moved object's local position, rotation and scale, so it sits
        // under the new parent as it did under the old one.
        foreach (var f in fields) ((Component)Wire.Get(c, f)).transform.SetParent(p.transform, false);
    }

    static GameObject Root(string name, bool ui = false)
    {
        // Root objects are made without a parent.
        var go = Wire.Obj(name, null, ui);
        roots.Add(go);
        return go;
    }

    // Wires everything built, then activates the roots in order (Awake and OnEnable run as the engine runs them).
    static void End()
    {
        // Two passes: every root is wired before the first one is switched on, so a script
        // starting on an early root already finds its references set on later roots.
        foreach (var r in roots) Wire.AutoAll(r);
        foreach (var r in roots) r.SetActive(true);
    }

    static GameObject Canvas()
    {
        // The canvas also becomes this scene's popup root, which Begin clears before the next
        // build.
        var c = Root("Canvas", true);
        Wire.PopupRoot = c.transform;
        return c;
    }

    // ------------------------------------------------------------ build index 0: the loading screen

    static void Loading()
    {
        Begin();
        Wire.Make<LoadingGame>("LoadingGame", Canvas().transform, true);
        End();
    }

    // ------------------------------------------------------------ build index 1: managers kept across scenes

    static void Managers()
    {
        Begin();
        // Every manager is a child of this one root, except the two below that are made as roots
        // themselves.
        var root = Root("GameManager");
        Wire.Add<GameManager>(root);
        var prefabs = Wire.Obj("Prefabs", root.transform, false, false);
        BuildPrefabs(prefabs.transform, out var offline, out var online);

        var nm = Wire.Make<NetworkManager>("NetworkManager", root.transform);
        // The player prefab is made with Template, not Prefab, so it stays out of Wire.Prefabs and
        // out of the pool's m_Prefabs.
        var player = Template(prefabs.transform, "PlayerNetwork", false, typeof(NetworkObject), typeof(PlayerNetwork));
        nm.PlayerPrefab = player.GetComponent<NetworkObject>();

        var data = Wire.Make<GameData>("GameData", root.transform);
        data.SO_ItemBonusData = ScriptableObject.CreateInstance<SO_ItemBonusData>();
        // This array and types pair by index and both are read for i from 0 to 6. For example, id
        // 3 is the "UpSize" sprite with BOOSTER_UPSIZE.
        string[] bonus = { "Coin", "Flash", "AddTime", "UpSize", "Indicator", "Magnet", "Freeze" };
        TypeItem[] types = { TypeItem.COIN, TypeItem.FLASH, TypeItem.ADDTIME, TypeItem.BOOSTER_UPSIZE, TypeItem.BOOSTER_INDICATOR, TypeItem.BOOSTER_MAGNET, TypeItem.BOOSTER_FREEZE };
        for (int i = 0; i < 7; i++) data.SO_ItemBonusData.itemBonusDatas.Add(new ItemBonusData { id = i, spr = Wire.NewSprite(bonus[i]), typeItem = types[i] });
        data.SO_Tutorial = ScriptableObject.CreateInstance<SO_Tutorial>();
        // Each tutorial comes with the level it shows at: UpSize at 2, Magnet at 4, Bomb at 6,
        // Indicator at 8, Freeze at 10.
        var tutorials = new[] { ("UpSize", 2), ("Magnet", 4), ("Bomb", 6), ("Indicator", 8), ("Freeze", 10) };
        foreach (var (n, lv) in tutorials) data.SO_Tutorial.itemBonusDatas.Add(new ItemTutorial { m_Name = n, m_levelShow = lv, sprItem = Wire.NewSprite(n) });

        // This hook is set after Begin's reset, so it applies to this build only; it makes music
        // loop.
        Wire.Hooks[typeof(SoundManager)] = c => ((SoundManager)c).musicSource.loop = true;
        Wire.Make<SoundManager>("SoundManager", root.transform);
        Wire.Make<VibrationManager>("VibrationManager", root.transform);
        Wire.Make<LoadResourceController>("LoadResourceController", root.transform);
        // these two keep themselves across scenes (DontDestroyOnLoad), so they are roots
        Wire.Share(Wire.Add<CanvasLoading>(Root("CanvasLoading", true)));
        var pool = Wire.Add<ObjectPoolingManager>(Root("ObjectPoolingManager"));
        // The pool gets the offline item and tile templates, every template registered by name
        // (which includes those same items and tiles, the spawned prefabs and HoleOnline), and the
        // online twins.
        pool.m_IngameObjectPrefabs = offline.ToArray();
        pool.m_Prefabs = Wire.Prefabs.Values.ToArray();
        pool.m_OnlineItemPrefabs = online.ToArray();
        // Each of these managers is made by type, named after that type, under the GameManager
        // root.
        foreach (var t in new[] { typeof(PelreNo.AdsManager), typeof(Purchaser), typeof(FirebaseEventManager), typeof(FirebaseRemoteConfigManager), typeof(CheckInternetConnection), typeof(RoomManager) })
            Wire.Make(t, t.Name, root.transform);
        End();
        // The server connection starts only after End, so every manager is already wired and
        // active. It uses the same GameHost.Port that Home gives the lobby.
        nm.ServerManager.StartConnection(GameHost.Port);
    }

    // An inactive template standing for a prefab: its object with the components, wired.
    static GameObject Template(Transform parent, string name, bool ui, params Type[] comps)
    {
        // Components are added in the order given, and a null type is skipped. Then every
        // MonoBehaviour on the object is wired, whether it came from comps or was added along the
        // way.
        var go = Wire.Obj(name, parent, ui);
        foreach (var t in comps) if (t != null) Wire.Add(go, t);
        foreach (var c in go.GetComponents<MonoBehaviour>()) Wire.Auto(c);
        return go;
    }

    /// <summary>
    /// Registers the template by name in Wire.Prefabs, replacing an earlier entry with the same
    /// name.
    /// </summary>
    static GameObject Prefab(Transform parent, string name, bool ui, params Type[] comps) => Wire.Prefabs[name] = Template(parent, name, ui, comps);

    // Every item and tile the level and map data name (offline and online), and the prefabs the scripts spawn.
    static void BuildPrefabs(Transform root, out List<GameObject> offline, out List<GameObject> online)
    {
        // Emptied first so that building the managers again does not keep entries from an earlier
        // build.
        Wire.Prefabs.Clear();
        offline = new List<GameObject>(); online = new List<GameObject>();
        var onRoot = Wire.Obj("Online", root);
        // NameToLayer gives -1 when no "Item" layer exists; Max turns that into layer 0.
        int itemLayer = Math.Max(0, LayerMask.NameToLayer("Item"));
        // Item and tile names come back sorted and without duplicates, so prefabs are built in
        // name order.
        var (items, tiles) = DataNames();
        foreach (var n in items)
        {
            string type = Specials.FirstOrDefault(s => s.Equals(n, StringComparison.OrdinalIgnoreCase)) ?? "";
            // Names beginning with "Egg" get EggController; every other item gets ItemController.
            var itemType = n.StartsWith("Egg") ? typeof(EggController) : typeof(ItemController);
            var go = Prefab(root, n, false, typeof(BoxCollider), typeof(Rigidbody), itemType);
            // Only items of type "Coin" get a coin bonus, and it is 10.
            var ic = go.GetComponent<ItemController>(); ic.m_id = n; ic.type = type; if (type == "Coin") ic.m_coinBonus = 10;
            go.layer = itemLayer; offline.Add(go);
            // Each item also gets an online twin with the same name under the "Online" holder. The
            // twin is networked and kinematic, and is kept out of Wire.Prefabs.
            var on = Template(onRoot.transform, n, false, typeof(BoxCollider), typeof(Rigidbody), typeof(NetworkObject), typeof(ItemControllerOn));
            // online items stay plain: ItemControllerOn's special types call the offline level's managers
            var ico = on.GetComponent<ItemControllerOn>(); ico.m_id = n; ico.type = "";
            on.GetComponent<Rigidbody>().isKinematic = true; on.layer = itemLayer; online.Add(on);
        }
        foreach (var n in tiles)
        {
            // Tiles get a collider but no Rigidbody, offline and online alike.
            var go = Prefab(root, n, false, typeof(BoxCollider), typeof(ItemGridController));
            go.GetComponent<ItemGridController>().id = n; offline.Add(go);
            var on = Template(onRoot.transform, n, false, typeof(BoxCollider), typeof(NetworkObject), typeof(ItemGridControllerOn));
            on.GetComponent<ItemGridControllerOn>().id = n; online.Add(on);
        }
        // Booster_AddTime is not named in the data files, so it is built here by hand with type
        // "AddTime" on the item layer.
        var addTime = Prefab(root, "Booster_AddTime", false, typeof(BoxCollider), typeof(Rigidbody), typeof(ItemController));
        addTime.GetComponent<ItemController>().type = "AddTime"; addTime.layer = itemLayer;
        Prefab(root, "CoinFly", true, typeof(Image), typeof(CoinFly));
        Prefab(root, "ItemMoveTarget", true, typeof(ItemMoveToTarget));
        Prefab(root, "TxtExp", false, typeof(TxtBonusExp));
        Prefab(root, "VFX_Bomb", false, typeof(ParticleSystem), typeof(VFX));
        Prefab(root, "ItemTarget", true, typeof(ItemTarget));
        Prefab(root, "ItemTargetEndGame", true, typeof(ItemTargetEndGame));
        Prefab(root, "Indicator", true, typeof(Indicator));
        Prefab(root, "ItemSelectSkin", true, typeof(ItemSelectSkin));
        Prefab(root, "ItemSelectAvatar", true, typeof(ItemSelectAvatar));
        Prefab(root, "ItemSelectFrame", true, typeof(ItemSelectFrame));
        Prefab(root, "ItemTheme", true, typeof(ItemTheme));
        Prefab(root, "ItemGardenMenu", true, typeof(ItemGardenMenu));
        Prefab(root, "ItemGarden", true, typeof(ItemGarden));
        Prefab(root, "ComingSoon", true, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>().text = "Coming soon";
        // HoleOnline is made with Template and registered by hand after HoleBody has set up its
        // trigger, body and item mask.
        var hole = Template(root, "HoleOnline", false, typeof(NetworkObject), typeof(CharacterController), typeof(SphereCollider), typeof(Rigidbody), typeof(HoleControllerOn));
        HoleBody(hole);
        Wire.Prefabs["HoleOnline"] = hole;
    }

    // The names the level and map files use (what the editor's prefab folder holds one of each for).
    static (List<string>, List<string>) DataNames()
    {
        // SortedSet drops names repeated across files and orders them with the default string
        // comparer.
        var items = new SortedSet<string>(); var tiles = new SortedSet<string>();
        // When this folder is missing, both lists are empty and only the fixed prefabs below are
        // built.
        var dir = Path.Combine(AppContext.BaseDirectory, "Assets", "Addressables");
        if (Directory.Exists(dir))
            foreach (var f in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories))
            {
                try
                {
                    // A file without "objects" or "tiles" adds nothing for that key. A file that
                    // fails to read or parse is passed over by the catch, and the rest still load.
                    var j = JObject.Parse(File.ReadAllText(f));
                    foreach (var o in j["objects"] ?? new JArray()) items.Add((string)o["name"]);
                    foreach (var o in j["tiles"] ?? new JArray()) tiles.Add((string)o["name"]);
                }
                catch (Exception) { }
            }
        return (items.ToList(), tiles.ToList());
    }

    // A hole: moved by its character controller, swallowing what enters its trigger.
    static void HoleBody(GameObject hole)
    {
        // The sphere is a trigger of radius 0.5, so it collides with nothing and only reports what
        // enters it.
        var trigger = hole.GetComponent<SphereCollider>(); trigger.isTrigger = true; trigger.radius = 0.5f;
        // Kinematic and without gravity, so physics never moves the hole; only its character
        // controller does.
        var body = hole.GetComponent<Rigidbody>(); body.isKinematic = true; body.useGravity = false;
        // GetMask gives 0 when no "Item" layer exists.
        var mask = LayerMask.GetMask("Item");
        // Only a component whose layerItem reads back as a LayerMask gets the item mask; any other
        // component is left as it is.
        foreach (var c in hole.GetComponents<MonoBehaviour>()) if (Wire.Get(c, "layerItem") is LayerMask) Wire.Set(c, "layerItem", (LayerMask)mask);
    }

    // ------------------------------------------------------------ HomeOnline

    static void Home()
    {
        Begin();
        var canvas = Canvas();
        // HomeManager sits on the canvas itself and is shared.
        var hm = Wire.Add<HomeManager>(canvas); Wire.Share(hm);
        var contents = new Component[]
        {
            Wire.Make<ShopContent>("ShopContent", canvas.transform, true), Wire.Make<SkinHoleContent>("SkinHoleContent", canvas.transform, true),
            Wire.Make<HomeContent>("HomeContent", canvas.transform, true), Wire.Make<ThemeContent>("ThemeContent", canvas.transform, true),
            Wire.Make<GardenContent>("GardenContent", canvas.transform, true),
        };
        // listContent order is Shop, SkinHole, Home, Theme, Garden. Only HomeContent starts
        // active.
        hm.listContent = contents.Select(c => c.gameObject).ToList();
        foreach (var c in contents) c.gameObject.SetActive(c is HomeContent);
        Wire.Make<CoinManager>("CoinBar", canvas.transform, true);
        Wire.Make<ASyncLoader>("ASyncLoader", canvas.transform, true);

        var lobby = Wire.Make<HomeOnMn>("Lobby", canvas.transform, true);
        // The lobby connects over loopback to the port the managers scene serves on.
        Wire.Set(lobby, "ipAddress", "127.0.0.1");
        Wire.Set(lobby, "port", GameHost.Port);
        Wire.Set(lobby, "canvasLobbyObject", canvas);
        // Starts from the lobby's own list, or a new one when it holds none. One mode button per
        // BotDifficulty value is appended after any already there.
        var modes = (List<ButtonMode>)Wire.Get(lobby, "buttonModes") ?? new List<ButtonMode>();
        var choose = Wire.Obj("popupModeChoosen", lobby.transform, true, false);
        Wire.Set(lobby, "popupModeChoosen", choose);
        foreach (BotDifficulty d in Enum.GetValues(typeof(BotDifficulty)))
        {
            var b = Wire.Obj("Mode_" + d, choose.transform, true);
            modes.Add(new ButtonMode { btn = Wire.Add<Button>(b), bgBtn = Wire.Add<Image>(b), difficult = d });
        }
        // Written back because a newly made list is not yet in the lobby's field.
        Wire.Set(lobby, "buttonModes", modes);
        End();
        // the lobby's layout: the room panel opens once connected; the bot-mode play button sits in its popup
        var panel = (GameObject)Wire.Get(lobby, "roomPanel");
        foreach (var f in new[] { "createRoomBtn", "joinRoomBtn", "roomInputField" }) ((Component)Wire.Get(lobby, f)).transform.SetParent(panel.transform, false);
        ((Component)Wire.Get(lobby, "botModePlayBtn")).transform.SetParent(choose.transform, false);
        panel.SetActive(false);
        ((Component)Wire.Get(lobby, "leaveRoomBtn")).gameObject.SetActive(false);
    }

    // ------------------------------------------------------------ GamePlay and GamePlay_Bot

    static GameObject Hole(string name, Vector3 at, bool bot)
    {
        // A hole root at the given point, with a NavMeshAgent only for a bot. HoleBody runs after
        // HoleController is added, so that component gets the item mask too.
        var go = Root(name);
        go.transform.position = at;
        Wire.Add<CharacterController>(go); Wire.Add<SphereCollider>(go); Wire.Add<Rigidbody>(go);
        if (bot) Wire.Add<NavMeshAgent>(go);
        var h = Wire.Add<HoleController>(go);
        h.isBot = bot;
        HoleBody(go);
        return go;
    }

    static void Camera3D()
    {
        var cam = Root("Main Camera");
        cam.tag = "MainCamera";
        // Up 20, back 12, tilted 60 degrees down toward the play area.
        cam.transform.position = new Vector3(0, 20, -12);
        cam.transform.rotation = Quaternion.Euler(60, 0, 0);
        Wire.Share(Wire.Add<Camera>(cam));
        Wire.Share(Wire.Add<CameraController>(cam));
    }

    static void Play(bool bot)
    {
        Begin();
        // In both modes the hole's target and agent are skipped. Without a bot, the bot controller
        // and the popup's retry and score fields are skipped as well.
        Wire.Skip.UnionWith(new[] { "HoleController.target", "HoleController.agent" });
        if (!bot) Wire.Skip.UnionWith(new[] { "GameController.botController", "PopupGameplay.btnRetry", "PopupGameplay.txtScore", "PopupGameplay.txtBotScore" });
        Camera3D();
        // The player starts at (0, 0, -1) and the bot at (3, 0, -3).
        var player = Hole("Hole", new Vector3(0, 0, -1), false);
        Wire.Share(player.GetComponent<HoleController>());
        // The hook captures this scene's player, so the camera's virtual camera follows the hole
        // built here.
        Wire.Hooks[typeof(CameraController)] = c => ((CameraController)c).GetVirtualCam().Follow = player.transform;
        var gcRoot = Root("GameController");
        var gc = Wire.Add<GameController>(gcRoot); Wire.Share(gc);
        gc.holeController = player.GetComponent<HoleController>();
        if (bot) gc.botController = Hole("Bot", new Vector3(3, 0, -3), true).GetComponent<HoleController>();

        var canvas = Canvas();
        var mc = Wire.Add<MainCanvas>(canvas); Wire.Share(mc);
        Wire.Make<OffScreenIndicator>("OffScreenIndicator", canvas.transform, true);
        Wire.Make<PopupGameplay>("PopupGameplay", canvas.transform, true);
        Wire.Make<FloatingJoystick>("Joystick", canvas.transform, true);
        Wire.Make<CoinManager>("CoinBar", canvas.transform, true);
        Wire.Make<TestingFPS>("TestingFPS", canvas.transform, true);
        End();
    }

    // ------------------------------------------------------------ GamePlay_Online

    static void Online()
    {
        Begin();
        Camera3D();
        // The item and tile roots are tagged and also handed to the game controller's fields
        // below.
        var items = Root("ListItem"); items.tag = "ListItem";
        var grid = Root("ListGrid"); grid.tag = "ListGrid";
        var gcRoot = Root("GameControllerOn");
        Wire.Add<NetworkObject>(gcRoot);
        var gc = Wire.Add<GameControllerOn>(gcRoot); Wire.Share(gc);
        Wire.Set(gc, "TF_ListItem", items.transform);
        Wire.Set(gc, "TF_ListTileMap", grid.transform);

        var canvas = Canvas();
        var ind = Wire.Make<OffScreenIndicator>("OffScreenIndicator", canvas.transform, true);
        // The indicator in this scene runs in online mode.
        Wire.Set(ind, "isOnlineMode", true);
        Wire.Make<UIRender>("UIRender", canvas.transform, true);
        Wire.Make<BoosterInGameCTL>("BoosterInGameCTL", canvas.transform, true);
        Wire.Make<FloatingJoystick>("Joystick", canvas.transform, true);
        End();
    }
}
