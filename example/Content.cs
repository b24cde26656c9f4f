// The example's content of the "main" scene: the level prefabs, their collections and packs (tutorial,
// main and DLC, in the order the menus index them), the LevelManager, the release profile, the
// content loader, the controls test level, and one more pack offered as downloaded content.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The file in persistentDataPath that stands for a downloaded asset bundle.</summary>
        public const string DownloadedPackFile = "bonuspack.bundle";

        /// <summary>
        /// Fills m with the content objects under a "Content" child of m.root and puts the managers
        /// of that content beside it. The three packs and the controls test level are built first
        /// because the LevelManager lambda reads m.tutorialPack, m.mainPack, m.dlcPack and
        /// m.testControlsLevel. Moved below it, that lambda would store nulls. Links to objects
        /// that other builders create, such as cameras and menus, are left to WireContent.
        /// </summary>
        static void BuildContent(MainScene m)
        {
            GameObject content = Go("Content", m.root);
            m.tutorialPack = TutorialPack(content);
            m.mainPack = MainPack(content);
            m.dlcPack = DlcPack(content);
            // The controls test level is a plain level prefab with its end at x 12 and none of the
            // tutorial's level objects. It belongs to no pack and is handed to the LevelManager on
            // its own.
            m.testControlsLevel = LevelPrefab("Controls Test Level", 12f);
            m.levelManager = Add<LevelManager>(Go("LevelManager", m.root), lm =>
            {
                // LevelPackMenu and LevelGroupMenu index the collections in this order:
                // 0 tutorials, 1-6 the main pack, 7-9 the DLC pack.
                lm.content = new List<ContentPack> { m.tutorialPack, m.mainPack, m.dlcPack };
                // mainContent refers to the same pack object as content[1], the main pack, not to
                // a copy of it.
                lm.mainContent = m.mainPack;
                // stars is a particles-only asset that StarsPrefab builds once, here.
                lm.stars = StarsPrefab();
                lm.testControlsLevel = m.testControlsLevel;
            });
            // The ReleaseManager and ContentLoader sit beside LevelManager under m.root, not under
            // the Content object.
            m.releaseManager = ReleaseManager(m.root);
            m.contentLoader = Add<ContentLoader>(Go("ContentLoader", m.root));
            // Builds the sparks and smoke prefabs and the component that holds them, under m.root.
            Enhancements(m.root);
        }

        /// <summary>
        /// Sets the LevelManager's links to the background camera, splash menu and in-game buttons,
        /// which other builders create. It must run after BuildContent and after those builders, or
        /// these fields are set to null; m.inGameButtons, for one, is only set in BuildManagers.
        /// </summary>
        static void WireContent(MainScene m)
        {
            m.levelManager.backgroundCamera = m.backgroundCamera;
            m.levelManager.splashMenu = m.splashMenu;
            m.levelManager.inGameButtons = m.inGameButtons;
        }

        /// <summary>One more pack, found by ContentLoader as a file in persistentDataPath: the file only
        /// stands for the bundle, whose main asset (the pack) is registered here.</summary>
        static void RegisterDownloadedContent()
        {
            // The pack is built inside Engine.Asset, as the level prefabs are, and its root object
            // is made with no parent, so it stays outside the scene's Content tree.
            ContentPack pack = Engine.Asset(() =>
            {
                GameObject go = Go("bonuspack");
                // Four levels, 226 to 229, carry on the numbering after the DLC pack's last level,
                // 225. Gold times run from 19 to 22 s and the ends sit at x 19, 21, 23 and 25. All
                // four numbers are in the list, so none falls back to a "Level n" name.
                LevelCollection bonus = Levels(go, "Bonus", "Bonus", LevelCollection.Identifier.DLC, 226, 4, 19f,
                    "226", "Bonus Round", "227", "Encore", "228", "Extra Time", "229", "Victory Lap");
                // Built as unlocked with no store splash, so the bonus collection gets no linkBuy.
                return Pack(go, "Bonus Levels", false, null, bonus);
            });
            // The pack is registered under the same name as the file written next, so the file
            // name is the key that ties the file to the pack.
            AssetBundle.Register(DownloadedPackFile, pack);
            // WriteAllText creates the file or overwrites it, so repeated runs leave one file
            // holding this text.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, DownloadedPackFile),
                "Stands for a downloaded content pack (an asset bundle). Its main asset, a ContentPack, is registered by the example.\n");
        }

        // ---- packs and collections ----

        static ContentPack TutorialPack(GameObject parent)
        {
            // The tutorials are built with Collection directly rather than Levels, because they
            // need start splashes and their own names. Their gold times (5 to 8 s) do not follow
            // Levels' prefab lengths: level 1 ends at x 10, and levels 2 to 4 end at x 8, 9 and
            // 10.
            GameObject go = Go("tutorialpack", parent);
            // The levels' start splashes are indexed by level number - 1; the third level has none.
            LevelCollection tutorials = Collection(go, "Tutorials", "Tutorials", LevelCollection.Identifier.Tutorials,
                new Texture[] { Image("TutorialSplash1"), Image("TutorialSplash2"), null, Image("TutorialSplash4") },
                Level("1", "Rolling", 5f, TutorialLevel()),
                Level("2", "Growing", 6f, LevelPrefab("Level Growing", 8f)),
                Level("3", "Shrinking", 7f, LevelPrefab("Level Shrinking", 9f)),
                Level("4", "Braking", 8f, LevelPrefab("Level Braking", 10f)));
            // Unlocked and without a store splash, so Pack leaves the tutorial collection's
            // linkBuy unset.
            return Pack(go, "Tutorial Levels", false, null, tutorials);
        }

        /// <summary>
        /// Builds six collections of 25 levels each, numbered from 1, 26, 51, 76, 101 and 126, with
        /// starting gold times of 10 to 15 s. Six times 25 gives the 150 that the description
        /// counts. For example, level 150 is i = 24 in LevelPack6: gold is 15 + 24 = 39 s and its
        /// end is at x 15 + 48 = 63. The pack is locked, so each collection links back to it for
        /// buying.
        /// </summary>
        static ContentPack MainPack(GameObject parent)
        {
            GameObject go = Go("mainpack", parent);
            // Numbers count through the 150 levels of the full game (25 a collection); the named ones
            // are ones GooglePlayMaster keeps a leaderboard id for.
            ContentPack pack = Pack(go, "Original Levels", true, Image("StoreSplashMain"),
                Levels(go, "LevelPack1", "Level Pack 1", LevelCollection.Identifier.LevelPack1, 1, 25, 10f,
                    "8", "Downhill", "11", "Stepping Stones", "12", "Seesaw", "15", "The Gap"),
                Levels(go, "LevelPack2", "Level Pack 2", LevelCollection.Identifier.LevelPack2, 26, 25, 11f,
                    "30", "Lift Off", "32", "Tight Squeeze", "35", "Windmill", "37", "Updraft"),
                Levels(go, "LevelPack3", "Level Pack 3", LevelCollection.Identifier.LevelPack3, 51, 25, 12f,
                    "54", "Spike Pit", "56", "Long Way Down", "59", "Portal Hop", "60", "Cloud Nine"),
                Levels(go, "LevelPack4", "Level Pack 4", LevelCollection.Identifier.LevelPack4, 76, 25, 13f,
                    "78", "Zigzag", "79", "Half Pipe", "83", "Counterweight", "85", "Free Fall"),
                Levels(go, "LevelPack5", "Level Pack 5", LevelCollection.Identifier.LevelPack5, 101, 25, 14f,
                    "102", "Elevator", "105", "Crosswind", "106", "Tunnel Vision", "109", "Balance"),
                Levels(go, "LevelPack6", "Level Pack 6", LevelCollection.Identifier.LevelPack6, 126, 25, 15f,
                    "126", "Grand Tour", "128", "Switchback", "129", "Slingshot", "132", "Summit"));
            pack.description = "All 150 levels of the full game.";
            return pack;
        }

        /// <summary>
        /// Builds three collections of 25 levels each, numbered from 151, 176 and 201, which makes
        /// the 75 levels of the description, ending at 225. Starting gold times are 16 to 18 s.
        /// Like the main pack it is locked and has a store splash, so all three collections get
        /// linkBuy set to this pack.
        /// </summary>
        static ContentPack DlcPack(GameObject parent)
        {
            GameObject go = Go("dlcpack", parent);
            ContentPack pack = Pack(go, "Irresistible Levels", true, Image("StoreSplashDLC"),
                Levels(go, "Impeccaball", "Impeccaball", LevelCollection.Identifier.ImpeccaballPack, 151, 25, 16f,
                    "151", "Precision", "152", "Needle", "153", "Hairline", "154", "Pinpoint"),
                Levels(go, "Incrediball", "Incrediball", LevelCollection.Identifier.IncrediballPack, 176, 25, 17f,
                    "176", "Loop", "177", "Overdrive", "178", "Afterburner", "179", "Rebound"),
                Levels(go, "Impossiball", "Impossiball", LevelCollection.Identifier.ImpossiballPack, 201, 25, 18f,
                    "201", "Nightmare", "202", "Last Stand", "203", "No Return", "204", "Endgame"));
            pack.description = "75 extra levels.";
            return pack;
        }

        /// <summary>A collection of count levels without start splashes, numbered on from first;
        /// numberAndName alternates a level's number and name, a level not named is called "Level" and
        /// its number. Gold times start at gold and grow by one second a level, level lengths by two units.</summary>
        static LevelCollection Levels(GameObject pack, string name, string title, LevelCollection.Identifier id, int first, int count, float gold, params string[] numberAndName)
        {
            List<LevelInfo> levels = new List<LevelInfo>();
            for (int i = 0; i < count; i++)
            {
                // The level number as text is both the key looked up in numberAndName and the
                // suffix of the fallback name.
                string number = (first + i).ToString();
                // IndexOf searches the whole array, names included, and the entry after a hit is
                // taken as the name. For example, with first 26, i = 4 gives "30", which is found
                // at index 0, so the name is "Lift Off". With i = 0, "26" is not found (-1), so
                // the name becomes "Level 26".
                int named = Array.IndexOf(numberAndName, number);
                string levelName = named >= 0 ? numberAndName[named + 1] : "Level " + number;
                // Gold grows by one second and the end x by two units a level. For example, level
                // 30 in a collection with first 26 and gold 11 gets a gold time of 15 s (silver
                // 30, bronze 45) and its end at x 11 + 8 = 19. Every level gets its own prefab
                // asset.
                levels.Add(Level(number, levelName, gold + i, LevelPrefab("Level " + number, gold + 2 * i)));
            }
            // Levels built here never have start splashes: they get an empty array, not null.
            return Collection(pack, name, title, id, new Texture[0], levels.ToArray());
        }

        /// <summary>A pack on the given object; its name is the key of its saved lock state and product id.</summary>
        static ContentPack Pack(GameObject go, string title, bool locked, Texture storeSplash, params LevelCollection[] collections)
        {
            // Title, store splash and a list copy of the collections are set in the Add lambda.
            ContentPack pack = Add<ContentPack>(go, p =>
            {
                p.title = title;
                p.storeSplash = storeSplash;
                p.levelcollections = new List<LevelCollection>(collections);
            });
            // defaultLocked is written through Set by its field name, separately from the fields
            // the lambda sets.
            Set(pack, "defaultLocked", locked);
            // Only a locked pack gives its collections a linkBuy back to itself. With locked false
            // the loop sets nothing, and linkBuy keeps whatever Collection left.
            foreach (LevelCollection c in collections)
                if (locked) c.linkBuy = pack;
            return pack;
        }

        /// <summary>
        /// Puts the collection on its own child, named name, under the pack object. It gets no
        /// prerequisites (an empty array) and its own list of the levels. The startSplash array is
        /// stored as given, so its index must follow level number - 1.
        /// </summary>
        static LevelCollection Collection(GameObject pack, string name, string title, LevelCollection.Identifier id, Texture[] startSplash, params LevelInfo[] levels)
        {
            return Add<LevelCollection>(Go(name, pack), c =>
            {
                c.identifier = id;
                c.title = title;
                c.prerequisites = new string[0];
                c.startSplash = startSplash;
                c.levels = new List<LevelInfo>(levels);
            });
        }

        /// <summary>A level with leaderboards; silver and bronze allow twice and three times the gold time.</summary>
        static LevelInfo Level(string number, string name, float gold, GameObject prefab)
        {
            // Silver and bronze come from gold: a gold time of 10 s gives a silver time of 20 s
            // and a bronze time of 30 s. Every level built here, tutorials included, has
            // hasLeaderboards set.
            return new LevelInfo
            {
                number = number,
                name = name,
                timeLimitGold = gold,
                timeLimitSilver = gold * 2f,
                timeLimitBronze = gold * 3f,
                prefab = prefab,
                hasLeaderboards = true,
            };
        }

        // ---- managers of the content ----

        static ReleaseManager ReleaseManager(GameObject parent)
        {
            // The single profile sits on a child named "Store Release" and becomes the manager's
            // currentProfile. unlockAllContent is false and contentStore is true, matching the
            // store release its description names.
            GameObject go = Go("ReleaseManager", parent);
            ReleaseProfile profile = Add<ReleaseProfile>(Go("Store Release", go), p =>
            {
                p.description = "Store release: paid packs stay locked until bought.";
                p.unlockAllContent = false;
                p.contentStore = true;
            });
            return Add<ReleaseManager>(go, r => r.currentProfile = profile);
        }

        /// <summary>Adds sparks to the ball of each loaded level (smoke stays off, as by default).</summary>
        static void Enhancements(GameObject parent)
        {
            // Both prefabs are built and handed to Enhancements even though useSmoke is false, so
            // the smoke prefab is already in place if useSmoke is turned on.
            GameObject sparks = Engine.Asset(() =>
            {
                GameObject go = Go("Sparks");
                AddParticles(go);
                // The sparks' speed-up sound is a 0.5 s clip.
                Add<PlayerCollisionSparks>(go, s => s.speedUpSound = Clip("speedup", 0.5f));
                return go;
            });
            GameObject smoke = Engine.Asset(() =>
            {
                GameObject go = Go("Smoke");
                AddParticles(go);
                Add<PlayerCollisionSmoke>(go);
                return go;
            });
            Add<Enhancements>(Go("Enhancements", parent), e =>
            {
                e.sparksPrefab = sparks;
                e.smokePrefab = smoke;
                e.useSparks = true;
                e.useSmoke = false;
            });
        }

        static GameObject StarsPrefab()
        {
            // A particles-only asset; AddParticles names its material "stars" after the object.
            return Engine.Asset(() =>
            {
                GameObject go = Go("Stars");
                AddParticles(go);
                return go;
            });
        }

        // ---- levels ----

        /// <summary>A level prefab: the ball, the end, the safety net below, the follow and preview
        /// cameras and the ball's physic material; extras adds the level's own objects.</summary>
        static GameObject LevelPrefab(string name, float endX, Action<GameObject, Camera> extras = null)
        {
            // endX places three parts: the end at (endX, 1), the preview camera over endX / 2, and
            // the net under that midpoint, endX + 200 wide. For example, with endX 10 the end is
            // at x 10, the preview camera at x 5, and the net spans x -100 to 110 at y -30. The
            // ball always starts at (0, 1), whatever endX is.
            return Engine.Asset(() =>
            {
                GameObject level = Go(name);
                // The follow camera is made first and kept so that extras can be given it; Clouds
                // needs its transform.
                Camera camera = LevelCamera(level);
                PreviewCamera(level, endX);
                PlayerMaterial(level);
                Ball(level, new Vector3(0f, 1f, 0f));
                End(level, new Vector3(endX, 1f, 0f));
                Vangnet(level, endX);
                // extras runs last, after every standard part exists. It can add to them, but the
                // standard parts cannot depend on anything it adds.
                if (extras != null) extras(level, camera);
                return level;
            });
        }

        /// <summary>The first tutorial level also holds one of each level object.</summary>
        static GameObject TutorialLevel()
        {
            // One prefab holds one of each level object built below. Its end is at x 10, while the
            // objects reach from the first cloud at x -150 to the shape at x 110.
            return LevelPrefab("Level Rolling", 10f, (level, camera) =>
            {
                Portals(level);
                Booster(level);
                ForceArea(level);
                MovingPlatform(level);
                Spike(level);
                SizeLimit(level);
                FadeText(level);
                Sign(level);
                Airship(level);
                Motor(level);
                // The clouds get the follow camera's transform, which is why extras takes a
                // Camera.
                Clouds(level, camera.transform);
                Line(level);
                Shape(level);
                Decorations(level);
            });
        }

        static Camera LevelCamera(GameObject level)
        {
            // Tagged "MainCamera" and placed 10 units in front of the level plane, 1 up, level
            // with the ball's start. An orthographic size of 8 shows 16 units from top to bottom.
            GameObject go = Go("Main Camera", level, "MainCamera");
            go.transform.localPosition = new Vector3(0f, 1f, -10f);
            Camera camera = Add<Camera>(go, c => { c.orthographic = true; c.orthographicSize = 8f; });
            Add<AudioListener>(go);
            Add<FollowCam>(go);
            return camera;
        }

        static void PreviewCamera(GameObject level, float endX)
        {
            GameObject go = Go("Preview Camera", level);
            // Centered over the midpoint between the ball's start and the end. Size 12 shows 24
            // units from top to bottom. The camera starts disabled, so only the follow camera
            // renders until something enables it.
            go.transform.localPosition = new Vector3(endX / 2f, 1f, -10f);
            Add<Camera>(go, c => { c.orthographic = true; c.orthographicSize = 12f; c.enabled = false; });
            Add<PreviewCamera>(go);
        }

        /// <summary>Holds the physic material the ball's collider takes at start.</summary>
        static void PlayerMaterial(GameObject level)
        {
            // No mesh is given; the collider only carries the material, with bounciness 0.2 on the
            // engine's 0 to 1 scale.
            Add<MeshCollider>(Go("PlayerMaterial", level), c => c.material = new PhysicMaterial { name = "PlayerMaterial", bounciness = 0.2f });
        }

        /// <summary>The ball: its rings, spinner, trails, death particles, body blends and tints.
        /// Child 4 is the trail whose material turns gold once the game is completed.</summary>
        static Player Ball(GameObject level, Vector3 position)
        {
            // Tagged "Player". Children are created in a fixed order: the three rings (0 to 2),
            // Spinner (3) and Trail (4), then the rest. Trail is therefore child 4, the trail
            // named in the summary, and adding a child before it would shift that index.
            GameObject ball = Go("Player", level, "Player");
            ball.transform.localPosition = position;
            Rigidbody body = Add<Rigidbody>(ball, b =>
            {
                // Player adds its own gravity; the engine's is used only while dying.
                b.useGravity = false;
                // The ball moves only in the x-y plane and can turn only about z, so it rolls
                // across the level plane.
                b.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
            });
            // Radius 0.5 with height 1, which is twice the radius, makes the capsule a sphere of
            // diameter 1.
            Add<CapsuleCollider>(ball, c => { c.radius = 0.5f; c.height = 1f; });

            Transform inner = BallRing("Inner Ring", ball);
            Transform middle = BallRing("Middle Ring", ball);
            Transform outer = BallRing("Outer Ring", ball);
            GameObject spinner = Go("Spinner", ball);
            Add<Rigidbody>(spinner, b => { b.isKinematic = true; b.useGravity = false; });
            Add<MeshRenderer>(spinner, r => r.sharedMaterial = LevelMaterial("spinner"));
            GameObject trailGo = Go("Trail", ball);
            ParticleSystem trail = AddParticles(trailGo);
            Add<RotateParticles>(trailGo);
            GameObject directionTrail = Go("Direction Trail", ball, "deathTrail");
            Add<Rigidbody>(directionTrail, b => { b.isKinematic = true; b.useGravity = false; });
            // Tagged "deathTrail", as the death particle is; the trail lasts 0.5 s.
            Add<TrailRenderer>(directionTrail, r => { r.sharedMaterial = LevelMaterial("direction_trail"); r.time = 0.5f; });
            GameObject shapeTrail = Go("Shape Trail", ball);
            ParticleSystem shapeParticles = AddParticles(shapeTrail);
            // The shape trail starts with its emission off and, below, its object inactive.
            shapeParticles.enableEmission = false;
            Add<ParticlesTransformSize>(shapeTrail);
            shapeTrail.SetActive(false);
            GameObject deathParticle = Go("Death Particle", ball, "deathTrail");
            Add<ParticleEmitter>(deathParticle);
            Add<ParticleAnimator>(deathParticle);
            Add<ParticleRenderer>(deathParticle, r => r.sharedMaterial = LevelMaterial("death_particle"));
            Add<deathParticleUnbind>(deathParticle);
            // The legacy-particle death effect starts inactive; Player gets it as deathParticle.
            deathParticle.SetActive(false);

            Player player = Add<Player>(ball, p =>
            {
                p.innerRing = inner;
                p.middleRing = middle;
                p.outerRing = outer;
                // The inner ring goes from 0.3 to 0.9 and the middle ring from 0.6 to 1 as the
                // curve input goes from 0 to 1. The outer ring gets no curve here.
                p.innerRingSize = new AnimationCurve(new Keyframe(0f, 0.3f), new Keyframe(1f, 0.9f));
                p.middleRingSize = new AnimationCurve(new Keyframe(0f, 0.6f), new Keyframe(1f, 1f));
                p.deathParticle = deathParticle;
                p.directionTrail = directionTrail;
                p.shapeTrail = shapeTrail;
            });
            Add<PlayerAudio>(ball);
            // On, logging when a developer sets doLogging (a long entry every physics step).
            Add<LogAllRigidbodyInformation>(ball);
            // Only the main Trail's system goes to PlayerParticleTrails, not the shape trail's.
            Add<PlayerParticleTrails>(ball, t => t.particleSystems = new[] { trail });
            Add<PlayerSpinner>(ball, s => s.spinner = spinner);

            GameObject look = Go("Body", ball);
            Add<MeshRenderer>(look, r => r.sharedMaterial = LevelMaterial("ball_body"));
            // The body blends by angular velocity and is tinted from white to red by the ball's
            // scale.
            Add<PlayerBlend>(look, b => { b.player = player; b.input = Player.PlayerProperty.AngularVelocity; });
            Add<PlayerTint>(look, t => { t.player = player; t.input = Player.PlayerProperty.Scale; t.from = Color.white; t.to = Color.red; });
            GameObject bounce = Go("Bounce", ball);
            Add<MeshRenderer>(bounce, r => r.sharedMaterial = LevelMaterial("ball_light"));
            // The bounce light is given the ball's Rigidbody, not its Player.
            Add<PlayerBounceThingy>(bounce, b => b.parent = body);
            return player;
        }

        static Transform BallRing(string name, GameObject ball)
        {
            GameObject go = Go(name, ball);
            // The ring's material is named after its object: "Middle Ring" gives "middle_ring".
            Add<MeshRenderer>(go, r => r.sharedMaterial = LevelMaterial(name.ToLowerInvariant().Replace(' ', '_')));
            return go.transform;
        }

        /// <summary>The goal: a trigger with end effects and the particles it plays.</summary>
        static void End(GameObject level, Vector3 position)
        {
            // The goal trigger sits at (endX, 1), at the ball's start height.
            GameObject go = Go("End", level);
            go.transform.localPosition = position;
            Add<BoxCollider>(go, c => c.isTrigger = true);
            GameObject particles = Go("End Particles", go);
            AddParticles(particles);
            GameObject particles2 = Go("End Particles 2", go);
            AddParticles(particles2);
            // The burst has its emission off and goes to End's completedParticleSystems, while the
            // other two systems go to EndEffects as GameObjects.
            ParticleSystem burst = AddParticles(Go("End Burst", go));
            burst.enableEmission = false;
            Add<EndEffects>(go, e => { e.particles = particles; e.particles2 = particles2; });
            Add<End>(go, e => e.completedParticleSystems = new[] { burst });
        }

        /// <summary>The safety net below the level.</summary>
        static void Vangnet(GameObject level, float endX)
        {
            GameObject go = Go("Vangnet", level);
            // Placed 30 units below the plane and centered under the level's midpoint. A width of
            // endX + 200 reaches 100 units past both the start and the end; for example, with endX
            // 12 it spans x -100 to 112.
            go.transform.localPosition = new Vector3(endX / 2f, -30f, 0f);
            Add<BoxCollider>(go, c => { c.isTrigger = true; c.size = new Vector3(endX + 200f, 2f, 10f); });
            Add<Vangnet>(go);
        }

        // ---- level objects ----

        static void Portals(GameObject level)
        {
            // Two portals 20 units apart, each targeting the other, so the pair works in both
            // directions.
            Portal a = Portal("Portal A", level, new Vector3(20f, 1f, 0f));
            Portal b = Portal("Portal B", level, new Vector3(40f, 1f, 0f));
            a.target = b;
            b.target = a;
        }

        static Portal Portal(string name, GameObject level, Vector3 position)
        {
            GameObject go = Go(name, level);
            go.transform.localPosition = position;
            Add<BoxCollider>(go, c => c.isTrigger = true);
            Transform flash = Go("Flash", go).transform;
            Add<MeshRenderer>(flash.gameObject, r => r.sharedMaterial = LevelMaterial("portal_flash"));
            ParticleSystem burst = AddParticles(Go("Burst", go));
            // Each portal has its own burst of 50 particles.
            Add<PortalEffects>(go, e => { e.burstParticles = burst; e.burstParticleCount = 50; });
            return Add<Portal>(go, p =>
            {
                p.flash = flash;
                // Over curve time 0 to 10, the flash goes from 2 to 0.5 on x and from 3 to 1 on y.
                p.flashX = new AnimationCurve(new Keyframe(0f, 2f), new Keyframe(10f, 0.5f));
                p.flashY = new AnimationCurve(new Keyframe(0f, 3f), new Keyframe(10f, 1f));
            });
        }

        static void Booster(GameObject level)
        {
            GameObject go = Go("Booster", level);
            // Not a trigger: a solid pad, 4 by 0.5, at (30, -1). ForceMode.Acceleration applies
            // the force of 20 without regard to the body's mass.
            go.transform.localPosition = new Vector3(30f, -1f, 0f);
            Add<BoxCollider>(go, c => c.size = new Vector3(4f, 0.5f, 1f));
            Add<Booster>(go, b => { b.force = 20f; b.forceMode = ForceMode.Acceleration; });
        }

        static void ForceArea(GameObject level)
        {
            GameObject go = Go("Force Area", level);
            go.transform.localPosition = new Vector3(50f, 5f, 0f);
            // The unit-sized trigger box scales with the object, so the area covers 6 by 10 units
            // centered at (50, 5).
            go.transform.localScale = new Vector3(6f, 10f, 1f);
            Add<BoxCollider>(go, c => c.isTrigger = true);
            GameObject wind = Go("Wind", go);
            // Wind particles start out moving 5 units along local z, give or take 1.
            Add<ParticleEmitter>(wind, e => { e.localVelocity = new Vector3(0f, 0f, 5f); e.rndVelocity = new Vector3(0f, 0f, 1f); });
            Add<ParticleAnimator>(wind, a => a.damping = 0.5f);
            Add<ParticleRenderer>(wind, r => r.sharedMaterial = LevelMaterial("wind"));
            Add<ForceArea>(go, f =>
            {
                f.forceParticleSystems = new[] { wind.transform };
                f.scaleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0.5f));
                f.forceMode = ForceMode.Acceleration;
            });
        }

        static void MovingPlatform(GameObject level)
        {
            Transform from = Go("Platform Start", level).transform;
            // The two ends are empty objects at x 60, 8 units apart vertically, and the platform
            // starts at the first one. Travel time is 2 and time-out is 1.
            from.localPosition = new Vector3(60f, 0f, 0f);
            Transform to = Go("Platform End", level).transform;
            to.localPosition = new Vector3(60f, 8f, 0f);
            GameObject go = Go("Moving Platform", level);
            go.transform.localPosition = from.localPosition;
            // Kinematic and without gravity.
            Add<Rigidbody>(go, b => { b.isKinematic = true; b.useGravity = false; });
            Add<BoxCollider>(go, c => c.size = new Vector3(4f, 0.5f, 1f));
            Add<MovingPlatform>(go, p => { p.destination1 = from; p.destination2 = to; p.travelTime = 2f; p.timeOut = 1f; });
        }

        /// <summary>Spike tags its children as spikes and gives each a SpikeCollider at start.</summary>
        static void Spike(GameObject level)
        {
            GameObject go = Go("Spike", level);
            go.transform.localPosition = new Vector3(70f, -1f, 0f);
            // The tips sit at local x -0.5 and 0.5 (i - 1.5), each 0.8 wide, which leaves a gap of
            // 0.2. Spike is added after its children exist, since it works on them at start.
            for (int i = 1; i <= 2; i++)
            {
                GameObject tip = Go("Spike Tip " + i, go);
                tip.transform.localPosition = new Vector3(i - 1.5f, 0f, 0f);
                Add<BoxCollider>(tip, c => c.size = new Vector3(0.8f, 1f, 1f));
            }
            Add<Spike>(go);
        }

        static void SizeLimit(GameObject level)
        {
            GameObject go = Go("Size Limit", level);
            go.transform.localPosition = new Vector3(80f, 1f, 0f);
            Add<BoxCollider>(go, c => { c.isTrigger = true; c.size = new Vector3(6f, 4f, 1f); });
            // The 6 by 4 trigger at x 80 caps the ball's scale at 1.
            Add<LimitPlayerSizeTrigger>(go, t => t.maxScale = 1f);
        }

        /// <summary>A hint text (first child) that fades in and out by its two triggers.</summary>
        static void FadeText(GameObject level)
        {
            GameObject go = Go("Fade Text", level);
            go.transform.localPosition = new Vector3(5f, 4f, 0f);
            // The hint is created before the triggers so that it is the first child.
            Add<TextMesh>(Go("Hint", go), t => t.text = "Hold up to grow, down to shrink");
            foreach (string trigger in new[] { "TriggerFadeIn", "TriggerFadeOut" })
            {
                GameObject t = Go(trigger, go);
                // Both triggers sit 3 units below the text, at local x -3 for fading in and 6 for
                // fading out. With the parent at (5, 4), that puts them at world (2, 1) and (11,
                // 1).
                t.transform.localPosition = new Vector3(trigger == "TriggerFadeIn" ? -3f : 6f, -3f, 0f);
                Add<BoxCollider>(t, c => c.isTrigger = true);
                Add<FadeColliderScript>(t);
            }
            Add<FadeScript>(go, f => { f.fadeOutText = false; f.timeScale = 0f; });
        }

        /// <summary>A sign whose text follows the language.</summary>
        static void Sign(GameObject level)
        {
            GameObject go = Go("Controls Sign", level);
            go.transform.localPosition = new Vector3(-3f, 4f, 0f);
            Add<TextMesh>(go);
            // No text is set here; the Localizer's Controls key supplies it.
            Add<Localizer>(go, l => l.stringKey = Key.Controls);
        }

        static void Airship(GameObject level)
        {
            GameObject go = Go("Airship", level);
            go.transform.localPosition = new Vector3(90f, 0f, 0f);
            Add<Rigidbody>(go, b => b.useGravity = false);
            Add<BoxCollider>(go, c => c.size = new Vector3(5f, 1f, 1f));
            // Its Rigidbody has gravity off but is not kinematic. The low and high speeds are 1
            // and 4, the speed-up and slow-down forces are 5, and 2 s are spent at each speed.
            Add<Airship>(go, a =>
            {
                a.lowspeed = 1f;
                a.highspeed = 4f;
                a.speedupforce = 5f;
                a.slowdownforce = 5f;
                a.timeathighspeed = 2f;
                a.timeatlowspeed = 2f;
            });
        }

        static void Motor(GameObject level)
        {
            GameObject go = Go("Motor", level);
            go.transform.localPosition = new Vector3(50f, -1f, 0f);
            Add<MeshRenderer>(go, r => r.sharedMaterial = LevelMaterial("fan"));
            // Turns about its own forward axis, in local space, at speed 180.
            Add<Motor>(go, mo => { mo.axis = Vector3.forward; mo.speed = 180f; mo.space = Space.Self; });
        }

        static void Clouds(GameObject level, Transform camera)
        {
            GameObject go = Go("Clouds", level);
            for (int i = 1; i <= 2; i++)
            {
                GameObject cloud = Go("Cloud " + i, go);
                // i = 1 puts a cloud at x -150 and i = 2 at x 0. Both sit 15 up and 20 behind the
                // plane, on the far side from the follow camera at z -10.
                cloud.transform.localPosition = new Vector3(i * 150f - 300f, 15f, 20f);
                Add<MeshRenderer>(cloud, r => r.sharedMaterial = LevelMaterial("cloud"));
                Add<CloudScript>(cloud, c => c.cam = camera);
            }
        }

        /// <summary>A thick line along a path with one curved point, its collision mesh, particles on
        /// its mesh and a graph of particles running along it.</summary>
        static void Line(GameObject level)
        {
            GameObject go = Go("Line", level);
            go.transform.localPosition = new Vector3(100f, 0f, 0f);
            // Three points make a dip from (-5, 0) down through (0, -2) and up to (5, 0), and only
            // the middle point is curved. The two-argument Vector3 constructor leaves z at 0.
            Expandaball.Path path = new Expandaball.Path(new[] { new Vector3(-5f, 0f), new Vector3(0f, -2f), new Vector3(5f, 0f) });
            path.points[1].Curved = true;
            Add<MeshRenderer>(go, r => r.sharedMaterial = LevelMaterial("line"));
            Add<MeshCollider>(go);
            // The drawn width and the collider width are both 0.5.
            Add<Line>(go, l => { l.path = path; l.lineWidth = 0.5f; l.lineColliderWidth = 0.5f; });
            Add<ShaderControl>(go);
            GameObject particles = Go("Line Particles", go);
            Add<MeshFilter>(particles);
            Add<MeshRenderer>(particles, r => r.sharedMaterial = LevelMaterial("line_particles"));
            Add<LineMeshParticles>(particles);
            GameObject graph = Go("Graph", go);
            // The graph moves at speed 0.1; besides GraphLine it gets only a renderer.
            Add<GraphLine>(graph, g => g.speed = 0.1f);
            Add<ParticleSystemRenderer>(graph, r => r.sharedMaterial = LevelMaterial("graph"));
        }

        /// <summary>A filled shape; its mesh is made from the path as the editor saves it.</summary>
        static void Shape(GameObject level)
        {
            GameObject go = Go("Shape", level);
            go.transform.localPosition = new Vector3(110f, 0f, 0f);
            // Five points make a box from (-2, -1) to (2, 1) with a peak at (0, 2). The peak is
            // curved, with its first handle at (1, 2).
            Expandaball.Path path = new Expandaball.Path(new[] { new Vector3(-2f, -1f), new Vector3(2f, -1f), new Vector3(2f, 1f), new Vector3(0f, 2f), new Vector3(-2f, 1f) });
            path.points[3].Curved = true;
            path.points[3].Handle1 = new Vector3(1f, 2f);
            Add<MeshRenderer>(go, r => r.sharedMaterial = LevelMaterial("shape"));
            Add<MeshCollider>(go);
            Shape shape = Add<Shape>(go, s => s.path = path);
            // UpdateMesh is called once, after the path is set, so the shape has a mesh without
            // the editor.
            shape.UpdateMesh();
        }

        /// <summary>A sign animated by UV offsets and a beacon animated by sprite frames.</summary>
        static void Decorations(GameObject level)
        {
            GameObject sign = Go("Sign", level);
            sign.transform.localPosition = new Vector3(2f, 3f, 1f);
            // The sheet material gets the sprite sheet texture. UVSpriteAnimation steps through a
            // 2 by 2 grid, 4 frames, at 10 frames a second.
            Material sheet = LevelMaterial("sign_sheet");
            sheet.mainTexture = Image("sign_sheet");
            Add<MeshRenderer>(sign, r => r.sharedMaterial = sheet);
            Add<UVSpriteAnimation>(sign, u => { u.frameRate = 10f; u.numberOfSpritesHorizontal = 2; u.numberOfSpritesVertical = 2; });

            GameObject beacon = Go("Beacon", level);
            beacon.transform.localPosition = new Vector3(8f, 3f, 1f);
            Add<MeshRenderer>(beacon, r => r.sharedMaterial = LevelMaterial("beacon"));
            // Three frames at 4 fps, a quarter second each. Only the first frame is named, and
            // only the last one carries the Loop state.
            SpriteAnimation frames = Add<SpriteAnimation>(beacon, a =>
            {
                a.autoPlay = true;
                a.fps = 4f;
                a.frames = new[]
                {
                    new SpriteKeyFrame { sprite = Image("beacon_on"), name = "on" },
                    new SpriteKeyFrame { sprite = Image("beacon_dim") },
                    new SpriteKeyFrame { sprite = Image("beacon_off"), state = AnimState.Loop, loop = 0 },
                };
            });
            // SpriteAnimator plays the SpriteAnimation built just above.
            Add<SpriteAnimator>(beacon, s => s.animation = frames);
        }

        // ---- small parts ----

        static Material LevelMaterial(string name)
        {
            // Every call makes a new Material on the additive particle shader. The name only
            // labels it, so two parts that ask for the same name still get separate materials.
            return new Material(Shader.Find("Particles/Additive")) { name = name };
        }

        static ParticleSystem AddParticles(GameObject go)
        {
            ParticleSystem system = Add<ParticleSystem>(go);
            // The renderer's material is named after the object: "End Particles 2" gives
            // "end_particles_2".
            Add<ParticleSystemRenderer>(go, r => r.sharedMaterial = LevelMaterial(go.name.ToLowerInvariant().Replace(' ', '_')));
            return system;
        }
    }
}
