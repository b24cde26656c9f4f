// The "main" scene's managers, cameras, in-game menus and the screens nothing opens, built as the
// editor's scene would hold them. Objects that call DontDestroyOnLoad (TouchControlLimiter, the
// settings' SettingsManager) are roots of their own, since the engine keeps a whole root alive.
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Order matters here. The input manager comes before BuildInGameButtons, which reads its
        /// TouchButtons, and the cameras come before the menus, which store m.backgroundCamera. All
        /// six menus are built first and only then linked to each other, since each link needs the
        /// other menu to exist.
        /// </summary>
        static void BuildManagers(MainScene m)
        {
            // BuildGoldMaterials is passed as the configuring callback, so the new
            // AchievementManager gets the five gold materials.
            m.achievementManager = Add<AchievementManager>(Go("AchievementManager", m.root), BuildGoldMaterials);
            m.playerStats = Add<PlayerStats>(Go("PlayerStats", m.root));
            m.musicManager = BuildMusicManager(m.root);
            // Two SFXManagers are built. This one sits under m.root; the other is built as an
            // asset with no parent and registered in Resources under "SFXManager". Both come from
            // BuildSfxManager, so they hold the same sound list.
            m.sfxManager = BuildSfxManager(Go("SFXManager", m.root));
            Resources.Register("SFXManager", Engine.Asset(() => BuildSfxManager(Go("SFXManager")).gameObject));
            m.inputManager = BuildInputManager(m.root);
            // Made with no parent, as a root of its own; the list names Controller, Gamepad and
            // Joystick.
            m.touchControlLimiter = Add<TouchControlLimiter>(Go("TouchControlLimiter"),
                l => l.ControllersToLimit = new List<string> { "Controller", "Gamepad", "Joystick" });
            Add<GooglePlayMaster>(Go("GooglePlayMaster", m.root));
            Add<iO_SocialComponent>(Go("iO_SocialComponent", m.root));
            m.steamCloud = Add<SteamCloud>(Go("SteamCloud", m.root));
            m.gameStore = Add<GameStore>(Go("GameStore", m.root));
            BuildDebugTools(m.root);
            BuildCameras(m);

            // The in-game buttons need m.inputManager and m.backgroundCamera, both of which are
            // set above.
            m.inGameButtons = BuildInGameButtons(m);
            m.pauzedMenu = BuildPauzedMenu(m);
            m.completedMenu = BuildCompletedMenu(m);
            m.achievementMenu = BuildAchievementMenu(m);
            m.resetMenu = BuildResetMenu(m);
            m.controlsSelectionMenu = BuildControlsSelectionMenu(m);
            // The links run both ways: the in-game buttons and each in-game menu refer to one
            // another, and so do the achievement and reset menus.
            m.inGameButtons.inGamePauzedMenu = m.pauzedMenu;
            m.inGameButtons.inGameCompletedMenu = m.completedMenu;
            m.pauzedMenu.inGameButtons = m.inGameButtons;
            m.completedMenu.inGameButtons = m.inGameButtons;
            m.achievementMenu.resetMenu = m.resetMenu;
            m.resetMenu.achMenu = m.achievementMenu;
        }

        /// <summary>
        /// Fills in links to objects that other builders create: the level manager and the splash,
        /// level select, store and main menus. It must run after BuildManagers and after those
        /// builders, or these fields are set to null.
        /// </summary>
        static void WireManagers(MainScene m)
        {
            m.achievementManager.levelManager = m.levelManager;
            m.pauzedMenu.splashMenu = m.splashMenu;
            m.pauzedMenu.levelSelectMenu = m.levelSelectMenu;
            m.completedMenu.splashMenu = m.splashMenu;
            m.completedMenu.levelSelectMenu = m.levelSelectMenu;
            m.completedMenu.storeMenu = m.storeMenu;
            m.achievementMenu.mainMenu = m.mainMenu;
            m.resetMenu.mainMenu = m.mainMenu;
            m.controlsSelectionMenu.mainMenu = m.mainMenu;
        }

        // ---- managers ----

        static void BuildGoldMaterials(AchievementManager a)
        {
            a.goldRingInner = GoldMaterial("gold_ring_inner");
            a.goldRingMiddle = GoldMaterial("gold_ring_middle");
            a.goldRingOuter = GoldMaterial("gold_ring_outer");
            a.goldSpinner = GoldMaterial("gold_spinner");
            a.goldTrail = GoldMaterial("gold_trail");
        }

        /// <summary>
        /// All gold materials share one gold colour, (1, 0.84, 0), on an unlit transparent shader.
        /// Each call makes a new Material.
        /// </summary>
        static Material GoldMaterial(string name)
        {
            return new Material(Shader.Find("Unlit/Transparent")) { name = name, color = new Color(1f, 0.84f, 0f) };
        }

        static SoundEvent Sound(string name, float length, float volume = 1f)
        {
            // The volume range runs from 0.2 up to the default volume, and the pitch range from
            // 0.9 to 1.1 around 1. For example, Sound("Rotor", 2f, 0.6f) gives a 2 s clip with
            // volume 0.6 and a range of 0.2 to 0.6.
            return new SoundEvent
            {
                name = name,
                clip = Clip(name, length),
                defaultVolume = volume,
                volumeRange = new Vector2(0.2f, volume),
                defaultPitch = 1f,
                pitchRange = new Vector2(0.9f, 1.1f),
            };
        }

        /// <summary>The music: the title theme and the in-game playlist.</summary>
        static MusicManager BuildMusicManager(GameObject parent)
        {
            GameObject go = Go("MusicManager", parent);
            // The collection sits on a child named "Music". It holds the title theme at volume 0.6
            // and four level themes at 0.5, each 130 to 160 s long.
            SoundCollection music = Add<SoundCollection>(Go("Music", go), c =>
            {
                c.titleMusic = Sound("SM_Title_theme", 95f, 0.6f);
                c.sounds = new[]
                {
                    Sound("SM_Level_theme_1", 150f, 0.5f),
                    Sound("SM_Level_theme_2", 140f, 0.5f),
                    Sound("SM_Level_theme_3", 160f, 0.5f),
                    Sound("SM_Level_theme_4", 130f, 0.5f),
                };
            });
            return Add<MusicManager>(go, mm => mm.musicCollection = music);
        }

        /// <summary>Every sound name the scripts play through SFXManager.</summary>
        static SFXManager BuildSfxManager(GameObject go)
        {
            // The collection sits on a child named "Sounds". Each name must match exactly, case
            // included, the name a script asks SFXManager for.
            SoundCollection sounds = Add<SoundCollection>(Go("Sounds", go), c => c.sounds = new[]
            {
                // menus
                Sound("Confirm", 0.3f), Sound("Cancel", 0.3f), Sound("Rotate", 0.25f), Sound("Pause", 0.3f),
                Sound("NavigateUp", 0.2f), Sound("NavigateDown", 0.2f), Sound("BuyFailure", 0.8f),
                Sound("GoldMedal", 1.5f), Sound("SilverMedal", 1.5f), Sound("BronsMedal", 1.5f),
                // level objects
                Sound("Portal", 1f), Sound("End", 2f), Sound("Rotor", 2f, 0.6f), Sound("Elevator", 2f, 0.6f),
                // the ball
                Sound("Bounce", 0.3f), Sound("BallT", 0.3f), Sound("Dying", 1.5f), Sound("360sound", 0.5f),
                Sound("startGrow", 0.5f), Sound("growLoop", 1f), Sound("stopGrow", 0.4f),
                Sound("startShrink", 0.5f), Sound("shrinkLoop", 1f), Sound("stopShrink", 0.4f),
                Sound("rollStart", 0.6f), Sound("rollLoop", 1f, 0.5f), Sound("rollEnd", 0.5f),
            });
            return Add<SFXManager>(go, s => s.soundCollection = sounds);
        }

        static GUIStyle TouchStyle(string name)
        {
            GUIStyle style = new GUIStyle();
            // The background textures are found by suffix: TouchStyle("joy_area") loads
            // "joy_area_normal" and "joy_area_active".
            style.normal.background = Image(name + "_normal");
            style.active.background = Image(name + "_active");
            return style;
        }

        static GUIContent TouchContent(string name) { return new GUIContent(Image(name)); }

        /// <summary>The ball's input: every control scheme on one object; Standard (pad) and
        /// TouchButtons are on, the others wait for a test or TestControlsGUI to turn them on.</summary>
        static iO.InputManager BuildInputManager(GameObject parent)
        {
            GameObject go = Go("InputManager", parent);
            Add<StandardControlScheme>(go, s => s.helpOverlay = Image("help_standard"));
            // Each side scheme uses the same area and handle textures on its left and right sides.
            Add<TouchSidesControlScheme>(go, s =>
            {
                s.helpOverlay = Image("help_touch_sides");
                s.leftAreaStyle = TouchStyle("touch_area"); s.leftHandleStyle = TouchStyle("touch_handle");
                s.rightAreaStyle = TouchStyle("touch_area"); s.rightHandleStyle = TouchStyle("touch_handle");
            });
            Add<TouchSidesSwipeControlScheme>(go, s =>
            {
                s.helpOverlay = Image("help_touch_sides_swipe");
                s.leftAreaStyle = TouchStyle("touch_area"); s.leftHandleStyle = TouchStyle("touch_handle");
                s.rightAreaStyle = TouchStyle("touch_area"); s.rightHandleStyle = TouchStyle("touch_handle");
            });
            Add<TouchJoySingleControlScheme>(go, s =>
            {
                s.helpOverlay = Image("help_touch_joy_single");
                s.areaStyle = TouchStyle("joy_area"); s.handleStyle = TouchStyle("joy_handle");
            });
            Add<TouchJoyDualControlScheme>(go, s =>
            {
                s.helpOverlay = Image("help_touch_joy_dual");
                s.leftAreaStyle = TouchStyle("joy_area"); s.leftHandleStyle = TouchStyle("joy_handle");
                s.rightAreaStyle = TouchStyle("joy_area"); s.rightHandleStyle = TouchStyle("joy_handle");
            });
            Add<TouchJoyTwinControlScheme>(go, s =>
            {
                s.helpOverlay = Image("help_touch_joy_twin");
                s.leftAreaStyle = TouchStyle("joy_area"); s.leftHandleStyle = TouchStyle("joy_handle");
                s.rightAreaStyle = TouchStyle("joy_area"); s.rightHandleStyle = TouchStyle("joy_handle");
            });
            Add<TouchKeysControlScheme>(go, s =>
            {
                s.helpOverlay = Image("help_touch_keys");
                s.keyStyle = TouchStyle("key");
                // Each key is 120 by 120, with a margin of 10 all round.
                s.keyStyle.fixedWidth = s.keyStyle.fixedHeight = 120f;
                s.keyStyle.margin = new RectOffset { left = 10, right = 10, top = 10, bottom = 10 };
                s.left = TouchContent("key_left"); s.right = TouchContent("key_right");
                s.up = TouchContent("key_up"); s.down = TouchContent("key_down");
            });
            Add<TiltControlScheme>(go, s => s.helpOverlay = Image("help_tilt"));
            Add<LannorenControlScheme>(go, s => s.helpOverlay = Image("help_lannoren"));
            Add<TouchButtons>(go, s =>
            {
                s.helpOverlay = Image("help_touch_buttons");
                s.buttonStyle = TouchStyle("touch_button");
                s.leftContent = TouchContent("arrow_left"); s.rightContent = TouchContent("arrow_right");
                s.upContent = TouchContent("arrow_grow"); s.downContent = TouchContent("arrow_shrink");
            });
            Add<SylanoControls>(go, s =>
            {
                s.helpOverlay = Image("help_sylano");
                s.style = TouchStyle("touch_button");
                s.left = TouchContent("arrow_left"); s.right = TouchContent("arrow_right");
                s.margin = 20f;
                // Only sizes are set: both buttons are 180 by 180 rects at the origin, with a
                // margin of 20.
                s.leftButtonRect = s.rightButtonRect = new Rect(0f, 0f, 180f, 180f);
            });
            Add<SylanoControls2>(go, s =>
            {
                s.helpOverlay = Image("help_sylano2");
                s.style = TouchStyle("touch_button");
                s.left = TouchContent("arrow_left"); s.right = TouchContent("arrow_right");
                s.top = TouchContent("arrow_grow"); s.bottom = TouchContent("arrow_shrink");
                s.margin = 20f;
                s.leftButtonRect = s.rightButtonRect = s.topButtonRect = s.bottomButtonRect = new Rect(0f, 0f, 180f, 180f);
            });
            Add<SwipeControls>(go, s => s.helpOverlay = Image("help_swipe"));
            // Runs after every scheme is added, so it covers all of them. Only
            // StandardControlScheme and TouchButtons stay enabled; every other scheme is turned
            // off.
            foreach (ControlScheme scheme in go.GetComponents<ControlScheme>())
                scheme.enabled = scheme is StandardControlScheme || scheme is TouchButtons;
            // TestControlsGUI lists the schemes on its own object; its buttons turn one on alone.
            Add<TestControlsGUI>(go);
            // iO.InputManager goes on the same object as the schemes, and this component is what
            // is returned.
            return Add<iO.InputManager>(go);
        }

        /// <summary>Settings and the developer overlays, on as in a development scene: the FPS label, the
        /// resolution, the last log lines, the stopwatch and the ~ wipe of saved data. (The ball's
        /// LogAllRigidbodyInformation is on each level's ball.)</summary>
        static void BuildDebugTools(GameObject parent)
        {
            // Settings is built with no parent, as a root of its own.
            GameObject settings = Go("Settings");
            // The target is 60 frames a second.
            Add<TargetFramerate>(settings, t => t.targetFramerate = 60);
            Add<SettingsManager>(settings);
            GameObject go = Go("Debug", parent);
            Add<GUIText>(go);
            Add<HUDRES>(go);
            Add<SteamLogger>(go);
            Add<playerPrefsDebug>(go, p => p.debug = true);
            Add<playerprefsDebugger>(go);
            Add<Stopwatch>(go);
        }

        /// <summary>The scene's own cameras: the UI camera, which carries the scene's one AudioListener,
        /// and the menus' background camera. The camera tagged "MainCamera", with FollowCam, comes
        /// with each level (FollowCam looks up the level's Player in Awake).</summary>
        static void BuildCameras(MainScene m)
        {
            GameObject ui = Go("Camera", m.uiRoot);
            ui.transform.localPosition = new Vector3(0f, 0f, -10f);
            // UI camera: orthographic size 1 (2 units tall), depth 2, clearing only the depth
            // buffer, so it draws over the background camera.
            m.mainCamera = Add<Camera>(ui, c => { c.orthographic = true; c.orthographicSize = 1f; c.depth = 2f; c.clearFlags = CameraClearFlags.Depth; });
            Add<AudioListener>(ui);

            GameObject background = Go("Background Camera");
            background.transform.position = new Vector3(0f, 0f, -20f);
            // Background camera: depth 1, clearing to a solid colour. It has no parent and is
            // placed at z -20 in world space.
            m.backgroundCamera = Add<Camera>(background, c => { c.orthographic = true; c.depth = 1f; c.clearFlags = CameraClearFlags.SolidColor; });
        }

        // ---- in-game UI ----

        /// <summary>A button whose sprites are sliced (TouchButtons tints them): "Background" and "Outer".</summary>
        static UIButton SlicedButton(string name, GameObject parent, string sprite)
        {
            // The child names matter: SlicedSprite finds "Background" and "Outer" by name, and
            // transform.Find returns null for a name it does not find.
            GameObject go = Go(name, parent);
            Add<BoxCollider>(go);
            Add<UISlicedSprite>(Go("Background", go), s => s.spriteName = sprite);
            Add<UISlicedSprite>(Go("Outer", go), s => s.spriteName = "button_outer");
            return Add<UIButton>(go);
        }

        static UISlicedSprite SlicedSprite(UIButton button, string child)
        {
            return button.transform.Find(child).GetComponent<UISlicedSprite>();
        }

        /// <summary>The pause and restart buttons shown while playing; off until a level starts.</summary>
        static InGameButtons BuildInGameButtons(MainScene m)
        {
            GameObject go = Go("InGameButtons", m.uiRoot);
            UIButton pauze = SlicedButton("Pauze Button", go, "pauze_icon");
            UIButton restart = SlicedButton("Restart Button", go, "retry_icon");
            // TouchButtons is taken from the input manager's object, so BuildInputManager must run
            // first. Its pause and restart sprites are children of these two buttons.
            TouchButtons touch = m.inputManager.GetComponent<TouchButtons>();
            touch.pauzeButton = SlicedSprite(pauze, "Background");
            touch.pauzeButtonOuter = SlicedSprite(pauze, "Outer");
            touch.restartButton = SlicedSprite(restart, "Background");
            touch.restartButtonOuter = SlicedSprite(restart, "Outer");
            // The unsupported-resolution label is a child of the buttons object and starts hidden.
            touch.unsupportedResolution = Label("Unsupported Resolution", go, "Resolution not supported").gameObject;
            touch.unsupportedResolution.SetActive(false);
            InGameButtons buttons = Add<InGameButtons>(go, b =>
            {
                b.backgroundCamera = m.backgroundCamera;
                b.pauzeButton = pauze;
                b.restartButton = restart;
                b.touchButtons = touch;
            });
            Add<GamepadInput>(go);
            // The whole buttons object starts inactive.
            go.SetActive(false);
            return buttons;
        }

        /// <summary>The item prefab of the in-game wheels: a button with "Background", "Image" and a label.</summary>
        static GameObject InGameWheelItem()
        {
            // Each call builds a new item asset.
            return Engine.Asset(() =>
            {
                GameObject item = Go("Item Button");
                Add<BoxCollider>(item);
                Sprite("Background", item, "optional_graphic");
                Sprite("Image", item);
                Label("Label", item);
                Add<UIButton>(item);
                return item;
            });
        }

        /// <summary>The wheel parts every RotatingMenu uses: outer and inner wheel and the main button.</summary>
        static void InGameWheel(RotatingMenu menu)
        {
            GameObject go = menu.gameObject;
            // Each menu gets a fresh item prefab, two wheel sprites, and a main button with a
            // halfcircle sprite and a label. Item buttons are placed at radius 600.
            menu.itemButtonPrefab = InGameWheelItem();
            menu.outerWheel = Sprite("wheel outer", go, "outerring").transform;
            menu.innerWheel = Sprite("wheel inner", go, "innerring").transform;
            GameObject main = Go("Main Button", go);
            Add<BoxCollider>(main);
            Sprite("Button", main, "halfcircle");
            Label("Label", main);
            Add<UIButton>(main);
            menu.mainButton = main;
            menu.buttonPositionRadius = 600f;
        }

        /// <summary>Labels of the time limits: current time and the three medals with their icons.</summary>
        static UILabel[] TimeLabels(GameObject parent)
        {
            GameObject times = Go("Times", parent);
            UILabel current = Label("Current Time Label", times);
            Sprite("Gold Medal", times, "medal_gold");
            UILabel gold = Label("Gold Time Label", times);
            Sprite("Silver Medal", times, "medal_silver");
            UILabel silver = Label("Silver Time Label", times);
            Sprite("Bronze Medal", times, "medal_bronze");
            UILabel bronze = Label("Bronze Time Label", times);
            // The order is fixed as current, gold, silver, bronze; callers read times[0] to
            // times[3] in that order.
            return new[] { current, gold, silver, bronze };
        }

        /// <summary>The pause menu; Player finds it by the "pauzeMenu" tag and pauses while it is active.</summary>
        static InGamePauzedMenu BuildPauzedMenu(MainScene m)
        {
            // This object's tag must stay "pauzeMenu".
            GameObject go = Go("InGamePauzedMenu", m.uiRoot, "pauzeMenu");
            InGamePauzedMenu menu = Add<InGamePauzedMenu>(go);
            // The component is added first, because InGameWheel takes it and builds the wheel
            // parts under its object.
            InGameWheel(menu);
            menu.backgroundCamera = m.backgroundCamera;
            menu.numberLabel = Label("Number Label", go);
            menu.titleLabel = Label("Title Label", go);
            menu.captionLabel = Label("Caption Label", go);
            UILabel[] times = TimeLabels(go);
            menu.currentTimeLabel = times[0];
            menu.goldTimeLabel = times[1];
            menu.silverTimeLabel = times[2];
            menu.bronzeTimeLabel = times[3];
            Add<GamepadInput>(go);
            Add<GestureInput>(go);
            go.SetActive(false);
            return menu;
        }

        static InGameCompletedMenu BuildCompletedMenu(MainScene m)
        {
            GameObject go = Go("InGameCompletedMenu", m.uiRoot);
            InGameCompletedMenu menu = Add<InGameCompletedMenu>(go);
            InGameWheel(menu);
            menu.backgroundCamera = m.backgroundCamera;
            menu.numberLabel = Label("Number Label", go);
            menu.titleLabel = Label("Title Label", go);
            menu.captionLabel = Label("Caption Label", go);
            menu.elapsedTimeLabel = Label("Elapsed Time Label", go);
            // The award sprite starts out with the gold medal sprite.
            menu.awardSprite = Sprite("Award Sprite", go, "medal_gold");
            UILabel[] times = TimeLabels(go);
            menu.currentTimeLabel = times[0];
            menu.goldTimeLabel = times[1];
            menu.silverTimeLabel = times[2];
            menu.bronzeTimeLabel = times[3];
            Add<GamepadInput>(go);
            Add<GestureInput>(go);
            go.SetActive(false);
            return menu;
        }

        // ---- screens nothing opens ----

        /// <summary>A back button whose sprite fades out while a pad is the active device.</summary>
        static UIButton BackButton(GameObject parent)
        {
            UIButton back = SlicedButton("Back Button", parent, "back_icon");
            Label("Label", back.gameObject, "Back");
            // The sprite that fades is the button's "Background", set through Set by its field
            // name.
            Add<ButtonFadeOnInputScheme>(back.gameObject, f => Set(f, "sprite", SlicedSprite(back, "Background")));
            return back;
        }

        static AchievementMenu BuildAchievementMenu(MainScene m)
        {
            GameObject go = Go("AchievementMenu", m.uiRoot);
            AchievementMenu menu = Add<AchievementMenu>(go);
            menu.backButton = BackButton(go);
            menu.achievementHeader = Label("Achievement Header", go);
            // The panel sits under the menu, and both drag panels sit under the panel, each
            // holding one label.
            menu.panel = Add<UIPanel>(Go("Panel", go));
            GameObject panel = menu.panel.gameObject;
            menu.HeaderLeft = Label("Header Left", panel);
            menu.HeaderMiddle = Label("Header Middle", panel);
            menu.dragPanelLeft = Add<UIDraggablePanel>(Go("Drag Panel Left", panel));
            menu.achievementInfoLabel = Label("Achievement Info Label", menu.dragPanelLeft.gameObject);
            menu.dragPanelCenter = Add<UIDraggablePanel>(Go("Drag Panel Center", panel));
            menu.achievementCompleteLabel = Label("Achievement Complete Label", menu.dragPanelCenter.gameObject);
            Add<ScrollingMenuInput>(go);
            go.SetActive(false);
            return menu;
        }

        static ResetMenu BuildResetMenu(MainScene m)
        {
            GameObject go = Go("ResetMenu", m.uiRoot);
            Texture("Reset Texture", go);
            // BackButton(go) runs inside the configuring lambda, so the back button is built on
            // the menu object while the ResetMenu's fields are being set.
            ResetMenu menu = Add<ResetMenu>(go, r =>
            {
                r.backgroundCamera = m.backgroundCamera;
                r.backButton = BackButton(go);
                r.restartImage = Image("reset_confirm");
                r.restartImageConfirm = Image("reset_confirm_again");
            });
            go.SetActive(false);
            return menu;
        }

        static ControlsSelectionMenu BuildControlsSelectionMenu(MainScene m)
        {
            GameObject go = Go("ControlsSelectionMenu", m.uiRoot);
            // A single control item under "Items" is given to the menu as itemButton. It has a
            // background sprite and a button, but no label.
            GameObject items = Go("Items", go);
            GameObject item = Go("Control Item", items);
            Add<BoxCollider>(item);
            Sprite("Background", item, "optional_graphic");
            Add<UIButton>(item);
            ControlsSelectionMenu menu = Add<ControlsSelectionMenu>(go, c =>
            {
                c.backgroundCamera = m.backgroundCamera;
                c.backButton = BackButton(go).gameObject;
                c.itemButton = item;
            });
            go.SetActive(false);
            return menu;
        }
    }
}
