// The example's scenes: built here the way the editor's scene files would hold them (the engine's
// scene format is not rebuilt). Build order: 0 "Startup", 1 "Loader", "main", "RestartScene".
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>What the builders of the "main" scene hand each other.</summary>
    public partial class MainScene
    {
        /// <summary>
        /// BuildMain creates root ("Game") and uiRoot ("UI Root") before any builder runs; the
        /// fields below are grouped by the builder that fills them.
        /// </summary>
        public GameObject root, uiRoot;
        // Managers.cs: managers, cameras, in-game menus and the screens nothing opens
        public Camera mainCamera, backgroundCamera;
        public MusicManager musicManager;
        public SFXManager sfxManager;
        public iO.InputManager inputManager;
        public GameStore gameStore;
        public AchievementManager achievementManager;
        public PlayerStats playerStats;
        public TouchControlLimiter touchControlLimiter;
        public SteamCloud steamCloud;
        public InGameButtons inGameButtons;
        public InGamePauzedMenu pauzedMenu;
        public InGameCompletedMenu completedMenu;
        public AchievementMenu achievementMenu;
        public ResetMenu resetMenu;
        public ControlsSelectionMenu controlsSelectionMenu;
        // Content.cs: levels and packs
        public LevelManager levelManager;
        public ReleaseManager releaseManager;
        public ContentLoader contentLoader;
        public ContentPack tutorialPack, mainPack, dlcPack;
        public GameObject testControlsLevel;
        // Menus.cs: the menu screens
        public TitleMenu titleMenu;
        public MainMenu mainMenu;
        public SplashMenu splashMenu;
        public InfoMenu infoMenu;
        public LevelPackMenu levelPackMenu;
        public LevelGroupMenu levelGroupMenu;
        public LevelSelectMenu levelSelectMenu;
        public StoreMenu storeMenu;
    }

    public static partial class Scenes
    {
        /// <summary>
        /// Each scene name is mapped to the method that builds it, and the downloaded content is
        /// registered after them.
        /// </summary>
        public static void Register()
        {
            SceneManager.Register("Startup", BuildStartup);
            SceneManager.Register("Loader", BuildLoader);
            SceneManager.Register("main", BuildMain);
            SceneManager.Register("RestartScene", BuildRestart);
            RegisterDownloadedContent();
        }

        // ---- building blocks ----

        public static GameObject Go(string name, GameObject parent = null, string tag = null)
        {
            // Passing false keeps the new object's local position, rotation and scale instead of
            // adjusting them to hold its world pose.
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            if (tag != null) go.tag = tag;
            return go;
        }

        public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
        {
            // set runs right after the component is added and before it is returned; a null set
            // leaves the component's defaults.
            T c = go.AddComponent<T>();
            if (set != null) set(c);
            return c;
        }

        public static UILabel Label(string name, GameObject parent, string text = "")
        {
            // Each of these helpers makes a new child object holding one widget, with "" or null
            // as the default text, sprite name or texture.
            return Add<UILabel>(Go(name, parent), l => l.text = text);
        }

        public static UISprite Sprite(string name, GameObject parent, string spriteName = "")
        {
            return Add<UISprite>(Go(name, parent), s => s.spriteName = spriteName);
        }

        public static UITexture Texture(string name, GameObject parent, Texture texture = null)
        {
            return Add<UITexture>(Go(name, parent), t => t.mainTexture = texture);
        }

        /// <summary>An NGUI button: a collider, a "Background" sprite and a label.</summary>
        public static UIButton Button(string name, GameObject parent, string text = "")
        {
            // The object gets a BoxCollider, then "Background" (sprite "button") and "Label"
            // children, and the UIButton last, once those parts exist.
            GameObject go = Go(name, parent);
            Add<BoxCollider>(go);
            Sprite("Background", go, "button");
            Label("Label", go, text);
            return Add<UIButton>(go);
        }

        /// <summary>
        /// A 4×4 texture that carries only a name, which is what Show prints for it.
        /// </summary>
        public static Texture2D Image(string name) { return new Texture2D(4, 4) { name = name }; }

        public static AudioClip Clip(string name, float length = 1f) { return AudioClip.Create(name, length); }

        // ---- scenes ----

        static void BuildStartup()
        {
            Add<Startup>(Go("Startup"));
            // Kept across loads: the keyboard device from the game's profile.
            Add<InControl.InControlManager>(Go("InControl"), c => c.customProfiles.Add(new GameKeyboardProfile()));
        }

        static void BuildLoader()
        {
            // Kept across loads (DontDestroyOnLoad): restores the saved language before "main" starts.
            Add<KeyParser>(Go("KeyParser"));
            // Splash and Loading sit under one UI root, and the loader below is handed both.
            GameObject ui = Go("UI Root");
            GameObject splash = Go("Splash", ui);
            Add<Camera>(Go("Splash Camera", splash));
            UITexture splashTexture = Texture("Splash Texture", splash);
            GameObject loading = Go("Loading", ui);
            Label("Loading Label", loading, "Loading...");
            // The loading icon is a sprite child of Loading, passed to the rotating component as
            // its object.
            Add<RotatingLoadingIcon>(loading, r => r.iconObject = Sprite("Loading Icon", loading, "loading_icon").gameObject);
            Add<iOLoader>(Go("Loader"), l =>
            {
                l.splash = splash;
                l.loading = loading;
                l.minSplashTime = 2f;
                l.minLoadingTime = 1f;
                // These two fields are private, so they go through Set; the splash images are
                // given in this order.
                Set(l, "splashScreens", new System.Collections.Generic.List<Texture> { Image("splash_company"), Image("splash_engine") });
                Set(l, "splashTexture", splashTexture);
            });
        }

        static void BuildMain()
        {
            // All three builders run before any wiring step, so each Wire step can use objects
            // made by any of the builders.
            MainScene m = new MainScene();
            m.root = Go("Game");
            m.uiRoot = Go("UI Root");
            BuildManagers(m);
            BuildContent(m);
            BuildMenus(m);
            WireManagers(m);
            WireContent(m);
            WireMenus(m);
        }

        static void BuildRestart()
        {
            Add<RestartScript>(Go("Restart"));
        }

        /// <summary>Sets a private serialized field, as the inspector does.</summary>
        public static void Set(object target, string field, object value)
        {
            // Walks from the runtime type up through its base types one declared level at a time,
            // because GetField on a derived type does not return a base class's private fields;
            // the most derived match wins.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            // A misspelled or renamed field throws while the scene is built instead of being
            // ignored.
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
