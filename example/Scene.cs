/*
 * Build creates every object through Make, attaches scripts through Add, which fills their fields
 * by reflection, and gives buttons their actions through Wire. Order inside Build matters: the
 * player, character models, labels and panels exist before the UIManager and GameManager that
 * receive references to them. The Canvas property is set here for Host.Show to walk. Host calls
 * Build once, before Engine.Load.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, the way the scripts expect to find it. Art is blank: meshes,
/// materials, sprites and clips are empty named objects.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Tiles and the runway are put on this layer; the masks given to Player and PlaneController
    /// are 1 &lt;&lt; 8 = 256, and the Physics stub keeps a collider when 1 &lt;&lt; layer &amp;
    /// mask is not zero.
    /// </summary>
    public const int GroundLayer = 8;

    public static GameObject Canvas { get; private set; }

    public static void Build()
    {
        // With the player at (0,1,0), GameManager.Start stores camera minus player, (11.6, 11.5,
        // -11.6), as the offset it keeps while following.
        var camera = Make("Main Camera", null, new Vector3(11.6f, 12.5f, -11.6f));
        camera.tag = "MainCamera";
        camera.transform.rotation = Quaternion.Euler(new Vector3(35, -45, 0));
        // Portrait 9:16; with size 8 the view is 16 units tall and 2 * 8 * 0.5625 = 9 wide in the
        // stub's WorldToViewportPoint.
        Add<Camera>(camera, "orthographicSize", 8f, "aspect", 0.5625f);

        var player = Make("Player", null, Vector3.up);
        player.tag = "Player";
        var playerBox = Box(player, Vector3.one * 0.5f, false);
        player.AddComponent<Rigidbody>().isKinematic = true;
        var model = Make("Model", player.transform, Vector3.up);
        // Add matches field names exactly as Sway declares them.
        Add<Sway>(model, "autoTurn", true, "speed", 2f, "height", 0.1f, "heightOffest", 1f);
        // One model per shop item, in the same order as the items below, so
        // GameManager.SetModelAt(id) shows the bought character; only the first starts active.
        var characters = new[] { "Hopper", "Robot", "Ninja", "Ghost" }.Select(n => Make(n + " Model", model.transform, Vector3.up)).ToArray();
        for (var i = 1; i < characters.Length; i++)
        {
            characters[i].SetActive(false);
        }
        var faller = Make("Faller", player.transform, Vector3.up);
        faller.tag = "Faller";
        Box(faller, new Vector3(2.4f, 8, 2.4f), true);
        // Each value must already have the field's exact type, hence 4f and the LayerMask cast;
        // model is characters[0], the one left active.
        var playerScript = Add<Player>(player, "speed", 4f, "maxJumpHeight", 3f, "initialDirection", Vector3.forward,
            "collisionMask", (LayerMask)(1 << GroundLayer), "maxRayLength", 1f, "collider", playerBox, "model", characters[0],
            "pickupEffect", Effect("Pickup Effect"), "hitEffect", Effect("Hit Effect"));

        var startTile = Make("Start Tile", null, Vector3.zero);
        var tile = Make("Tile", null, Vector3.zero);
        // Tile, Coin, Zapper and Knocker are marked as prefabs and handed to TileManager and
        // Pooler; Start Tile is an ordinary scene object.
        tile.isPrefab = true;
        foreach (var t in new[] { startTile, tile })
        {
            t.layer = GroundLayer;
            // Scale 2 makes the 1 x 0.25 x 1 box 2 wide and 0.5 tall in the world, since
            // BoxCollider sizes by lossyScale.
            t.transform.localScale = Vector3.one * 2;
            Box(t, new Vector3(1, 0.25f, 1), false);
            Add<Tile>(t, "isInitial", t == startTile);
        }
        Add<TileManager>(Make("Tile Manager", null, Vector3.zero), "tile", tile, "startingTile", startTile.GetComponent<Tile>(), "amount", 12, "viewPortConstraint", true);

        var coin = Make("Coin", null, Vector3.zero);
        coin.isPrefab = true;
        coin.tag = "Coin";
        Box(coin, Vector3.one * 0.5f, true);
        coin.AddComponent<Coin>();
        var zapper = Make("Zapper", null, Vector3.zero);
        zapper.isPrefab = true;
        // The center is scaled by lossyScale too: at scale 1 the box spans from 0.5 below to 1.5
        // above the zapper's position.
        Box(zapper, new Vector3(1, 2, 1), true).center = Vector3.up * 0.5f;
        zapper.AddComponent<Zapper>();
        var knocker = Make("Knocker", null, Vector3.zero);
        knocker.isPrefab = true;
        // The knocker's collider and Hurdle tag sit on its Spike child, not on the knocker itself.
        knocker.AddComponent<Zapper>();
        var spike = Make("Spike", knocker.transform, Vector3.zero);
        spike.tag = "Hurdle";
        // Tall enough to strike a tile that is still rising.
        Box(spike, new Vector3(0.5f, 2, 0.5f), false);
        spike.AddComponent<Rigidbody>().isKinematic = true;
        // The pool order is zapper, then knocker.
        Add<Pooler>(Make("Pooler", null, Vector3.zero), "amount", 3, "coinObject", coin, "hurdlesToPool", new[] { zapper, knocker });

        // Host.Show treats each direct child of this object as a panel.
        var canvas = Canvas = Make("Canvas", null, Vector3.zero);
        var menu = Make("Main Menu", canvas.transform, Vector3.zero);
        Label("Best", menu);
        Label("Games Played", menu);
        var playButton = Make("Play", menu.transform, Vector3.zero);
        var shopButton = Make("Shop", menu.transform, Vector3.zero);
        var soundButton = Make("Sound", menu.transform, Vector3.zero);
        var removeAdsButton = Make("Remove Ads", menu.transform, Vector3.zero);
        var score = Label("Score", canvas);
        var coins = Label("Coins", canvas);
        var pauseButton = Make("Pause", canvas.transform, Vector3.zero);
        var resumeButton = Make("Resume", canvas.transform, Vector3.zero);
        var help = Make("Help", canvas.transform, Vector3.zero);
        Label("Help Text", help).text = "Tap to turn, swipe up to jump";
        var gameOver = Make("Game Over", canvas.transform, Vector3.zero);
        var highScore = Label("High Score", gameOver);
        var retryButton = Make("Retry", gameOver.transform, Vector3.zero);
        var revive = Make("Revive Menu", canvas.transform, Vector3.zero);
        var reviveButton = Make("Revive", revive.transform, Vector3.zero);
        var noThanksButton = Make("No Thanks", revive.transform, Vector3.zero);
        var quit = Make("Quit Menu", canvas.transform, Vector3.zero);
        var quitButton = Make("Quit", quit.transform, Vector3.zero);
        var stayButton = Make("Stay", quit.transform, Vector3.zero);
        // The camera goes to the shop menu's position while the shop is open.
        var shopMenu = Make("Shop Menu", canvas.transform, new Vector3(100, 1, 0));
        var itemName = Label("Item Name", shopMenu);
        var price = Label("Price", shopMenu);
        var selectButton = Make("Select", shopMenu.transform, Vector3.zero);
        var unlockButton = Make("Unlock", shopMenu.transform, Vector3.zero);
        var tryButton = Make("Try", shopMenu.transform, Vector3.zero);
        var backButton = Make("Back", shopMenu.transform, Vector3.zero);
        // Hidden at the start; the main menu, labels and the Pause and Resume buttons stay active.
        foreach (var panel in new[] { help, gameOver, revive, quit, shopMenu })
        {
            panel.SetActive(false);
        }
        var soundIcon = soundButton.AddComponent<Image>();
        // Index 0 of sfxSprites is the "Sound Off" sprite and index 1 "Sound On". The same Shop
        // Menu object serves as shopPanel and shopMenu.
        var ui = Add<UIManager>(canvas, "score", score, "highScore", highScore, "itemName", itemName, "coinsText", coins,
            "coinsRequiredText", price, "sfxImages", new[] { soundIcon }, "sfxSprites", new[] { Blank<Sprite>("Sound Off"), Blank<Sprite>("Sound On") },
            "helpPanel", help, "gameOverPanel", gameOver, "mainMenuPanel", menu, "revivePanel", revive, "quitPanel", quit,
            "shopPanel", shopMenu, "shopMenu", shopMenu, "adEffectedUI", new[] { Anchored(playButton, 0, 120), Anchored(shopButton, 150, 40) },
            "selectButton", Button(selectButton), "unlockButton", Button(unlockButton), "testDriveButton", Button(tryButton));
        var fader = Make("Fader", canvas.transform, Vector3.zero);
        // The overlay is an Image on the fader itself, which Fader.Flash tints.
        Add<Fader>(fader, "overlay", fader.AddComponent<Image>());

        // Placed at the Shop Menu's position, (100, 1, 0).
        var shop = Make("Shop", null, new Vector3(100, 1, 0));
        Box(shop, Vector3.one, true);
        shop.AddComponent<Rigidbody>().isKinematic = true;
        var carousel = Make("Carousel", shop.transform, shop.transform.position);
        // Each item is name, coins required and whether it can be tried; ids 0 to 3 follow the
        // characters' order, and items stand 3 units apart along z, Ghost at z = 9.
        var items = new[] { Tuple.Create("Hopper", 0, false), Tuple.Create("Robot", 10, true), Tuple.Create("Ninja", 25, true), Tuple.Create("Ghost", 50, false) };
        for (var i = 0; i < items.Length; i++)
        {
            var item = Make(items[i].Item1, carousel.transform, shop.transform.position + Vector3.forward * 3 * i);
            item.tag = "Character";
            Box(item, Vector3.one, true);
            item.AddComponent<MeshRenderer>();
            Add<Item>(item, "id", i, "itemName", items[i].Item1, "coinsRequired", items[i].Item2, "canBeTried", items[i].Item3);
        }
        // Index 0 is the "Unlocked" material, index 1 "Locked".
        Add<Shop>(shop, "speed", 5.5f, "root", carousel.transform, "lockModel", Make("Lock", shop.transform, shop.transform.position),
            "materials", new[] { Blank<Material>("Unlocked"), Blank<Material>("Locked") });

        var managers = Make("Managers", null, Vector3.zero);
        // GameManager draws Random.value against these chances, so ShallSpawnHurdle is true for a
        // draw below 0.3.
        Add<GameManager>(managers, "player", playerScript, "uiManager", ui, "characters", characters, "DifficultyFactor", 0.5f, "hurdleChance", 0.3f, "rewardChance", 0.5f);
        managers.AddComponent<Stats>();
        // One blank clip per SFX_TYPE name in the enum's order, so Move is 0, Jump 1 and Coin 2.
        Add<SoundsManager>(managers, "audioSources", new[] { managers.AddComponent<AudioSource>() },
            "sfxClips", Enum.GetNames(typeof(SFX_TYPE)).Select(Blank<AudioClip>).ToArray());
        Add<SwipeManager>(managers, "deadZone", 50f);
        managers.AddComponent<Leaderboards>();
        managers.AddComponent<AdManager>();
        Add<TimeReversal>(managers, "player", player.transform, "reversalEffect", Effect("Reversal Effect"));

        // Buttons exist only where wired or passed through Button, which reuses a Button already
        // there, so wiring one twice adds to the same list.
        Wire(playButton, ui.Play);
        Wire(shopButton, ui.ShopButtonClicked);
        Wire(soundButton, ui.OnSoundButtonClick);
        Wire(removeAdsButton, ui.OnRemoveAdsClicked);
        Wire(pauseButton, ui.OnPauseButtonClicked);
        Wire(resumeButton, ui.OnResumeButtonClicked);
        Wire(retryButton, ui.Retry);
        Wire(reviveButton, () => ui.OnReviveButtonClicked(true));
        Wire(noThanksButton, () => ui.OnReviveButtonClicked(false));
        Wire(quitButton, () => ui.OnQuitButtonClicked(true));
        Wire(stayButton, () => ui.OnQuitButtonClicked(false));
        Wire(selectButton, ui.OnSelectButtonClicked, ui.CloseShop);
        Wire(unlockButton, ui.OnUnlockButtonClicked);
        // A lambda, so Shop.Instance is looked up when the button is clicked, not while the scene
        // is built.
        Wire(tryButton, () => Shop.Instance.TryTestDrive());
        Wire(backButton, ui.OnBackButtonClicked, ui.CloseShop);

        // Beside the path.
        var planet = Make("Planet", null, new Vector3(-3, 3, 3));
        Add<Swayer>(planet, "speed", 1f, "height", 0.5f, "rotationPerFrame", 30f);
        planet.AddComponent<MeshRenderer>();
        planet.AddComponent<Planet>();
        var runway = Make("Runway", null, new Vector3(50, 0, 50));
        runway.layer = GroundLayer;
        Box(runway, new Vector3(10, 0.5f, 10), false);
        Add<PlaneController>(Make("Plane", null, new Vector3(50, 2, 50)), "speed", 10f, "sensitivity", 1f, "mask", (LayerMask)(1 << GroundLayer));
        var quad = Make("Double Sided", null, new Vector3(-20, 0, 0));
        // Four corners of a unit square in the xz plane, normals up, split into triangles 0-2-1
        // and 2-3-1.
        quad.AddComponent<MeshFilter>().mesh = new Mesh
        {
            name = "Quad",
            vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward, new Vector3(1, 0, 1) },
            uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
            normals = Enumerable.Repeat(Vector3.up, 4).ToArray(),
            triangles = new[] { 0, 2, 1, 2, 3, 1 }
        };
        quad.AddComponent<Normals>();
        var logger = Make("Logger", null, new Vector3(-50, 0, 0));
        Box(logger, new Vector3(2, 1, 2), false);
        logger.AddComponent<test>();
        var crate = Make("Crate", null, new Vector3(-50, 5, 0));
        Box(crate, Vector3.one, false);
        // Unlike the other rigidbodies in the scene, this one is not kinematic.
        crate.AddComponent<Rigidbody>();
    }

    static GameObject Make(string name, Transform parent, Vector3 position)
    {
        var made = new GameObject(name);
        made.transform.parent = parent;
        made.transform.position = position;
        return made;
    }

    /// <summary>
    /// Adds a component and sets its fields by name, as the inspector does.
    /// </summary>
    static T Add<T>(GameObject owner, params object[] fields) where T : Component, new()
    {
        var component = owner.AddComponent<T>();
        // Arguments come in name, value pairs.
        for (var i = 0; i < fields.Length; i += 2)
        {
            var type = typeof(T);
            FieldInfo field = null;
            // GetField does not return private fields a base class declares, so the loop climbs
            // base types; a name found nowhere ends with a null type and a NullReferenceException.
            for (; field == null; type = type.BaseType)
            {
                field = type.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            // SetValue does no numeric conversion: an int for a float field throws
            // ArgumentException.
            field.SetValue(component, fields[i + 1]);
        }
        return component;
    }

    static BoxCollider Box(GameObject owner, Vector3 size, bool trigger)
    {
        var box = owner.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static Text Label(string name, GameObject parent)
    {
        return Make(name, parent.transform, Vector3.zero).AddComponent<Text>();
    }

    static Button Button(GameObject owner)
    {
        return owner.GetComponent<Button>() ?? owner.AddComponent<Button>();
    }

    static void Wire(GameObject owner, params Action[] calls)
    {
        // AddRange keeps the order, so Click runs the actions in the order given here.
        Button(owner).onClick.AddRange(calls);
    }

    static RectTransform Anchored(GameObject owner, float x, float y)
    {
        var rect = owner.AddComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(x, y);
        return rect;
    }

    static ParticleSystem Effect(string name)
    {
        return Make(name, null, Vector3.zero).AddComponent<ParticleSystem>();
    }

    static T Blank<T>(string name) where T : UnityEngine.Object, new()
    {
        return new T { name = name };
    }
}
