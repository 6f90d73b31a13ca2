/*
 * Checks game behaviour that needs only the engine, by building small object graphs in code and
 * advancing the engine host by frames or simulated seconds. Areas covered: strip loopers that move
 * middle scenes ahead of the player, a gate trigger, background scrolling and scene switching,
 * animator speed presets, the sound manager's players, menu stacks and help paging, player stat
 * collections, and bone attachment with shader reload. Go and Strip build the objects, and Pass
 * moves the goose through x positions, stepping 0.1 s at each. Xs and Shown read world positions
 * and active flags for the assertions. Most tests end by checking that no error was logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GooseGame.Example;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Ani = AniMatrixController;

namespace GooseGame.Tests
{
    /// <summary>Scene looping, animation speed, sound, menus, player stats and rigs: the parts that need only the engine.</summary>
    public class EngineOnlyTests : GameTest
    {
        static GameObject Go(string name, GameObject parent = null, float x = 0f)
        {
            // Sets the x position relative to the parent, so a scene's x is an offset from its
            // strip.
            GameObject go = Scenes.Make(name, parent);
            go.transform.localPosition = new Vector3(x, 0f, 0f);
            return go;
        }

        static GameObject Goose(float x = 0f) { GameObject g = Go("Goose", null, x); g.tag = "Player"; return g; }

        /// <summary>A strip as a level's: start, a middle scene holding the loop trigger, end, 40 apart.</summary>
        static T Strip<T>(string name, GameObject parent, int limit, float x = 0f, bool end = true) where T : Component, new()
        {
            GameObject strip = Go(name, parent, x);
            Go("StartScene", strip);
            // The trigger sits inside the middle scene at 40, so it moves with that scene whenever
            // the looper moves it.
            GameObject trigger = Go("LoopTrigger", Go("MiddleScene", strip, 40f));
            trigger.AddComponent<BoxCollider>();
            // With end set to false the strip has no EndScene, for the case where the looper
            // builds the end from the middle scene.
            if (end) Go("EndScene", strip, 80f);
            // dynamic lets one builder set loopTrigger and loopLimit on both looper types, since
            // both have those members.
            dynamic looper = strip.AddComponent<T>();
            looper.loopTrigger = trigger.transform;
            looper.loopLimit = limit;
            return (T)looper;
        }

        static float[] Xs(IEnumerable<Transform> ts) => ts.Select(t => t.position.x).ToArray();

        /// <summary>
        /// dynamic accepts game objects, transforms and menus alike, as each exposes gameObject.
        /// </summary>
        static bool[] Shown(IEnumerable<dynamic> os) => os.Select(o => (bool)o.gameObject.activeSelf).ToArray();

        static void Pass(GameObject goose, params float[] xs)
        {
            // Each position is held for 0.1 s, so the loopers see the goose there before it jumps
            // to the next one.
            foreach (float x in xs) { goose.transform.position = new Vector3(x, 0f, 0f); EngineHost.Step(0.1f); }
        }

        // scene looping

        [Fact]
        public void MiddleScenesLeapfrogAheadOfThePlayerUpToTheLoopLimit()
        {
            GameObject goose = Goose(), group = Go("Strips"), pool = Go("ScenePool");
            SeamlessLooperScript forest = Strip<SeamlessLooperScript>("Forest", group, 6);
            for (int i = 1; i <= 4; i++) Go("Trees" + i, pool);
            forest.gameObject.AddComponent<LevelSceneManager>().levelScenes = pool;
            SeamlessLooperScript winter = Strip<SeamlessLooperScript>("Winter", group, 0);
            // The 10 is the gap between one strip's end and the next strip's start, which the
            // check at the end of the test confirms.
            group.AddComponent<SeamlessGroupScript>().intervalOffset = new List<float> { 10f };
            EngineHost.Frame();

            // Two copies of the middle scene, each with its own loop trigger, and a pool scene in each.
            Transform[] middle = forest.getLoadedScenes();
            Func<string> trees = () => string.Join(" ", middle.Select(m => m.GetChild(1).name)) + " | " + pool.transform.GetChild(0).name;
            Assert.Equal(new[] { 40f, 80f, 120f }, Xs(middle));
            Assert.Equal("Trees1 Trees2 Trees3 | Trees4", trees());
            // Forest's middle scenes sit at 40, 80 and 120, and its end one interval further at
            // 160. Adding the offset of 10 puts Winter at 170.
            Assert.Equal(170f, winter.transform.position.x);

            // Passing a scene sends the one behind past the last, which is hidden and takes the next pool scene;
            // three changes fit the limit (3 + changes < 6), so 210 and 250 move nothing.
            Pass(goose, 50f, 90f, 130f, 170f, 210f, 250f);
            // Passing 50 hides the forest's start scene.
            Assert.False(forest.transform.Find("StartScene").gameObject.activeSelf);
            // After three changes: 40 goes to 160, 80 to 200 and 120 to 240.
            Assert.Equal(new[] { 160f, 200f, 240f }, Xs(middle));
            Assert.Equal(new[] { true, true, false }, Shown(middle));
            // Each moved copy gave its pool scene back and took the next one, so Trees4, Trees1
            // and Trees2 are in use and Trees3 is left.
            Assert.Equal("Trees4 Trees1 Trees2 | Trees3", trees());
            // The end stays one interval past the last middle scene, and the next strip follows it.
            Assert.Equal(280f, forest.getEndScene().position.x);
            Assert.Equal(forest.getEndScene().position.x + 10f, winter.transform.position.x);
            NoErrors();
        }

        [Fact]
        public void LooperLoopsOnlyAboveThreeUntilItsBudgetIsSpentOrItIsStopped()
        {
            Goose(-100f);
            // Small has limit 3, which allows no change at all. The big looper has limit 5.
            SeamlessLooperScript small = Strip<SeamlessLooperScript>("Small", null, 3), looper = Strip<SeamlessLooperScript>("Big", null, 5);
            // Two scenes, off the origin as a chained strip is: the end is a copy of the middle one.
            SeamlessLooperScript two = Strip<SeamlessLooperScript>("Two", null, 4, 100f, false);
            EngineHost.Frame();
            Transform[] s = looper.getLoadedScenes(), t = two.getLoadedScenes();
            // changeScene reports whether it moved a scene. null is passed as its second argument
            // throughout.
            Func<SeamlessLooperScript, Transform, bool> change = (l, scene) => l.changeScene(scene.gameObject, null);

            // Limit 3 refuses even the first change.
            Assert.False(change(small, small.getLoadedScenes()[1]));
            Assert.True(change(looper, s[1]));
            looper.stopLoop = true;
            // stopLoop refuses without spending the budget: once it is cleared, the change on s[2]
            // goes through.
            Assert.False(change(looper, s[2]));
            looper.stopLoop = false;
            Assert.True(change(looper, s[2]));
            // Limit 5 allows two changes, since 3 + 0 < 5 and 3 + 1 < 5 but 3 + 2 is not less than
            // 5.
            Assert.False(change(looper, s[0]));
            // Setting the same limit again allows another change, so SetLoopLimit resets the
            // count.
            looper.SetLoopLimit(5);
            Assert.True(change(looper, s[0]));
            // Each change sends the scene behind the given one past the last. s[0] moves to 160,
            // s[1] to 200, and s[2], behind s[0] by wrap-around, to 240.
            Assert.Equal(new[] { 160f, 200f, 240f }, Xs(s));

            // The strip is at 100, so its scenes sit at 140, 180 and 220, with the built end at
            // 260.
            Assert.Equal(new[] { 140f, 180f, 220f, 260f }, Xs(t.Append(two.getEndScene())));
            // It stays one interval past the last middle scene (as a sibling of the scenes it follows).
            Assert.True(change(two, t[1]));
            // Changing on t[1] sends t[0] from 140 to 260, and the end follows from 260 to 300.
            Assert.Equal(new[] { 260f, 300f }, Xs(new[] { t[0], two.getEndScene() }));
            NoErrors();
        }

        [Fact]
        public void GateChangesOncePerPassAndRearmsOnTheRight()
        {
            // A gate (at 80) in a middle scene asks the looper two levels up: entering from the left changes once,
            // staying blocks, only leaving on the right re-arms. Each change moves scene 0 on by 40.
            Goose(-100f);
            SeamlessLooperScript looper = Strip<SeamlessLooperScript>("Strip", null, 9);
            EngineHost.Frame();
            // The gate is a child of middle scene 1 at 80, and the body is a separate object moved
            // for each event.
            GameObject gate = Go("Gate", looper.getLoadedScenes()[1].gameObject), body = Go("GooseCollider");
            gate.AddComponent<SeamlessTriggerScript>();
            EngineHost.Frame();
            string seen = "";
            foreach (string step in "Enter70 Exit75 Enter70 Exit90 Enter90 Stay85 Exit75 Enter70 Exit90 Enter70".Split(' '))
            {
                // The last two characters give the x position, and the rest is the trigger event
                // passed to EngineHost.Trigger.
                body.transform.position = new Vector3(float.Parse(step[^2..]), 0f, 0f);
                EngineHost.Trigger(body, gate, step[..^2]);
                seen += looper.getLoadedScenes()[0].position.x + " ";
            }
            // Enter70 changes once, moving scene 0 from 40 to 160. Exit75 leaves on the left, so
            // the next Enter70 is blocked. Exit90 re-arms, but Enter90 comes from the right and
            // Stay85 blocks, so Enter70 after Exit75 does nothing. A last Exit90 re-arms, and the
            // final Enter70 moves scene 0 to 200.
            Assert.Equal("160 160 160 160 160 160 160 160 160 200 ", seen);
            NoErrors();
        }

        [Fact]
        public void OldLooperHasOneTriggerAndNoLimit()
        {
            GameObject goose = Goose();
            SeamlessLooperScriptOld old = Strip<SeamlessLooperScriptOld>("Old", null, 3);
            // Below a limit of 2 there is nothing to loop: passing the trigger moves nothing.
            SeamlessLooperScriptOld none = Strip<SeamlessLooperScriptOld>("None", null, 0), one = Strip<SeamlessLooperScriptOld>("One", null, 1);
            EngineHost.Frame();
            Transform[] s = old.getLoadedScenes();
            // Its trigger is scene 0's: passing it hides the start; the copies' triggers have no listener.
            Pass(goose, 50f, 90f, 130f);
            Assert.False(old.transform.GetChild(0).gameObject.activeSelf);
            // The old looper has no limit, so both further changes succeed although its loopLimit
            // is 3.
            Assert.True(old.changeScene(s[1].gameObject, null) && old.changeScene(s[2].gameObject, null));
            Assert.Equal(new[] { 160f, 200f, 120f }, Xs(s));
            // An object that is not one of the looper's scenes is refused.
            Assert.False(old.changeScene(goose, null));
            // The end sits one interval past the furthest scene: 200 + 40 = 240.
            Assert.Equal(240f, old.getEndScene().position.x);
            // Limit 0 refuses even scene 0.
            Assert.False(none.changeScene(none.getLoadedScenes()[0].gameObject, null));
            // Limit 1 leaves two middle scenes, at 40 and 80, with the end at 120.
            Assert.Equal(new[] { 40f, 80f, 120f }, Xs(one.getLoadedScenes().Append(one.getEndScene())));
            NoErrors();
        }

        [Fact]
        public void BackgroundScrollsAndScenesSwitchOneAtATime()
        {
            Go("InGameLevelController");
            PlayerControllerScript player = Goose().AddComponent<PlayerControllerScript>();
            player.enabled = false;
            player.forwardSpeedOffset = 10f;
            GameObject sky = Go("Sky", null, 5f);
            sky.AddComponent<SeamlessBackgroundScript>();
            EngineHost.Step(10 * EngineHost.frameTime);
            Time.timeScale = 0f;
            EngineHost.Step(0.5f);
            Assert.Equal(4f, sky.transform.position.x, 3);

            // A starts active, while Make with false creates B and C inactive.
            GameObject[] scenes = { Go("A"), Scenes.Make("B", null, false), Scenes.Make("C", null, false) };
            SceneControllerScript one = Go("Scenes").AddComponent<SceneControllerScript>();
            one.levelScenes = scenes;
            one.ActivateScene(2);
            // Next from the last index wraps to 0, and the scene shown before is switched off, so
            // only A stays active.
            one.activateNextScene();
            Assert.Equal(new[] { true, false, false }, Shown(scenes));

            SceneWorldSwitcher switcher = Go("WorldGate").AddComponent<SceneWorldSwitcher>();
            switcher.fromScenes = new[] { scenes[0], scenes[1] };
            switcher.toScenes = new[] { scenes[1], scenes[2] };
            // An object other than the player entering switches nothing.
            EngineHost.Trigger(Go("Rock"), switcher.gameObject, "Enter");
            Assert.True(scenes[0].activeSelf);
            // The player entering switches the from-scenes off and the to-scenes on. B is in both
            // lists and ends active, so switching on comes after switching off.
            EngineHost.Trigger(player.gameObject, switcher.gameObject, "Enter");
            Assert.Equal(new[] { false, true, true }, Shown(scenes));
            NoErrors();
        }

        // animation speed control

        static Ani.SPEED_T Preset(string name, float rate, bool onTrigger = false) => new Ani.SPEED_T { presetName = name, changeRate = rate, applyOnTrigger = onTrigger };

        [Fact]
        public void AnimatorSpeedIsTheStateBaseScaledByPresetsWithPlaybackReported()
        {
            GameObject bear = Go("Bear");
            Animator anim = Go("Model", bear).AddComponent<Animator>();
            Ani ani = bear.AddComponent<Ani>();
            // The Animator is on the child Model, not on the object that holds the controller.
            ani.childActor = true;
            ani.defaultSpeed = 0.5f;
            ani.generalSpeedPresets = new List<Ani.SPEED_T> { Preset("Angry", 50f) };
            ani.stateSpeedOptions = new List<Ani.STATE_T> { new Ani.STATE_T { name = "Walk", baseSpeed = 2f, changeRate = 25f } };
            List<float> rates = new List<float>();
            ani.OnStatePlaybackRate += (state, rate) => rates.Add(state == "Walk" ? rate : -1f);
            anim.Play("Base Layer.Walk");
            EngineHost.Step(1f);
            // (2 + 25%) x 1.5 over several loops: the state's change does not compound.
            Assert.Equal(3.75f, anim.speed, 3);
            // The Walk rate is reported on every frame as a value from 0 that peaks between 90 and
            // 100 in each loop.
            Assert.True(rates.Count > 40 && rates.Min() >= 0f && rates.Max() is > 90f and < 100f);
            anim.Play("Idle");
            EngineHost.Step(0.1f);
            // Idle has no state option, so it starts from defaultSpeed: 0.5 × 1.5 from Angry =
            // 0.75.
            Assert.Equal(0.75f, anim.speed, 3);
            NoErrors();
        }

        [Fact]
        public void PresetsCompoundAndATriggeredOneLastsItsDurationFromALoopStart()
        {
            Animator anim = Go("Bear").AddComponent<Animator>();
            Ani ani = anim.gameObject.AddComponent<Ani>();
            ani.stateSpeedOptions = new List<Ani.STATE_T>();
            ani.generalSpeedPresets = new List<Ani.SPEED_T> { Preset("Fast", 50f), Preset("Faster", 50f), Preset("Rage", 0f, true) };
            bool ended = false;
            ani.Preset("Rage").OnEndEvent = new UnityEvent();
            ani.Preset("Rage").OnEndEvent.AddListener(() => ended = true);
            anim.Play("Run");
            EngineHost.Step(0.2f);
            // Fast and Faster each add 50%: 1 × 1.5 × 1.5 = 2.25. Rage at 0% and untriggered
            // changes nothing.
            Assert.Equal(2.25f, anim.speed, 3);
            ani.Preset("Rage").IncreaseBy(100f, 1);
            EngineHost.Step(0.05f);
            // The triggered preset waits for the next loop start, so 0.05 s later the speed is
            // unchanged.
            Assert.Equal(2.25f, anim.speed, 3);
            EngineHost.Step(0.5f);
            // Rage at 100% doubles the speed: 2.25 × 2 = 4.5.
            Assert.Equal(4.5f, anim.speed, 3);
            EngineHost.Step(1.2f);
            // Once its duration has run, Rage ends, its end event fires and the speed falls back
            // to 2.25.
            Assert.True(ended && Math.Abs(anim.speed - 2.25f) < 1e-3);

            // The inspector's buttons call the methods their attributes name, with the field's value when asked.
            ani.removePreset = 2;
            foreach (string field in new[] { "newPreset", "removePreset" })
            {
                FieldInfo f = typeof(Ani).GetField(field);
                ButtonAttribute button = f.GetCustomAttribute<ButtonAttribute>();
                typeof(Ani).GetMethod(button.methodName, button.flags).Invoke(ani, button.useValue ? new[] { f.GetValue(ani) } : null);
            }
            Assert.Equal(new[] { "Fast", "Faster", null }, ani.generalSpeedPresets.Select(p => p.presetName));
            // Removing a preset resets the index field to 0.
            Assert.Equal(0, ani.removePreset);
            NoErrors();
        }

        [Fact]
        public void PresetsWaitForTheirStartOrTriggerReportToTheControllerAndDurationZeroLasts()
        {
            Animator anim = Go("Bear").AddComponent<Animator>();
            Ani ani = anim.gameObject.AddComponent<Ani>();
            ani.stateSpeedOptions = new List<Ani.STATE_T>();
            Ani.SPEED_T late = Preset("Late", 100f), held = Preset("Held", 50f, true);
            // Late waits 1 s before it applies its 100%, then lasts 2 s.
            late.timeToStart = 1f;
            late.duration = 2;
            ani.generalSpeedPresets = new List<Ani.SPEED_T> { late, held };
            List<string> events = new List<string>();
            ani.OnPresetPlayStart += name => events.Add(name + " start");
            ani.OnPresetPlayEnd += name => events.Add(name + " end");
            anim.Play("Run");
            EngineHost.Step(0.5f);
            // Neither the preset waiting 1 s nor the untriggered one of duration 0 applies yet.
            Assert.Equal(1f, anim.speed, 3);
            EngineHost.Step(1f);
            // By 1.5 s Late applies: 1 × 2 = 2.
            Assert.Equal(2f, anim.speed, 3);
            held.Trigger();
            EngineHost.Step(1f);
            // Late and Held both apply: 2 × 1.5 = 3.
            Assert.Equal(3f, anim.speed, 3);
            EngineHost.Step(2f);
            // Late ends after its 2 s; Held, of duration 0, stays on with no end.
            Assert.Equal(1.5f, anim.speed, 3);
            Assert.Equal(new[] { "Late start", "Held start", "Late end" }, events);
            NoErrors();
        }

        // sound

        static AudioClip Clip(float seconds) => AudioClip.Create("clip", (int)(44100 * seconds), 1, 44100, false);

        /// <summary>The screens' sound object: three effect players, then the music player.</summary>
        static AudioSource[] Players()
        {
            // Builds the screens' sound object, and one frame lets it set up its players.
            Scenes.SoundManagerObject();
            EngineHost.Frame();
            return Find("SoundManager").GetComponents<AudioSource>();
        }

        [Fact]
        public void MusicPlaysThreeEffectsOverlapAndTheFadeCountsRealSeconds()
        {
            AudioSource[] players = Players();
            AudioSource music = players[3];
            AudioClip song = Clip(10f);
            SoundManager.PlayBackgroundMusic(song, 0.6f);
            Assert.True(music.isPlaying && music.clip == song && music.volume == 0.6f);
            for (int i = 0; i < 3; i++) SoundManager.PlaySoundEffects(Clip(0.5f), 1f, 1f);
            // All three effect players are busy, so this 10 s clip is dropped: a second later none
            // of them plays.
            SoundManager.PlaySoundEffects(Clip(10f), 1f, 1f);
            Assert.All(players, p => Assert.True(p.isPlaying));
            EngineHost.Step(1f);
            Assert.DoesNotContain(players.Take(3), p => p.isPlaying);

            // Paused game: the fade takes 0.15 a real second, then stops the music and puts its volume back.
            Time.timeScale = 0f;
            SoundManager.FadeMusicVolume(4f);
            EngineHost.Step(2.5f);
            Assert.Equal(0.3f, music.volume, 3);
            EngineHost.Step(2f);
            // Once the 4 s fade ends, the music stops and its volume goes back to 0.6 for the next
            // track.
            Assert.False(music.isPlaying);
            Assert.Equal(0.6f, music.volume);
            NoErrors();
        }

        [Fact]
        public void StoredChoicesHoldAndTheTrackAskedForWhileOffResumes()
        {
            // Marks sound as initialized, so the stored on and off choices below are read instead
            // of defaults.
            PlayerPrefs.SetInt("mommygoose.is_sound_initialized", 1);
            PlayerPrefs.SetInt("mommygoose.soundfx_enabled", 1);
            PlayerPrefs.SetInt("mommygoose.musicbg_enabled", 0);
            AudioSource[] players = Players();
            AudioSource music = players[3];
            Assert.True(SoundManager.isMusicBgOff && !SoundManager.isSoundFxOff);
            AudioClip song = Clip(10f);
            SoundManager.PlayBackgroundMusic(song, 0.6f);
            // Music is off, so the track is kept but not played.
            Assert.False(music.isPlaying);
            // Turning music back on starts the kept track.
            SoundManager.isMusicBgOff = false;
            Assert.True(music.isPlaying && music.clip == song);

            SoundManager.PlaySoundEffects(Clip(5f), 1f, 1f);
            SoundManager.isSoundFxOff = true;
            SoundManager.PlaySoundEffects(Clip(5f), 1f, 1f);
            // Turning effects off stops the effect already playing, and the next one does not
            // start.
            Assert.False(players[0].isPlaying || players[1].isPlaying);

            // A new track cancels a fade under way.
            SoundManager.FadeMusicVolume(1f);
            EngineHost.Step(0.5f);
            SoundManager.PlayBackgroundMusic(song, 0.4f);
            EngineHost.Step(2f);
            // Had the fade gone on, the music would have stopped by now.
            Assert.True(music.isPlaying && music.volume == 0.4f);
            NoErrors();
        }

        // menus and help

        [Fact]
        public void HelpOpensOverTheMainMenuPagesThroughAndExitsBack()
        {
            EngineHost.OpenScene("MainScreen");
            EngineHost.Frame();
            MenuManager menus = Find("MainUI").GetComponent<MenuManager>();
            Menu main = menus.CurrentMenu, help = menus.transform.Find("HelpMenu").GetComponent<Menu>();
            HelpHandler pages = help.GetComponent<HelpHandler>();
            RectTransform strip = help.transform.Find("HelpPages").GetComponent<RectTransform>();
            Assert.True(main.IsOpen);
            menus.SetParent(main);
            // With main set as parent, showing help opens it and tells main's animator to close.
            menus.ShowMenu(help);
            Assert.True(help.IsOpen && !main.GetComponent<Animator>().GetBool("IsOpen"));
            EngineHost.Step(5.5f);
            // After 5.5 s the closed main menu is deactivated.
            Assert.False(main.gameObject.activeSelf);
            // A menu takes input only in its animator's Open state.
            Assert.False(help.GetComponent<CanvasGroup>().interactable);
            help.GetComponent<Animator>().Play("Open");
            EngineHost.Frame();
            Assert.True(help.GetComponent<CanvasGroup>().interactable);

            // Seven pages one screen wide; the filter puts the bar back on page one the first time it moves.
            Assert.Equal(1280f * 6, strip.sizeDelta.x);
            Func<string> buttons = () => string.Join(" ", new[] { pages.btnLeft, pages.btnRight, pages.btnExit }.Select(b => b.activeSelf ? b.name : "-"));
            // On page one, only the right button shows.
            Assert.Equal("- HelpRight -", buttons());
            pages.GotoRight();
            EngineHost.Frame();
            Assert.Equal(0f, pages.scrollBar.value);
            for (int i = 0; i < 7; i++) { pages.GotoRight(); EngineHost.Frame(); }
            // Moving right past the last page keeps the bar at 1, showing only the left and exit
            // buttons.
            Assert.Equal(1f, pages.scrollBar.value);
            Assert.Equal("HelpLeft - HelpExit", buttons());
            pages.GotoLeft();
            Screen.SetResolution(800, 480);
            EngineHost.Frame();
            // One page back from the end all three buttons show, and after the resize the strip
            // width follows the 800 px screen.
            Assert.Equal("HelpLeft HelpRight HelpExit", buttons());
            Assert.Equal(800f * 6, strip.sizeDelta.x);

            menus.ExitMenu();
            // ExitMenu goes back to the parent, reactivating main and closing help.
            Assert.True(main.gameObject.activeSelf && menus.CurrentMenu == main && !help.IsOpen);
            NoErrors();
        }

        [Fact]
        public void LevelMenusBringTheExitLevelMenuAndAParentServesOneMenu()
        {
            GameObject ui = Go("GameMenus");
            MenuManager menus = ui.AddComponent<MenuManager>();
            Menu start = Scenes.MakeMenu("StartLevelMenu", ui), pause = Scenes.MakeMenu("PauseLevelMenu", ui), store = Scenes.MakeMenu("StoreMenu", ui);
            menus.ExitLevelMenu = Scenes.MakeMenu("ExitLevelMenu", ui);
            List<string> shown = new List<string>(), hidden = new List<string>();
            menus.OnShowMenu += m => shown.Add(m.name);
            menus.OnHideMenu += m => hidden.Add(m.name);
            EngineHost.Frame();

            menus.ShowMenu(store);
            // StoreMenu is not a level menu, so ExitLevelMenu stays closed.
            Assert.False(menus.ExitLevelMenu.IsOpen);
            menus.SetParent(store);
            menus.ShowMenu(start);
            // The menu shown after SetParent takes the parent, and the parent serves only that one
            // menu, so pause gets none.
            Assert.True(menus.ExitLevelMenu.IsOpen && start.ParentMenu == store);
            menus.ShowMenu(pause);
            Assert.Null(pause.ParentMenu);
            menus.ExitMenu();
            // Exiting the pause menu also closes ExitLevelMenu.
            Assert.False(menus.ExitLevelMenu.IsOpen);
            menus.CurrentMenu = start;
            menus.ExitMenu();
            // Exiting start reopens its parent, store, and makes it current.
            Assert.True(store.IsOpen && menus.CurrentMenu == store);
            // Each show and each exit raised its event in order. Exiting pause and then start each
            // raised a hide.
            Assert.Equal("StoreMenu StartLevelMenu PauseLevelMenu | PauseLevelMenu StartLevelMenu", string.Join(" ", shown) + " | " + string.Join(" ", hidden));

            // Closed menus hide after five real seconds, paused or not, unless opened again meanwhile.
            Time.timeScale = 0f;
            menus.ShowMenu(start);
            menus.ShowMenu(store);
            EngineHost.Step(5.5f);
            // Store, opened last, stays active. Start, closed when store opened, and pause are
            // hidden after 5.5 s.
            Assert.Equal(new[] { true, false, false }, Shown(new[] { store, start, pause }));
            NoErrors();
        }

        // player stats

        [Fact]
        public void StatsKeepNamedIntsFloatsAndObjectsOfTheTypeFirstStored()
        {
            PlayerStatInfo stats = new PlayerStatInfo();
            PlayerStatInfo.ItemCollection_t items = stats.collectedItems;
            items.Add("coins", 10);
            items.IncrementValue("coins", 5);
            items.IncrementValue("coins");
            items.DecrementValue("coins", 2);
            // coins: 10 + 5 + 1 − 2 − 1 = 13, since increment and decrement default to a step of
            // 1.
            items.DecrementValue("coins");
            items.Add("time", 2.1f);
            items.IncrementValue("time", 0.5f);
            items.Add("level", "Level01");
            items.Update("level", "Level02");
            Assert.Equal(2.6f, items.FloatValue("time"), 4);
            // time holds 2.6 but prints as 3, so ToString writes floats rounded.
            Assert.Equal("coins: 13\ntime: 3\nlevel: Level02\n", items.ToString());

            // Adding a known name sets it; any change to an unknown name creates it with the value as given.
            items = stats.levelInfos;
            items.Subtrack("lives", 3);
            items.Add("lives", 1);
            items.Update("stars", 2);
            items.Subtrack("secs", 1.5f);
            // Subtrack on the unknown lives creates 3 as given, then Add on the known name sets it
            // to 1. Reading an unknown name gives 0 without creating it, as the count of 3 shows.
            Assert.Equal(new[] { 1, 2, 0 }, new[] { items.IntValue("lives"), items.IntValue("stars"), items.IntValue("none") });
            Assert.Equal(1.5f, items.FloatValue("secs"));
            Assert.Equal(3, items.Count());
            // secs holds a float, so an int increment throws. lives holds an int, so reading it as
            // a float throws.
            Assert.Throws<InvalidCastException>(() => items.IncrementValue("secs", 1));
            Assert.Throws<InvalidCastException>(() => items.FloatValue("lives"));
            items.Clear();
            // An empty collection prints as an empty string.
            Assert.Equal("", items.ToString());
        }

        // rig and materials

        [Fact]
        public void BonesJoinTheTargetSkeletonAndShadersAreRefreshed()
        {
            GameObject goose = Go("GooseRig", null, 10f), hat = Go("HatRig", null, 50f);
            // The goose skeleton is Hips, Spine, Head, with Head at local x 2.
            Go("Head", Go("Spine", Go("Hips", goose)), 2f);
            // The hat has two bones named Head. The first is at world x 51.
            GameObject head = Go("Head", hat, 1f), spare = Go("Head", hat);
            MeshAttachController attach = hat.AddComponent<MeshAttachController>();
            attach.source = hat.transform;
            attach.target = goose.transform;

            // Materials loaded with stale copies of the shaders; only a shader the engine knows can replace one.
            Shader live = Shader.Create("Mobile/Diffuse"), missing = new Shader { name = "Custom/Missing" };
            Material feathers = new Material(new Shader { name = "Mobile/Diffuse" }), odd = new Material(missing);
            goose.AddComponent<SkinnedMeshRenderer>().materials = new[] { feathers, odd };
            goose.AddComponent<MaterialReloader>();
            EngineHost.Frame();

            // Each target bone takes the first source bone of its name, which keeps its place in the world.
            Transform targetHead = attach.ScanMesh(goose.transform, "Head");
            Assert.True(head.transform.parent == targetHead && spare.transform.parent == hat.transform);
            // The moved bone keeps its world x of 51 after reparenting.
            Assert.Equal(51f, head.transform.position.x);
            // There is no bone named Tail, so the scan returns null.
            Assert.Null(attach.ScanMesh(goose.transform, "Tail"));
            // feathers takes the live Mobile/Diffuse shader, and odd keeps the Custom/Missing
            // shader the engine lacks.
            Assert.True(feathers.shader == live && odd.shader == missing);
            NoErrors();
        }
    }
}
