/*
 * Drives whole game flows through the Session helper and checks what the player sees: lobby
 * buttons and locks, walking by drag, selecting NPCs, picking and sending keyboard emojis,
 * catching Eve with the net to win, face blinks, the circle fader, camera-facing and
 * canvas-scaling parts, and level loading. Helpers find objects by name, inactive children
 * included, and measure distances on the ground plane. Frames steps the game in 0.034 s waits
 * while a callback samples state, so tests can follow values that change over time, such as a
 * sinking button or a blink. Several tests start from ToBob, which walks the player to Bob in
 * level 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDARIX;
using CYDARIX.MiniGames;
using QualaTec;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class GameFlowTests
    {
        /// <summary>
        /// First component of type T whose object has this name; First throws if there is none.
        /// </summary>
        internal static T Named<T>(string name) where T : Component => Object.FindObjectsOfType<T>().First(c => c.name == name);

        /// <summary>
        /// Searches inactive children too, so hidden parts such as a lock can be checked.
        /// </summary>
        internal static Transform Child(Component c, string name) => c.GetComponentsInChildren<Transform>(true).First(t => t.name == name);

        /// <summary>
        /// Distance ignoring y: (0, 5, 0) and (3, 0, 4) are 5 apart.
        /// </summary>
        internal static float Flat(Vector3 a, Vector3 b) => Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z));

        /// <summary>
        /// True when t's forward lies within about 11.5° of the direction to target, as cos 11.5° ≈
        /// 0.98.
        /// </summary>
        internal static bool Faces(Transform t, Vector3 target) => Vector3.Dot(t.forward, (target - t.position).normalized) > 0.98f;

        private static string Sprites(Component c) =>
            string.Join(" ", c.GetComponentsInChildren<SpriteRenderer>().Where(s => s.sprite).Select(s => s.sprite.name));

        /// <summary>
        /// Names of the picked emojis in the send area, space-separated in child order.
        /// </summary>
        private static string SendArea() => string.Join(" ",
            Child(KeyboardCanvas.Instance, "Send Keys").GetComponentsInChildren<Image>().Select(i => i.sprite.name));

        private static KeyboardKey[] Keys() => KeyboardCanvas.Instance.GetComponentsInChildren<KeyboardKey>();

        /// <summary>
        /// Alpha of the key's first Image; picked keys drop to 0.5.
        /// </summary>
        private static float Alpha(KeyboardKey key) => key.GetComponentInChildren<Image>().color.a;

        private static Npc Bob => ParserManager.Instance.GetNpcByLabel("bob");

        /// <summary>
        /// Calls each before every wait and stops as soon as it returns false, so at most count
        /// waits of 0.034 s, just over 1/30 s, are run.
        /// </summary>
        private static void Frames(int count, Func<bool> each)
        {
            for (int i = 0; i < count && each(); i++)
                Session.Run("wait 0.034");
        }

        /// <summary>
        /// Waits 3 s after the drag so the walk ends and the keyboard is open.
        /// </summary>
        private static void ToBob()
        {
            Session.Boot();
            Session.ToLevel(1);
            Session.Run("drag -150 -200", "wait 3");
        }

        [Fact]
        public void LobbyButtonsShowLockAndOpenTheirLevel()
        {
            Session.Boot();
            var (one, two, all) = (Named<LobbyButton>("Button 1"), Named<LobbyButton>("Button 2"), Named<LobbyButton>("Button All"));
            Assert.Equal(new[] { "1", "2", "All" }, new[] { one, two, all }.Select(b => b.GetComponentInChildren<TMPro.TMP_Text>().text));
            // Button 2 has no sprites, shows its lock and has a gray holder.
            Assert.Equal(new[] { "smile star", "", "heart" }, new[] { one, two, all }.Select(Sprites));
            Assert.True(Child(two, "Lock").gameObject.activeSelf);
            Assert.False(Child(one, "Lock").gameObject.activeSelf);
            Assert.Equal(Color.gray, Child(two, "Holder").GetComponent<MeshRenderer>().material.color);
            // After this drag and 4 s, MaxLevel is 2 and button 2 unlocks.
            Session.Run("drag 0 200", "wait 4");
            Assert.Equal(2, GameManager.Instance.MaxLevel);
            Assert.False(Child(two, "Lock").gameObject.activeSelf);
            float sink = 0, door = 0;
            Session.Run("drag -150 -400");
            // Samples until button 2 is destroyed with the lobby, keeping the lowest holder height
            // and widest door angle: the holder must sink below -0.05 and the door open past 20°.
            Frames(200, () =>
            {
                if (!two)
                    return false;
                sink = Math.Min(sink, Child(two, "Holder").localPosition.y);
                door = Math.Max(door, Child(two, "Door").localEulerAngles.y);
                return true;
            });
            Session.Run("wait 2");
            Assert.True(sink < -0.05f && door > 20, $"sink {sink} door {door}");
            Assert.Equal("smile key moon", string.Join(" ", LevelData.Instance.customStartEmojis.Select(e => e.name)));
            Assert.Equal(State.Loaded, GameManager.Instance.State);
        }

        [Fact]
        public void LobbyLocksOnlyLevelsAboveMaxLevel()
        {
            Session.Boot();
            // Sorted by name: Button 1, Button 2, Button All.
            var buttons = Object.FindObjectsOfType<LobbyButton>().OrderBy(b => b.name).ToArray();
            Assert.Equal(new[] { false, true, false }, buttons.Select(b => b.isLocked));
            // Standing on locked button 2 opens nothing: no LevelData appears and the state stays
            // Loaded.
            Session.Run("drag -150 -200", "wait 3");
            Assert.True(buttons[1].isPlayerOn);
            Assert.True(buttons[1] && !LevelData.Instance && GameManager.Instance.State == State.Loaded);
            // With MaxLevel 0 button 1 locks too, while All stays open.
            GameManager.Instance.MaxLevel = 0;
            foreach (var b in buttons)
                b.UpdateIsLocked();
            Assert.Equal(new[] { true, true, false }, buttons.Select(b => b.isLocked));
        }

        [Fact]
        public void DragWalksThePlayerToTheCentre()
        {
            Session.Boot();
            // A drag of -100 on x walks the player toward +x: after 0.5 s his x velocity exceeds
            // 1, he faces +x, and the head holder has moved or tilted from rest.
            Session.Run("drag -100 0", "wait 0.5");
            var player = Player.Instance;
            var head = Child(player.human.visual, "Head Holder");
            Assert.True(player.human.rb.velocity.x > 1 && player.transform.forward.x > 0.9f);
            Assert.True(Math.Abs(head.localPosition.y) > 0.001f || Math.Abs(Mathf.DeltaAngle(0, head.localEulerAngles.z)) > 0.1f);
            // The line runs from the screen centre on the ground to the player.
            var line = Object.FindObjectOfType<LineRenderer>();
            Assert.True(Flat(line.positions[0], CameraManager.Instance.ScreenCenterWorldPos) < 0.01f);
            Assert.True(Flat(line.positions[1], player.transform.position) < 0.01f);
            Session.Run("wait 2");
            Assert.True(Flat(CameraManager.Instance.ScreenCenterWorldPos, new Vector3(2, 0, 0)) < 0.05f);
            Assert.True(Flat(player.transform.position, new Vector3(2, 0, 0)) < 0.3f);
        }

        [Fact]
        public void CentreOnNpcSelectsItAndAwayDeselects()
        {
            ToBob();
            var bob = Bob;
            var player = Player.Instance;
            // Arriving by Bob selects him: he is the camera's NPC, looks at the player's head, the
            // player stands at his talking spot and the marker floats 0.8 above his head.
            Assert.Equal(bob, CameraManager.Instance.currentNpc);
            Assert.Equal(player.human.visual.headTrans, bob.human.lookedTrans);
            Assert.True(Flat(player.transform.position, bob.GetTalkingPos(player.transform.position)) < 0.5f);
            var marker = Object.FindObjectOfType<Marker>().transform.position;
            Assert.True(Vector3.Distance(marker, bob.human.visual.headTrans.position + Vector3.up * 0.8f) < 0.1f);
            Assert.True(KeyboardCanvas.Instance.isOpen);
            // Dragging away deselects: no current NPC, no gaze and the keyboard closes.
            Session.Run("drag 0 200", "wait 1");
            Assert.Null(CameraManager.Instance.currentNpc);
            Assert.Null(bob.human.lookedTrans);
            Assert.False(KeyboardCanvas.Instance.isOpen);
        }

        [Fact]
        public void KeyboardPicksAndSendsInOrder()
        {
            ToBob();
            var keys = Keys();
            Assert.Equal("smile heart star sun key fire", string.Join(" ", keys.Select(k => k.Emoji.name)));
            var (a, b) = (keys[0].AnchoredPos, keys[3].AnchoredPos);
            // Six keys in two rows of three: keys 0–2 share a's height, keys 3–5 share b's lower
            // one, and the first column lines up.
            Assert.True(keys[2].AnchoredPos.y == a.y && keys[5].AnchoredPos.y == b.y && b.y < a.y && b.x == a.x);
            // Keys 2 and 3 (counting from 1) pick heart and star; picked keys fade to 0.5 alpha.
            Session.Run("key 2", "key 3");
            Assert.Equal("heart star", SendArea());
            Assert.Equal(new[] { 1f, 0.5f, 0.5f, 1f }, keys.Take(4).Select(Alpha));
            // Sending empties the area and puts Bob's parse request on top of the stack.
            Session.Run("send");
            Assert.Equal("", SendArea());
            Assert.Equal(Bob.graphParser, ((ParseRequest)ParserManager.Instance.ParsingStack.Peek()).Parser);
        }

        [Fact]
        public void KeyboardIgnoresClosedClicksAndAFourthPickAndUnpicks()
        {
            Session.Boot();
            Session.ToLevel(1);
            // Before reaching Bob the keyboard is closed, so this click does nothing.
            Session.Run("key 1");
            Assert.Equal("", SendArea());
            // The send area takes three emojis; the fourth pick is ignored and key 4 stays opaque.
            Session.Run("drag -150 -200", "wait 3", "key 1", "key 2", "key 3", "key 4");
            Assert.Equal("smile heart star", SendArea());
            Assert.Equal(1f, Alpha(Keys()[3]));
            // Clicking a picked key again removes it and restores its alpha.
            Session.Run("key 2");
            Assert.Equal("smile star", SendArea());
            Assert.Equal(1f, Alpha(Keys()[1]));
        }

        [Fact]
        public void CatchingEveWinsTheLevel()
        {
            ToBob();
            // Key 6 (fire) sent to Bob; after the tap the net targets Eve, with net and arrow
            // scaled up.
            var output = Session.Run("key 6", "send", "wait 4", "tap", "wait 1");
            var eve = ParserManager.Instance.GetNpcByLabel("eve");
            var net = Player.Instance.netController;
            var start = eve.transform.position;
            Assert.Equal(eve.human, net.targetHuman);
            Assert.True(net.transform.localScale.x > 0.9f && net.arrowSprite.transform.localScale.x > 0.5f);
            // Each round drags by Eve's offset from the screen centre, divided by 0.02 and
            // negated, so Eve 1 unit toward +x gives drag -50 on x; it stops once the net has no
            // target.
            Frames(100, () =>
            {
                var d = eve.transform.position - CameraManager.Instance.ScreenCenterWorldPos;
                output += Session.Run($"drag {-d.x / 0.02f:0} {-d.z / 0.02f:0}", "wait 0.2");
                return net.targetHuman;
            });
            Assert.True(Flat(start, eve.transform.position) > 0.1f);
            Assert.True(Player.Instance.human.IsShowingHolyEmoji);
            output += Session.Run("wait 2", "tap", "wait 3");
            // The output must show the net catch, confetti, the holy emoji opening and the win
            // state; winning lifts MaxLevel to 2 and returns to the lobby with button 2 unlocked.
            Assert.All(new[] { "anim Net catched", "effect Confetti", "anim Holy Emoji IsOpen=true", "State: Win" }, l => Assert.Contains(l, output));
            Assert.Equal(2, GameManager.Instance.MaxLevel);
            Assert.True(LobbyManager.Instance && !Named<LobbyButton>("Button 2").isLocked);
            Assert.True(Session.StateListenersLive());
        }

        [Fact]
        public void FaceBlinksAndHeadFollowsTheLook()
        {
            ToBob();
            var bob = Bob;
            var face = bob.human.visual.face;
            Assert.True(Faces(bob.human.visual.headTrans, Player.Instance.human.visual.headTrans.position));
            bool Shown(string eye) => Child(face, "Eyes " + eye).gameObject.activeSelf;
            var blinks = new List<bool>();
            // Samples the blink eyes each frame for 450 frames; starts are frames where blink
            // turns on, and gaps are converted at 30 frames per second. At least two gaps, each 2
            // to 5.3 s, not all equal.
            Frames(450, () =>
            {
                blinks.Add(Shown("Blink"));
                return true;
            });
            var starts = Enumerable.Range(1, blinks.Count - 1).Where(i => blinks[i] && !blinks[i - 1]).ToArray();
            var gaps = starts.Zip(starts.Skip(1), (a, b) => (b - a) / 30f).ToArray();
            Assert.True(gaps.Length >= 2 && gaps.All(g => g > 2 && g < 5.3f) && gaps.Distinct().Count() > 1, string.Join(" ", gaps));
            // Waits out any blink in progress, up to 200 frames, so the change starts from open
            // eyes.
            Frames(200, () => !Shown("Blink"));
            // A new eye shape shows a blink for a frame, then the new eyes by 0.3 s later.
            face.currEye = Eyes.Happy;
            Session.Run("wait 0.034");
            Assert.True(Shown("Blink") && !Shown("Happy"));
            Session.Run("wait 0.3");
            Assert.True(Shown("Happy") && !Shown("Blink"));
            bob.human.SetEnabled(false);
            Session.Run("wait 0.1");
            Assert.False(bob.human.visual.gameObject.activeSelf);
        }

        [Fact]
        public void FaderClosesBeforeTheLevelAndOpensAfter()
        {
            Session.Boot();
            var fader = Object.FindObjectOfType<CircleFader>();
            var circle = Child(fader, "Circle");
            Assert.False(circle.gameObject.activeSelf || fader.IsFading);
            var closing = new List<float>();
            // This drag opens a level through the fader; while the lobby's fader exists, its
            // circle scale is sampled whenever visible and must shrink from above 5 to below 0.5.
            Session.Run("drag 150 -200");
            Frames(200, () =>
            {
                if (fader && circle.gameObject.activeSelf)
                    closing.Add(circle.localScale.x);
                return fader;
            });
            Assert.True(closing.Count > 5 && closing[0] > 5 && closing.Last() < 0.5f, string.Join(" ", closing));
            // The level's own fader then opens from below 2 to above 5, and afterwards circle and
            // background are hidden.
            fader = Object.FindObjectOfType<CircleFader>();
            circle = Child(fader, "Circle");
            var opening = new List<float>();
            Frames(60, () =>
            {
                if (fader.IsFading)
                    opening.Add(circle.localScale.x);
                return true;
            });
            Assert.True(opening.Count > 5 && opening[0] < 2 && opening.Last() > 5, string.Join(" ", opening));
            Assert.False(circle.gameObject.activeSelf || Child(fader, "Background").gameObject.activeSelf);
            Assert.True(LevelData.Instance);
        }

        [Fact]
        public void SmallComponentsFollowCameraRateAspectAndTarget()
        {
            Session.Boot();
            var bubble = Player.Instance.talker.bubbleAnim.transform;
            var cam = CameraManager.Instance.cam;
            // With inverse set, the bubble faces away from the camera, toward the camera's
            // position mirrored through the bubble.
            Assert.True(Faces(bubble, 2 * bubble.position - cam.transform.position));
            bubble.GetComponent<LookAtCamera>().inverse = false;
            Session.Run("wait 0.034");
            Assert.True(Faces(bubble, cam.transform.position));
            var shine = GameManager.Instance.holyEmoji.shineEffect.transform;
            shine.gameObject.SetActive(true);
            var before = shine.rotation;
            Session.Run("wait 0.5");
            // The shine turns about 45° in 0.5 s, near 90° a second.
            Assert.InRange(Quaternion.Angle(before, shine.rotation), 44f, 46f);
            Session.ToLevel(1);
            var scaler = KeyboardCanvas.Instance.GetComponent<CanvasScaler>();
            // Screen size is static and shared by every test, so it is restored in finally even
            // when the assert fails; 1500 by 1000 gives aspect 1.5 for the curve.
            var (width, height) = (Screen.width, Screen.height);
            try
            {
                (Screen.width, Screen.height) = (1500, 1000);
                Session.Run("wait 0.034");
                var curve = scaler.GetComponent<ReactiveCanvasScaler>().scalerMatchFactorOverAspect;
                Assert.Equal(Mathf.Clamp01(curve.Evaluate(1.5f)), scaler.matchWidthOrHeight, 3);
            }
            finally
            {
                (Screen.width, Screen.height) = (width, height);
            }
            var mover = Named<SpriteRenderer>("Mover").transform;
            var xs = new List<float>();
            Frames(90, () =>
            {
                xs.Add(mover.position.x);
                return true;
            });
            // Within 90 frames the Mover goes out by more than 0.3 and comes back by more than
            // 0.3.
            Assert.True(xs.Max() > xs[0] + 0.3f && xs.Last() < xs.Max() - 0.3f, string.Join(" ", xs));
        }

        [Fact]
        public void LevelCountFromBuildListAndUnknownLevelLoadsLevel1()
        {
            Session.Boot();
            var levels = LevelManager.Instance;
            // Two levels numbered from 1: level 2 exists, level 0 does not.
            Assert.Equal(2, levels.LevelCount);
            Assert.True(levels.DoesLevelExists(2) && !levels.DoesLevelExists(0));
            // An unknown index logs an error and falls back to level 1, recognised by its six
            // start emojis and Bob.
            var output = Session.Capture(() => levels.LoadLevel(3)) + Session.Run("wait 1");
            Assert.Contains("error: Level with index 3 doesn't exist", output);
            Assert.Equal(6, LevelData.Instance.customStartEmojis.Length);
            Assert.True(Named<Npc>("Bob"));
        }
    }
}
