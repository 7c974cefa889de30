using System.Linq;
using UnityEngine;
using Xunit;
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Util.DevCon;
using Object = UnityEngine.Object;

namespace ZenleVia.FiveNightsHosBengansMormor.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests : GameTest
    {
        /// <summary>
        /// Projects the nodes to their names in enumeration order, so the Assert.Equal checks below
        /// also test the order of each list.
        /// </summary>
        private static string[] Names(System.Collections.Generic.IEnumerable<MapNode> nodes) => nodes.Select(n => n.Name).ToArray();

        [Fact]
        public void Map_BakesDepthsAndDirections_LinksBack_AndReadsDoorsThroughTheirCallback()
        {
            StartNight(calm: true);
            GameMap map = Manager.GameMap;
            // Each pair is a room and its expected depth, with Bedroom at depth 0; Kitchen and
            // Bathroom share depth 5.
            var depths = new[] { ("Bedroom", 0), ("BedroomDoorLeft", 1), ("LeftCorridorNear", 2), ("RightCorridorFar", 3), ("Hall", 4), ("Kitchen", 5), ("Bathroom", 5), ("Garage", 6) };
            Assert.All(depths, d => Assert.Equal(d.Item2, map[d.Item1].Depth));

            // LivingRoom's links are split three ways, with one forward, one sideways and two
            // backward, so the sorting by direction is checked on a single room.
            Assert.Equal(new[] { "LeftCorridorFar" }, Names(map["LivingRoom"].ForwardNodes));
            Assert.Equal(new[] { "Hall" }, Names(map["LivingRoom"].SidewaysNodes));
            Assert.Equal(new[] { "MormorsBedroom", "Kitchen" }, Names(map["LivingRoom"].BackwardNodes));
            Assert.Equal(new[] { "MormorsBedroom" }, Names(map["Kitchen"].SidewaysNodes));
            // The Bedroom has no outgoing connections, although other rooms point into it.
            Assert.Empty(map["Bedroom"].Connections);
            // BackLinks hold the rooms that connect into a node, the reverse of its Connections,
            // so Kitchen collects five rooms that all lead to it.
            Assert.Equal(new[] { "LeftCorridorNear" }, Names(map["BedroomDoorLeft"].BackLinks));
            Assert.Equal(new[] { "LeftCorridorFar" }, Names(map["LeftCorridorNear"].BackLinks));
            Assert.Equal(new[] { "LivingRoom", "MormorsBedroom", "FrontPorch", "DiningRoom", "Garage" }, Names(map["Kitchen"].BackLinks));

            // The left door starts open in this night, so HasDoorTo returns true and sets open to
            // true.
            Assert.True(map["BedroomDoorLeft"].HasDoorTo(map.Root, out bool open) && open);
            // Toggling through the manager and then reading HasDoorTo again shows the node reads
            // the door's current state through its callback rather than a stored copy.
            Manager.ToggleLeftDoor();
            Assert.True(map["BedroomDoorLeft"].HasDoorTo(map.Root, out open));
            Assert.False(open);
            // There is no door between these two nodes, so HasDoorTo returns false.
            Assert.False(map["LeftCorridorNear"].HasDoorTo(map["BedroomDoorLeft"], out _));
        }

        [Fact]
        public void Entity_ShutDoorSendsItToItsReturnRoom_ForbiddenRoomIsNeverTaken()
        {
            EntityDefinition ghost = Ghost("BedroomDoorRight", "Garage", 20);
            // The right door is shut before the ghost can reach the bedroom.
            Manager.ToggleRightDoor();
            var moves = new System.Collections.Generic.List<string>();
            // Records the destination of every move in order, so the first entry is where the
            // blocked ghost went.
            Manager.OnEntityMoved += (entity, from, to, quiet) => moves.Add(to.Name);
            Run("wait 12.1");
            Assert.Equal("Garage", moves.First());
            Assert.Contains("CLANK! Ghost blocked by door.", Output.ToString());

            // With the Bedroom forbidden and the night restarted, the ghost stays at the door node
            // for 40 seconds.
            Inspector.Set(ghost, "ForbiddenRooms", new[] { "Bedroom" });
            Manager.RestartCurrentNight();
            Run("wait 40");
            Assert.Equal("BedroomDoorRight", Entity("Ghost").CurrentRoom.Name);
        }

        [Theory]
        [InlineData(1f, 1f, "LeftCorridorNear")]
        [InlineData(0f, 1f, "LeftCorridorFar")]
        [InlineData(0f, 0f, "LivingRoom")]
        public void Aimo_RetreatsNearMiddleOrFar_ByTheRoll(float nearChance, float midThreshold, string expected)
        {
            StartNight(calm: true);
            Inspector.Set(Entity("Aimo").Definition, "RetreatNearChance", nearChance);
            Inspector.Set(Entity("Aimo").Definition, "RetreatMidThreshold", midThreshold);
            // The left door is shut so that Aimo, placed at it with threat 20, is turned back
            // after 4 seconds.
            Manager.ToggleLeftDoor();
            Run("SetEntityRoom Aimo BedroomDoorLeft", "SetThreatLevel Aimo 20", "wait 4");
            Assert.Equal(expected, Entity("Aimo").CurrentRoom.Name);
        }

        [Fact]
        public void Soltalio_AdvancesSlowerWhileTheMonitorIsUpTooLong()
        {
            // The third entity of night one gets aggressiveness 10.
            StartNight(calm: true, edit: nights => nights[0].Entities[2].Aggressiveness = 10);
            Run("wait 17");
            Assert.Contains("Stage 1.", Output.ToString());

            Manager.RestartCurrentNight();
            // Counts the earlier output first, so only lines logged after the restart are
            // compared.
            int before = Count("Stage 1.");
            // With the monitor up for the whole 16 seconds, no further "Stage 1." line appears.
            RaiseMonitor();
            Run("wait 16");
            Assert.Equal(before, Count("Stage 1."));
        }

        [Fact]
        public void ActionStack_StartsAnActionAnew_ButAddsItsButtonsOnlyTheFirstTime()
        {
            StartNight(calm: true);
            // Runs twice: each round Aimo reaches the door with threat 20, the game over panel
            // becomes fully visible, and Restart is clicked.
            for (int i = 0; i < 2; i++)
            {
                Run("SetEntityRoom Aimo BedroomDoorLeft", "SetThreatLevel Aimo 20", "wait 8");
                Assert.Equal(1f, Named<CanvasGroup>("GameOverPanel").alpha);
                Run("click Restart", "wait 0.1");
            }
            Assert.Equal(2, Count("Restarting Night"));
            // After the last restart the panel can no longer be found by name.
            Assert.Null(Named<CanvasGroup>("GameOverPanel"));
        }

        [Fact]
        public void Console_AnswersUnknownCommandsWrongCountsBadWordsAndFailures_WithUsage()
        {
            Assert.StartsWith("Unknown command 'Fly'", DevConsole.Execute("Fly away"));
            const string usage = "Usage: SetThreatLevel <entityName:String> <newLevel:Int32> - Sets the threat level of a specified entity.";
            // A missing argument and an unparsable "high" both return the usage line; the
            // lowercase command name shows matching ignores case.
            Assert.Equal(usage, DevConsole.Execute("SetThreatLevel Aimo"));
            Assert.Equal(usage, DevConsole.Execute("setthreatlevel Aimo high"));
            Assert.Equal("ToggleMapVisualizer: no MapVisualizer in the scene.", DevConsole.Execute("ToggleMapVisualizer true"));

            // Only the first two entities remain, so the Soltalio command fails; the console
            // returns the exception as text instead of throwing, and the night keeps running, as
            // the power drop shows.
            StartNight(calm: true, edit: nights => nights[0].Entities = nights[0].Entities.Take(2).ToArray());
            Assert.StartsWith("SetSoltalioState failed: NullReferenceException", DevConsole.Execute("SetSoltalioState 1"));
            Run("wait 1");
            Assert.True(Manager.Power < 100f);
        }

        [Fact]
        public void Settings_ClampTheFpsLimitAndVSync()
        {
            // VSync is clamped to 0 to 3: 7 becomes 3, -2 becomes 0.
            PersistentSettings.VSync = 7;
            Assert.Equal(3, PersistentSettings.VSync);
            PersistentSettings.VSync = -2;
            Assert.Equal(0, PersistentSettings.VSync);
            PersistentSettings.FPSLimit = 144;
            Assert.Equal(144, Application.targetFrameRate);
            // A limit of 0 is stored as -1 and is passed on to Application.targetFrameRate as -1.
            PersistentSettings.FPSLimit = 0;
            Assert.Equal(-1, PersistentSettings.FPSLimit);
            Assert.Equal(-1, Application.targetFrameRate);
        }

        [Fact]
        public void CameraManager_FallsBackToTheDeskForAnUnknownEntry()
        {
            StartNight(calm: true);
            CameraManager cameras = CameraManager.Instance;
            // Moves to Garage first, so ending on Desk shows the fallback rather than an unchanged
            // view.
            cameras.RestoreToEntry(cameras["Garage"]);
            cameras.RestoreToEntry(new CameraEntry { name = "Nowhere" });
            Assert.Equal("Desk", cameras.CurrentEntry.name);
        }

        [Fact]
        public void HourUtil_NamesAnOutOfRangeHour()
        {
            // Hour 24 is out of range and is named "???".
            Assert.Equal("???", HourUtil.GetHourString(24));
        }
    }
}
