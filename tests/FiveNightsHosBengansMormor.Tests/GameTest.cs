using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.FiveNightsHosBengansMormor.Example;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.Utils.Input;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenleVia.FiveNightsHosBengansMormor.Tests
{
    /// <summary>
    /// Starts the game as the example does, with settings of its own and a fixed seed, and reads what comes back.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        private readonly TextWriter console = Console.Out;
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "fnhbm-tests", Guid.NewGuid().ToString("N"));
        protected readonly StringWriter Output = new StringWriter();

        protected GameTest()
        {
            Host.Reset();
            Application.persistentDataPath = dataPath;
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
            UnityEngine.Random.InitState(7);
            Console.SetOut(Output);
            Program.Start();
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Host.Reset();
            if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
        }

        protected static FNHBMManager Manager => FNHBMManager.Instance;

        protected static void Run(params string[] lines)
        {
            foreach (string line in lines) Program.Run(line);
        }

        /// <summary>Clicks the night's button; before the scene wakes, sets the hour length and, if calm, no aggression.</summary>
        protected static void StartNight(int night = 1, float hourSeconds = 45f, bool calm = false, Action<NightEntry[]> edit = null)
        {
            Run($"click Start Night {night}");
            var nights = Field<NightEntry[]>(Object.FindAnyObjectByType<FNHBMManager>(), "nights");
            for (int n = 0; n < nights.Length; n++)
            {
                nights[n].HourDurationSeconds = hourSeconds;
                for (int i = 0; calm && i < nights[n].Entities.Length; i++)
                {
                    nights[n].Entities[i].Aggressiveness = 0;
                    nights[n].Entities[i].AggressivenessIncreases = new EntityEntry.AggressivenessIncreaseEntry[0];
                }
            }
            edit?.Invoke(nights);
            Host.Frame();
        }

        /// <summary>Starts night 1 with the generic entity, Ghost, alone, its rooms and level set for the test.</summary>
        protected static EntityDefinition Ghost(string start, string returnRoom, int level, params string[] forbidden)
        {
            EntityDefinition ghost = null;
            StartNight(edit: nights =>
            {
                ghost = nights[0].Entities.First(e => e.Name == "Ghost").Definition;
                foreach (var (field, value) in new (string, object)[] { ("StartRoomName", start), ("ReturnRoomName", returnRoom), ("ForbiddenRooms", forbidden) })
                    Inspector.Set(ghost, field, value);
                nights[0].Entities = new[] { new EntityEntry { Definition = ghost, Aggressiveness = level } };
            });
            return ghost;
        }

        protected static T Field<T>(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new MissingFieldException(name);
        }

        protected static Entity Entity(string name) => Manager.GetEntities().First(e => e.Name == name);

        protected static T Named<T>(string name) where T : Component =>
            Object.FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault(c => c.name == name);

        protected static string Text(string name) => Named<TMP_Text>(name).text;

        protected static bool Active(string name) => Object.FindObjectsByType<MeshRenderer>(FindObjectsSortMode.None).Any(r => r.name == name);

        protected static InputAction Action(string name) => InputManager.Instance[name];

        /// <summary>Swivels the desk camera fully left (-1) or right (1), then puts the pointer back in the middle.</summary>
        protected static void Look(int side) => Run(side < 0 ? "mouse 20 540" : "mouse 1900 540", "wait 2", "mouse 960 540");

        protected static void RaiseMonitor() => Run("mouse 960 1060", "wait 0.5", "mouse 960 540");

        protected static void LowerMonitor() => Run("mouse 960 20", "wait 0.5", "mouse 960 540");

        protected int Count(string text) => Output.ToString().Split('\n').Count(l => l.Contains(text));
    }
}
