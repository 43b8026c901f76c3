using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Shared scene builders: what a scene of the game holds that more than one scene needs (the kept
/// singletons, hero1 and its children, the cameras, the Canvas with its whole UI, the prefabs and the
/// room prefabs), with placeholder art and plain working values.
/// </summary>
public static class Common
{
    // ---------------------------------------------------------------- helpers

    /// <summary>A scene object (or, with a prefab parent, a part of that prefab).</summary>
    public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, string tag = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        if (tag != null) go.tag = tag;
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>A prefab root: an asset object outside every scene.</summary>
    public static GameObject Pf(string name, string tag = null)
    {
        GameObject go = EngineHost.Prefab(name);
        if (tag != null) go.tag = tag;
        return go;
    }

    /// <summary>Adds T and sets its fields, given as name, value pairs (private and [field: SerializeField] too).</summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>What the inspector does: sets a serialized field, whatever its access.</summary>
    public static void Set(object o, string name, object value)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, All) ?? t.GetField("<" + name + ">k__BackingField", All);
            if (f == null) continue;
            Type ft = f.FieldType;
            f.SetValue(o, value == null || ft.IsInstanceOfType(value) ? value
                : ft.IsEnum ? Enum.ToObject(ft, value) : Convert.ChangeType(value, ft));
            return;
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }

    public static Sprite Sp(string name) => new Sprite { name = name };

    public static SpriteRenderer Spr(GameObject go, string sprite = null)
    {
        SpriteRenderer r = go.AddComponent<SpriteRenderer>();
        r.sprite = Sp(sprite ?? go.name);
        return r;
    }

    public static BoxCollider2D Box(GameObject go, float w, float h, bool trigger)
    {
        BoxCollider2D b = go.AddComponent<BoxCollider2D>();
        b.size = new Vector2(w, h);
        b.isTrigger = trigger;
        return b;
    }

    public static CircleCollider2D Circle(GameObject go, float r, bool trigger)
    {
        CircleCollider2D c = go.AddComponent<CircleCollider2D>();
        c.radius = r;
        c.isTrigger = trigger;
        return c;
    }

    public static Rigidbody2D Body(GameObject go, float drag)
    {
        Rigidbody2D b = go.AddComponent<Rigidbody2D>();
        b.drag = drag;
        b.constraints = RigidbodyConstraints2D.FreezeRotation;
        return b;
    }

    public static Tile Tl(string name, bool solid) =>
        new Tile { name = name, colliderType = solid ? Tile.ColliderType.Grid : Tile.ColliderType.None };

    /// <summary>A placeholder effect: a sprite with an animator.</summary>
    static GameObject Fx(string name)
    {
        GameObject p = Pf(name);
        Spr(p);
        p.AddComponent<Animator>();
        return p;
    }

    static LevelInfo.ItemDrop Drop(GameObject o, float rate) => new LevelInfo.ItemDrop { dropObject = o, dropRate = rate };

    // ---------------------------------------------------------------- UI helpers

    public static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        if (!active) go.SetActive(false);
        return go;
    }

    public static Image Img(GameObject go, string sprite = null)
    {
        Image i = go.AddComponent<Image>();
        i.sprite = Sp(sprite ?? go.name);
        return i;
    }

    public static Text Txt(GameObject go, string text)
    {
        Text t = go.AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>A child "name" holding a Text.</summary>
    public static Text Label(Transform parent, string name, string text, float x = 0, float y = 0) => Txt(Ui(name, parent, x, y), text);

    /// <summary>A button with its label (returned); every click also plays the menu click.</summary>
    public static Text Btn(Transform parent, string name, float x, float y, Action click, string label = "Text")
    {
        GameObject go = Ui(name, parent, x, y);
        Img(go);
        go.AddComponent<Button>().onClick.AddListener(() => { click(); SoundManager.Instance.playSound(SoundManager.Sound.buttonClick); });
        return Label(go.transform, label, name);
    }

    /// <summary>A pointer event wired as the inspector's EventTrigger would be.</summary>
    public static void On(GameObject go, EventTriggerType type, Action a)
    {
        EventTrigger t = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
        EventTrigger.Entry e = new EventTrigger.Entry { eventID = type };
        e.callback.AddListener(d => a());
        t.triggers.Add(e);
    }

    // ---------------------------------------------------------------- assets and prefabs

    /// <summary>The tiles and prefabs of one build.</summary>
    public class Kit
    {
        public Tile floor, wall, minimap, exitMark, exitTile;
        public Tile[] walls; // L, R, U, D, UR, UL, DL, DR
        public GameObject hit, blaster, critBlaster, alert, spawn, blink, echo, reEcho, reverseBlink, shockwave, explosion, halo;
        public GameObject dodge, block, crit, interact;
        public GameObject playerBullet, enemyBullet, critBullet, explRound;
        public GameObject pistol, rifle;
        public GameObject ahp, burst, baton;
        public GameObject crate, lightBarrel, roomba, explBarrel, broken, soot;
        public GameObject relic, healthKit, manaKit, exit;
    }

    public static Kit MakeKit()
    {
        Kit k = new Kit();
        k.floor = Tl("floor", false);
        k.wall = Tl("wall_block", true);
        k.minimap = Tl("minimap_wall", false);
        k.exitMark = Tl("minimap_exit", false);
        k.exitTile = Tl("exit_tile", false);
        k.walls = Array.ConvertAll(new[] { "L", "R", "U", "D", "UR", "UL", "DL", "DR" }, s => Tl("wall_" + s, true));

        k.hit = Fx("Hit Effect"); k.blaster = Fx("Blaster Effect"); k.critBlaster = Fx("Crit Blaster Effect");
        k.alert = Fx("Alert"); k.spawn = Fx("Spawn Effect"); k.blink = Fx("Blink Effect"); k.echo = Fx("Echo Effect");
        k.reEcho = Fx("ReEcho Effect"); k.reverseBlink = Fx("Reverse Blink Effect"); k.shockwave = Fx("Shockwave");
        k.explosion = Fx("Explosion"); k.halo = Fx("Halo Effect");

        k.dodge = FloatText("Dodge Text", "dodge", false);
        k.block = FloatText("Block Text", "block", false);
        k.crit = FloatText("Crit Text", "crit", false);
        k.interact = FloatText("Interact Text", "", true);

        k.playerBullet = Bullet("PlayerBullet", "Projectile", k.hit);
        k.critBullet = Bullet("CritBullet", "Projectile", k.hit);
        k.enemyBullet = Bullet("EnemyBullet", "EnemyProjectile", k.hit);
        k.explRound = Bullet("Explosive Round", "Projectile", k.explosion);

        k.pistol = Gun<Pistol>(k, "Pistol", "SEMI", 8, 1, 5);
        k.rifle = Gun<Weapon>(k, "Rifle", "AUTO", 24, 2, 10);

        k.healthKit = Pickup<HealthKit>("Health Kit", Interactable.InteractableType.World, "Heal", "healAmount", 2);
        k.manaKit = Pickup<ManaKit>("Mana Kit", Interactable.InteractableType.Instant, "", "forceAmount", 30);
        k.relic = Pickup<Item>("Relic", Interactable.InteractableType.Item, "Take");
        k.exit = Pickup<ExitTile>("Exit", Interactable.InteractableType.World, "Leave floor");

        LevelInfo.ItemDrop[] drops = { Drop(k.healthKit, 0.15f), Drop(k.manaKit, 0.25f) };
        // AHP and burst troopers drop from LevelInfo.itemDrops; the baton trooper has its own list.
        k.ahp = Trooper<AHPTrooper>(k, "AHP Trooper", 4, new LevelInfo.ItemDrop[0]);
        k.burst = Trooper<BurstTrooper>(k, "Burst Trooper", 5, new LevelInfo.ItemDrop[0]);
        k.baton = Trooper<BatonTrooper>(k, "Baton Trooper", 3, drops);

        k.soot = Pf("Soot"); Spr(k.soot);
        k.broken = Pf("Broken Pieces");
        for (int i = 0; i < 3; i++)
        {
            GameObject piece = Go("Piece", k.broken.transform, 0.2f * i - 0.2f, 0, "Debris");
            Spr(piece);
            Body(piece, 4);
            Box(piece, 0.3f, 0.3f, false);
            piece.AddComponent<Debris>();
        }
        k.crate = Prop(k, "Crate", typeof(Barrel));
        k.lightBarrel = Prop(k, "Barrel", typeof(Barrel));
        Go("Light", k.lightBarrel.transform).AddComponent<Light2D>();
        k.roomba = Prop(k, "Roomba", typeof(Roomba));
        k.explBarrel = Prop(k, "Explosive Barrel", typeof(ExplBarrel));
        Set(k.explBarrel.GetComponent<ExplBarrel>(), "sootPrefabs", new[] { k.soot });
        Set(k.explBarrel.GetComponent<ExplBarrel>(), "explosionPrefab", k.explosion);
        return k;
    }

    /// <summary>A label that follows a world object on the Canvas (DodgeText), with its "Text".</summary>
    static GameObject FloatText(string name, string text, bool interact)
    {
        GameObject p = Pf(name);
        p.AddComponent<RectTransform>();
        Label(p.transform, "Text", text);
        Add<DodgeText>(p, "isInteractText", interact);
        return p;
    }

    static GameObject Bullet(string name, string tag, GameObject hit)
    {
        GameObject p = Pf(name, tag);
        p.layer = 2; // Ignore Raycast: bullets in flight don't block the enemies' line of sight
        Spr(p);
        Body(p, 0);
        Circle(p, 0.1f, true);
        Add<Bomb>(p, "hitEffect", hit, "hitObjects", new List<GameObject>());
        return p;
    }

    static GameObject Gun<T>(Kit k, string name, string type, int ammo, float autoRate, float cooldown) where T : Weapon
    {
        GameObject p = Pf(name);
        Spr(p);
        p.AddComponent<Animator>();
        Add<T>(p, "weaponName", name.ToLower(), "type", type, "spread", 0.05f, "maxAmmo", ammo, "autoFireRate", autoRate,
            "explBullet", k.explRound, "UISprite", Sp(name + " Icon"), "abilityIcon", Sp(name + " Ability"),
            "blasterEffectPrefab", k.blaster, "critBlasterEffectPrefab", k.critBlaster, "uniqueAbilityCD", cooldown);
        return p;
    }

    static GameObject Pickup<T>(string name, Interactable.InteractableType type, string prompt, params object[] fields) where T : Interactable
    {
        GameObject p = Pf(name, "Interactable");
        p.layer = 2;
        Spr(p);
        Box(p, 0.8f, 0.8f, true);
        T c = Add<T>(p, fields);
        c.defaultSprite = p.GetComponent<SpriteRenderer>().sprite;
        c.highlightSprite = Sp(name + " Highlight");
        c.Type = type;
        c.InteractText = prompt;
        return p;
    }

    public static GameObject Trooper<T>(Kit k, string name, float difficulty, LevelInfo.ItemDrop[] drops) where T : Enemy
    {
        GameObject p = Pf(name, "Enemy");
        Spr(p);
        p.AddComponent<Animator>();
        Body(p, 5);
        Circle(p, 0.35f, false);
        GameObject weapon = Go("Weapon", Go("FireObject", p.transform, 0, 0.3f).transform);
        Spr(weapon);
        weapon.AddComponent<Animator>();
        Add<T>(p, "Difficulty", difficulty, "blasterEffectPrefab", k.blaster, "alertEffectPrefab", k.alert, "drops", drops);
        return p;
    }

    static GameObject Prop(Kit k, string name, Type type)
    {
        GameObject p = Pf(name, "Object");
        Spr(p);
        Body(p, 4);
        Box(p, 0.7f, 0.7f, false);
        Component c = p.AddComponent(type);
        Set(c, "breakSounds", new[] { type == typeof(ExplBarrel) ? SoundManager.Sound.explosion : SoundManager.Sound.glassBreak });
        Set(c, "brokenPrefabs", type == typeof(ExplBarrel) ? new GameObject[0] : new[] { k.broken });
        return p;
    }

    // ---------------------------------------------------------------- kept singletons

    /// <summary>
    /// The objects that keep themselves across loads (each scene holds them; Awake drops the copies):
    /// LevelInfo (or the tutorial's T), PlayerStats, SoundManager, BulletPool, LightManager,
    /// TextManager, the cursor; and the scene's Pathfinding.
    /// </summary>
    public static T Singletons<T>(Kit k) where T : LevelInfo
    {
        T level = Add<T>(Go("LevelInfo", null, 0, 0, "LevelInfo"),
            "font", new Font { name = "pixel" }, "floorTile", k.floor, "wallTile", k.wall, "minimapTile", k.minimap,
            "exitMinimapTile", k.exitMark, "exitTile", k.exitTile, "exitTilePrefab", k.exit,
            "enemyPrefabs", new[] { k.ahp, k.burst, k.baton }, "barrelPrefabs", new[] { k.crate, k.roomba },
            "lightBarrelPrefabs", new[] { k.lightBarrel }, "currWeapon", k.pistol,
            "spawnEffectPrefab", k.spawn, "dodgeEffectPrefab", k.dodge, "critEffectPrefab", k.crit,
            "blockEffectPrefab", k.block, "haloPrefab", k.halo,
            "barrelSpawnFactor", 0.3f, "explBarrelSpawnFactor", 0.15f, "lightBarrelSpawnFactor", 0.15f, "enemySpawnFactor", 0.5f,
            "enemySpread", 0.5f, "enemyFireRate", 1f, "bulletSpeed", 12f, "enemyBulletSpeed", 4f, "enemySight", 6f,
            "maxForceBar", 150, "enemySpeed", 80f, "playerSpeed", 5f, "playerFireRate", 4f, "playerReloadSpeed", 1f,
            "floor", 1, "maxRooms", 8, "treasureRoomPercentage", 0.15f, "minTreasureRooms", 1, "maxTreasureRooms", 2,
            "bossFloor", 4, "minibossFloor", 2,
            "itemDrops", new[] { Drop(k.healthKit, 0.2f), Drop(k.manaKit, 0.3f) }, "multipleDropsEnabled", false);

        Add<PlayerStats>(Go("PlayerStats"), "maxLevels", 3, "baseEssenceCost", 10, "baseSpeed", 250, "origSpeed", 250,
            "baseHealth", 6, "baseForce", 150, "baseReloadSpeed", 1.2f, "PlayerEssence", 0,
            "unlockedSkills", new List<SkillTree.Skill>(), "inventory", new List<ItemManager.RelicType>());

        GameObject sound = Go("SoundManager");
        Add<SoundManager>(sound,
            "soundClips", Array.ConvertAll((SoundManager.Sound[])Enum.GetValues(typeof(SoundManager.Sound)),
                s => new SoundManager.SoundClip { sound = s, clip = new AudioClip { name = s.ToString() } }),
            "musicClips", Array.ConvertAll((SoundManager.Music[])Enum.GetValues(typeof(SoundManager.Music)),
                m => new SoundManager.MusicClip { music = m, clip = new AudioClip { name = m.ToString() } }),
            "musicSource", sound.AddComponent<AudioSource>(), "soundSource", Go("Sounds", sound.transform).AddComponent<AudioSource>(),
            "MenuVolume", 0.3f, "DefaultVolume", 0.7f);

        Add<BulletPool>(Go("BulletPool"), "criticalBullet", k.critBullet, "pools", new List<BulletPool.Pool> {
            new BulletPool.Pool { tag = "PlayerBullet", prefab = k.playerBullet, size = 40 },
            new BulletPool.Pool { tag = "EnemyBullet", prefab = k.enemyBullet, size = 60 } });

        GameObject lights = Go("LightManager");
        lights.AddComponent<Light2D>();
        lights.AddComponent<Animator>();
        Add<LightManager>(lights, "alarmInactiveTime", 0.6f, "alarmActiveTime", 0.6f,
            "AlarmColor", new Color(1f, 0.2f, 0.2f), "DefaultColor", new Color(1f, 0.95f, 0.85f),
            "AlarmGlobalColor", new Color(0.6f, 0.3f, 0.3f), "alarmActivationChanceIncrement", 0.1f,
            "CanRollAlarmOnStart", true, "AlarmActivationChance", 0.2f);

        Go("TextManager").AddComponent<TextManager>();
        Add<CursorScript>(Go("Cursor"), "cursorTexture", new Texture2D { name = "cursor" });
        Go("Pathfinding").AddComponent<Pathfinding>();
        return level;
    }

    // ---------------------------------------------------------------- cameras

    /// <summary>Main Camera, CameraPos (CameraTarget) with the shaking follow target, Virtual Camera, MinimapCamera.</summary>
    public static void Cameras(float x = 0, float y = 0)
    {
        GameObject main = Go("Main Camera", null, x, y, "MainCamera");
        main.transform.position = new Vector3(x, y, -10);
        Camera cam = main.AddComponent<Camera>();
        cam.orthographicSize = 4;

        GameObject pos = Go("CameraPos", null, x, y);
        Add<CameraTarget>(pos, "cam", cam, "threshold", 3f);
        GameObject shake = Go("Shake", pos.transform);
        shake.AddComponent<ScreenShake>();

        CinemachineVirtualCamera v = Go("Virtual Camera", null, x, y).AddComponent<CinemachineVirtualCamera>();
        v.Follow = shake.transform;
        v.m_Lens.OrthographicSize = 4;

        GameObject mini = Go("MinimapCamera", null, x, y);
        mini.transform.position = new Vector3(x, y, 50);
        mini.AddComponent<Camera>().orthographicSize = 12;
        mini.AddComponent<Minimap>();
    }

    // ---------------------------------------------------------------- hero1

    /// <summary>Relics of the ItemManager: the active ones (a Q ability) have a cooldown.</summary>
    static readonly string[] RelicText =
    {
        "Angel Wings|Light on your feet.", "Pitchfork|Double damage at 2 health or less.", "Boomerang|Shots bounce up to 3 times.",
        "Crown|Dragging enemies hurts them, for force.", "Stopwatch|Q slows everything but you.", "Dynamite|Q makes the next 3 shots bombs.",
        "Spyglass|Q fires 7 volleys at every enemy.", "Gear|Reload twice as fast; a spray at the end of each reload.",
        "Straw Hat|Faster, harder, tougher.", "Heart Container|+2 health.", "Halo|A second chance.",
    };

    /// <summary>hero1 at (x, y): body, FireObject with a weapon, PlayerLight and the interaction reach (ItemManager).</summary>
    public static GameObject Player(Kit k, float x = 0, float y = 0, bool tutorial = false)
    {
        GameObject h = Go("hero1", null, x, y, "Player");
        Spr(h);
        h.AddComponent<Animator>();
        Body(h, 0);
        Circle(h, 0.3f, false);
        if (tutorial) { h.AddComponent<TutorialController>(); }
        else h.AddComponent<PlayerController>();
        // Abilities starts before Shooting: Shooting.Start hands it the weapon's ability icon.
        Component ab = h.AddComponent(tutorial ? typeof(TutorialAbilities) : typeof(Abilities));
        foreach (var (f, v) in new (string, object)[] { ("forceStrength", 100f), ("blinkEffectPrefab", k.blink), ("echoEffectPrefab", k.echo),
                     ("reEchoEffectPrefab", k.reEcho), ("reverseBlinkEffectPrefab", k.reverseBlink), ("shockwavePrefab", k.shockwave) })
            Set(ab, f, v);
        Shooting s = (Shooting)h.AddComponent(tutorial ? typeof(TutorialShooting) : typeof(Shooting));
        Set(s, "blasterEffectPrefab", k.blaster);
        s.bulletPrefab = k.playerBullet;

        GameObject fire = Go("FireObject", h.transform, 0, 0.4f);
        s.firePoint = fire.transform;
        GameObject start = Go("Weapon", fire.transform);
        Spr(start);
        start.AddComponent<Animator>();
        Add<Weapon>(start, "type", "SEMI", "maxAmmo", 1);

        Go("PlayerLight", h.transform, 0, 0, null, false).AddComponent<Light2D>();

        GameObject reach = Go("Interact Range", h.transform);
        reach.layer = 2; // its trigger must not stand in the enemies' line of sight
        Circle(reach, 1f, true);
        ItemManager.Relic[] relics = new ItemManager.Relic[RelicText.Length];
        for (int i = 0; i < relics.Length; i++)
        {
            string[] t = RelicText[i].Split('|');
            ItemManager.RelicType type = (ItemManager.RelicType)Enum.Parse(typeof(ItemManager.RelicType), t[0].Replace(" ", ""));
            bool active = type == ItemManager.RelicType.Stopwatch || type == ItemManager.RelicType.Dynamite || type == ItemManager.RelicType.Spyglass;
            relics[i] = new ItemManager.Relic { relicType = type, name = t[0], desc = t[1], sprite = Sp(t[0]),
                highlightSprite = Sp(t[0] + " Highlight"), isActive = active, cooldown = active ? 12 : 0 };
        }
        Add<ItemManager>(reach, "relicPrefab", k.relic, "interactTextPrefab", k.interact, "relics", relics);
        return h;
    }

    // ---------------------------------------------------------------- Canvas

    /// <summary>
    /// Costs (× the tree's cost) of the skills in SkillTree.Skill order, and what each does.
    /// </summary>
    const string SkillCosts = "1122233344" + "12223333444455" + "12233344455";
    static readonly string[] SkillText =
    {
        "+2 health.", "+4 health.", "+6 health.", "Getting hit fires back all around.", "20% chance to block a hit.",
        "A kill makes you invincible for a moment.", "+10 health.", "Blinking pushes enemies away.", "20% chance to heal on a kill.",
        "Cheat death once.", "Kills give 1.5x force.", "25% chance of critical shots.", "Fire 20% faster.", "Kills give 2x force.",
        "The first shot of a full clip is critical.", "Fire 40% faster.", "Kills give 2.5x force.", "Shots push harder.",
        "Shots crit enemies one crit from death.", "20% chance to fire twice.", "Releasing a drag throws.", "Shots pierce enemies.",
        "X unleashes a volley on every enemy.", "Every shot is critical and hits 3x.", "Move 10% faster.", "Move 20% faster.",
        "Blink twice as fast.", "Move 30% faster.", "Blink three times as fast.", "Cooldowns a third shorter.", "Move 50% faster.",
        "Blink ten times as fast.", "Cooldowns two thirds shorter.", "40% chance to dodge bullets.", "Kills refresh everything, 2x essence.",
    };

    /// <summary>
    /// The Canvas and all its named children (HUD, menus, upgrade screen, dialogue box, fade screen);
    /// the player's Shooting is handed the Weapon Icon (TutorialShooting reads it without a Find).
    /// </summary>
    public static GameObject Canvas(GameObject player)
    {
        GameObject canvas = Go("Canvas");
        canvas.AddComponent<RectTransform>();
        Transform c = canvas.transform;

        Transform icons = Ui("Ability Icons", c, -300, -200).transform;
        string[] abilities = { "Recall Ability", "Blink Ability", "Hold Ability", "Weapon Ability", "Ult Ability" };
        for (int i = 0; i < abilities.Length; i++)
        {
            GameObject a = Ui(abilities[i], icons, 60 * i, 0, i != 4);
            Img(a);
            a.AddComponent<Animator>();
            if (i == 1 || i == 3)
            {
                Label(a.transform, "Cooldown", "", 0, 0).gameObject.SetActive(false);
                Img(Ui("CooldownFill", a.transform, 0, 0, false));
            }
            if (i == 3) Img(Ui("Icon", a.transform));
        }

        GameObject weapon = Ui("Weapon Icon", c, 300, -200);
        player.GetComponent<Shooting>().weaponUIObject = weapon;
        Img(weapon);
        weapon.AddComponent<WeaponUI>();
        Label(weapon.transform, "Ammo", "", 40, 0);
        Img(Ui("Reload Bar", weapon.transform, 0, -30, false)).fillAmount = 0;

        Img(Ui("ForceBar", c, -300, -240)).gameObject.AddComponent<ForceBar>();
        Img(Ui("Halo", c, -340, 200)).color = new Color(1, 1, 1, 0);
        Label(c, "Alarm Text", "ALARM", 0, 200).gameObject.SetActive(false);
        Label(c, "Tip Text", "", 0, -150).gameObject.AddComponent<TipText>().gameObject.SetActive(false);
        GameObject box = Ui("Dialogue Box", c, 0, -180, false);
        Img(box);
        Label(box.transform, "Text", "");

        PauseMenu(c);
        Assets(c);

        Img(Ui("FadeScreen", c)).color = Color.black;
        c.Find("FadeScreen").gameObject.AddComponent<FadeScreen>();
        return canvas;
    }

    /// <summary>PauseMenu: its first child is the main page (MenuNav.switchBack).</summary>
    static void PauseMenu(Transform c)
    {
        GameObject menu = Ui("PauseMenu", c, 0, 0, false);
        Img(menu);
        MenuNav nav = menu.AddComponent<MenuNav>();
        Transform main = Ui("Main", menu.transform).transform;
        GameObject achievements = Ui("Achievements", menu.transform, 0, 0, false);
        achievements.AddComponent<Achievements>();
        Btn(main, "Resume", 0, 60, () => LevelInfo.Instance.pauseGame());
        Btn(main, "Achievements Button", 0, 0, () => { main.gameObject.SetActive(false); achievements.SetActive(true); });
        Btn(main, "Quit", 0, -60, Application.Quit);
        Btn(achievements.transform, "Back", 0, -120, nav.switchBack);
    }

    /// <summary>
    /// The upgrade screen, built bottom-up so that the skill trees start before SkillTreeManager
    /// (which reads their buttons) and everything before AssetsScreen, whose Start hides it.
    /// </summary>
    static void Assets(Transform c)
    {
        Color active = Color.white, inactive = new Color(0.5f, 0.5f, 0.5f);
        GameObject managerGo = new GameObject("SkillTreeManager", typeof(RectTransform));
        Label(managerGo.transform, "Essence", "Essence: 0", 0, 200);
        GameObject popup = Ui("Popup", managerGo.transform, 0, 0, false);
        Img(popup);
        Label(popup.transform, "Title", "", 0, 30);
        Label(popup.transform, "Description", "", 0, 0);
        Label(popup.transform, "Cost", "", 0, -30);

        SkillTree.Skill[] skills = (SkillTree.Skill[])Enum.GetValues(typeof(SkillTree.Skill));
        string[] trees = { "Resolve", "Power", "Agility" };
        GameObject[] treeObjects = new GameObject[3];
        SkillTree[] treeComponents = new SkillTree[3];
        for (int t = 0; t < 3; t++)
        {
            treeObjects[t] = Ui(trees[t] + " Tree", managerGo.transform);
            List<GameObject> buttons = new List<GameObject>();
            int first = Array.IndexOf(skills, Enum.Parse(typeof(SkillTree.Skill), trees[t]));
            int end = t == 2 ? skills.Length : Array.IndexOf(skills, Enum.Parse(typeof(SkillTree.Skill), trees[t + 1]));
            for (int i = first; i < end; i++)
            {
                string name = Regex.Replace(skills[i].ToString(), "(?<=[a-z])(?=[A-Z])", " ");
                int n = i - first;
                GameObject b = Ui(name, treeObjects[t].transform, -150 + 100 * (n % 4), 120 - 80 * (n / 4));
                Img(b);
                Button button = b.AddComponent<Button>();
                SkillButton sb = Add<SkillButton>(b, "skillTreeManagerObject", managerGo, "skill", skills[i], "skillName", name,
                    "icon", Sp(name), "description", SkillText[i], "essenceCost", (float)(SkillCosts[i] - '0'));
                button.onClick.AddListener(() => { sb.onClick(); SoundManager.Instance.playSound(SoundManager.Sound.buttonClick); });
                On(b, EventTriggerType.PointerEnter, sb.onHover);
                On(b, EventTriggerType.PointerExit, sb.onLeave);
                buttons.Add(b);
            }
            treeComponents[t] = Add<SkillTree>(treeObjects[t], "skillButtonGameObjects", buttons.ToArray(),
                "currTree", (SkillTree.Tree)t, "treeCost", 10f, "popup", popup);
        }
        GameObject menu = Ui("Tree Menu", managerGo.transform, 0, 160);
        for (int t = 0; t < 3; t++)
        {
            int shown = t;
            Btn(menu.transform, trees[t], -120 + 120 * t, 0, () => { for (int i = 0; i < 3; i++) treeObjects[i].SetActive(i == shown); });
        }
        Add<SkillTreeManager>(managerGo, "resolveTreeObject", treeObjects[0], "powerTreeObject", treeObjects[1],
            "agilityTreeObject", treeObjects[2], "treeMenuObject", menu, "resolveTree", treeComponents[0],
            "powerTree", treeComponents[1], "agilityTree", treeComponents[2], "upgradeColor", "#FFD700", "greyColor", "#808080",
            "unlockedColor", new Color(1f, 0.85f, 0.2f), "lockedColor", inactive);

        // Inventory/Slots/Slot: InventoryItem looks three levels up for the AssetsScreen.
        GameObject inventory = new GameObject("Inventory", typeof(RectTransform));
        Transform slots = Ui("Slots", inventory.transform, -100, 0).transform;
        List<Image> items = new List<Image>();
        for (int i = 0; i < RelicText.Length; i++)
        {
            Image slot = Img(Ui("Slot " + i, slots, 60 * (i % 4), -60 * (i / 4)), "slot");
            InventoryItem item = slot.gameObject.AddComponent<InventoryItem>();
            slot.gameObject.AddComponent<Button>().onClick.AddListener(item.onClick);
            items.Add(slot);
        }
        Transform showcase = Ui("Relic Showcase", inventory.transform, 200, 0).transform;
        Label(showcase, "Item Name", "", 0, 60);
        Label(showcase, "Item Desc", "", 0, 0);
        Img(Ui("Item Sprite", showcase, 0, 120));

        GameObject assets = Ui("Assets", c);
        Img(assets);
        AssetsScreen screen = null;
        // The tabs also show and hide the Inventory page, which AssetsScreen itself never shows, and the
        // Inventory tab hides the Tree Menu (SkillTreeManager.openUI shows it again).
        Btn(assets.transform, "Skills Button", -100, 240, () => { inventory.SetActive(false); screen.clickSkillsTab(); }, "Skills Text").color = active;
        Btn(assets.transform, "Inventory Button", 100, 240, () => { inventory.SetActive(true); menu.SetActive(false); screen.clickInventoryTab(); }, "Inventory Text");
        Img(Ui("Border", assets.transform.Find("Skills Button"))).color = active;
        Img(Ui("Border", assets.transform.Find("Inventory Button")));
        managerGo.transform.SetParent(assets.transform, false);
        inventory.transform.SetParent(assets.transform, false);
        Btn(assets.transform, "Exit Button", 300, 240, () => screen.exitButton());
        screen = Add<AssetsScreen>(assets, "activeTabColor", active, "inactiveTabColor", inactive,
            "inventoryItems", items, "relicShowcase", showcase);
    }

    // ---------------------------------------------------------------- rooms

    /// <summary>
    /// A room prefab: an interior of w × h floor cells centred on the origin (w, h even) inside a ring
    /// of walls, with an opening in the middle of each side named in `open` ("W", "N", "E", "S").
    /// Each opening has its Door (open by default) and, on the cell just outside it, a Corridor
    /// growing away from the room (W: 0, N: 1, E: 2, S: 3). The room root is tagged Map; its Filter
    /// covers the room with its walls (so that rooms never share a wall); its type child
    /// (BattleGround, Treasure Room, Entry Room) covers the interior and triggers a cell in from the
    /// walls, so that the doors lock behind the player.
    /// </summary>
    public static GameObject Room(Kit k, string name, RoomManager.RoomType type, int w, int h, string open)
    {
        GameObject r = Pf(name, "Map");
        Tilemap tiles = r.AddComponent<Tilemap>();
        r.AddComponent<TilemapCollider2D>();
        Tilemap minimap = Go("Minimap", r.transform).AddComponent<Tilemap>();
        int[,] doors = { { -w / 2 - 1, 0 }, { 0, h / 2 }, { w / 2, 0 }, { 0, -h / 2 - 1 } }; // W N E S
        for (int x = -w / 2 - 1; x <= w / 2; x++)
            for (int y = -h / 2 - 1; y <= h / 2; y++)
            {
                Vector3Int cell = new Vector3Int(x, y, 0);
                bool ring = x == -w / 2 - 1 || x == w / 2 || y == -h / 2 - 1 || y == h / 2;
                for (int d = 0; d < 4; d++)
                    if (open.Contains("WNES"[d]) && doors[d, 0] == x && doors[d, 1] == y) ring = false;
                tiles.SetTile(cell, ring ? k.wall : k.floor);
                if (ring) minimap.SetTile(cell, k.minimap);
            }

        GameObject filter = Go("Filter", r.transform);
        filter.transform.localScale = new Vector3(w + 2, h + 2, 1);
        Spr(filter).color = Color.black;
        Box(filter, 1, 1, true);
        filter.AddComponent<Activator>();

        string kind = type == RoomManager.RoomType.Battle ? "BattleGround" : type == RoomManager.RoomType.Treasure ? "Treasure Room" : "Entry Room";
        GameObject area = Go(kind, r.transform);
        area.transform.localScale = new Vector3(w, h, 1);
        Box(area, 1 - 2f / w, 1 - 2f / h, true);
        if (type == RoomManager.RoomType.Battle) Add<BattleGround>(area, "explBarrelPrefab", k.explBarrel);
        else if (type == RoomManager.RoomType.Treasure) area.AddComponent<TreasureRoom>();
        else area.AddComponent<Room>();

        for (int d = 0; d < 4; d++)
        {
            if (!open.Contains("WNES"[d])) continue;
            GameObject door = Go("Door", r.transform, doors[d, 0] + 0.5f, doors[d, 1] + 0.5f, "Door");
            Spr(door).color = new Color(1, 1, 1, 0);
            Box(door, 1, 1, false).enabled = false;
            door.AddComponent<Door>();
            int dx = d == 0 ? -1 : d == 2 ? 1 : 0, dy = d == 1 ? 1 : d == 3 ? -1 : 0;
            Corridor(r.transform, doors[d, 0] + dx, doors[d, 1] + dy, d);
        }
        for (int i = -1; i <= 1; i += 2)
            Go("Light", r.transform, i * w / 4f, 0, "Light").AddComponent<Light2D>();
        Add<RoomManager>(r, "roomType", type, "exitTile", k.exitTile);
        return r;
    }

    /// <summary>
    /// A Corridor at cell (x, y) of a room. Until the corridor is grown its Filter keeps a small box
    /// a cell further out, off the room's own area (RoomManager.getArea), so that a new room's
    /// corridors don't count as rooms it overlaps.
    /// </summary>
    public static GameObject Corridor(Transform room, int x, int y, int dir)
    {
        GameObject c = Go("Corridor", room, x, y, "Corridor");
        c.AddComponent<Tilemap>();
        c.AddComponent<TilemapCollider2D>();
        Add<Corridor>(c, "startDir", dir);
        float fx = 0.5f + (dir == 0 ? -1.25f : dir == 2 ? 1.25f : 0), fy = 0.5f + (dir == 1 ? 1.25f : dir == 3 ? -1.25f : 0);
        GameObject filter = Go("Filter", c.transform, fx, fy);
        filter.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        Spr(filter).color = Color.black;
        Box(filter, 1, 1, true);
        filter.AddComponent<Activator>();
        Go("Minimap", c.transform).AddComponent<Tilemap>();
        Spr(Go("Unknown", c.transform, 0, 0, null, false));
        return c;
    }

    // ---------------------------------------------------------------- boss scenes

    /// <summary>
    /// A boss scene: the kept singletons (a LevelInfo first made here is on T's boss floor), the
    /// cameras, hero1 in the south of the boss room, the Canvas, the rooms (BossRooms), a Dualie
    /// trooper at (x, y) of the boss room with its bar of that health, and the manager T on "Boss
    /// Manager" with its references (exitPos: the exit tile's cell, whose centre the manager reaches
    /// at exitPos + (0.5, 0.5)).
    /// </summary>
    public static T BossFight<T>(Kit k, float x, float y, int health) where T : MinibossManager
    {
        LevelInfo level = Singletons<LevelInfo>(k);
        level.onFinalbossFloor = typeof(T) == typeof(FinalbossManager);
        level.onMinibossFloor = !level.onFinalbossFloor;
        level.floor = level.onFinalbossFloor ? level.bossFloor : level.minibossFloor;
        Cameras(0.5f, -3.5f);
        GameObject canvas = Canvas(Player(k, 0.5f, -3.5f));
        Transform room = BossRooms(k, 16, 12);
        return Add<T>(Go("Boss Manager"), "bossRoom", room.gameObject, "door", room.Find("Door").gameObject,
            "unknown", room.Find("Unknown").gameObject, "exitRoom", room.parent.Find("Exit Room").gameObject,
            "exitPos", new Vector3(0, 18, 0), "cameraTarget", GameObject.Find("CameraPos"),
            "boss", Dualie(k, room, "Dualie Trooper", x, y), "bossHealth", BossBar(canvas, "Boss Health", 220, health));
    }

    /// <summary>A boss bar: a Slider on the Canvas whose maximum is the boss's health.</summary>
    public static Slider BossBar(GameObject canvas, string name, float y, int health)
    {
        GameObject bar = Ui(name, canvas.transform, 0, y);
        Img(bar);
        Slider slider = bar.AddComponent<Slider>();
        slider.maxValue = health;
        return slider;
    }

    /// <summary>
    /// A Dualie trooper with its two guns in the boss room's BattleGround, which it leaves on death.
    /// Tagged Enemy, so every player shot hits it (Bomb's "Boss" tag takes only critical hits).
    /// </summary>
    public static GameObject Dualie(Kit k, Transform room, string name, float x, float y)
    {
        GameObject p = Trooper<DualieTrooper>(k, name, 0, new LevelInfo.ItemDrop[0]);
        GameObject weapon = Go("Weapon", Go("FireObject 2", p.transform, 0.25f, 0.3f).transform);
        Spr(weapon);
        weapon.AddComponent<Animator>();
        GameObject boss = UnityEngine.Object.Instantiate(p, room.Find("BattleGround"));
        boss.name = name;
        boss.transform.localPosition = new Vector3(x, y, 0);
        return boss;
    }

    /// <summary>
    /// The rooms of a boss scene under "Grid" (blinking reads each room there). The boss room (tag
    /// Map) at the origin: w × h floor cells in walls, its Minimap (walls, for Pathfinding), a dim
    /// Filter, two Lights, an unscaled BattleGround for the bosses, a closed Door in the north
    /// opening and the corridor behind it up to y = 13 with its Unknown mark. Beyond it the Exit Room,
    /// inactive until the player reaches the corridor's end, with the exit tile on cell (0, 18).
    /// </summary>
    static Transform BossRooms(Kit k, int w, int h)
    {
        Transform grid = Go("Grid").transform;
        GameObject room = Go("Boss Room", grid, 0, 0, "Map");
        Tilemap tiles = room.AddComponent<Tilemap>();
        room.AddComponent<TilemapCollider2D>();
        Tilemap minimap = Go("Minimap", room.transform).AddComponent<Tilemap>();
        for (int x = -w / 2 - 1; x <= w / 2; x++)
            for (int y = -h / 2 - 1; y <= 13; y++)
            {
                bool floor = y < h / 2 ? x > -w / 2 - 1 && x < w / 2 && y > -h / 2 - 1 : x == 0;
                if (!floor && y > h / 2 && Math.Abs(x) != 1) continue;
                tiles.SetTile(new Vector3Int(x, y, 0), floor ? k.floor : k.wall);
                if (!floor) minimap.SetTile(new Vector3Int(x, y, 0), k.minimap);
            }
        Spr(Go("Filter", room.transform)).color = new Color(0, 0, 0, 0.3f);
        for (int i = -1; i <= 1; i += 2)
            Go("Light", room.transform, i * w / 4f, 0, "Light").AddComponent<Light2D>();
        Add<BattleGround>(Go("BattleGround", room.transform), "explBarrelPrefab", k.explBarrel);
        GameObject door = Go("Door", room.transform, 0.5f, h / 2 + 0.5f, "Door");
        Spr(door);
        Box(door, 1, 1, false);
        door.AddComponent<Door>();
        Spr(Go("Unknown", room.transform, 0.5f, h / 2 + 1.5f, null, false));

        GameObject exit = Go("Exit Room", grid, 0, 0, "Map", false);
        tiles = exit.AddComponent<Tilemap>();
        exit.AddComponent<TilemapCollider2D>();
        minimap = Go("Minimap", exit.transform).AddComponent<Tilemap>();
        for (int x = -4; x <= 3; x++)
            for (int y = 13; y <= 20; y++)
            {
                bool wall = (x == -4 || x == 3 || y == 13 || y == 20) && !(x == 0 && y == 13);
                tiles.SetTile(new Vector3Int(x, y, 0), wall ? k.wall : x == 0 && y == 18 ? k.exitTile : k.floor);
                if (wall) minimap.SetTile(new Vector3Int(x, y, 0), k.minimap);
            }
        minimap.SetTile(new Vector3Int(0, 18, 0), k.exitMark);
        return room.transform;
    }
}
