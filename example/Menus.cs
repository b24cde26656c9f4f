// The example's menu screens of the "main" scene: title, main menu, controls splash, credits, level
// packs, level groups, level select and store, each with the objects its script looks up and the
// input components that send it OnNext/OnPrevious/OnConfirm/OnCancel and the swipe messages.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds every menu screen under the UI root, links them to one another, then leaves only
        /// the title menu active. The order matters: all menus must exist before JoinMenus runs, or
        /// the cross-references it copies would be null.
        /// </summary>
        static void BuildMenus(MainScene m)
        {
            // The title music clip is shared by the title, main, splash, level pack and level
            // select menus. The info, level group and store menus get no track here.
            AudioClip menuTrack = m.musicManager.musicCollection.titleMusic.clip;
            // One item button prefab serves as the wheel item for all four rotating menus: title,
            // main, level pack and level group.
            GameObject itemButton = ItemButtonPrefab();
            // Collects the sliced background sprite of each button made by BackButton, which
            // covers the info, level pack, level group, level select and store menus. Touch
            // buttons from TouchButton are not added.
            List<UISlicedSprite> backButtons = new List<UISlicedSprite>();

            m.titleMenu = TitleMenu(m, itemButton, menuTrack);
            m.mainMenu = MainMenu(m, itemButton, menuTrack);
            m.splashMenu = SplashMenu(m, menuTrack);
            m.infoMenu = InfoMenu(m, backButtons);
            m.levelPackMenu = LevelPackMenu(m, itemButton, menuTrack, backButtons);
            m.levelGroupMenu = LevelGroupMenu(m, itemButton, backButtons);
            m.levelSelectMenu = LevelSelectMenu(m, menuTrack, backButtons);
            m.storeMenu = StoreMenu(m, backButtons);
            // The array is copied from the list only after every menu is built, so the fader sees
            // all five back-button sprites. A back button created after this line would not be in
            // it.
            Add<BackButtonFader>(Go("Back Button Fader", m.uiRoot), f => f.backbuttons = backButtons.ToArray());
            JoinMenus(m);

            // Only the title screen shows at start; each menu activates the next one itself.
            foreach (Component menu in new Component[] { m.mainMenu, m.splashMenu, m.infoMenu, m.levelPackMenu, m.levelGroupMenu, m.levelSelectMenu, m.storeMenu })
                menu.gameObject.SetActive(false);
        }

        /// <summary>The references between the menus themselves.</summary>
        static void JoinMenus(MainScene m)
        {
            // The title screen links only forward to the main menu. The main menu, below, holds
            // the widest set of links.
            m.titleMenu.mainMenu = m.mainMenu;

            m.mainMenu.titleMenu = m.titleMenu;
            m.mainMenu.levelPackMenu = m.levelPackMenu;
            m.mainMenu.levelGroupMenu = m.levelGroupMenu;
            m.mainMenu.infoMenu = m.infoMenu;
            m.mainMenu.storeMenu = m.storeMenu;
            m.mainMenu.splashMenu = m.splashMenu;

            // The splash menu's mainMenu is given by name through Set, not by a direct assignment
            // like the others.
            Set(m.splashMenu, "mainMenu", m.mainMenu);
            m.infoMenu.mainMenu = m.mainMenu;

            m.levelPackMenu.mainMenu = m.mainMenu;
            m.levelPackMenu.levelGroupMenu = m.levelGroupMenu;
            m.levelPackMenu.levelSelectMenu = m.levelSelectMenu;
            m.levelPackMenu.storeMenu = m.storeMenu;

            m.levelGroupMenu.mainMenu = m.mainMenu;
            m.levelGroupMenu.levelPackMenu = m.levelPackMenu;
            m.levelGroupMenu.levelSelectMenu = m.levelSelectMenu;
            m.levelGroupMenu.storeMenu = m.storeMenu;

            // The level select has no link to the main menu. It reaches the rest of the menus only
            // through the pack, group, splash and store links.
            m.levelSelectMenu.levelPackMenu = m.levelPackMenu;
            m.levelSelectMenu.levelGroupMenu = m.levelGroupMenu;
            m.levelSelectMenu.splashMenu = m.splashMenu;
            m.levelSelectMenu.storeMenu = m.storeMenu;

            m.storeMenu.mainMenu = m.mainMenu;
            m.storeMenu.levelPackMenu = m.levelPackMenu;
            m.storeMenu.levelGroupMenu = m.levelGroupMenu;
            m.storeMenu.levelSelectMenu = m.levelSelectMenu;
        }

        /// <summary>
        /// Copies scene-wide objects into the menus. Because it dereferences m.mainMenu,
        /// m.splashMenu and m.levelSelectMenu, those must already be built, or this throws.
        /// </summary>
        static void WireMenus(MainScene m)
        {
            m.mainMenu.resetMenu = m.resetMenu;
            m.splashMenu.backgroundCamera = m.backgroundCamera;
            // When the scene has no input manager, null is passed on instead of dereferencing it.
            Set(m.splashMenu, "InputManager", m.inputManager != null ? m.inputManager.gameObject : null);
            m.levelSelectMenu.backgroundCamera = m.backgroundCamera;
            m.levelSelectMenu.inGameButtons = m.inGameButtons;
        }

        // ---- shared parts ----

        /// <summary>A wheel item of the rotating menus: the button on the root (its object is what the
        /// click handler gets), a "Background" and an "Image" sprite and a label.</summary>
        static GameObject ItemButtonPrefab()
        {
            // The item button hierarchy is built inside the lambda handed to Engine.Asset, and the
            // resulting object is returned as the prefab.
            return Engine.Asset(() =>
            {
                GameObject go = Go("Item Button");
                // The collider lets NGUI's camera raycast hit the item, so the UIButton on the
                // same object receives clicks.
                Add<BoxCollider>(go);
                Sprite("Background", go, "optional_graphic");
                Sprite("Image", go);
                Label("Label", go);
                // The UIButton is added on the root, after the child sprites and label exist.
                Add<UIButton>(go);
                return go;
            });
        }

        /// <summary>The wheel of a rotating menu: "wheel" (inner), "wheel outer" and the "Main Button"
        /// whose "Button" sprite and "Label" sit in the middle.</summary>
        static void Wheel(RotatingMenu menu, GameObject itemButton)
        {
            // Fills the rotating menu's wheel fields. The main button's "Label" child created here
            // is later looked up by name in MainLabel.
            GameObject go = menu.gameObject;
            menu.itemButtonPrefab = itemButton;
            menu.innerWheel = Sprite("wheel", go, "innerring").transform;
            menu.outerWheel = Sprite("wheel outer", go, "outerring").transform;
            GameObject main = Go("Main Button", go);
            Add<BoxCollider>(main);
            Sprite("Button", main, "halfcircle");
            Label("Label", main);
            Add<UIButton>(main);
            menu.mainButton = main;
        }

        /// <summary>
        /// Finds the label by its child name "Label", so it works only after Wheel has run.
        /// Renaming that child in Wheel makes Find return null and this call throw.
        /// </summary>
        static UILabel MainLabel(RotatingMenu menu) { return menu.mainButton.transform.Find("Label").GetComponent<UILabel>(); }

        /// <summary>A touch back button; its sliced sprite fades with the input in use.</summary>
        static UIButton BackButton(GameObject parent, List<UISlicedSprite> fading, bool active = true)
        {
            GameObject go = Go("Back Button", parent);
            Add<BoxCollider>(go);
            // The sprite sits on a "Background" child, not on the button root that carries the
            // collider.
            UISlicedSprite sprite = Add<UISlicedSprite>(Go("Background", go), s => s.spriteName = "back_button");
            // A null list is allowed; the sprite is then simply not registered for fading.
            if (fading != null) fading.Add(sprite);
            // The level pack and level group menus pass false, leaving the button hidden until
            // their own code shows it.
            go.SetActive(active);
            return Add<UIButton>(go);
        }

        /// <summary>A touch-only button that hides while a pad is in use.</summary>
        static UIButton TouchButton(string name, GameObject parent, string spriteName)
        {
            GameObject go = Go(name, parent);
            Add<BoxCollider>(go);
            UISlicedSprite sprite = Add<UISlicedSprite>(Go("Background", go), s => s.spriteName = spriteName);
            // The fade component is given the background sprite by name, so the sprite, not the
            // collider, is what fades.
            Add<ButtonFadeOnInputScheme>(go, f => Set(f, "sprite", sprite));
            return Add<UIButton>(go);
        }

        // ---- the screens ----

        static TitleMenu TitleMenu(MainScene m, GameObject itemButton, AudioClip menuTrack)
        {
            GameObject go = Go("Title Menu", m.uiRoot);
            TitleMenu menu = Add<TitleMenu>(go);
            // The title menu takes pad input only and no GestureInput, unlike the main, level pack
            // and level group menus.
            Add<GamepadInput>(go);
            Wheel(menu, itemButton);
            Sprite("Logo", go, "title_logo");
            menu.consoleInstruction = Label("Instruction", go);
            menu.menuTrack = menuTrack;
            return menu;
        }

        static MainMenu MainMenu(MainScene m, GameObject itemButton, AudioClip menuTrack)
        {
            GameObject go = Go("Main Menu", m.uiRoot);
            MainMenu menu = Add<MainMenu>(go);
            Add<GamepadInput>(go);
            Add<GestureInput>(go);
            Wheel(menu, itemButton);
            menu.labelTransform = MainLabel(menu).transform;
            // The localizer is attached to the main button's label object, so the wheel's centre
            // shows the Play string.
            Add<StringLocalizer>(MainLabel(menu).gameObject, l => l.stringKey = Key.Play);
            menu.menuTrack = menuTrack;
            return menu;
        }

        static SplashMenu SplashMenu(MainScene m, AudioClip menuTrack)
        {
            GameObject go = Go("Splash Menu", m.uiRoot);
            SplashMenu menu = Add<SplashMenu>(go);
            // Its own Update handles cancel; the pad's X button toggles the controls picture.
            Add<GamepadInput>(go);
            menu.preferredMusicTrack = menuTrack;
            // The splash texture is created, but its reference is not stored on the menu.
            Texture("Splash Texture", go);
            // The heading, found by name by WidgetManager while the splash shows.
            Add<LocalizeWidget>(Label("ControlsInstructionText", go).gameObject, w => w.stringKey = Key.Controls);
            Add<WidgetManager>(go);
            // The splash back button comes from TouchButton, not BackButton, so it fades through
            // its own component and is not in the shared fader list.
            Set(menu, "backButton", TouchButton("Back Button", go, "back_button").gameObject);
            return menu;
        }

        static InfoMenu InfoMenu(MainScene m, List<UISlicedSprite> backButtons)
        {
            GameObject go = Go("Info Menu", m.uiRoot);
            InfoMenu menu = Add<InfoMenu>(go);
            // The info menu uses a pad input variant without flipped controls, instead of the
            // GamepadInput the other screens use.
            Add<GamepadInputNoFlippedControls>(go);
            menu.backButton = BackButton(go, backButtons);
            GameObject panel = Go("Credits Panel", go);
            menu.panel = Add<UIPanel>(panel);
            menu.dragPanel = Add<UIDraggablePanel>(panel);
            menu.infoLabel = Label("Credits Label", panel);
            // The credits text is read from disk when the menu is built. If
            // Localization/credits.txt is missing under the base directory, File.ReadAllText
            // throws and the build stops here.
            menu.infoText = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Localization", "credits.txt")));
            return menu;
        }

        static LevelPackMenu LevelPackMenu(MainScene m, GameObject itemButton, AudioClip menuTrack, List<UISlicedSprite> backButtons)
        {
            GameObject go = Go("Level Pack Menu", m.uiRoot);
            LevelPackMenu menu = Add<LevelPackMenu>(go);
            Add<GamepadInput>(go);
            Add<GestureInput>(go);
            Wheel(menu, itemButton);
            menu.titleLabel = MainLabel(menu);
            // The caption label is a second child of the main button, beside the "Label" that
            // MainLabel returns.
            menu.captionLabel = Label("Caption", menu.mainButton);
            // A heading in the UI's Text.
            Add<SmartLocalization.Editor.LocalizedText>(Add<UnityEngine.UI.Text>(Go("Levels Heading", go)).gameObject, t => t.localizedKey = "Localization." + Key.Levels);
            // Shown by Enable when the touch device is in use.
            menu.backButton = BackButton(go, backButtons, false).gameObject;
            menu.preferredMusicTrack = menuTrack;
            return menu;
        }

        static LevelGroupMenu LevelGroupMenu(MainScene m, GameObject itemButton, List<UISlicedSprite> backButtons)
        {
            GameObject go = Go("Level Group Menu", m.uiRoot);
            LevelGroupMenu menu = Add<LevelGroupMenu>(go);
            Add<GamepadInput>(go);
            Add<GestureInput>(go);
            Wheel(menu, itemButton);
            menu.titleLabel = MainLabel(menu);
            menu.captionLabel = Label("Caption", menu.mainButton);
            // These sprite names match the ones Wheel uses: "outerring" and "halfcircle".
            // "active_graphic" is set for the selected item.
            menu.selectedItemSprite = "active_graphic";
            menu.outerringSprite = "outerring";
            menu.halfcircleSprite = "halfcircle";
            // Shown by Enable when the touch device is in use.
            menu.backButton = BackButton(go, backButtons, false).gameObject;
            // The back-button colour component sits on the button root, alongside its UIButton.
            Add<BackButtonColor>(menu.backButton);
            return menu;
        }

        static LevelSelectMenu LevelSelectMenu(MainScene m, AudioClip menuTrack, List<UISlicedSprite> backButtons)
        {
            GameObject go = Go("Level Select Menu", m.uiRoot);
            LevelSelectMenu menu = Add<LevelSelectMenu>(go);
            // The level select uses scroll input in place of GamepadInput, plus gestures, and it
            // has no wheel.
            Add<ScrollingMenuInput>(go);
            Add<GestureInput>(go);
            menu.backButton = BackButton(go, backButtons);
            Add<BackButtonColor>(menu.backButton.gameObject);
            menu.levelSelectUpButton = TouchButton("Up Button", go, "arrow_up");
            menu.levelSelectDownButton = TouchButton("Down Button", go, "arrow_down");
            // The store button is built by the Button helper with the text "Unlock".
            menu.storeButton = Button("Store Button", go, "Unlock");
            menu.itemOrigin = Go("Item Origin", go).transform;
            // Items start 300 units along x from the menu's origin, in the menu object's local
            // space.
            menu.itemOrigin.localPosition = new Vector3(300f, 0f, 0f);
            menu.lockedSprite = Sprite("Locked", go, "lock_icon");
            // Each level entry is instantiated from this prefab, which is built once through
            // Engine.Asset.
            menu.itemPrefab = LevelSelectItemPrefab();
            menu.preferredMusicTrack = menuTrack;
            return menu;
        }

        /// <summary>One level of the level select: a wheel with the level's number, title, best time
        /// and medal, a background button that focuses it and a play button.</summary>
        static LevelSelectMenuItem LevelSelectItemPrefab()
        {
            return Engine.Asset(() =>
            {
                GameObject go = Go("Level Item");
                LevelSelectMenuItem item = Add<LevelSelectMenuItem>(go);
                GameObject background = Go("Background Button", go);
                Add<BoxCollider>(background);
                Sprite("Background", background, "level_background");
                item.backGroundButton = Add<UIButton>(background);
                item.innerWheel = Sprite("wheel", go, "innerring").transform;
                item.outerWheel = Sprite("wheel outer", go, "outerring").transform;
                GameObject play = Go("Play Button", go);
                Add<BoxCollider>(play);
                // The play button's sprite name is read from the component right after it is
                // added. It therefore takes whatever value unfocusedMainButtonSprite holds at that
                // point.
                Sprite("Background", play, item.unfocusedMainButtonSprite);
                item.mainButton = Add<UIButton>(play);
                item.numberLabel = Label("Number", go);
                item.titleLabel = Label("Title", go);
                item.captionLabel = Label("Caption", go);
                item.awardSprite = Sprite("Award", go);
                return item;
            });
        }

        static StoreMenu StoreMenu(MainScene m, List<UISlicedSprite> backButtons)
        {
            GameObject go = Go("Store Menu", m.uiRoot);
            StoreMenu menu = Add<StoreMenu>(go);
            Add<GamepadInput>(go);
            menu.background = Texture("Store Splash", go);
            menu.title = Label("Title", go);
            menu.purchaseButton = Button("Purchase Button", go, "Buy");
            // GetComponentInChildren returns the first UILabel in the button's hierarchy,
            // including the button object itself. This relies on Button having created a label.
            menu.purchaseButtonLabel = menu.purchaseButton.GetComponentInChildren<UILabel>();
            menu.restoreButton = Button("Restore Button", go, "Restore");
            menu.backButton = BackButton(go, backButtons);
            return menu;
        }
    }
}
