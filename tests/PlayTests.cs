using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Playing: the ball, the control schemes, completing, pausing, dying, the level objects
    /// and the sounds, on the first tutorial level ("Rolling") reached from a fresh start.</summary>
    public class PlayTests : GameTest
    {
        /// <summary>Title, main menu, packs, groups, level select, then past the level's start splash.</summary>
        private static readonly string[] ToFirstLevel =
        {
            "wait 12", "press Return", "wait 1", "press Return", "wait 1", "press Return", "wait 1",
            "press Return", "wait 1", "press Escape", "wait 2",
        };

        private void StartFirstLevel()
        {
            Start(ToFirstLevel);
            Assert.Equal("Rolling", LevelManager.Instance.CurrentLevel.name);
            Assert.False(LevelManager.Instance.IsLevelPauzed);
        }

        private static Player Ball { get { return UnityEngine.Object.FindObjectOfType<Player>(); } }
        private static Rigidbody Body { get { return Ball.GetComponent<Rigidbody>(); } }
        private static LevelTimer Timer { get { return LevelTimer.Instance; } }
        private static GameObject Level { get { return LevelManager.Instance.currentLevelRoot; } }
        private static GameObject Named(string name) { return GameObject.Find(name); }

        private static string Time2(float seconds) { return seconds.ToString("0.00"); }

        /// <summary>The clips of the audio sources playing now.</summary>
        private static List<string> Playing()
        {
            return UnityEngine.Object.FindObjectsOfType<AudioSource>()
                .Where(a => a.isActiveAndEnabled && a.isPlaying && a.clip != null).Select(a => a.clip.name).ToList();
        }

        private static AudioSource Loop(string clip)
        {
            return UnityEngine.Object.FindObjectsOfType<AudioSource>().FirstOrDefault(a => a.loop && a.isPlaying && a.clip != null && a.clip.name == clip);
        }

        /// <summary>Runs the frames of the given seconds and returns every clip that played in them.</summary>
        private HashSet<string> Listen(float seconds)
        {
            HashSet<string> heard = new HashSet<string>();
            for (int i = 0; i < (int)Math.Round(seconds / Engine.FrameTime); i++)
            {
                Host.Frames(1);
                heard.UnionWith(Playing());
            }
            return heard;
        }

        /// <summary>The engine logs what a script throws and carries on; none should have thrown.</summary>
        private void NoExceptions()
        {
            Assert.DoesNotContain("Exception:", Log.ToString());
        }

        private static void SetElapsed(float seconds)
        {
            typeof(LevelTimer).GetProperty("Elapsed").SetValue(Timer, seconds);
        }

        // ---- 11. ball control ----

        [Fact]
        public void TheBallRollsBrakesGrowsAndShrinksAndTheTimerStartsAtTheFirstMove()
        {
            UnityEngine.PlayerPrefs.SetInt("growCounter", 99);
            StartFirstLevel();
            Do("device Gamepad", "wait 1");
            Assert.False(Timer.Running);
            Assert.Equal(0f, Timer.Elapsed);

            Do("pad RightTrigger 1", "wait 1", "pad RightTrigger 0");
            Assert.True(Body.angularVelocity.z < -5f, "the right trigger spins the ball clockwise: " + Body.angularVelocity);
            Assert.True(Timer.Running);
            Assert.InRange(Timer.Elapsed, 1f, 1.1f);

            // Both sides of the screen held brake (TouchSides): the spin slows more than drag alone.
            float spin = Body.angularVelocity.z;
            iO.InputManager.Instance.GetComponent<TouchSidesControlScheme>().enabled = true;
            Do("touch 1 Began 200 360", "touch 2 Began 1000 360", "wait 1", "touch 1 Ended 200 360", "touch 2 Ended 1000 360");
            Assert.InRange(Body.angularVelocity.z, spin + 3f, 0f);

            Do("pad RightStickY 1", "frames 15", "pad RightStickY 0");
            float grown = Ball.transform.localScale.x;
            Assert.InRange(grown, 1.5f, 2.5f);
            Assert.Equal(Mathf.Pow(grown, 1.5f), Body.mass, 3);
            Assert.Equal(100, UnityEngine.PlayerPrefs.GetInt("growCounter"));
            Assert.Contains("id: iO.achExpand100Times", Log.ToString());

            Do("pad RightStickY -1", "wait 2", "pad RightStickY 0");
            Assert.Equal(0.5f, Ball.transform.localScale.x);
            Assert.Equal(Mathf.Pow(0.5f, 1.5f), Body.mass, 3);
            Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("shrinkCounter"));

            Body.velocity = new Vector3(200f, 0f, 0f);
            Do("frames 1");
            Assert.InRange(Body.velocity.magnitude, 55f, 60.1f);
            NoExceptions();
        }

        [Fact]
        public void TheKeyboardAlonePlaysFromTheTitleToTheEndOfALevel()
        {
            Start("wait 12");
            Assert.Contains("label Instruction: Press A to start\\nPress B to quit", Screen());
            Do("press RightArrow", "wait 0.5");
            Assert.Equal(GameKeyboardProfile.NAME, InControl.InputManager.ActiveDevice.Name);
            Assert.DoesNotContain("label Instruction:", Screen());

            Do("press Return", "wait 1", "press RightArrow", "wait 0.5");
            Assert.Contains("label Label: Music On", Screen());
            Do("press LeftArrow", "wait 0.5");
            Assert.Contains("label Label: Play", Screen());

            Do(ToFirstLevel.Skip(2).ToArray());
            Assert.Equal("Rolling", LevelManager.Instance.CurrentLevel.name);
            Do("key down RightArrow", "wait 1", "key up RightArrow");
            Assert.True(Body.angularVelocity.z < -5f, "the right arrow spins the ball clockwise: " + Body.angularVelocity);
            Assert.True(Timer.Running);
            Do("key down UpArrow", "frames 15", "key up UpArrow");
            Assert.InRange(Ball.transform.localScale.x, 1.5f, 2.5f);
            Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("growCounter"));

            Do("contact End", "wait 1.5");
            Assert.True(new LevelInfo { name = "Rolling" }.Completed);
            Assert.Contains("label Label: Next", Screen());
        }

        // ---- 12. control schemes ----

        [Fact]
        public void EachControlSchemeAloneTurnsItsInputIntoTorqueScaleAndBrake()
        {
            StartFirstLevel();
            iO.InputManager input = iO.InputManager.Instance;
            string current = null;
            Action<string> use = scheme =>
            {
                // TestControlsGUI's button for the scheme turns it on and every other one off.
                Do("click " + scheme, "frames 1");
                Assert.Equal(new[] { scheme }, input.currentControlSchemes.Where(s => s.enabled).Select(s => s.GetType().Name));
                current = scheme;
            };
            Func<float, float, float, string> axes = (torque, scale, brake) =>
                current + ": torque " + torque.ToString("0.00") + ", scale " + scale.ToString("0.00") + ", brake " + brake.ToString("0.00");
            Action<float, float, float> answers = (torque, scale, brake) =>
                Assert.Equal(axes(torque, scale, brake), axes(input.GetTorqueAxis(), input.GetScaleAxis(), input.GetBrakeAxis()));
            // Turned off while fingers are down and on again after they are lifted, a scheme has let go.
            Action<string[]> liftedWhileOff = lifts =>
            {
                string scheme = current;
                use("StandardControlScheme");
                Do(lifts);
                use(scheme);
                answers(0f, 0f, 0f);
            };

            use("StandardControlScheme");
            Do("device Gamepad", "pad Direction 1 0", "pad RightStickY -1");
            answers(1f, -1f, 0f);
            Assert.True(Body.angularVelocity.z < 0f, "the scheme turned on drives the ball");
            Do("pad Direction 0 0", "pad RightStickY 0");

            // Touch schemes: screen pixels 1280 x 720, y up; sticks and swipes span 125 pixels.
            use("TouchSidesControlScheme");
            Do("touch 1 Began 1000 360", "touch 1 Moved 1000 485");
            answers(1f, 1f, 0f);
            Do("touch 2 Began 200 360");
            answers(0f, 1f, 1f);
            liftedWhileOff(new[] { "touch 1 Ended 1000 485", "touch 2 Ended 200 360" });

            use("TouchSidesSwipeControlScheme");
            Do("touch 1 Began 200 360", "touch 1 Moved 200 420");
            answers(-1f, 1f, 0f);
            // Held still after the swipe, it stops scaling.
            Do("frames 1");
            answers(-1f, 0f, 0f);
            Do("touch 1 Ended 200 420");

            use("TouchJoySingleControlScheme");
            Do("touch 1 Began 640 360", "touch 1 Moved 765 360");
            answers(1f, 0f, 0f);
            Do("touch 1 Moved 640 235");
            answers(0f, -1f, 0f);
            liftedWhileOff(new[] { "touch 1 Ended 640 235" });

            use("TouchJoyDualControlScheme");
            Do("touch 1 Began 200 360", "touch 1 Moved 75 360", "touch 2 Began 1000 360", "touch 2 Moved 1000 485");
            answers(-1f, 1f, 0f);
            Do("touch 1 Ended 75 360", "touch 2 Ended 1000 485");

            // Twin sticks sit 20 pixels in from each side, centred: left (145, 360), right (1135, 360).
            use("TouchJoyTwinControlScheme");
            Do("touch 1 Began 145 360", "touch 1 Moved 270 360", "touch 2 Began 1135 360", "touch 2 Moved 1135 485");
            answers(1f, 1f, 0f);
            // A new touch on a stick counts from where it lands.
            Do("touch 1 Ended 270 360", "touch 2 Ended 1135 485", "touch 1 Began 145 360");
            answers(0f, 0f, 0f);
            Do("touch 1 Ended 145 360");

            // Four keys in the bottom right corner: up above down, right of it the right key.
            use("TouchKeysControlScheme");
            Do("touch 1 Began 1080 200", "touch 2 Began 1210 70");
            answers(1f, 1f, 0f);
            Do("touch 1 Ended 1080 200", "touch 2 Ended 1210 70");

            use("TiltControlScheme");
            Do("tilt 0 -0.2 0");
            answers(1f, 0f, 0f);
            Do("tilt 0 0.2 0");
            answers(-1f, 0f, 0f);
            Do("touch 1 Began 1000 600");
            answers(-1f, 1f, 0f);
            Do("touch 1 Ended 1000 600", "touch 2 Began 200 360");
            answers(0f, 0f, 1f);
            Do("touch 2 Ended 200 360", "tilt 0 0 0");

            // A finger right of the centre rolls right; a second finger on the other side sets
            // an anchor and its height from there scales.
            use("LannorenControlScheme");
            Do("touch 1 Began 1100 360");
            answers(1f, 0f, 0f);
            Do("touch 2 Began 200 360", "touch 2 Moved 200 540");
            answers(1f, 0.5f, 0f);
            // All fingers lifted, a finger on the old anchor's side only rolls.
            Do("touch 1 Ended 1100 360", "touch 2 Ended 200 540", "frames 1", "touch 2 Began 200 540");
            answers(-1f, 0f, 0f);
            Do("touch 2 Ended 200 540");

            // On-screen arrows (IMGUI, y down): right at the bottom left, grow at the bottom right.
            use("TouchButtons");
            Do("mouse down 85 677");
            answers(1f, 0f, 0f);
            Do("mouse up 85 677", "mouse down 1237 606");
            answers(0f, 1f, 0f);
            Do("mouse up 1237 606");
            answers(0f, 0f, 0f);
            // A touch is also the mouse: the arrow is let go when the touch ends.
            Do("touch 0 Began 85 43", "frames 5");
            answers(1f, 0f, 0f);
            Do("touch 0 Ended 85 43");
            answers(0f, 0f, 0f);

            // Left and right buttons 180 pixels wide along the bottom from x 20; both held brake;
            // a finger elsewhere swiping up grows.
            use("SylanoControls");
            Do("touch 1 Began 110 110");
            answers(-1f, 0f, 0f);
            Do("touch 2 Began 310 110");
            answers(0f, 0f, 1f);
            Do("touch 1 Ended 110 110", "touch 2 Ended 310 110", "touch 3 Began 800 400", "touch 3 Moved 800 600");
            answers(0f, 1f, 0f);
            Do("touch 3 Ended 800 600");

            // Left, right, grow and shrink buttons along the bottom from x 20.
            use("SylanoControls2");
            Assert.Contains("gui texture arrow_grow", Screen());
            Assert.Contains("gui texture arrow_shrink", Screen());
            Do("touch 1 Began 310 110");
            answers(1f, 0f, 0f);
            Do("touch 2 Began 510 110");
            answers(1f, 1f, 0f);
            Do("touch 1 Ended 310 110", "touch 2 Ended 510 110", "touch 3 Began 110 110", "touch 4 Began 310 110");
            answers(0f, 0f, 1f);
            Do("touch 3 Ended 110 110", "touch 4 Ended 310 110");

            use("SwipeControls");
            Do("touch 1 Began 640 360", "touch 1 Moved 784 360");
            answers(1f, 0f, 0f);
            Do("touch 1 Moved 784 504");
            answers(1f, 1f, 0f);
            Do("touch 1 Ended 784 504");
            answers(0f, 0f, 0f);

            // A device that reports no dpi: swipes are measured against the default area.
            float dpi = UnityEngine.Screen.dpi;
            UnityEngine.Screen.dpi = 0f;
            try
            {
                foreach (string scheme in new[] { "SylanoControls", "SwipeControls" })
                {
                    use(scheme);
                    Do("touch 1 Began 640 360");
                    answers(0f, 0f, 0f);
                    Do("touch 1 Ended 640 360");
                }
            }
            finally
            {
                UnityEngine.Screen.dpi = dpi;
            }
            NoExceptions();
        }

        /// <summary>Records the menu messages the input components send.</summary>
        private class Heard : MonoBehaviour
        {
            public readonly List<string> got = new List<string>();
            void OnNext() { got.Add("Next"); }
            void OnPrevious() { got.Add("Previous"); }
            void OnLeft() { got.Add("Left"); }
            void OnRight() { got.Add("Right"); }
            void OnUp() { got.Add("Up"); }
            void OnDown() { got.Add("Down"); }
            void OnConfirm() { got.Add("Confirm"); }
            void OnCancel() { got.Add("Cancel"); }
            void OnRestart() { got.Add("Restart"); }
            void OnSwipeLeft() { got.Add("SwipeLeft"); }
            void OnSwipeRight() { got.Add("SwipeRight"); }
            void OnSwipeUp() { got.Add("SwipeUp"); }
            void OnSwipeDown() { got.Add("SwipeDown"); }
        }

        /// <summary>A pad control pushed for one frame and let go.</summary>
        private static string[] Tap(string control)
        {
            return new[] { "pad " + control, "pad " + (control.StartsWith("Direction") ? "Direction 0 0" : control.Split(' ')[0] + " 0") };
        }

        [Fact]
        public void MenusHearThePadAndSwipesAndTouchOnlyButtonsFollowTheDevice()
        {
            Host = new Example.Host();
            Do("device Gamepad");
            Func<Type, string[], string[]> menuHears = (driver, commands) =>
            {
                GameObject menu = new GameObject(driver.Name);
                menu.AddComponent(driver);
                Heard heard = menu.AddComponent<Heard>();
                Do("wait 0.5");
                Do(commands);
                Do("wait 0.5");
                UnityEngine.Object.DestroyImmediate(menu);
                return heard.got.ToArray();
            };
            // Right is next everywhere; up is next on the wheels, previous on the lists, and on the
            // level select a pad's up goes down the list.
            Assert.Equal(new[] { "Right", "Next" }, menuHears(typeof(GamepadInput), Tap("Direction 1 0")));
            Assert.Equal(new[] { "Up", "Next" }, menuHears(typeof(GamepadInput), Tap("Direction 0 1")));
            Assert.Equal(new[] { "Right", "Next" }, menuHears(typeof(GamepadInputNoFlippedControls), Tap("Direction 1 0")));
            Assert.Equal(new[] { "Up", "Previous" }, menuHears(typeof(GamepadInputNoFlippedControls), Tap("Direction 0 1")));
            Assert.Equal(new[] { "Right", "Next" }, menuHears(typeof(ScrollingMenuInput), Tap("Direction 1 0")));
            Assert.Equal(new[] { "Down", "Previous" }, menuHears(typeof(ScrollingMenuInput), Tap("Direction 0 1")));
            foreach (Type driver in new[] { typeof(GamepadInput), typeof(GamepadInputNoFlippedControls), typeof(ScrollingMenuInput) })
            {
                Assert.Equal(new[] { "Confirm" }, menuHears(driver, new[] { "press Return" }));
                Assert.Equal(new[] { "Cancel" }, menuHears(driver, new[] { "press Escape" }));
                Assert.Equal(new[] { "Restart" }, menuHears(driver, Tap("Action4 1")));
            }
            Do("touch 1 Began 600 300");
            Assert.Equal(new[] { "SwipeRight" }, menuHears(typeof(GestureInput), new[] { "touch 1 Moved 650 300" }));
            Assert.Equal(new[] { "SwipeDown" }, menuHears(typeof(GestureInput), new[] { "touch 1 Moved 650 240" }));
            Do("touch 1 Ended 650 240");

            // In the game: a pad hides the pause and restart buttons and the touch-only back
            // buttons, and fades the menus' back buttons out; touch brings the buttons back.
            Start(ToFirstLevel);
            Assert.Contains("pauze_icon", Screen());
            Transform splashBack = Named("UI Root").transform.Find("Splash Menu/Back Button");
            UISlicedSprite[] backButtons = UnityEngine.Object.FindObjectOfType<BackButtonFader>().backbuttons;
            Do("touch 1 Began 640 360", "touch 1 Ended 640 360", "wait 1", "device Gamepad", "pad Direction 1 0", "pad Direction 0 0", "wait 1");
            Assert.DoesNotContain("pauze_icon", Screen());
            Assert.DoesNotContain("retry_icon", Screen());
            Assert.Equal(0f, splashBack.Find("Background").GetComponent<UISlicedSprite>().alpha);
            Assert.False(splashBack.GetComponent<BoxCollider>().enabled);
            Assert.All(backButtons, b => Assert.Equal(0f, b.color.a));

            InControl.InputManager.DetachDevice(InControl.InputManager.Devices.First(d => d.Name == "Gamepad"));
            Do("device Touch", "touch 1 Began 640 360", "touch 1 Ended 640 360", "wait 1");
            Assert.Contains("pauze_icon", Screen());
            Assert.Contains("retry_icon", Screen());
            Assert.Equal(1f, splashBack.Find("Background").GetComponent<UISlicedSprite>().alpha);
            Assert.True(splashBack.GetComponent<BoxCollider>().enabled);
            Assert.All(backButtons, b => Assert.Equal(0.74f, b.color.a));

            // A destroyed touch-only button hears the device no more.
            ButtonFadeOnInputScheme fader = splashBack.GetComponent<ButtonFadeOnInputScheme>();
            UnityEngine.Object.DestroyImmediate(fader);
            Delegate heard = (Delegate)typeof(InControl.InputManager).GetField("OnActiveDeviceChanged", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.DoesNotContain(heard.GetInvocationList(), h => ReferenceEquals(h.Target, fader));
            NoExceptions();
        }

        // ---- 13. completing a level ----

        [Fact]
        public void TheEndStopsBallAndTimerAndTheCompletedMenuShowsTimeMedalAndWhatsNext()
        {
            StartFirstLevel();
            Do("key down RightArrow", "wait 1", "key up RightArrow", "contact End");
            float time = Timer.Elapsed;
            Vector3 stopped = Ball.transform.position;
            Assert.True(Body.isKinematic);
            Assert.True(Ball.ended);
            Assert.False(Timer.Running);
            Assert.Contains("End", Playing());

            Do("wait 0.5");
            Assert.Equal(time, Timer.Elapsed);
            Assert.Equal(stopped, Ball.transform.position);

            Do("wait 1");
            string screen = Screen();
            Assert.Contains("label Current Time Label: " + Time2(time), screen);
            Assert.Contains("label Caption Label: Best Time: " + Time2(time), screen);
            Assert.Contains("sprite Award Sprite: medal_gold", screen);
            Assert.Contains("label Gold Time Label: 5.00", screen);
            Assert.Contains("label Silver Time Label: 10.00", screen);
            Assert.Contains("label Bronze Time Label: 15.00", screen);
            Assert.Contains("label Label: Next", screen);
            Assert.Contains("Submitting score: " + (long)(time * 100d) + " to leaderboard: iO.level1", Log.ToString());
            LevelInfo saved = new LevelInfo { name = "Rolling" };
            Assert.True(saved.Completed);
            Assert.Equal(time, saved.BestTime);
            Assert.Equal(LevelInfo.AwardType.Gold, saved.Award);

            // The wheel: next, restart, unlock the full game (unpaid), levels.
            Do("press RightArrow", "wait 0.5", "press RightArrow", "wait 0.5");
            Assert.Contains("label Label: Unlock Full\\nGame", Screen());
            Do("press LeftArrow", "wait 0.5", "press LeftArrow", "wait 0.5");
            Assert.Contains("label Label: Next", Screen());

            // Next: the second level's start splash, then the level.
            Do("press Return", "wait 1");
            Assert.True(UnityEngine.Object.FindObjectOfType<SplashMenu>().splashEnabled);
            Assert.Equal("Rolling", LevelManager.Instance.CurrentLevel.name);
            Do("press Escape", "wait 2");
            Assert.Equal("Growing", LevelManager.Instance.CurrentLevel.name);
            Assert.Equal("Level Growing(Clone)", Level.name);
            Assert.Equal(Level.transform.Find("End").position, Level.transform.Find("Stars").position);
            Assert.False(UnityEngine.Object.FindObjectOfType<InGameCompletedMenu>() != null, "the cancel that closes the splash completes the new level");
            Assert.False(LevelManager.Instance.IsLevelPauzed);

            // Levels: the level select, focused on the level just played.
            Do("contact End", "wait 1.5", "press LeftArrow", "wait 0.5", "press Return", "wait 1");
            Assert.Null(UnityEngine.Object.FindObjectOfType<InGameCompletedMenu>());
            Assert.True(UnityEngine.Object.FindObjectOfType<LevelSelectMenu>() != null);
            Assert.Contains("label Title: Growing", Screen());
            NoExceptions();

            // Without a level manager the end still stops the timer.
            Do("press Return", "wait 1", "press Escape", "wait 2");
            typeof(LevelManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Do("key down RightArrow", "wait 0.5", "key up RightArrow", "contact End");
            Assert.False(Timer.Running);
        }

        // ---- 14. pause, resume, restart ----

        [Fact]
        public void PausingStopsPhysicsAndTimerAndShowsTheLimitsAndRorYRestarts()
        {
            StartFirstLevel();
            Do("key down RightArrow", "wait 1", "key up RightArrow", "click Pauze Button");
            Assert.True(LevelManager.Instance.IsLevelPauzed);
            float time = Timer.Elapsed;
            Vector3 at = Ball.transform.position;
            Do("wait 1");
            Assert.Equal(time, Timer.Elapsed);
            Assert.Equal(at, Ball.transform.position);
            Assert.True(Body.isKinematic);
            string screen = Screen();
            Assert.Contains("label Title Label: Rolling", screen);
            Assert.Contains("label Caption Label: Best Time: 0.00", screen);
            Assert.Contains("label Current Time Label: " + Time2(time), screen);
            Assert.Contains("label Gold Time Label: 5.00", screen);
            Assert.Contains("label Silver Time Label: 10.00", screen);
            Assert.Contains("label Bronze Time Label: 15.00", screen);
            Assert.Contains("label Label: Restart", screen);
            Assert.DoesNotContain("pauze_icon", screen);

            // Cancel resumes: the ball spins on where it was, the timer runs on.
            Do("press Escape", "wait 1");
            Assert.False(LevelManager.Instance.IsLevelPauzed);
            Assert.False(Body.isKinematic);
            Assert.True(Body.angularVelocity.z < -5f);
            Assert.InRange(Timer.Elapsed, time + 0.9f, time + 1.1f);
            Assert.Contains("pauze_icon", Screen());

            // Cancel pauses too; R restarts the level from its start, unpaused.
            Do("press Escape");
            Assert.True(LevelManager.Instance.IsLevelPauzed);
            GameObject level = Level;
            Do("press R");
            Assert.NotSame(level, Level);
            Assert.False(LevelManager.Instance.IsLevelPauzed);
            Assert.Equal(Vector3.zero, Body.angularVelocity);
            Assert.Equal(0f, Timer.Elapsed);
            Assert.False(Timer.Running);

            level = Level;
            Do("pad Action4 1", "pad Action4 0");
            Assert.NotSame(level, Level);

            // The wheel's Next loads the next level behind its start splash; Levels opens the level
            // select on the level played.
            Do("wait 1", "click Pauze Button", "wait 0.5", "press LeftArrow", "wait 0.5");
            Assert.Contains("label Label: Next", Screen());
            Do("press Return", "wait 1");
            Assert.True(SplashMenu.isEnabled);
            Do("press Escape", "wait 2");
            Assert.Equal("Growing", LevelManager.Instance.CurrentLevel.name);
            Assert.False(LevelManager.Instance.IsLevelPauzed);
            Do("click Pauze Button", "wait 0.5", "press RightArrow", "wait 0.5");
            Assert.Contains("label Label: Levels", Screen());
            Do("press Return", "wait 1");
            Assert.True(UnityEngine.Object.FindObjectOfType<LevelSelectMenu>() != null);
            Assert.Contains("playbutton_action_graphic" + Environment.NewLine + "label Number: 2", Screen());
            NoExceptions();
        }

        // ---- 15. death and hazards ----

        [Fact]
        public void TheSafetyNetBreaksTheBallAndRestartsTheLevelAndSpikesReloadTheScene()
        {
            StartFirstLevel();
            GameObject level = Level;
            Player ball = Ball;
            Transform spinner = ball.transform.Find("Spinner");
            Do("contact Vangnet");
            Assert.True(ball.Died);
            Assert.True(ball.GetComponent<Rigidbody>().useGravity);
            Assert.False(ball.GetComponent<Collider>().enabled);
            Assert.True(ball.deathParticle.activeSelf);
            Assert.False(spinner.IsChildOf(ball.transform), "the spinner flies off");
            Assert.False(ball.directionTrail.transform.IsChildOf(ball.transform), "the trail stays behind");
            Assert.Contains("Dying", Playing());

            Do("wait 1.5");
            Assert.Same(level, Level);
            Do("wait 0.6");
            Assert.NotSame(level, Level);
            Assert.False(Ball.Died);
            Assert.InRange(Vector3.Distance(new Vector3(0f, 1f, 0f), Ball.transform.position), 0f, 0.5f);
            NoExceptions();

            LevelManager manager = LevelManager.Instance;
            Do("contact Spike Tip 1", "wait 1");
            Assert.False(manager != null, "the scene was reloaded");
            Assert.Null(UnityEngine.Object.FindObjectOfType<Player>());
            Assert.True(UnityEngine.Object.FindObjectOfType<TitleMenu>() != null);

            // Without a level manager a death reloads the scene.
            Do(ToFirstLevel);
            UnityEngine.Object.DestroyImmediate(LevelManager.Instance);
            Do("contact Vangnet", "wait 2.1");
            Assert.Null(UnityEngine.Object.FindObjectOfType<Player>());
            Assert.True(UnityEngine.Object.FindObjectOfType<TitleMenu>() != null);
        }

        // ---- 16. level objects ----

        [Fact]
        public void TheLevelObjectsMoveTeleportPushLiftCapFadeTurnAndWrap()
        {
            StartFirstLevel();
            Do("device Keyboard");
            Transform motor = Named("Motor").transform;
            Transform platform = Named("Moving Platform").transform;
            Transform airship = Named("Airship").transform;
            Quaternion turned = motor.rotation;
            float platformY = platform.position.y, airshipX = airship.position.x;
            Do("wait 1.5");
            Assert.NotEqual(turned, motor.rotation);
            Assert.NotEqual(platformY, platform.position.y);
            Assert.InRange(platform.position.y, 0f, 8f);
            Assert.True(airship.position.x > airshipX + 1f, "the airship flies on");
            Assert.Equal(0f, airship.position.y);

            // Fade text: in by its first trigger, out by its second; shown only while not clear.
            TextMesh hint = Named("Hint").GetComponent<TextMesh>();
            Assert.Equal(0f, hint.color.a);
            Assert.DoesNotContain("text Hint: ", Screen());
            Do("contact TriggerFadeIn", "wait 0.5");
            Assert.InRange(hint.color.a, 0.4f, 0.6f);
            Assert.Contains("text Hint: Hold up to grow, down to shrink", Screen());
            Do("contact TriggerFadeOut", "wait 0.25");
            Assert.InRange(hint.color.a, 0.15f, 0.35f);
            // Faded out it stays clear, so fading in again takes as long.
            Do("wait 1", "contact TriggerFadeIn", "wait 0.5");
            Assert.InRange(hint.color.a, 0.4f, 0.6f);

            // Portal: leaving A puts the ball at B, the camera moves along; leaving B right after
            // arriving does nothing, leaving it again goes back to A. (A frame runs after each.)
            Transform camera = Camera.main.transform;
            Func<string, float> off = portal => Vector3.Distance(Named(portal).transform.position, Ball.transform.position);
            Body.velocity = Vector3.zero;
            Vector3 cameraBefore = camera.position, ballBefore = Ball.transform.position;
            Do("contact Portal A", "leave Portal A");
            Assert.InRange(off("Portal B"), 0f, 0.1f);
            Assert.Equal(cameraBefore.x + (Ball.transform.position.x - ballBefore.x), camera.position.x, 1);
            Do("leave Portal B");
            Assert.InRange(off("Portal B"), 0f, 0.1f);
            Do("leave Portal B");
            Assert.InRange(off("Portal A"), 0f, 0.1f);
            // An object without a collider has no contact.
            Do("contact Motor");

            // Booster pushes along its right; the force area lifts.
            Body.velocity = Vector3.zero;
            Do("contact Booster", "wait 0.5");
            Assert.InRange(Body.velocity.x, 9f, 11f);
            Do("leave Booster");
            Body.velocity = Vector3.zero;
            Do("wait 0.5");
            float falling = Body.velocity.y;
            Assert.True(falling < 0f);
            Body.velocity = Vector3.zero;
            Do("contact Force Area", "wait 0.5");
            Assert.True(Body.velocity.y > 0f, "the force area lifts: " + Body.velocity);
            Do("leave Force Area");

            // Size limit: growth stops at 1.48 inside, goes on outside. The wind's particles grow along.
            ParticleEmitter wind = Named("Wind").GetComponent<ParticleEmitter>();
            float windSize = wind.maxSize;
            Do("contact Size Limit", "pad RightStickY 1", "wait 1");
            Assert.NotEqual(windSize, wind.maxSize);
            Assert.Equal(1.48f, Ball.transform.localScale.x, 3);
            Do("leave Size Limit", "wait 0.5", "pad RightStickY 0");
            Assert.True(Ball.transform.localScale.x > 2f);

            // The camera follows the ball far to the right; a cloud left more than 400 behind
            // moves 600 on.
            Body.velocity = Vector3.zero;
            Ball.transform.position = new Vector3(1000f, 1f, 0f);
            Do("frames 1");
            Assert.InRange(Ball.transform.Find("Bounce").position.x, 997f, 1000f);
            Transform[] clouds = { Named("Cloud 1").transform, Named("Cloud 2").transform };
            float[] from = clouds.Select(c => c.position.x).ToArray();
            Do("wait 1");
            Assert.True(camera.position.x > 900f, "the camera follows the ball: " + camera.position);
            for (int i = 0; i < clouds.Length; i++)
            {
                float moved = clouds[i].position.x - from[i];
                Assert.True(moved > 0f && moved % 600f == 0f, clouds[i].name + " wraps by 600: " + clouds[i].position);
                Assert.InRange(clouds[i].position.x, camera.position.x - 400f, camera.position.x + 200f);
            }

            // The camera zooms with the ball's size; the body tints with its size and blends with its spin.
            Material look = Ball.transform.Find("Body").GetComponent<Renderer>().material;
            Assert.Equal(8f * Ball.transform.localScale.x, Camera.main.orthographicSize, 1);
            Assert.Equal(1f - Ball.Scale, look.color.g, 3);
            Do("pad RightTrigger 1", "wait 0.5", "pad RightTrigger 0");
            Assert.True(Ball.AngularVelocity > 0f);
            Assert.Equal(Ball.AngularVelocity, look.GetFloat("_BlendWeight"));

            // The sign steps through its UV cells, the beacon through its frames.
            Material sign = Named("Sign").GetComponent<Renderer>().material, beacon = Named("Beacon").GetComponent<Renderer>().material;
            Vector2 cell = sign.mainTextureOffset;
            Texture frame = beacon.mainTexture;
            Do("wait 0.3");
            Assert.NotEqual(cell, sign.mainTextureOffset);
            Assert.NotEqual(frame, beacon.mainTexture);
            // On a sheet of four columns and two rows, eight steps show the eight cells.
            Named("Sign").GetComponent<UVSpriteAnimation>().numberOfSpritesHorizontal = 4;
            HashSet<Vector2> cells = new HashSet<Vector2>();
            for (int step = 0; step < 8; step++)
            {
                for (cell = sign.mainTextureOffset; cell.Equals(sign.mainTextureOffset); ) Do("frames 1");
                cells.Add(sign.mainTextureOffset);
            }
            Assert.Equal(8, cells.Count);
            Assert.All(cells, c => Assert.InRange(c.y, 0f, 1f));

            // The end shakes the camera off the ball, which it holds flattened on itself for a
            // second, then shrinks away.
            Player ball = Ball;
            Do("contact End", "wait 0.1");
            Assert.Equal(Named("End").transform.position, ball.transform.position);
            Assert.Equal(new Vector3(1f, 0.5f, 1f), ball.transform.localScale);
            Assert.NotEqual((Vector2)ball.transform.position, (Vector2)camera.position);
            Do("wait 2");
            Assert.False(ball.gameObject.activeSelf);
            NoExceptions();
        }

        // ---- 17. sound ----

        [Fact]
        public void GrowShrinkAndRollSoundsStartLoopAndStopAndPausingStopsTheLoops()
        {
            StartFirstLevel();
            Assert.NotNull(Loop("Rotor"));

            Do("key down UpArrow");
            Assert.Contains("startGrow", Listen(0.3f));
            Assert.Null(Loop("growLoop"));
            Do("wait 0.3");
            Assert.NotNull(Loop("growLoop"));
            Do("key up UpArrow");
            Assert.Contains("stopGrow", Listen(0.1f));
            Assert.Null(Loop("growLoop"));

            Do("wait 0.5", "key down DownArrow");
            Assert.Contains("startShrink", Listen(0.3f));
            Do("wait 0.3");
            Assert.NotNull(Loop("shrinkLoop"));
            Do("key up DownArrow");
            Assert.Contains("stopShrink", Listen(0.1f));
            Assert.Null(Loop("shrinkLoop"));

            // Rolling: the start clip, then the loop fading in to its volume; a whole turn plays 360sound.
            Do("wait 0.5", "key down RightArrow");
            HashSet<string> heard = Listen(1.5f);
            Assert.Contains("rollStart", heard);
            Assert.Contains("360sound", heard);
            float fading = Loop("rollLoop").volume;
            Do("wait 0.5");
            Assert.InRange(fading, 0.01f, Loop("rollLoop").volume - 0.01f);
            Do("wait 2");
            Assert.Equal(0.5f, Loop("rollLoop").volume);

            // Pausing: only the music plays on once the pause click has sounded.
            Do("key up RightArrow", "click Pauze Button");
            Assert.Contains("Pause", Playing());
            Assert.Null(Loop("rollLoop"));
            Assert.Null(Loop("Rotor"));
            Do("wait 1");
            Assert.Empty(Playing().Where(clip => !clip.StartsWith("SM_")));

            // Each Play shows in the output with its clip, from the music at the start on.
            foreach (string clip in new[] { "SM_Title_theme", "growLoop", "shrinkLoop", "rollLoop" })
                Assert.Contains("Audio: play " + clip + "\n", Log.ToString());
            NoExceptions();
        }

        // ---- rules ----

        [Fact]
        public void TheMedalFollowsTheKeptTimeAndOnlyABetterTimeIsKept()
        {
            StartFirstLevel();
            // In the completed menu (limits 5, 10, 15): the first time is kept, a slower one is not,
            // a faster one is, and the medal follows the kept time.
            Action<float> complete = seconds => { Do("contact End"); SetElapsed(seconds); Do("wait 1.5"); };
            Action restart = () => Do("press RightArrow", "wait 0.5", "press Return", "wait 1");
            LevelInfo rolling = new LevelInfo { name = "Rolling" };
            Do("device Keyboard");
            complete(12f);
            Assert.Contains("label Caption Label: Best Time: 12.00", Screen());
            Assert.Contains("sprite Award Sprite: medal_bronze", Screen());
            Assert.Equal(12f, rolling.BestTime);
            restart();
            complete(14f);
            Assert.Contains("label Current Time Label: 14.00", Screen());
            Assert.Contains("label Caption Label: Best Time: 12.00", Screen());
            Assert.Contains("sprite Award Sprite: medal_bronze", Screen());
            Assert.Equal(12f, rolling.BestTime);
            restart();
            complete(5f);
            Assert.Contains("label Caption Label: Best Time: 5.00", Screen());
            Assert.Contains("sprite Award Sprite: medal_gold", Screen());
            Assert.Equal(5f, rolling.BestTime);
            Assert.Equal(LevelInfo.AwardType.Gold, rolling.Award);
            NoExceptions();
        }

        [Fact]
        public void TheNextLevelLoadsAtOnceOrAfterItsSplashAndNothingFollowsTheLastOfACollection()
        {
            StartFirstLevel();
            LevelManager levels = LevelManager.Instance;
            LevelCollection tutorials = levels.CurrentLevel.levelCollection;
            levels.LoadLevel(tutorials[1]);
            Do("frames 2");

            // The third tutorial has no start splash: it loads at once. (The completed menu's Next
            // shows a level's start splash first.)
            Assert.True(levels.LoadNextLevel());
            Do("frames 2");
            Assert.Equal("Shrinking", levels.CurrentLevel.name);
            Assert.Equal("Level Shrinking(Clone)", Level.name);

            levels.LoadLevel(tutorials[3]);
            Do("frames 2");

            // The last: nothing loads, and the completed menu's Next goes to the level select.
            GameObject last = Level;
            Assert.False(levels.LoadNextLevel());
            Do("frames 2");
            Assert.Same(last, Level);
            Assert.Equal("Braking", levels.CurrentLevel.name);
            Do("contact End", "wait 1.5", "press Return", "wait 1");
            Assert.Null(UnityEngine.Object.FindObjectOfType<InGameCompletedMenu>());
            Assert.True(UnityEngine.Object.FindObjectOfType<LevelSelectMenu>() != null);
            Assert.Contains("label Title: Braking", Screen());
            NoExceptions();
        }

        [Fact]
        public void SoundsAreFoundByNameTheFirstOfTwinsWinsAndAnUnknownNameIsNullWithAWarning()
        {
            SoundEvent first = new SoundEvent { name = "Bounce", clip = AudioClip.Create("bounce_a", 0.3f) };
            SoundEvent twin = new SoundEvent { name = "Bounce", clip = AudioClip.Create("bounce_b", 0.3f) };
            SoundEvent end = new SoundEvent { name = "End", clip = AudioClip.Create("end", 2f) };
            SoundCollection sounds = Make<SoundCollection>(c => c.sounds = new[] { first, twin, end });
            Assert.Same(first, sounds["Bounce"]);
            Assert.Same(end, sounds["End"]);
            Assert.Contains("multiple sound events with the name 'Bounce'", Log.ToString());
            Assert.Null(sounds["Missing"]);
            Assert.Contains("Warning: Tried to acces SoundEvent 'Missing'", Log.ToString());
        }
    }
}
