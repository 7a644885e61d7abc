/*
 * Plays scripted sessions through the Session and EngineHost helpers and checks dialogue: the
 * player sends emojis from the keyboard, NPC graphs answer in speech bubbles, and their requests
 * sit on the parser stack until taps move them on. Each test boots a fresh session, often opens a
 * level and walks to an NPC, then reads printed lines such as sounds, warnings and errors from the
 * captured output and inspects scene objects. Timing checks count engine steps, taken as 30 per
 * second. Later tests call single parts directly: sentence matching, if-nodes, bubble timers,
 * emoji resources, talkers, humans and graph holders.
 */
using System.Collections.Generic;
using System.Linq;
using CYDARIX;
using CYDARIX.Timeline;
using CYDARIX.Objects;
using EZCameraShake;
using Example;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class DialogueTests
    {
        /// <summary>
        /// Tolerance in seconds for timing asserts, just over two engine steps at the 30 steps per
        /// second SoundTimes assumes (2/30 ≈ 0.067).
        /// </summary>
        private const double Frame = 0.07;

        /// <summary>
        /// First NPC in the scene with exactly this object name; First throws if there is none.
        /// </summary>
        private static Npc Npc(string name) => Object.FindObjectsOfType<Npc>().First(n => n.name == name);

        private static Sprite E(string name) => Scenes.E(name);

        /// <summary>
        /// Sound names from captured output: each line starting with "sound " loses those six
        /// characters and is trimmed, so "sound heart" gives "heart"; all other lines are dropped.
        /// </summary>
        private static string[] Sounds(string output) =>
            output.Split('\n').Where(l => l.StartsWith("sound ")).Select(l => l.Substring(6).Trim()).ToArray();

        /// <summary>
        /// Sprite names under a component, skipping renderers with no sprite set, in
        /// GetComponentsInChildren order.
        /// </summary>
        private static string[] Shown(Component c) =>
            c.GetComponentsInChildren<SpriteRenderer>().Where(r => r.sprite).Select(r => r.sprite.name).ToArray();

        /// <summary>
        /// Request names in the parser stack's enumeration order, so the first entry is the one
        /// Peek returns.
        /// </summary>
        private static string[] Stack() => ParserManager.Instance.ParsingStack.Select(r => r.Name).ToArray();

        /// <summary>
        /// Only the output of the key presses and send is returned, not that of the walk. Keys
        /// count from 1 in keyboard order, which level 1 lays out as smile heart star sun key fire,
        /// so key 3 picks star.
        /// </summary>
        private static string Talk(int level, string drag, params int[] keys)
        {
            Session.Boot();
            Session.ToLevel(level);
            Session.Run(drag, "wait 3");
            return Session.Run(keys.Select(k => "key " + k).Append("send").ToArray());
        }

        /// <summary>
        /// Takes seconds × 30 single steps and records Time.time once per sound printed in each
        /// step; SoundTimes(3) takes 90 steps, and two sounds in one step give the same time twice.
        /// </summary>
        private static float[] SoundTimes(float seconds)
        {
            var times = new List<float>();
            for (int i = 0; i < Mathf.RoundToInt(seconds * 30); i++)
                times.AddRange(Sounds(Session.Capture(EngineHost.Step)).Select(_ => Time.time));
            return times.ToArray();
        }

        [Fact]
        public void BobAnswersSmileLineByLineAndPutsThingsBack()
        {
            var o = Talk(1, "drag -150 -200", 1) + Session.Run("wait 0.5");
            var bob = Npc("Bob");
            var face = bob.human.visual.face;
            Assert.Equal(new[] { "smile" }, Shown(Player.Instance.talker.bubbleAnim));
            o += Session.Run("wait 4.5");
            // Five sounds by 5 s: smile, then the four emojis of Bob's first line, which his
            // bubble still shows.
            Assert.Equal(new[] { "smile", "smile", "heart", "star", "sun" }, Sounds(o));
            Assert.Equal(new[] { "smile", "heart", "star", "sun" }, Shown(bob.graphParser.talker.bubbleAnim));
            // Taken now, while Bob's first line is on screen, and checked only at the end: every
            // shown emoji of his bubble must lie on the -x side of Bob.
            var facing = bob.graphParser.talker.bubbleAnim.GetComponentsInChildren<SpriteRenderer>()
                .Where(r => r.sprite).All(r => r.transform.position.x < bob.transform.position.x);
            Assert.Equal(new[] { "Parser:Bob at OnTalkedNode" }, Stack());

            // Each tap moves Bob's graph to its next line; the second plays heart and star and
            // sets a happy face, the third plays sun, turns Bob toward Alice and stores mood as
            // happy.
            Assert.Equal(new[] { "heart", "star" }, Sounds(Session.Run("tap", "wait 3")));
            Assert.Equal((Eyes.Happy, Mouths.Laugh), (face.currEye, face.currMouth));
            Assert.Equal(new[] { "sun" }, Sounds(Session.Run("tap", "wait 2")));
            Assert.Same(Npc("Alice").transform, bob.human.lookedTrans);
            Assert.True(bob.human.visual.headTrans.forward.x < -0.5f);
            Assert.Same(bob.transform, CameraManager.Instance.currentFocusTrans);
            Assert.Equal("happy", ParserManager.Instance.SceneVariables["mood"]);

            // The last tap ends the talk: the stack empties, Bob's face returns to its default,
            // his gaze goes back to the player's head, camera focus clears and the keyboard opens
            // again.
            Session.Run("tap", "wait 2");
            Assert.Empty(Stack());
            Assert.Equal((Eyes.Dot, Mouths.Happy), (face.currEye, face.currMouth));
            Assert.Same(Player.Instance.human.visual.headTrans, bob.human.lookedTrans);
            Assert.Null(CameraManager.Instance.currentFocusTrans);
            Assert.False(bob.graphParser.IsWaitingForParsing);
            Assert.True(KeyboardCanvas.Instance.isOpen);
            Assert.True(facing, "Bob's line should sit on the player's side (x < 3)");
        }

        [Fact]
        public void CarlsStarRunsItsNodes()
        {
            // Key 3 (star) sent to Carl; within 2.2 s his graph has hidden the crate, spawned one
            // reaction and turned the camera to the crate.
            var o = Talk(1, "drag 0 -400", 3) + Session.Run("wait 2.2");
            var carl = Npc("Carl");
            var crate = ParserManager.Instance.GetObjectByLabel("crate");
            Assert.False(crate.activeSelf);
            Assert.Equal(1, ReactionManager.Instance.transform.childCount);
            Assert.Same(crate.transform, CameraManager.Instance.currentFocusTrans);
            Assert.Equal(new[] { "star", "moon" }, Sounds(o));
            // After the tap Carl is disabled and his visual hidden, yet his object still answers
            // to the label carl.
            Session.Run("tap", "wait 1");
            Assert.False(carl.human.isEnabled);
            Assert.False(carl.human.visual.gameObject.activeSelf);
            Assert.Same(carl.gameObject, ParserManager.Instance.GetObjectByLabel("carl"));
        }

        [Fact]
        public void BobsEventWaitsForHigherPriorityAnswers()
        {
            // Heart and star sent to Bob leave Alice's and Carl's event parsers above Bob's
            // request; the three taps play fire, then star, then empty the stack.
            var o = Talk(1, "drag -150 -200", 2, 3) + Session.Run("wait 5");
            Assert.Equal(new[] { "Parser:Alice at OnEventNode", "Parser:Carl at OnEventNode", "Parser:Bob at OnTalkedNode" }, Stack());
            Assert.Equal(new[] { "heart", "star", "heart" }, Sounds(o));
            Assert.Equal(new[] { "fire" }, Sounds(Session.Run("tap", "wait 3")));
            Assert.Equal(new[] { "star" }, Sounds(Session.Run("tap", "wait 3")));
            Session.Run("tap", "wait 2");
            Assert.Empty(Stack());
            Assert.Equal(new[] { "bell", "wave" }, LevelData.Instance.debugEvents.Select(e => e.eventName));
            // Raising debug event 1 directly starts Bob's OnEventNode, which plays smile.
            Assert.Equal(new[] { "smile" }, Sounds(Session.Run("event 1", "wait 2")));
            Assert.Equal(new[] { "Parser:Bob at OnEventNode" }, Stack());
        }

        [Fact]
        public void EarnedDoorShinesOverThePlayerAndBecomesAKey()
        {
            // Key 5 sends the key emoji; the answer raises the shared holy emoji as a door over
            // the player, lifts the player's visual to 0.5 and adds a seventh keyboard key holding
            // the door.
            var o = Talk(1, "drag -150 -200", 5) + Session.Run("wait 3");
            var holy = GameManager.Instance.holyEmoji;
            var player = Player.Instance.human;
            Assert.Same(E("door"), holy.emojiSpriteRenderer.sprite);
            Assert.True(holy.shineEffect.gameObject.activeSelf && holy.anim.GetBool("IsOpen"));
            Assert.Equal(player.transform.position, holy.transform.position);
            Assert.Equal(0.5f, player.visual.transform.localPosition.y, 0.01f);
            var keys = KeyboardCanvas.Instance.GetComponentsInChildren<KeyboardKey>();
            Assert.Equal(7, keys.Length);
            Assert.Same(E("door"), keys[6].Emoji);
            Assert.Equal(new[] { "key" }, Sounds(o));
            // The tap closes the holy emoji and plays door.
            o = Session.Run("tap", "wait 3");
            Assert.False(holy.anim.GetBool("IsOpen"));
            Assert.Equal(new[] { "door" }, Sounds(o));
        }

        [Fact]
        public void AliceHoldsEmojisThenKeepsHerLookAndFace()
        {
            // Key 4 (sun) sent to Alice; the warning about no last talked NPC is expected in this
            // run.
            var o = Talk(1, "drag 150 -200", 4) + Session.Run("wait 5");
            Assert.Contains("warning: There is no last talked npc", o);
            var alice = Npc("Alice").human;
            var player = Player.Instance.human;
            // Alice shows a flower at 1.5 scale while the player shows nothing; after one tap
            // Alice stops and the player holds a key at scale 1.
            Assert.Same(E("flower"), alice.handHolyEmoji.emojiSpriteRenderer.sprite);
            Assert.Equal(1.5f, alice.handHolyEmoji.transform.localScale.x, 0.01f);
            Assert.True(alice.IsShowingHolyEmoji && alice.handHolyEmoji.anim.GetBool("IsOpen"));
            Assert.False(player.IsShowingHolyEmoji);
            Session.Run("tap", "wait 3");
            Assert.False(alice.IsShowingHolyEmoji);
            Assert.Same(E("key"), player.handHolyEmoji.emojiSpriteRenderer.sprite);
            Assert.Equal(1f, player.handHolyEmoji.transform.localScale.x, 0.01f);
            Assert.True(player.IsShowingHolyEmoji && player.handHolyEmoji.anim.GetBool("IsOpen"));
            Assert.Equal(new[] { "smile" }, Sounds(Session.Run("tap", "wait 3")));
            Assert.Same(Player.Instance.transform, alice.lookedTrans);
            Session.Run("tap", "wait 3");
            Assert.Equal(new[] { "tree" }, Shown(Npc("Alice").graphParser.talker.bubbleAnim));
            Session.Run("tap");
            // Steps at most 90 frames, 3 s at 30 steps per second, stopping as soon as Alice's
            // graph leaves the stack.
            for (int i = 0; i < 90 && Stack().Length > 0; i++)
                Session.Capture(EngineHost.Step);
            Assert.Empty(Stack());
            // When done, Alice looks at the camera with a sad face rather than at the player.
            Assert.Same(CameraManager.Instance.cam.transform, alice.lookedTrans);
            Assert.Equal((Eyes.Sad, Mouths.Sad), (alice.visual.face.currEye, alice.visual.face.currMouth));
        }

        [Fact]
        public void CutsceneHoldsTheStackWhileItPlays()
        {
            // Level 2: key 2 sent to Dan; after the tap a cutscene request sits above Dan's
            // parser, and within 0.8 s more Fay's event parser goes on top while the cutscene
            // plays.
            var o = Talk(2, "drag -150 -200", 2) + Session.Run("wait 5");
            Assert.Equal(new[] { "key", "key" }, Sounds(o));
            Session.Run("tap", "wait 0.3");
            Assert.True(CutsceneManager.Instance.IsPlaying);
            Assert.Equal(new[] { "Cutscene:Cutscene at Intro", "Parser:Dan at OnTalkedNode" }, Stack());
            Session.Run("wait 0.8");
            Assert.Equal("Parser:Fay at OnEventNode", Stack()[0]);
            // By 2.6 s after the tap the cutscene has ended, Fay's request is gone and star and
            // moon have played.
            o = Session.Run("wait 1.5");
            Assert.False(CutsceneManager.Instance.IsPlaying);
            Assert.Equal(new[] { "Parser:Dan at OnTalkedNode" }, Stack());
            Assert.Equal(new[] { "star", "moon" }, Sounds(o));
            Session.Run("tap", "wait 2");
            Assert.Empty(Stack());

            // A line ended by a cutscene: Fay's graph ends under the cutscene's request, then pops in turn.
            Session.Run("event 1", "wait 2.5");
            CutsceneManager.Instance.PlayCutscene(Object.FindObjectOfType<CutsceneController>().Director.playableAsset);
            Session.Run("wait 4");
            Assert.Empty(Stack());
            // Reopening level 2 afterwards checks that the level loads and
            // Session.StateListenersLive still holds.
            GameManager.Instance.OpenLevel(2);
            Session.Run("wait 3");
            Assert.True(LevelData.Instance && Session.StateListenersLive());
        }

        [Fact]
        public void RandomReactionRisesFadesAndGoes()
        {
            Session.Boot();
            // One reaction spawns at y 2.5, reaches full alpha at y 3 by 0.6 s, keeps rising while
            // it fades, and is destroyed by 1.6 s.
            ReactionManager.Instance.RandomReaction();
            var reaction = ReactionManager.Instance.GetComponentsInChildren<SpriteRenderer>().Single();
            Assert.NotNull(reaction.sprite);
            Assert.Equal(2.5f, reaction.transform.position.y, 0.01f);
            Session.Run("wait 0.6");
            Assert.Equal(1f, reaction.color.a, 0.01f);
            Assert.Equal(3f, reaction.transform.position.y, 0.01f);
            Session.Run("wait 0.6");
            Assert.True(reaction.color.a < 1f && reaction.transform.position.y > 3f);
            Session.Run("wait 0.4");
            Assert.Equal(0, ReactionManager.Instance.transform.childCount);
        }

        [Fact]
        public void DebugCanvasListsTheStack()
        {
            Session.Boot();
            Session.ToLevel(1);
            // Row texts of the debug canvas in child order; they should match Stack().
            string[] Texts() => Object.FindObjectOfType<DebugCanvas>().GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();
            // Debug event 2 stacks Alice's and Carl's event parsers; each later wait and tap
            // removes the top row.
            Session.Run("event 2", "wait 0.1");
            Assert.Equal(new[] { "Parser:Alice at OnEventNode", "Parser:Carl at OnEventNode" }, Texts());
            Session.Run("wait 2", "tap", "wait 1");
            Assert.Equal(new[] { "Parser:Carl at OnEventNode" }, Texts());
            Session.Run("wait 2", "tap", "wait 1");
            Assert.Empty(Texts());
        }

        [Fact]
        public void SentencesMatchInOrderSkippingEmptySlots()
        {
            // Star alone matches no sentence of Bob's, so no match is logged and no request stays
            // on the stack.
            var o = Talk(1, "drag -150 -200") + Session.Run("key 3", "send", "wait 2");
            Assert.DoesNotContain("Found a match", o);
            Assert.Empty(Stack());
            var graph = Npc("Bob").graphParser.graph;
            var heartStar = graph.MatchNode(new[] { E("heart"), E("star") });
            // Emojis is a two-dimensional grid; the heart-star node keeps star at row 0, column 1.
            Assert.Same(E("star"), heartStar.Emojis[0, 1]);
            // Order matters, and an empty sentence matches nothing.
            Assert.Null(graph.MatchNode(new[] { E("star"), E("heart") }));
            Assert.Null(graph.MatchNode(new Sprite[0]));
            // Spread over two rows with null cells, heart then star still matches, since null
            // slots are skipped.
            heartStar.Emojis = new[,] { { E("heart"), null }, { null, E("star") } };
            Assert.Same(heartStar, graph.MatchNode(new[] { E("heart"), E("star") }));
        }

        [Fact]
        public void IfNodeTakesItsBranchByVariable()
        {
            Session.Boot();
            Session.ToLevel(1);
            var node = Npc("Carl").graphParser.graph.nodes.OfType<IfNode>().Single();
            var ifTrue = node.GetOutputPort("ifTrue").Connection.node;
            var ifFalse = node.GetOutputPort("ifFalse").Connection.node;
            var variables = ParserManager.Instance.SceneVariables;
            // The test expects spaces around the value to be ignored but letter case to count, and
            // a missing variable to take the false branch.
            variables["weather"] = " rain ";
            Assert.Same(ifTrue, node.GetNext());
            variables["weather"] = "Rain";
            Assert.Same(ifFalse, node.GetNext());
            variables.Remove("weather");
            Assert.Same(ifFalse, node.GetNext());
        }

        [Fact]
        public void BubbleShowsEmojisOnItsTimers()
        {
            Session.Boot();
            Session.ToLevel(1);
            var anim = Npc("Bob").graphParser.talker.bubbleAnim;
            var says = Npc("Bob").graphParser.graph.nodes.OfType<SayNode>().ToArray();
            anim.Talk(says[0]);
            // Four sounds in 3 s from Bob's first SayNode, with gaps of 0.3, 0.8 and 0.9 s, each
            // within Frame.
            var t = SoundTimes(3);
            Assert.Equal(4, t.Length);
            Assert.Equal(0.3, t[1] - t[0], Frame);
            Assert.Equal(0.3 + 0.5, t[2] - t[1], Frame);
            Assert.Equal(0.3 + 0.6, t[3] - t[2], Frame);
            // The node with emojiWaitAmountMult 2 must double the first gap, about 0.3 s to 0.6 s.
            var slow = says.Single(s => s.emojiWaitAmountMult == 2);
            anim.Talk(slow);
            var s2 = SoundTimes(2);
            Assert.Equal(2 * (t[1] - t[0]), s2[1] - s2[0], Frame);
        }

        [Fact]
        public void EmojiSoundAndCameraMathCalls()
        {
            Session.Boot();
            var resource = ScriptableObject.CreateInstance<EmojiResource>();
            // Random picks, single or in arrays, must come from the resource's own Emojis list.
            Assert.Contains(resource.GetRandomEmoji(), resource.Emojis);
            var array = resource.GetRandomEmojiArray(5);
            Assert.Equal(5, array.Length);
            Assert.All(array, e => Assert.Contains(e, resource.Emojis));

            var container = ScriptableObject.CreateInstance<EmojiSfxContainer>();
            // Two empty items, the second set to sun, then item 0 deleted: one emoji and one clip
            // remain, so sun plays and tree, having no item, prints nothing.
            container.AddItem();
            container.AddItem();
            container.emojis[1] = E("sun");
            container.DeleteItem(0);
            Assert.Equal(new[] { E("sun") }, container.emojis);
            Assert.Single(container.clips);
            var o = Session.Capture(() =>
            {
                EmojiSfxPlayer.Instance.PlaySound(E("sun"));
                EmojiSfxPlayer.Instance.PlaySound(E("tree"));
            });
            Assert.Equal("sound sun", o.Trim());

            var velocity = Vector3.zero;
            // From 350° toward 10° the angle rises past 350, going the 20° way through 360 rather
            // than 340° back down, with positive velocity.
            var turned = CameraUtilities.SmoothDampEuler(new Vector3(350, 0, 0), new Vector3(10, 0, 0), ref velocity, 0.1f);
            Assert.True(turned.x > 350 && velocity.x > 0);
            // Component-wise product: (1·4, 2·5, 3·6) = (4, 10, 18).
            Assert.Equal(new Vector3(4, 10, 18), CameraUtilities.MultiplyVectors(new Vector3(1, 2, 3), new Vector3(4, 5, 6)));
        }

        [Fact]
        public void TalkerBubbleAndKeyboardCalls()
        {
            Session.Boot();
            Session.ToLevel(1);
            var talker = Player.Instance.talker;
            var old = talker.bubbleAnim;
            // Destruction lands only after a step, so the check follows EngineHost.Step; a
            // destroyed Unity object tests false.
            talker.DestroyBubble();
            EngineHost.Step();
            Assert.True(!old && !talker.bubbleAnim);
            var made = talker.CreateBubble();
            Assert.Same(talker.transform, made.transform.parent);
            // A second CreateBubble call returns the bubble already made.
            Assert.Same(made, talker.CreateBubble());
            made.bubble.AddRandomEmoji();
            EngineHost.Step();
            Assert.Single(Shown(made));
            // Random talk fills the bubble with five emojis within 3 s.
            made.RandomTalk();
            Session.Run("wait 3");
            Assert.Equal(5, Shown(made).Length);
            // Level 1 starts with six keys, so one random key makes seven.
            KeyboardCanvas.Instance.AddRandomKey();
            Assert.Equal(7, KeyboardCanvas.Instance.GetComponentsInChildren<KeyboardKey>().Length);
        }

        [Fact]
        public void HumanCalls()
        {
            Session.Boot();
            Session.ToLevel(1);
            var bob = Npc("Bob").human;
            var visual = bob.visual;
            // A copy with its visual reference cleared finds its HumanVisual child within 0.1 s
            // and puts the hand emoji under it.
            var copy = Object.Instantiate(bob.gameObject).GetComponent<Human>();
            copy.visual = null;
            Session.Run("wait 0.1");
            Assert.Same(copy.GetComponentInChildren<HumanVisual>(), copy.visual);
            Assert.Same(copy.visual.transform, copy.handHolyEmoji.transform.parent);
            // A prefab without HumanVisual logs an error and keeps the current visual; a valid one
            // spawns a new visual parented to Bob.
            Assert.Contains("error: There is no HumanVisual in prefab", Session.Capture(() => bob.SpawnVisual(new GameObject("Empty"))));
            Assert.Same(visual, bob.visual);
            bob.SpawnVisual(visual.gameObject);
            Assert.NotSame(visual, bob.visual);
            Assert.Same(bob.transform, bob.visual.transform.parent);

            // A random holy item is open by 1.2 s, and a tap hides it.
            bob.ShowRandomHolyItem(true);
            Session.Run("wait 1.2");
            Assert.True(bob.IsShowingHolyEmoji && bob.handHolyEmoji.anim.GetBool("IsOpen"));
            Assert.NotNull(bob.handHolyEmoji.emojiSpriteRenderer.sprite);
            Session.Run("tap", "wait 0.5");
            Assert.False(bob.IsShowingHolyEmoji);

            // Under cutscene control Bob ignores targetPos for a second; released, he covers more
            // than 1 of the 3 units toward it in a second.
            var start = bob.transform.position;
            bob.targetPos = start + new Vector3(0, 0, -3);
            bob.SetCutsceneControl(true);
            Session.Run("wait 1");
            Assert.Equal(start, bob.transform.position);
            bob.SetCutsceneControl(false);
            Session.Run("wait 1");
            Assert.True(bob.transform.position.z < start.z - 1);
        }

        [Fact]
        public void GraphHoldersReturnTheirGraph()
        {
            Session.Boot();
            Session.ToLevel(2);
            var dan = Npc("Dan");
            // Both holders on Dan return the graph his parser uses; on a bare object each returns
            // null and logs the error once, giving two error lines.
            Assert.Same(dan.graphParser.graph, dan.GetComponent<NpcStaticGraphHolder>().GetGraph());
            Assert.Same(dan.graphParser.graph, dan.GetComponent<NpcDynamicGraphHolder>().GetGraph());
            var empty = new GameObject("Empty");
            var o = Session.Capture(() =>
            {
                Assert.Null(empty.AddComponent<NpcStaticGraphHolder>().GetGraph());
                Assert.Null(empty.AddComponent<NpcDynamicGraphHolder>().GetGraph());
            });
            Assert.Equal(2, o.Split('\n').Count(l => l.StartsWith("error: No graph attacked to Empty")));
        }
    }
}
