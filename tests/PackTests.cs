/*
 * Tests the level-pack menus, level groups, level select, store and content-pack rules in two
 * ways. The first group starts the game and drives it with scripted input through Do, reading the
 * rendered screen as text through Screen and checking which menus are active. The second group
 * builds ContentPack, LevelCollection, LevelManager and store objects directly with Make and
 * checks their properties. Progress records level results by name, Purchase raises the billing
 * plug-in's success event through reflection, and NoExceptions scans the log for stack frames from
 * the scripts under test. Menu tests must call ToPacks first, because Next, Previous and the
 * Return presses assume the pack menu is showing and a pad is the input device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Level packs, level groups, level select, the store and content packs.</summary>
    public class PackTests : GameTest
    {
        /// <summary>
        /// The product id for the Original pack, which the store's Purchase button requests and
        /// which Purchase reports as bought.
        /// </summary>
        private const string MainProduct = "contentpack_mainpack";

        // ---- the jobs, through the started game ----

        [Fact]
        public void LevelPacksShowProgressAndTheUnpaidOriginalPackOpensTheStore()
        {
            // These records are made before ToPacks starts the game. Growing is one of the four
            // tutorial levels, giving Completed 1/4, and Downhill is counted in the Original
            // pack's 1/150.
            Progress("Growing", 4.5f, LevelInfo.AwardType.Gold);
            Progress("Downhill", 9f, LevelInfo.AwardType.Silver);
            ToPacks();
            string screen = Screen();
            // The label is matched with a literal backslash and n, which is how the screen dump
            // writes the line break in the label text.
            Assert.Contains("label Label: Tutorial\\nLevels", screen);
            Assert.Contains("label Caption: Completed 1/4", screen);
            Assert.Equal(1, Count(screen, "sprite Image: lock_icon"));

            // The paid packs' captions count the levels their collections hold.
            LevelManager manager = LevelManager.Instance;
            // Each Next moves the pack menu's focus one pack to the right.
            Next();
            Assert.Contains("label Label: Original\\nLevels", Screen());
            Assert.Contains("label Caption: Completed 1/150", Screen());
            // The 150 in the caption is checked against the level counts of collections 1 to 6, so
            // it must be derived from those collections and not fixed.
            Assert.Equal(150, Enumerable.Range(1, 6).Sum(i => manager.GetLevelCollection(i).Length));
            Next();
            Assert.Contains("label Label: Irresistible\\nLevels", Screen());
            Assert.Contains("label Caption: Completed 0/75", Screen());
            // In the same way, the Irresistible pack's 75 is the level count of collections 7, 8
            // and 9.
            Assert.Equal(75, Enumerable.Range(7, 3).Sum(i => manager.GetLevelCollection(i).Length));

            // Focus goes back to the unpaid Original pack before Return is pressed.
            Previous();
            LevelPackMenu packs = UnityEngine.Object.FindObjectOfType<LevelPackMenu>();
            // The flag is set by hand so the next check can show that opening the store clears it.
            packs.storeMenu.buying = true; // a purchase still pending from an earlier visit
            // Return on the unpaid Original pack replaces the pack menu with the store instead of
            // opening level groups. The half-second wait lets the transition finish.
            Do("press Return", "wait 0.5");
            Assert.True(packs.storeMenu.gameObject.activeSelf);
            Assert.False(packs.gameObject.activeSelf);
            // The splash texture and title show which pack the store is offering.
            Assert.Contains("texture Store Splash: store_splash_main_en", Screen());
            Assert.Contains("label Title: Original Levels", Screen());
            Assert.False(packs.storeMenu.buying);

            // The first Escape goes back to the pack menu with the same pack focused, and the
            // second leaves for the main menu.
            Do("press Escape", "wait 0.5");
            Assert.False(packs.storeMenu.gameObject.activeSelf);
            Assert.Contains("label Label: Original\\nLevels", Screen());
            Do("press Escape", "wait 0.5");
            Assert.False(packs.gameObject.activeSelf);
            Assert.True(packs.mainMenu.gameObject.activeSelf);
            // This check comes last, so the log it scans covers every step above.
            NoExceptions();
        }

        /// <summary>
        /// Uses a bought Original pack to check the level group menu, the back button colour, and
        /// the step into and out of the level select.
        /// </summary>
        [Fact]
        public void LevelGroupsShowProgressAndLocksAndConfirmOpensTheLevelSelect()
        {
            // Stepping Stones gives Level Pack 1 its Completed 1/25, and its title is the one the
            // level select shows on opening.
            Progress("Stepping Stones", 12f, LevelInfo.AwardType.Gold);
            ToPacks();
            // Purchase only reaches handlers that the running game has registered, so it must
            // follow ToPacks. It unlocks Original so that Return opens its groups instead of the
            // store.
            Purchase(MainProduct);
            LevelPackMenu packs = UnityEngine.Object.FindObjectOfType<LevelPackMenu>();
            Next();
            Do("press Return", "wait 0.5");
            Assert.True(packs.levelGroupMenu.gameObject.activeSelf);
            string screen = Screen();
            Assert.Contains("label Label: Level Pack 1", screen);
            Assert.Contains("label Caption: Completed 1/25", screen);
            // The sixth group's label is matched together with the colour tag the menu puts in
            // front of it.
            Assert.Contains("label Label: [ffffff]Level Pack 6", screen);
            // The broad pattern matches any element drawn with the lock icon, and none is expected
            // once the pack is bought.
            Assert.Equal(0, Count(screen, "lock_icon"));
            // The sprite lookup passes true so it also finds inactive children. The same sprite is
            // checked again at the end: blue here, red for the unpaid pack.
            BackButtonColor back = packs.levelGroupMenu.backButton.GetComponent<BackButtonColor>();
            UISprite backSprite = back.GetComponentInChildren<UISprite>(true);
            Assert.Equal(back.blue, backSprite.color);

            // Return on the focused group opens the level select for that group's collection.
            Do("press Return", "wait 0.5");
            Assert.True(packs.levelSelectMenu.gameObject.activeSelf);
            Assert.Contains("label Title: Stepping Stones", Screen());
            // Each Escape steps back one menu: first to the level groups, then to the packs.
            Do("press Escape", "wait 0.5");
            Assert.True(packs.levelGroupMenu.gameObject.activeSelf);
            Do("press Escape", "wait 0.5");
            Assert.True(packs.gameObject.activeSelf);

            // The irresistible pack is still unpaid: its three collections show a lock.
            Next();
            // Unlike Return on the unpaid Original pack, Return on the unpaid Irresistible pack
            // opens its level groups, each of them drawn with a lock.
            Do("press Return", "wait 0.5");
            screen = Screen();
            Assert.Contains("label Label: Impeccaball\\nLevels", screen);
            Assert.Contains("label Caption: Completed 0/25", screen);
            Assert.Equal(3, Count(screen, "sprite Image: lock_icon"));
            Assert.Equal(back.red, backSprite.color);
            NoExceptions();
        }

        /// <summary>
        /// Checks the tutorial's level select: its rows, the level preview that follows the focus,
        /// every way of moving the focus, and playing a level through its start splash.
        /// </summary>
        [Fact]
        public void LevelSelectListsTheLevelsPreviewsTheFocusAndPlaysAfterTheStartSplash()
        {
            // The Growing record supplies the Best Time caption and the only medal sprite checked
            // below.
            Progress("Growing", 4.5f, LevelInfo.AwardType.Gold);
            ToPacks();
            LevelPackMenu packs = UnityEngine.Object.FindObjectOfType<LevelPackMenu>();
            // On the tutorial pack, Return goes straight to the level select, with no group menu
            // in between.
            Do("press Return", "wait 0.5");
            string screen = Screen();
            // Four Number labels match the four tutorial levels in the Completed 1/4 caption.
            Assert.Equal(4, Count(screen, "label Number: "));
            Assert.Contains("label Number: 2", screen);
            Assert.Contains("label Title: Growing", screen);
            Assert.Contains("label Caption: Best Time: 4.50s", screen);
            Assert.Equal(1, Count(screen, "sprite Award: "));
            Assert.Contains("sprite Award: medal_gold", screen);
            // The level select instantiates the focused level as a preview, and Unity names the
            // copy after its prefab plus (Clone).
            Assert.Equal("Level Rolling(Clone)", LevelManager.Instance.currentLevelRoot.name);

            // A pad step moves the focus in the level select too, and the preview follows it.
            Next();
            Assert.Equal("Level Growing(Clone)", LevelManager.Instance.currentLevelRoot.name);
            Previous();
            Assert.Equal("Level Rolling(Clone)", LevelManager.Instance.currentLevelRoot.name);
            // A swipe down moves on, a swipe up back.
            Do("touch 1 Began 640 360", "touch 1 Moved 640 235", "touch 1 Ended 640 235", "wait 0.3");
            // The drag from y 360 to 235 is 125 pixels downward, which moves the focus to the next
            // level.
            Assert.Equal("Level Growing(Clone)", LevelManager.Instance.currentLevelRoot.name);
            Do("touch 1 Began 640 360", "touch 1 Moved 640 485", "touch 1 Ended 640 485", "wait 0.3");
            Assert.Equal("Level Rolling(Clone)", LevelManager.Instance.currentLevelRoot.name);
            // The up and down buttons move while NGUI holds them pressed.
            foreach (string button in new[] { "Up Button", "Down Button" })
            {
                // GameObject.Find returns only active objects, so both buttons must be showing at
                // this point.
                GameObject held = GameObject.Find(button);
                // OnPress true and then false, sent one frame apart, imitate an NGUI press and
                // release. DontRequireReceiver keeps SendMessage from logging an error if no
                // component handles it.
                held.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                Do("frames 1");
                held.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                // The wait lets the focus move finish before the preview name is read.
                Do("wait 0.3");
                // From Rolling, Up moves on to Growing, and Down then brings the focus back to
                // Rolling.
                Assert.Equal(button == "Up Button" ? "Level Growing(Clone)" : "Level Rolling(Clone)", LevelManager.Instance.currentLevelRoot.name);
            }

            // The first tutorial level has a start splash: the level loads once it is dismissed.
            LevelInfo rolling = LevelManager.Instance.CurrentLevel;
            // Return tries to play the focused level. Because it has a start splash, the splash
            // opens first.
            Do("press Return", "wait 0.5");
            Assert.False(packs.levelSelectMenu.gameObject.activeSelf);
            Assert.True(SplashMenu.isEnabled);
            Assert.Contains("texture Splash Texture: ", Screen());
            // The level is not yet marked played while the splash is showing.
            Assert.False(rolling.Played);
            // Pressing and releasing Action2 dismisses the splash, and the level then starts.
            Do("pad Action2 1", "pad Action2 0", "wait 0.5");
            Assert.False(SplashMenu.isEnabled);
            Assert.True(rolling.Played);
            // Assert.Same checks that the current level is still the same LevelInfo instance and
            // was not replaced by another.
            Assert.Same(rolling, LevelManager.Instance.CurrentLevel);
            // The pause icon shows that the in-game interface is up.
            Assert.Contains("sprite Background: pauze_icon", Screen());

            // A collection of fewer than four levels lists each of them.
            rolling.levelCollection.levels.RemoveAt(3);
            // RemoveAt removed the fourth of the four levels. Calling Enable directly with index 0
            // reopens the level select on the shortened list of three.
            packs.levelSelectMenu.Enable(rolling.levelCollection, 0);
            Do("wait 0.5");
            Assert.Equal(3, Count(Screen(), "label Number: "));
            NoExceptions();
        }

        [Fact]
        public void PlayOrUnlockInALockedCollectionOpensTheStore()
        {
            // No purchase and no progress are made, so the Irresistible pack stays locked.
            ToPacks();
            LevelPackMenu packs = UnityEngine.Object.FindObjectOfType<LevelPackMenu>();
            // Two steps to the right reach the Irresistible pack.
            Next();
            Next();
            // The first Return opens the pack's groups and the second opens the level select of
            // the focused locked collection.
            Do("press Return", "wait 0.5", "press Return", "wait 0.5");
            string screen = Screen();
            Assert.Contains("sprite Locked: lock_icon", screen);
            Assert.Contains("label Title: Precision", screen);
            // Return on a locked level opens the store for the level's pack instead of playing it.
            Do("press Return", "wait 0.5");
            Assert.False(packs.levelSelectMenu.gameObject.activeSelf);
            Assert.True(packs.storeMenu.gameObject.activeSelf);
            Assert.Contains("label Title: Irresistible Levels", Screen());
            Assert.False(LevelManager.Instance.CurrentLevel.Played);

            // The level select's Unlock button opens it too.
            Do("press Escape", "wait 0.5", "press Return", "wait 0.5", "press Return", "wait 0.5");
            Assert.True(packs.levelSelectMenu.gameObject.activeSelf);
            // The button is found by its object name, Store Button, which is the level select's
            // Unlock button.
            Do("click Store Button", "wait 0.5");
            Assert.False(packs.levelSelectMenu.gameObject.activeSelf);
            Assert.True(packs.storeMenu.gameObject.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void StorePurchaseFailsUnpaidRestoreIsAnsweredAndASuccessfulPurchaseUnlocksThePack()
        {
            ToPacks();
            LevelPackMenu packs = UnityEngine.Object.FindObjectOfType<LevelPackMenu>();
            StoreMenu store = packs.storeMenu;
            // The main content pack is the Original pack whose lock state this test follows.
            ContentPack main = LevelManager.Instance.mainContent;
            Next();
            Do("press Return", "wait 0.5");
            Assert.True(store.gameObject.activeSelf);

            // The click sends a purchaseProduct request for the main product, which the plug-in
            // wrapper logs. The checks that follow take the failure path: the BuyFailure clip is
            // loaded, buying is cleared and the pack stays locked.
            Do("click Purchase Button");
            Assert.Contains("GoogleIAB: purchaseProduct " + MainProduct, Log.ToString());
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.clip != null && a.clip.name == "BuyFailure");
            Assert.False(store.buying);
            Assert.True(main.IsLocked);

            // The inventory lines already in the log are counted first, so the check below can
            // require exactly one more after Restore.
            int queries = Count(Log.ToString(), "AndroidIABWrapper Received inventory");
            Do("click Restore Button");
            Assert.Equal(queries + 1, Count(Log.ToString(), "AndroidIABWrapper Received inventory"));
            // Restore answers with an inventory, but the pack is still offered and still locked.
            Assert.Contains(MainProduct, GameStore.Instance.GetAvailableProducts().Keys);
            Assert.True(main.IsLocked);

            // A reported success unlocks only the pack named in the product id. The Original pack
            // and its collections open, while content[2] stays locked.
            Purchase(MainProduct);
            Assert.False(main.IsLocked);
            Assert.All(main.levelcollections, c => Assert.False(c.IsLocked));
            Assert.True(LevelManager.Instance.content[2].IsLocked);

            // Back on the pack menu, Original shows no lock, and Return now opens its groups
            // instead of the store.
            Do("press Escape", "wait 0.5");
            string screen = Screen();
            Assert.Contains("label Label: Original\\nLevels", screen);
            Assert.Equal(0, Count(screen, "lock_icon"));
            Do("press Return", "wait 0.5");
            Assert.True(packs.levelGroupMenu.gameObject.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void ContentPacksStartByDefaultAndTheDownloadedPackIsAdded()
        {
            ToPacks();
            LevelManager manager = LevelManager.Instance;
            // By default only the first content pack starts unlocked.
            Assert.False(manager.content[0].IsLocked);
            Assert.True(manager.content[1].IsLocked);
            Assert.True(manager.content[2].IsLocked);

            // Single fails the test unless exactly one collection is named Bonus, and likewise
            // unless that collection belongs to exactly one pack.
            LevelCollection bonus = manager.levelCollections.Single(c => c.name == "Bonus");
            Assert.Equal("bonuspack", bonus.packs.Single().name);
            Assert.False(bonus.IsLocked);
            // The count covers the visible collections, the downloaded Bonus collection included.
            Assert.Equal(11, manager.GetLevelCollectionCount());
            Assert.Contains("Bonus Round", bonus.levels.Select(l => l.name));
            NoExceptions();
        }

        [Fact]
        public void EveryPackIsUnlockedAtStartWhenTheReleaseProfileSaysSo()
        {
            // Start with no input commands only loads the game. The loop then advances frames
            // until the main scene's ReleaseManager exists.
            Start();
            GameObject release;
            for (int i = 0; (release = GameObject.Find("ReleaseManager")) == null; i++)
            {
                // The limit of 60 × 20 = 1200 frames makes a scene that never loads fail the test
                // instead of looping forever.
                Assert.True(i < 60 * 20, "the main scene did not load");
                Engine.Frame();
            }
            // The scene is built; its Start messages run in the next frame.
            ReleaseProfile profile = release.GetComponent<ReleaseManager>().currentProfile;
            // Before the Start messages run, the paid packs still have their default locks.
            Assert.All(LevelManager.Instance.content.Skip(1), p => Assert.True(p.IsLocked));
            // The flag is set after the scene is built and before its Start messages run, so it is
            // read when they run. The finally block restores it even if an assertion fails.
            profile.unlockAllContent = true;
            try
            {
                // This one frame runs the Start messages, which unlock every pack, the first one
                // included.
                Engine.Frame();
                Assert.All(LevelManager.Instance.content, p => Assert.False(p.IsLocked));
            }
            finally { profile.unlockAllContent = false; }
        }

        // ---- the rules ----

        [Fact]
        public void PackLockStartsAtItsDefaultIsSavedAndResets()
        {
            // NewPack sets the default lock, so a new pack begins in that state until a lock state
            // is saved for its name.
            ContentPack free = NewPack("free", false);
            ContentPack paid = NewPack("paid", true);
            Assert.False(free.IsLocked);
            Assert.True(paid.IsLocked);

            // The change is saved under the pack's name: a new pack called paid with a locked
            // default reads as unlocked.
            paid.IsLocked = false;
            Assert.False(NewPack("paid", true).IsLocked);
            // Resetting puts the pack back to its default lock.
            paid.ResetLockStateToDefault();
            Assert.True(paid.IsLocked);
        }

        [Fact]
        public void UnlockingAPackHidesThePackItReplacesAndLockingDoesNot()
        {
            ContentPack demo = NewPack("demo", false);
            ContentPack full = NewPack("full", true);
            full.hideOnUnlock = demo;

            // Setting locked, even when the pack is already locked, leaves the replaced pack
            // visible.
            full.IsLocked = true;
            Assert.False(demo.IsHidden);
            // Only unlocking hides the pack named in hideOnUnlock, and the unlocked pack itself
            // stays visible.
            full.IsLocked = false;
            Assert.True(demo.IsHidden);
            Assert.False(full.IsHidden);
        }

        [Fact]
        public void CollectionCountsCompletedLevelsMedalsAndPlayedLevels()
        {
            // Three levels with no records yet, so the collection has no progress and is not
            // completed.
            LevelCollection c = NewCollection("Counting", "Count A", "Count B", "Count C");
            Assert.Equal(0, c.Progress);
            Assert.False(c.Completed);

            // The record is made on a separate LevelInfo with the same name, and the collection's
            // own level sees it. Level results are therefore stored by level name.
            Progress("Count A", 3f, LevelInfo.AwardType.Bronze);
            // Completed without a play or a medal: Progress becomes 2 (A and B), ProgressMedals 1
            // (A) and LevelsPlayed 1 (A).
            c.levels[1].Completed = true;
            Assert.Equal(2, c.Progress);
            Assert.Equal(1, c.ProgressMedals);
            Assert.Equal(1, c.LevelsPlayed);
            // One completed level still lacks a medal, so the collection is not completed with
            // medals.
            Assert.False(c.CompletedWithMedals);

            Progress("Count B", 3f, LevelInfo.AwardType.Gold);
            Progress("Count C", 3f, LevelInfo.AwardType.Silver);
            Assert.True(c.Completed);
            Assert.True(c.CompletedWithMedals);
            Assert.Equal(3, c.LevelsPlayed);
            // A collection with no levels counts as completed.
            Assert.True(NewCollection("Empty").Completed);
        }

        [Fact]
        public void CollectionIsOpenWhenAnyPackIsAndHiddenOnlyWhenAllAre()
        {
            // A collection that belongs to no pack is both locked and hidden.
            LevelCollection alone = NewCollection("Alone");
            Assert.True(alone.IsLocked);
            Assert.True(alone.IsHidden);

            ContentPack demo = NewPack("demo", false);
            ContentPack full = NewPack("full", true);
            LevelCollection shared = NewCollection("Shared");
            // One locked, visible pack makes the collection locked but visible.
            shared.packs.Add(full);
            Assert.True(shared.IsLocked);
            Assert.False(shared.IsHidden);
            // Adding an unlocked pack opens the collection, because any open pack is enough.
            shared.packs.Add(demo);
            Assert.False(shared.IsLocked);

            // Hiding one of the two packs leaves the collection visible. It is hidden only once
            // every pack is hidden.
            demo.Hide();
            Assert.False(shared.IsHidden);
            full.Hide();
            Assert.True(shared.IsHidden);
        }

        [Fact]
        public void AddContentJoinsPacksAndCollectionsAndRefusesARepeatedPackName()
        {
            LevelCollection first = NewCollection("First", "Add A");
            LevelCollection shared = NewCollection("Shared", "Add B");
            ContentPack a = NewPack("packA", false, first, shared);
            ContentPack b = NewPack("packB", true, shared);
            // The manager starts with only packA. Its ContentAdded handler records each pack that
            // is added.
            LevelManager manager = Make<LevelManager>(m => m.content = new List<ContentPack> { a });
            List<ContentPack> added = new List<ContentPack>();
            manager.ContentAdded += added.Add;

            manager.AddContent(b);
            // The event fires once, for packB only.
            Assert.Equal(new[] { b }, added);
            // The shared collection is listed once, in first-seen order, even though both packs
            // hold it.
            Assert.Equal(new[] { first, shared }, manager.levelCollections);
            // The shared collection keeps one entry per pack that holds it.
            Assert.Equal(new[] { a, b }, shared.packs);
            // Adding content gives each level a reference back to its collection.
            Assert.Same(shared, shared.levels[0].levelCollection);
            // A level without a prefab is logged, not thrown. The message names the level's number
            // 1 from NewCollection.
            Assert.Contains("Level 1 'Add B' in LevelCollection 'Shared' is missing a prefab!!!", Log.ToString());

            ContentPack again = NewPack("packB", false, NewCollection("Other"));
            // A second pack with an existing name throws ArgumentException, and nothing from it is
            // joined: Other gets no pack and the count stays at 2.
            Assert.Throws<ArgumentException>(() => manager.AddContent(again));
            Assert.Empty(again.levelcollections[0].packs);
            Assert.Equal(2, manager.levelCollections.Count);

            // A null pack is logged and ignored.
            manager.AddContent(null);
            Assert.Contains("Tried to add ContentPack but reference was null!", Log.ToString());
        }

        [Fact]
        public void HiddenCollectionsAreSkippedAndLockStatesAreSetByPackName()
        {
            LevelCollection one = NewCollection("One");
            LevelCollection two = NewCollection("Two");
            LevelCollection three = NewCollection("Three");
            ContentPack demo = NewPack("demo", false, one, two);
            ContentPack full = NewPack("full", true, two, three);
            full.hideOnUnlock = demo;
            // Pack demo holds One and Two, pack full holds Two and Three, and unlocking full hides
            // demo.
            LevelManager manager = Make<LevelManager>(m => m.content = new List<ContentPack> { demo, full });
            // At first demo is visible, so all three collections count, with Two at index 1.
            Assert.Equal(3, manager.GetLevelCollectionCount());
            Assert.Same(two, manager.GetLevelCollection(1));

            // An unknown pack name changes nothing.
            manager.SetContentPackLockedState("nosuchpack", false);
            Assert.True(full.IsLocked);
            // Unlocking full hides demo. One belongs only to demo, so it is skipped: the count
            // drops to 2, Two moves to index 0 and Three to index 1.
            manager.SetContentPackLockedState("full", false);
            Assert.False(full.IsLocked);
            Assert.True(demo.IsHidden);
            Assert.Equal(2, manager.GetLevelCollectionCount());
            Assert.Same(two, manager.GetLevelCollection(0));
            Assert.Same(three, manager.GetLevelCollection(1));

            // The reset returns full to its locked default.
            manager.ResetAllContentPackLockStates();
            Assert.True(full.IsLocked);
            // Setting every state to unlocked opens both packs, whatever their defaults.
            manager.SetAllContentPackLockStates(false);
            Assert.False(full.IsLocked || demo.IsLocked);
        }

        [Fact]
        public void StoreOffersTheLockedPacksAndAPurchaseUnlocksThePackNamedInItsProductId()
        {
            ContentPack free = NewPack("free", false, NewCollection("Free"));
            ContentPack paid = NewPack("paid", true, NewCollection("Paid"));
            ContentPack other = NewPack("other", true, NewCollection("Other"));
            // contentStore is set on the profile the ReleaseManager uses, before the store exists.
            ReleaseProfile profile = Make<ReleaseProfile>(p => p.contentStore = true);
            Make<ReleaseManager>(r => r.currentProfile = profile);
            Make<LevelManager>(m => m.content = new List<ContentPack> { free, paid, other });
            GameStore store = Make<GameStore>();
            List<string> bought = new List<string>();
            store.PurchaseSuccesfulEvent += p => bought.Add(p.productID);
            // This frame runs the Start messages, which connect the store to the manager and the
            // profile.
            Engine.Frame();

            // A product id is contentpack_ followed by the pack's name.
            Assert.Equal("contentpack_free", store.GetProductID(free));
            Assert.True(store.CanPurchase());
            // Only locked packs are offered. The keys are sorted because the dictionary order is
            // not fixed.
            Assert.Equal(new[] { "contentpack_other", "contentpack_paid" }, store.GetAvailableProducts().Keys.OrderBy(k => k));

            // A product without the contentpack_ prefix, or one naming no pack, unlocks nothing,
            // yet both still raise PurchaseSuccesfulEvent, as the bought list shows.
            Purchase("somethingelse_paid");
            Purchase("contentpack_nosuchpack");
            Assert.True(paid.IsLocked && other.IsLocked);
            Purchase("contentpack_paid");
            Assert.False(paid.IsLocked);
            Assert.False(paid.levelcollections[0].IsLocked);
            Assert.True(other.IsLocked);
            Assert.Equal(new[] { "somethingelse_paid", "contentpack_nosuchpack", "contentpack_paid" }, bought);

            // With the store's GameObject inactive, a reported purchase no longer unlocks the
            // pack.
            store.gameObject.SetActive(false);
            Purchase("contentpack_other");
            Assert.True(other.IsLocked);
        }

        // ---- helpers ----

        /// <summary>Starts the game and opens the level packs, then takes a pad for the menus' next/previous.</summary>
        private void ToPacks()
        {
            // The commands wait for the title, press Return twice to reach the packs, then switch
            // the device to a pad.
            Start("wait 12", "press Return", "wait 1", "press Return", "wait 1", "device Pad", "wait 0.3");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<LevelPackMenu>());
        }

        /// <summary>
        /// Pushing the pad right and releasing it moves the focus once, and the wait lets the menu
        /// finish turning.
        /// </summary>
        private void Next() { Do("pad Direction 1 0", "pad Direction 0 0", "wait 0.3"); }

        private void Previous() { Do("pad Direction -1 0", "pad Direction 0 0", "wait 0.3"); }

        /// <summary>A purchase the billing plug-in reports as succeeded; only a test can make one.</summary>
        private static void Purchase(string productId)
        {
            // The success event is read through its private static field because only the plug-in
            // raises it. GetValue takes null because the field is static.
            FieldInfo f = typeof(GoogleIABManager).GetField("purchaseSucceededEvent", BindingFlags.Static | BindingFlags.NonPublic);
            Action<GooglePurchase> handlers = (Action<GooglePurchase>)f.GetValue(null);
            // With no subscribers the delegate is null and nothing happens. A GooglePurchase
            // carrying only the product id is enough for the handlers tested here.
            if (handlers != null) handlers(new GooglePurchase(productId));
        }

        private static void Progress(string level, float bestTime, LevelInfo.AwardType award)
        {
            // The LevelInfo is made only for its name. Setting its properties records the results,
            // which any other LevelInfo with the same name then reads.
            LevelInfo info = new LevelInfo { name = level };
            // The chained assignment marks the level as both played and completed.
            info.Played = info.Completed = true;
            info.BestTime = bestTime;
            info.Award = award;
        }

        private static ContentPack NewPack(string name, bool locked, params LevelCollection[] collections)
        {
            return Make<ContentPack>(p =>
            {
                p.name = name;
                p.levelcollections = new List<LevelCollection>(collections);
                // defaultLocked is written through Scenes.Set rather than assigned directly.
                Scenes.Set(p, "defaultLocked", locked);
            });
        }

        /// <summary>A collection of levels without prefabs, numbered from 1.</summary>
        private static LevelCollection NewCollection(string name, params string[] levels)
        {
            return Make<LevelCollection>(c =>
            {
                c.name = name;
                c.title = name;
                // Each level's number is its position as text, counting from 1, so three names
                // give the numbers 1, 2 and 3.
                c.levels = levels.Select((l, i) => new LevelInfo { number = (i + 1).ToString(), name = l }).ToList();
            });
        }

        private static int Count(string text, string part)
        {
            int n = 0;
            // The search resumes after the end of each match, so matches never overlap:
            // Count("aaaa", "aa") is 2, not 3.
            for (int i = text.IndexOf(part, StringComparison.Ordinal); i >= 0; i = text.IndexOf(part, i + part.Length, StringComparison.Ordinal)) n++;
            return n;
        }

        /// <summary>No exception was thrown by the scripts of the packs, menus and store. (Games started
        /// earlier in the same process leave singletons behind that others trip over; those are not
        /// this file's business.)</summary>
        private void NoExceptions()
        {
            string[] scripts = { "LevelPackMenu", "LevelGroupMenu", "LevelSelectMenu", "LevelSelectMenuItem", "StoreMenu", "GameStore",
                "AndroidIABWrapper", "ContentPack", "LevelCollection", "LevelManager", "ContentLoader", "SplashMenu", "RotatingMenu" };
            string log = Log.ToString();
            foreach (string script in scripts)
            {
                // A stack frame line starts with three spaces, at, and the type name followed by a
                // dot, so only frames inside these scripts match. Only the first frame per script
                // is looked for.
                int at = log.IndexOf("   at " + script + ".", StringComparison.Ordinal);
                // The failure message includes up to 300 characters of log before the frame, so
                // the exception's own message shows. Math.Max keeps the start from going below
                // zero.
                Assert.True(at < 0, at < 0 ? "" : script + " threw:\n" + log.Substring(Math.Max(0, at - 300)));
            }
        }
    }
}
