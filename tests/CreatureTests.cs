/*
 * Drives the example game's creature scripts through EngineHost, building each creature by hand in
 * the first level and checking what the scripts do in response: the animator bools they set, the
 * objects they show, hide, clone and destroy, and the positions those objects reach. xUnit makes a
 * new instance for each test, so the constructor's download, scene load and 0.2 s step run before
 * every one. A test moves a creature or the goose, advances time with Frame, Step or FixedStep,
 * and then plays the next animator state by name itself, so the script next sees the state it
 * waits for. Each test ends by calling NoErrors.
 */
using System;
using System.Collections.Generic;
using GooseGame.Example;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Object = UnityEngine.Object;

namespace GooseGame.Tests
{
    /// <summary>
    /// The creatures, each built in the example's first level (goose at (0, 4), level UI loaded) as a
    /// level places it. The test plays each animator's state as its controller asset would on the
    /// triggers and bools the script sets.
    /// </summary>
    public class CreatureTests : GameTest
    {
        /// <summary>
        /// The level's goose, looked up by name once the scene has run; several tests move it to
        /// change the distance the creatures measure to it.
        /// </summary>
        readonly GameObject goose;

        public CreatureTests()
        {
            Downloaded("forest");
            // The 0.2 s step lets the freshly opened scene run before Find looks up the goose.
            EngineHost.OpenScene("Level01");
            EngineHost.Step(0.2f);
            goose = Find("Goose");
        }

        /// <summary>
        /// Position is set in world space after parenting, so a child still lands at (x, y, 0)
        /// whatever its parent's transform is.
        /// </summary>
        static GameObject Make(string name, float x, float y, GameObject parent = null, bool active = true)
        {
            GameObject go = Scenes.Make(name, parent, active);
            go.transform.position = new Vector3(x, y, 0f);
            return go;
        }

        /// <summary>A walker on a straight two-curve spline from the path's position, length units along x.</summary>
        static SplineWalker Walker(GameObject go, GameObject path, float length, float duration, SplineWalkerMode mode)
        {
            BezierSpline spline = path.AddComponent<BezierSpline>();
            spline.points = new Vector3[7];
            // Point i sits at length·i/6 on x; for a length of 10 the points are 0, 1.67, 3.33, 5,
            // 6.67, 8.33 and 10, which makes a straight line whose middle point lies halfway
            // along.
            for (int i = 0; i < 7; i++) spline.points[i] = new Vector3(length * i / 6f, 0f, 0f);
            SplineWalker walker = go.AddComponent<SplineWalker>();
            walker.spline = spline;
            walker.duration = duration;
            walker.mode = mode;
            return walker;
        }

        /// <summary>
        /// The condition is checked before each frame, so it can pass with no frame run; after 600
        /// frames the final assert fails the test rather than letting it loop forever.
        /// </summary>
        static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++) EngineHost.Frame();
            Assert.True(condition());
        }

        /// <summary>
        /// Passes when x is within 0.1 of the expected value: for 5, a reading of 4.95 passes and
        /// 5.2 fails.
        /// </summary>
        static void AtX(float x, GameObject go) { Assert.InRange(go.transform.position.x, x - 0.1f, x + 0.1f); }

        /// <summary>At least one physics step, where the creatures measure the goose.</summary>
        static void FixedStep() { EngineHost.Step(0.04f); }

        /// <summary>
        /// normalizedTime of the state playing on layer 0; the bear and net checks read it as the
        /// fraction of the animation played.
        /// </summary>
        static float AnimTime(Animator anim) { return anim.GetCurrentAnimatorStateInfo(0).normalizedTime; }

        /// <summary>A bear holding a throwable; its throw and strike animations report their progress through AniMatrix.</summary>
        static BearScript Bear(float x)
        {
            GameObject go = Make("Bear", x, 4f);
            go.AddComponent<Animator>();
            // The throwable is a child of the bear, one unit left and two up, with a kinematic
            // body; the tests expect it to be hidden when the bear wakes and shown again partway
            // through the throw.
            GameObject held = Make("Throwable", x - 1f, 6f, go);
            held.AddComponent<Rigidbody>().isKinematic = true;
            BearScript bear = go.AddComponent<BearScript>();
            bear.throwableObjects = new[] { held };
            // The claw is the collider the strike switches: the test expects it off during the
            // throw and on one frame into Bear.Palak.
            bear.boxColliders = new Collider[] { Make("Claw", x - 1f, 4f, go).AddComponent<BoxCollider>() };
            AniMatrixController matrix = go.AddComponent<AniMatrixController>();
            matrix.generalSpeedPresets = new List<AniMatrixController.SPEED_T>();
            // Bear.PulotHaboy is tied to OnPulotHaboy and Bear.Palak to OnMelleAttack, so each
            // handler receives that state's float while it plays; the general speed presets are
            // left empty.
            matrix.stateSpeedOptions = new List<AniMatrixController.STATE_T> { State("Bear.PulotHaboy", bear.OnPulotHaboy), State("Bear.Palak", bear.OnMelleAttack) };
            return bear;
        }

        static AniMatrixController.STATE_T State(string name, UnityAction<float> call)
        {
            // A base speed of 1 keeps the state at its normal rate, and the handler is attached as
            // a listener on the state's playback event.
            AniMatrixController.STATE_T state = new AniMatrixController.STATE_T { name = name, baseSpeed = 1f, OnPlaybackRateEvent = new AniMatrixController.StatePlaybackEvent() };
            state.OnPlaybackRateEvent.AddListener(call);
            return state;
        }

        [Fact]
        public void BearWakesThrowsAtTheGooseAndStrikes()
        {
            // At x 17 the bear is 17 from the goose at x 0, under the wake distance of 18, so one
            // fixed step sets bangon and hides the held throwable.
            BearScript bear = Bear(17f);
            Animator anim = bear.GetComponent<Animator>();
            GameObject held = bear.throwableObjects[0];
            FixedStep();
            Assert.True(anim.GetBool("bangon"));
            Assert.False(held.activeSelf);
            // The test plays Bear.Idle itself, as the controller asset would after waking, so the
            // next probe starts from idle.
            anim.Play("Bear.Idle");

            // At x 10 the goose lies inside the throw band of 6 to 16, so throw1 is set.
            bear.transform.position = new Vector3(10f, 4f, 0f);
            FixedStep();
            Assert.True(anim.GetBool("throw1"));
            anim.Play("Bear.PulotHaboy");
            Until(() => held.activeSelf);
            // The held object reappears at about half of PulotHaboy, while the claw stays off.
            Assert.InRange(AnimTime(anim), 0.4f, 0.6f);
            Assert.False(bear.boxColliders[0].enabled);
            Until(() => GameObject.Find("Throwable(Clone)") != null);
            // The clone appears later in the animation, between 0.75 and 0.9 of it, and the held
            // object is hidden again.
            Assert.InRange(AnimTime(anim), 0.75f, 0.9f);
            GameObject thrown = Find("Throwable(Clone)");
            // Recording the clone's start time lets the lifetime checks below step to exactly 4.9
            // s after it and then to 5.2 s.
            float thrownAt = Time.time;
            Assert.False(held.activeSelf);
            EngineHost.Frame();
            // One frame after it appears, the clone's body moves toward negative x, where the
            // goose is.
            Assert.True(thrown.GetComponent<Rigidbody>().velocity.x < 0f, "thrown toward the goose");
            Until(() => !anim.GetBool("throw1"));
            anim.Play("Bear.Idle");
            // Frames passed while throw1 was still set, yet exactly one clone exists.
            Assert.Single(EngineHost.ActiveObjects().FindAll(go => go.name == "Throwable(Clone)"));
            EngineHost.Step(thrownAt + 4.9f - Time.time);
            Assert.True(thrown != null);
            EngineHost.Step(0.3f);
            // The clone is still alive at 4.9 s and compares equal to null by 5.2 s, the engine's
            // null rule for destroyed objects.
            Assert.True(thrown == null, "the clone is destroyed after its lifetime");

            // At x 4 the goose is inside the strike band of 1.5 to 6, so palak2x is set, and one
            // frame into Bear.Palak the claw collider is on again.
            bear.transform.position = new Vector3(4f, 4f, 0f);
            FixedStep();
            Assert.True(anim.GetBool("palak2x"));
            anim.Play("Bear.Palak");
            EngineHost.Frame();
            Assert.True(bear.boxColliders[0].enabled);
            NoErrors();
        }

        [Fact]
        public void BearFarFromTheOriginThrowsUpTowardTheGoose()
        {
            // The goose is moved to -200 and the bear placed at -190, 10 to its right and inside
            // the throw band, so the throw is expected to go left and up even this far from the
            // origin.
            goose.transform.position = new Vector3(-200f, 4f, 0f);
            BearScript bear = Bear(-190f);
            Animator anim = bear.GetComponent<Animator>();
            FixedStep();
            anim.Play("Bear.Idle");
            // The first fixed step wakes the bear; the second, taken after Idle, sets the throw.
            FixedStep();
            anim.Play("Bear.PulotHaboy");
            Until(() => GameObject.Find("Throwable(Clone)") != null);
            EngineHost.Frame();
            Vector3 v = Find("Throwable(Clone)").GetComponent<Rigidbody>().velocity;
            Assert.True(v.x < 0f && v.y > 0f, "thrown up toward the goose, not " + v);
            NoErrors();
        }

        [Fact]
        public void EagleShowsAtTheTriggerHeightGrabsTheGooseAndTheRetryFollows()
        {
            // Path and eagle start inactive, and the test expects them still hidden after half a
            // second, while the goose is below the trigger.
            GameObject path = Make("EaglePath", 0f, 0f, null, false);
            GameObject eagleObject = Make("Agila", 0f, 0f, null, false);
            Animator anim = eagleObject.AddComponent<Animator>();
            anim.Play("Agila.Fly");
            // A length of -40 sends the eagle 40 units toward negative x, once, over 4 seconds.
            SplineWalker walker = Walker(eagleObject, path, -40f, 4f, SplineWalkerMode.Once);
            AgilaScript eagle = eagleObject.AddComponent<AgilaScript>();
            eagle.target = goose.transform;
            eagle.feet = Make("Feet", 0f, 0f, eagleObject).transform;
            AgilaPathScript pathScript = path.AddComponent<AgilaPathScript>();
            pathScript.agila = eagle;
            pathScript.speedToTarget = 5f;
            AgilaController controller = Make("EagleController", 0f, 0f).AddComponent<AgilaController>();
            controller.eaglePath = walker;
            controller.eagleTrigger = Make("EagleTrigger", 0f, 6f).transform;
            controller.eagleComponents = new[] { path, eagleObject };
            EngineHost.Step(0.5f);
            Assert.False(eagleObject.activeSelf);
            bool hiddenAtEnd = false;
            // Records whether the eagle was already hidden at the moment the walker reports the
            // end of its spline.
            walker.OnSplineEnd += delegate { hiddenAtEnd = !eagleObject.activeSelf; };

            // Raising the goose to y 6, the trigger's height, shows the eagle within one frame and
            // moves its path to x 20, 20 ahead of the goose.
            goose.transform.position = new Vector3(0f, 6f, 0f);
            EngineHost.Frame();
            Assert.True(eagleObject.activeSelf);
            AtX(20f, path);
            // Glide is set once the eagle is within 10 of the goose (read as 9.5 to 10), and grab
            // within 8 (7.5 to 8).
            Until(() => anim.GetBool("glide"));
            Assert.InRange(eagle.getTargetDistance(), 9.5f, 10f);
            anim.Play("Agila.Glide");
            Until(() => anim.GetBool("grab"));
            Assert.InRange(eagle.getTargetDistance(), 7.5f, 8f);
            anim.Play("Agila.Grab");
            PlayerControllerScript player = goose.GetComponent<PlayerControllerScript>();
            // After Agila.Grab the goose is captured, parented to the eagle's feet and held within
            // 1.6, and the path has risen above 6.5.
            Until(() => player.IsCaptured());
            Assert.True(anim.GetBool("grabfly"));
            Assert.InRange(eagle.getTargetDistance(), 1f, 1.6f);
            Assert.Same(eagle.feet, goose.transform.parent);
            Assert.True(path.transform.position.y > 6.5f, "the path eases toward the goose");

            // The retry menu is still absent 0.9 s after the capture and is open by 1.1 s.
            EngineHost.Step(0.9f);
            Assert.Null(GameObject.Find("LevelRetryMenu"));
            EngineHost.Step(0.2f);
            Assert.True(Find("LevelRetryMenu").GetComponent<Menu>().IsOpen);
            Until(() => hiddenAtEnd);
            NoErrors();
        }

        /// <summary>A hunter with its net, and the net gun's flight whose parts the controller shows and hides.</summary>
        GooseHunterController Hunter(float x)
        {
            GameObject hunterObject = Make("GooseHunter", x, 4f);
            hunterObject.AddComponent<Animator>().Play("GooseHunter.Idle");
            // The net is an inactive child of the hunter, one left and one up; its NetShootScript
            // is what the hunter is given.
            GameObject net = Make("Net", x - 1f, 5f, hunterObject, false);
            net.AddComponent<Animator>();
            GooseHunter hunter = hunterObject.AddComponent<GooseHunter>();
            hunter.Net = net.AddComponent<NetShootScript>();
            GooseHunterController controller = Make("HunterController", 0f, 0f).AddComponent<GooseHunterController>();
            GameObject netGun = Make("NetGun", x - 1f, 5f, null, false);
            // The hidden net gun walks a 20-unit path toward negative x in one second, starting at
            // x - 1 and height 5, the same point as the net.
            controller.netGun = Walker(netGun, Make("NetGunPath", x - 1f, 5f), -20f, 1f, SplineWalkerMode.Once);
            controller.gunNet = Make("GunNet", x - 1f, 5f).transform;
            // The net guide sits five left of the hunter at height 6; the distance test later
            // expects the gun net at the guide's x and y.
            controller.netGuide = Make("NetGuide", x - 5f, 6f).transform;
            controller.gooseHunter = hunter;
            controller.hunterComponents = new[] { netGun };
            return controller;
        }

        [Fact]
        public void HunterArmsShootsTheNetAndSitsDown()
        {
            GooseHunterController controller = Hunter(30f);
            GooseHunter hunter = controller.gooseHunter;
            Animator anim = hunter.GetComponent<Animator>();
            GameObject net = hunter.Net.gameObject, netGun = controller.hunterComponents[0];
            // Three seconds pass with the hunter at 30, outside the stand range of 24.
            EngineHost.Step(3f);

            // At 22.5 the hunter stands but the net stays hidden; at 21.5, inside 22, one fixed
            // step arms the net and sets shoot.
            hunter.transform.position = new Vector3(22.5f, 4f, 0f);
            EngineHost.Step(0.1f);
            Assert.True(anim.GetBool("stand"));
            Assert.False(net.activeSelf);
            hunter.transform.position = new Vector3(21.5f, 4f, 0f);
            FixedStep();
            Assert.True(net.activeSelf);
            Assert.True(anim.GetBool("shoot"));

            anim.Play("GooseHunter.Shoot");
            // The test calls NetGunFire itself right after Shoot starts; the net gun must show at
            // once.
            controller.NetGunFire();
            Assert.True(netGun.activeSelf);
            EngineHost.Frame();
            Animator netAnim = net.GetComponent<Animator>();
            Assert.True(netAnim.GetBool("shoot"));
            netAnim.Play("Net.Shoot");
            EngineHost.Step(0.5f);
            // Half a second into Net.Shoot the net's x scale is between 0.05 and 0.08.
            Assert.InRange(net.transform.localScale.x, 0.05f, 0.08f);
            Until(() => !net.activeSelf);
            // The net hides at 0.8 to 0.85 of its animation, and by then the hunter has been told
            // to sit down.
            Assert.InRange(AnimTime(netAnim), 0.8f, 0.85f);
            Assert.True(anim.GetBool("sit_down"));

            Until(() => !netGun.activeSelf);
            // The gun is moved to the origin before firing again, so the x of 29 proves that a
            // second shot restarts it at the start of its path rather than where it was left.
            netGun.transform.position = Vector3.zero;
            controller.NetGunFire();
            Assert.True(netGun.activeSelf);
            AtX(29f, netGun);
            NoErrors();
        }

        [Fact]
        public void KabugStallsOnTheGooseAndItsTriggerSendsItAhead()
        {
            GameObject path = Make("KabugPath", 10f, 4f);
            GameObject kabugObject = Make("Kabug", 10f, 4f);
            kabugObject.AddComponent<Animator>();
            // Kabug and its path start together at (10, 4), and the walker loops a 20-unit
            // leftward spline every four seconds.
            Walker(kabugObject, path, -20f, 4f, SplineWalkerMode.Loop);
            KabugScript kabug = kabugObject.AddComponent<KabugScript>();
            kabug.target = goose.transform;
            path.AddComponent<KabugPathScript>().kabug = kabug;
            // The trigger sits at x 40, well away from the kabug's loop.
            KabugTriggerHandler trigger = Make("KabugTrigger", 40f, 4f).AddComponent<KabugTriggerHandler>();
            trigger.targetKabugs = new[] { new KabugTriggerHandler.KABUG_T { model = kabugObject.transform, path = path.transform } };
            EngineHost.Step(0.5f);

            GameObject bump = Find("GooseBump");
            // Colliding the goose with the kabug moves the bump to the contact point (1, 4.5), and
            // the bump keeps its own z.
            EngineHost.Collide(goose, kabugObject, "Enter", new Vector3(1f, 4.5f, 0f));
            Assert.Equal(new Vector3(1f, 4.5f, bump.transform.position.z), bump.transform.position);
            Vector3 stalled = kabugObject.transform.position;
            EngineHost.Step(0.35f);
            // The kabug stays still for at least 0.35 s after the hit and is moving again by 0.45
            // s; meanwhile the bump's body is pushed toward negative x.
            Assert.Equal(stalled, kabugObject.transform.position);
            Assert.True(bump.GetComponent<Rigidbody>().velocity.x < 0f, "the bump sphere is pushed toward the goose");
            EngineHost.Step(0.1f);
            Assert.NotEqual(stalled, kabugObject.transform.position);

            // Entering the trigger moves the path to x 60 to 65, and the kabug is expected at
            // exactly the path's x, so it keeps riding the path.
            EngineHost.Trigger(goose, trigger.gameObject, "Enter");
            Assert.InRange(path.transform.position.x, 60f, 65f);
            Assert.Equal(path.transform.position.x, kabugObject.transform.position.x);
            NoErrors();
        }

        [Fact]
        public void SnowballBurstsAtTheContactAndIsRemoved()
        {
            GameObject ball = Make("SnowBall", 5f, 8f);
            ball.AddComponent<Rigidbody>();
            // The burst object stays hidden; the test expects a clone of it to appear on contact.
            ball.AddComponent<SnowBallScript>().snowBallEffect = Make("SnowBurst", 0f, 0f, null, false);
            EngineHost.Frame();

            EngineHost.Collide(ball, goose, "Enter", new Vector3(2f, 5f, 0f));
            // On contact at (2, 5) the burst's clone is placed exactly there and the ball hides at
            // once.
            Assert.Equal(new Vector3(2f, 5f, 0f), Find("SnowBurst(Clone)").transform.position);
            Assert.False(ball.activeSelf);
            EngineHost.Frame();
            // The ball compares equal to null one frame later, the engine's null rule for
            // destroyed objects.
            Assert.True(ball == null);
            NoErrors();
        }

        [Fact]
        public void BalloonIndicatorHintsAndIgnoredContactsAroundTheGoose()
        {
            GameObject balloon = Make("AirBalloon", 10f, 40f);
            balloon.AddComponent<AirBallonScript>();
            GameObject branch = Make("Branch", 3f, 4f);
            branch.AddComponent<BoxCollider>();
            GameObject indicator = Make("Indicator", 3f, 5f, branch, false);
            branch.AddComponent<SceneCollisionIndicator>().indicator = indicator;
            GameObject hint = Make("Hint", 0f, 0f);
            hint.AddComponent<Animator>();
            Make("Hints", 0f, 0f).AddComponent<CollisionHintsHandler>().hintObject = hint;
            PreventCollisionsHandler prevent = Make("Prevent", 0f, 0f).AddComponent<PreventCollisionsHandler>();
            Collider gooseCollider = goose.GetComponent<Collider>(), rock = Find("Rock1").GetComponent<Collider>();
            Collider hidden = Make("HiddenRock", 0f, 0f, null, false).AddComponent<BoxCollider>();
            // The goose's collider is paired with both the rock and a collider on an inactive
            // object; after one frame only the active rock's pair is ignored.
            prevent.Group1 = new[] { gooseCollider };
            prevent.Group2 = new[] { rock, hidden };
            EngineHost.Frame();
            Assert.True(Physics.GetIgnoreCollision(gooseCollider, rock));
            Assert.False(Physics.GetIgnoreCollision(gooseCollider, hidden));
            // The balloon was placed at y 40 and is at 30 after the first frame.
            Assert.Equal(30f, balloon.transform.position.y);

            GameObject bump = Find("GooseBump");
            // A hit on the branch shows its indicator and moves the bump to x 2.
            EngineHost.Collide(goose, branch, "Enter", new Vector3(2f, 4f, 0f));
            Assert.True(indicator.activeSelf);
            Assert.Equal(2f, bump.transform.position.x);
            EngineHost.Step(0.25f);
            // The indicator is still on at 0.25 s and off by 0.35 s, while the bump is pushed
            // toward negative x.
            Assert.True(indicator.activeSelf);
            Assert.True(bump.GetComponent<Rigidbody>().velocity.x < 0f);
            EngineHost.Step(0.1f);
            Assert.False(indicator.activeSelf);

            // The hint is on now, off after 1.7 s more, and on again 2 s after that.
            Assert.True(hint.activeSelf);
            EngineHost.Step(1.7f);
            Assert.False(hint.activeSelf);
            EngineHost.Step(2f);
            Assert.True(hint.activeSelf);

            goose.transform.position = new Vector3(50f, 4f, 0f);
            // With the goose at x 50, ten seconds bring the balloon within x 50 to 70 and y 8 to
            // 30.
            EngineHost.Step(10f);
            Assert.InRange(balloon.transform.position.x, 50f, 70f);
            Assert.InRange(balloon.transform.position.y, 8f, 30f);

            // A player whose controller has not started has no bump collider: the indicator still goes off.
            goose.tag = "Untagged";
            // Clearing the goose's tag leaves it without the Player tag that Player2 gets, and
            // Player2's controller is disabled before any frame runs.
            GameObject player = Make("Player2", 3f, 4f), stone = Make("Stone", 3f, 4f), lamp = Make("Lamp", 3f, 5f, stone, false);
            player.tag = "Player";
            player.AddComponent<PlayerControllerScript>().enabled = false;
            stone.AddComponent<SceneCollisionIndicator>().indicator = lamp;
            EngineHost.Frame();
            EngineHost.Collide(player, stone, "Enter", new Vector3(3f, 4f, 0f));
            Assert.True(lamp.activeSelf);
            EngineHost.Step(0.35f);
            // The lamp goes off by 0.35 s, the same timing as the branch's indicator.
            Assert.False(lamp.activeSelf);
            NoErrors();
        }
        [Fact]
        public void DistanceThresholdsOfBearEagleAndHunter()
        {
            // Bear, goose at (0, 4): wakes under 18 and calms only beyond 19; throws between 6 and
            // 16; strikes between 1.5 and 6, or leaps under 3 when the goose is 6 or more above.
            BearScript bear = Bear(18.2f);
            Animator bearAnim = bear.GetComponent<Animator>();
            // Each probe moves the bear, steps 0.1 s, reads one bool and then plays Bear.Idle, so
            // the next probe starts from idle.
            Func<float, float, string, bool> bearAt = (x, y, parameter) =>
            {
                bear.transform.position = new Vector3(x, y, 0f);
                EngineHost.Step(0.1f);
                bool set = bearAnim.GetBool(parameter);
                bearAnim.Play("Bear.Idle");
                return set;
            };
            // 18.2 stays asleep and 17.8 wakes. 18.8 is inside the 19 calm distance, so 17.8 then
            // gives no new bangon; only after 19.2 does 17.8 wake the bear again.
            Assert.False(bearAt(18.2f, 4f, "bangon"));
            Assert.True(bearAt(17.8f, 4f, "bangon"));
            Assert.False(bearAt(18.8f, 4f, "bangon"));
            Assert.False(bearAt(17.8f, 4f, "bangon"));
            Assert.False(bearAt(19.2f, 4f, "bangon"));
            Assert.True(bearAt(17.8f, 4f, "bangon"));
            Assert.False(bearAt(16.2f, 4f, "throw1"));
            Assert.True(bearAt(15.8f, 4f, "throw1"));
            // 5.8 is just below the throw band but inside the strike band.
            Assert.False(bearAt(5.8f, 4f, "throw1"));
            Assert.True(bearAt(5.8f, 4f, "palak2x"));
            Assert.False(bearAt(1.4f, 4f, "palak2x"));
            // With the bear at y -2.5 the goose is 6.5 above it: at x 4 it neither strikes nor
            // leaps, since 4 is not under 3, while at x 2.5 it leaps.
            Assert.False(bearAt(4f, -2.5f, "palak2x") || bearAnim.GetBool("lumpat"));
            Assert.True(bearAt(2.5f, -2.5f, "lumpat"));

            // Eagle: glides and grabs only while the goose is ahead and below; turns back to flying
            // once the goose has passed.
            GameObject eagleObject = Make("Agila", 20f, 5f);
            Animator eagleAnim = eagleObject.AddComponent<Animator>();
            eagleObject.AddComponent<AgilaScript>().target = goose.transform;
            // Each probe places the eagle, plays the given state, runs one frame and reads one
            // bool.
            Func<float, float, string, string, bool> eagleAt = (x, y, state, trigger) =>
            {
                eagleObject.transform.position = new Vector3(x, y, 0f);
                eagleAnim.Play(state);
                EngineHost.Frame();
                return eagleAnim.GetBool(trigger);
            };
            // With the goose at (0, 4): x 10.2 is too far to glide; at (9, 3) the goose is above
            // the eagle, so there is no glide; at 9.5 the eagle glides. 8.2 is over the grab
            // distance of 8. At (1.7, 5) the goose is about 1.97 away, over 1.6, so there is no
            // grabfly. At x -1 and -2 the goose has been passed, so fly is set.
            Assert.False(eagleAt(10.2f, 5f, "Agila.Fly", "glide"));
            Assert.False(eagleAt(9f, 3f, "Agila.Fly", "glide"));
            Assert.True(eagleAt(9.5f, 5f, "Agila.Fly", "glide"));
            Assert.False(eagleAt(8.2f, 5f, "Agila.Glide", "grab"));
            Assert.True(eagleAt(-1f, 5f, "Agila.Glide", "fly"));
            Assert.False(eagleAt(1.7f, 5f, "Agila.Grab", "grabfly"));
            Assert.True(eagleAt(-2f, 5f, "Agila.Grab", "fly"));

            // Hunter: stands within 24; a shot asked for before the gun is armed (the goose in the
            // aim trigger, out of the 22 range) waits three idle loops while the net gun follows its guide.
            GooseHunterController controller = Hunter(24.2f);
            GameObject hunter = controller.gooseHunter.gameObject, net = controller.gooseHunter.Net.gameObject;
            FixedStep();
            // At 24.2 the hunter is just outside the stand range; at 23.8 it stands.
            Assert.False(hunter.GetComponent<Animator>().GetBool("stand"));
            hunter.transform.position = new Vector3(23.8f, 4f, 0f);
            FixedStep();
            Assert.True(hunter.GetComponent<Animator>().GetBool("stand"));
            // The shot is asked for while the hunter at 23.8 is outside the 22 arming range, so
            // one frame later the net is still hidden.
            EngineHost.Trigger(goose, Make("AimShootTrigger", 1f, 4f), "Enter");
            EngineHost.Frame();
            Assert.False(net.activeSelf);
            // 19.2 and 6 are the net guide's x and y (24.2 - 5, and 6), so one frame later the gun
            // net is at the guide.
            Assert.Equal(new Vector3(19.2f, 6f, -1.6f), controller.gunNet.position);
            EngineHost.Step(2f);
            // Two seconds are not enough to arm the gun; Until then waits for the net to show.
            Assert.False(net.activeSelf, "the gun arms only after three idle loops");
            Until(() => net.activeSelf);
            NoErrors();
        }

        [Fact]
        public void WalkerGoesOnceLoopsOrPingPongsPausesAndRestarts()
        {
            int ends = 0;
            Func<SplineWalkerMode, SplineWalker> walk = mode =>
            {
                // Each walker's path sits at (0, 2) with a 10-unit spline walked in one second,
                // and every end it reports adds to the shared count.
                SplineWalker w = Walker(Make(mode + "Walker", 0f, 0f), Make(mode + "Path", 0f, 2f), 10f, 1f, mode);
                w.OnSplineEnd += delegate { ends++; };
                return w;
            };
            SplineWalker once = walk(SplineWalkerMode.Once), loop = walk(SplineWalkerMode.Loop), ping = walk(SplineWalkerMode.PingPong);
            EngineHost.Step(0.5f);
            AtX(5f, once.gameObject);
            // A y of 2 shows the walker carries the path's offset.
            Assert.Equal(2f, once.transform.position.y);
            EngineHost.Step(0.75f);
            // After 1.25 s, once has stopped at 10, loop has wrapped to 2.5 and ping-pong has
            // turned back to 7.5; each has reported one end, 3 in all.
            AtX(10f, once.gameObject);
            AtX(2.5f, loop.gameObject);
            AtX(7.5f, ping.gameObject);
            Assert.Equal(3, ends);

            ping.pause = true;
            EngineHost.Step(0.5f);
            AtX(10f, once.gameObject);
            // While paused, the ping-pong walker stays at 7.5 for 0.5 s and once stays at its end.
            AtX(7.5f, ping.gameObject);
            ping.pause = false;
            EngineHost.Step(1f);
            // After resuming, one second takes ping-pong 0.75 back to 0 and 0.25 out to 2.5. The
            // count reaches 5: ping-pong reports its turn at the start, and loop passes its end at
            // 2 s.
            AtX(2.5f, ping.gameObject);
            Assert.Equal(5, ends);

            once.Restart();
            // Restart puts once back at 0 without running a frame.
            AtX(0f, once.gameObject);
            EngineHost.Step(0.5f);
            AtX(5f, once.gameObject);
            EngineHost.Step(0.6f);
            AtX(10f, once.gameObject);
            // 1.1 s later, once is back at its end; once, loop (at 3 s) and ping-pong (turning at
            // 10) add one end each, 8 in all.
            Assert.Equal(8, ends);
            NoErrors();
        }
    }
}
