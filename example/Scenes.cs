/*
 * Builds the main menu and game scenes from code. Register hands Host one builder per scene name.
 * Each builder creates GameObjects through Add and fills the components' fields by name through
 * Set and Inspector.Set, with placeholder assets made on the spot: ScriptableObject instances,
 * silent generated clips, 1x1 sprites and named materials. The static name lists EntityNames,
 * WatchedRooms and SoltalioRoom tie camera entries, map buttons, room visuals and entity
 * definitions together by name, so renaming a room here must stay consistent everywhere it is
 * used. StaticFeature is one shared instance, given to CameraFlickerController and read by
 * Program.PrintScreen.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using ZenleVia.FiveNightsHosBengansMormor.Visuals;
using ZenleVia.Utils.Input;

namespace ZenleVia.FiveNightsHosBengansMormor.Example
{
    /// <summary>
    /// The game's two scenes, built in code as Unity would load them: objects, their fields and the assets they name.
    /// Art and sound are blank placeholders.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Each room visual set holds one object per listed name, named "Name@Room"; the Ghost
        /// entry lets the plain Ghost entity appear too.
        /// </summary>
        public static readonly string[] EntityNames = { "Aimo", "Hermelin", "Soltalio", "Ghost" };

        /// <summary>The rooms the player can watch, in the order of the camera entries after Desk and Monitor.</summary>
        public static readonly string[] WatchedRooms =
        {
            "LivingRoom", "Hall", "Kitchen", "DiningRoom", "MormorsBedroom", "Bathroom", "FrontPorch", "Garage",
            "LeftCorridorFar", "LeftCorridorNear", "RightCorridorFar", "RightCorridorNear",
        };

        /// <summary>
        /// Soltalio starts in this room. It is also the only room given a
        /// StatefulRoomVisualController with staged visuals.
        /// </summary>
        public const string SoltalioRoom = "DiningRoom";

        /// <summary>The renderer's static pass, a project asset: CameraFlickerController sets its material's _Intensity.</summary>
        public static readonly FullScreenPassRendererFeature StaticFeature = Asset<FullScreenPassRendererFeature>("StaticFeature");

        public static void Register()
        {
            // These names must match the ones passed to SceneManager.LoadScene, e.g. "MainMenu" in
            // Program.Start.
            Host.RegisterScene("MainMenu", BuildMainMenu);
            Host.RegisterScene("GameScene", BuildGameScene);
        }

        public static void BuildMainMenu()
        {
            Transform canvas = Add<Canvas>("MainMenuCanvas").transform;

            // Built with no parent, outside the canvas, and handed to Host.MakePrefab before
            // MainMenu receives it as startButtonPrefab. Its text "Start Night" is what a click
            // command matches.
            Button prefab = UIButton("StartButton", null, "Start Night");
            Host.MakePrefab(prefab.gameObject);

            // The slider ranges, volume 0 to 1 and brightness -2 to 2, match the pause menu
            // sliders in BuildHud.
            Set(Add<MainMenu>("MainMenu", canvas),
                ("startButtonPrefab", prefab),
                ("startButtonsRect", Add<RectTransform>("StartButtons", canvas)),
                ("volumeSlider", UISlider("VolumeSlider", canvas, 0f, 1f)),
                ("brightnessSlider", UISlider("BrightnessSlider", canvas, -2f, 2f)));
        }

        public static void BuildGameScene()
        {
            // The bedroom: the desk camera looks along +z; the doors and switches stand at 70 degrees left and right.
            LightSwitch leftSwitch = Switch("Left", -70f), rightSwitch = Switch("Right", 70f);
            // A door and its switch stand at the same yaw and 3 units out, differing only in
            // height: 1.4 for the door, 0.4 for the switch.
            Door leftDoor = DoorAt("Left", -70f), rightDoor = DoorAt("Right", 70f);

            // FNHBMManager and MapVisualizer are read back from the object that PlayerControls was
            // added to, and the MapVisualizer is switched off.
            var manager = Add<PlayerControls>("GameManager").GetComponent<FNHBMManager>();
            manager.GetComponent<MapVisualizer>().enabled = false;
            Set(manager, ("nights", Nights()), ("leftDoor", leftDoor), ("rightDoor", rightDoor),
                ("leftLightSwitch", leftSwitch), ("rightLightSwitch", rightSwitch));
            // The same two switch instances go to both the manager and PlayerControls, so both
            // work on one object per side.
            Set(manager.GetComponent<PlayerControls>(), ("leftLightSwitch", leftSwitch), ("rightLightSwitch", rightSwitch));

            // The computer sits straight ahead of the desk camera, which looks along +z. Its
            // collider is a thin 1 by 0.6 panel. Its screens start with the ScreenOff and
            // ScreenPowered materials.
            Computer computer = Add<Computer>("Computer", null, new Vector3(0f, 1f, 1.2f));
            computer.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 0.6f, 0.1f);
            Set(computer, ("poweredMaterial", new Material("ScreenPowered")), ("eEMaterial", new Material("ScreenEasterEgg")),
                ("screenRenderer_Base", Renderer("ScreenBase", computer.transform, "ScreenOff")),
                ("screenRenderer_Full", Renderer("ScreenFull", computer.transform, "ScreenPowered")));

            // MainCamera is a child of the rig, so it moves with whichever entry is current.
            CameraManager cameras = Add<CameraController>("CameraRig").GetComponent<CameraManager>();
            Add<Camera>("MainCamera", cameras.transform);
            // The Desk swivel range of -70 to 70 matches the yaw of the doors and switches, so the
            // desk view can turn to face either side. Monitor sits nearer the computer and is
            // pitched 15 degrees down.
            var entries = new List<CameraEntry>
            {
                new CameraEntry { name = "Desk", position = new Vector3(0f, 1.2f, 0f), rotation = Quaternion.identity, swivelRange = new Vector2(-70f, 70f) },
                new CameraEntry { name = "Monitor", position = new Vector3(0f, 1.1f, 0.8f), rotation = Quaternion.Euler(15f, 0f, 0f) },
            };
            // Room cameras follow WatchedRooms order, after Desk and Monitor. Each one sits 10
            // units further along x, faces back along -z, pitched 20 degrees down. Static is 0.2
            // plus 0.1 times (i mod 4): LivingRoom (i 0) gets 0.2, DiningRoom (i 3) gets 0.5, and
            // MormorsBedroom (i 4) starts over at 0.2.
            entries.AddRange(WatchedRooms.Select((room, i) => new CameraEntry
            {
                name = room, position = new Vector3(i * 10f, 2.5f, 50f), rotation = Quaternion.Euler(20f, 180f, 0f),
                swivelRange = new Vector2(-30f, 30f), staticStrength = 0.2f + i % 4 * 0.1f,
            }));
            Set(cameras, ("cameraEntries", entries));

            // The four edge strips are anchored as fractions of their canvas. The left and right
            // strips take the full height and the corners, and the top and bottom strips span only
            // x 0.1 to 0.9, so no two zones overlap.
            var zones = Add<ScreenZonesController>("ScreenZones", Add<Canvas>("ZonesCanvas").transform);
            Set(zones, ("canvasGroup", zones.gameObject.AddComponent<CanvasGroup>()), ("debugDrawZones", false),
                ("leftZone", Zone("LeftZone", zones.transform, 0f, 0f, 0.1f, 1f)),
                ("rightZone", Zone("RightZone", zones.transform, 0.9f, 0f, 1f, 1f)),
                ("topZone", Zone("TopZone", zones.transform, 0.1f, 0.9f, 0.9f, 1f)),
                ("bottomZone", Zone("BottomZone", zones.transform, 0.1f, 0f, 0.9f, 0.1f)));

            // One map button per watched room, with the room as both object name and label, so
            // Program's click command finds it either way.
            var map = Add<CameraMap>("CameraMap", Add<Canvas>("MonitorCanvas").transform);
            Set(map, ("canvasGroup", map.gameObject.AddComponent<CanvasGroup>()), ("cameraMapEntries", WatchedRooms
                .Select(room => new CameraMapEntry { RoomName = room, CameraButton = UIButton(room, map.transform, room) }).ToArray()));

            // These four names are the ones Program's press and hold commands accept.
            Set(Add<InputManager>("InputManager"), ("actions", new[]
            {
                new InputAction("Cancel"), new InputAction("Interact"), new InputAction("LightSwitch"), new InputAction("ToggleDoor"),
            }));

            BuildHud();

            var sound = Add<FNHBMSoundManager>("SoundManager");
            // The sting's MaxDepth of -1 is the same value the door thud uses; footsteps use 6.
            Set(sound, ("mixer", Asset<AudioMixer>("MainMixer")), ("horrorStingEntry", Sound("HorrorSting", 2f, -1)));
            Add<JumpscareController>("JumpscareController");

            // The corridor runs go from z 12 to z 1 at x -3 on the left and x 3 on the right,
            // toward the bedroom at the origin.
            var runner = Add<SoltalioRunner>("SoltalioRunner");
            Set(runner, ("leftCorridorVisual", Visual("Soltalio@LeftCorridorRun", runner.transform)),
                ("rightCorridorVisual", Visual("Soltalio@RightCorridorRun", runner.transform)),
                ("leftCorridorStart", Point("LeftCorridorStart", runner.transform, new Vector3(-3f, 1f, 12f))),
                ("leftCorridorEnd", Point("LeftCorridorEnd", runner.transform, new Vector3(-3f, 1f, 1f))),
                ("rightCorridorStart", Point("RightCorridorStart", runner.transform, new Vector3(3f, 1f, 12f))),
                ("rightCorridorEnd", Point("RightCorridorEnd", runner.transform, new Vector3(3f, 1f, 1f))));
            // Only the two corridor visuals carry MeshRenderers, because Point objects have only a
            // Transform, so each of them gets an Animator.
            runner.GetComponentsInChildren<MeshRenderer>().ToList().ForEach(r => r.gameObject.AddComponent<Animator>());

            // A fresh profile holding a ColorAdjustments override is put on the Volume of the
            // object that carries BrightnessController.
            var profile = ScriptableObject.CreateInstance<VolumeProfile>();
            profile.Add<ColorAdjustments>();
            Add<BrightnessController>("PostProcessVolume").GetComponent<Volume>().profile = profile;

            // The feature passed here is the same Scenes.StaticFeature instance whose material
            // Program.PrintScreen reads.
            Set(Add<CameraFlickerController>("CameraFlicker"),
                ("fullScreenPassRendererFeature", StaticFeature), ("sourceMaterial", new Material("Static")));

            // Every watched room gets a visuals object named RoomVisuals_ plus the room. Soltalio
            // is left out of each room's plain entity visuals; in its own room it is shown only
            // through the four stage objects below.
            foreach (string room in WatchedRooms)
            {
                RoomVisualController visuals = room == SoltalioRoom
                    ? Add<StatefulRoomVisualController>("RoomVisuals_" + room)
                    : Add<RoomVisualController>("RoomVisuals_" + room);
                Set(visuals, ("targetRoomName", room), ("EntityVisuals", EntityVisuals(room, visuals.transform, "Soltalio")));
                if (visuals is StatefulRoomVisualController)
                {
                    // Stage objects are named "Soltalio@DiningRoom:Hidden" and so on, in the order
                    // Hidden, Peeking, Ready, Gone.
                    GameObject[] stages = new[] { "Hidden", "Peeking", "Ready", "Gone" }
                        .Select(stage => Visual($"Soltalio@{room}:{stage}", visuals.transform)).ToArray();
                    Set(visuals, ("StatefulEntityVisuals", new List<StatefulEntityVisualEntry> { new StatefulEntityVisualEntry { EntityName = "Soltalio", StageObjects = stages } }));
                }
            }

            // The bedroom light hangs 2.5 units above the desk position.
            Add<LightFlicker>("BedroomLight", null, new Vector3(0f, 2.5f, 0f));
        }

        private static void BuildHud()
        {
            Transform hud = Add<Canvas>("HUD").transform;
            var ui = Add<UIController>("UIController", hud);

            // Each panel is a child of its action object and starts inactive through Panel, so it
            // is hidden, and skipped by Program's Shown, until something activates it.
            var nightEnded = Add<NightEndedAction>("NightEnded", hud);
            CanvasGroup nightEndedPanel = Panel("NightEndedPanel", nightEnded.transform);
            Text("NightEndedText", nightEndedPanel.transform, "");
            Set(nightEnded, ("nightEndedPanel", nightEndedPanel));

            var gameOver = Add<GameOverAction>("GameOver", hud);
            CanvasGroup gameOverPanel = Panel("GameOverPanel", gameOver.transform);
            Text("GameOverText", gameOverPanel.transform, "Game Over");
            Set(gameOver, ("gameOverPanel", gameOverPanel),
                ("restartButton", UIButton("Restart", gameOverPanel.transform, "Restart")),
                ("quitButton", UIButton("Quit", gameOverPanel.transform, "Quit")));

            var menu = Add<MenuAction>("PauseMenu", hud);
            CanvasGroup menuPanel = Panel("MenuPanel", menu.transform);
            // The pause menu gets the panel's GameObject rather than its CanvasGroup. Its button
            // named MainMenu carries the text "Main Menu", and either can be clicked.
            Set(menu, ("menuPanel", menuPanel.gameObject),
                ("closeButton", UIButton("Close", menuPanel.transform, "Close")),
                ("mainMenuButton", UIButton("MainMenu", menuPanel.transform, "Main Menu")),
                ("brightnessSlider", UISlider("BrightnessSlider", menuPanel.transform, -2f, 2f)),
                ("volumeSlider", UISlider("VolumeSlider", menuPanel.transform, 0f, 1f)));

            // The night, time and power texts start empty. UIController receives the three action
            // components built above.
            Set(ui, ("nightText", Text("NightText", hud, "")), ("timeText", Text("TimeText", hud, "")),
                ("powerPercentageText", Text("PowerText", hud, "")), ("powerUsageImage", Add<Image>("UsageBar", hud)),
                ("nightEndedPanel", nightEnded), ("gameOverAction", gameOver), ("menuAction", menu));
        }

        /// <summary>
        /// Five nights of six hours; the entities grow more aggressive night by night and hour by hour. Ghost, the plain
        /// entity, sleeps through night 1 and wakes a little more each night after.
        /// </summary>
        private static NightEntry[] Nights()
        {
            // Each entity gets its definition through Definition, with its start room and any
            // extra fields. Aimo alone gets room-specific move sounds: into LivingRoom and out of
            // Hall.
            var aimo = Definition<AimoDefinition>("Aimo", "MormorsBedroom", ("ReturnRoomName", "LivingRoom"), ("ForbiddenRooms", new[] { "Bathroom" }),
                ("MoveToAudioEntries", RoomSound("LivingRoom", "LivingRoomFloor")), ("MoveFromAudioEntries", RoomSound("Hall", "HallDoor")));
            var hermelin = Definition<HermelinDefinition>("Hermelin", "Bathroom");
            var soltalio = Definition<SoltalioDefinition>("Soltalio", SoltalioRoom,
                ("RunAudio", Clip("SoltalioRun", 3f)), ("StealthAudio", Clip("SoltalioStealth", 1f)));
            var ghost = Definition<EntityDefinition>("Ghost", "RightCorridorFar", ("ReturnRoomName", "Hall"), ("ForbiddenRooms", new[] { "Bathroom", "LivingRoom" }));
            // Ghost's flat level for each night, index 0 to 4. Night 1 is 0.
            int[] ghostLevels = { 0, 2, 5, 8, 10 };

            // Rows follow the order of definitions below (Aimo, Hermelin, Soltalio), and columns
            // are nights, so the two must stay in step.
            int[][] levels = { new[] { 3, 5, 8, 11, 15 }, new[] { 0, 2, 4, 6, 9 }, new[] { 1, 3, 6, 9, 12 } };
            EntityDefinition[] definitions = { aimo, hermelin, soltalio };

            // Every night is 6 hours of 45 seconds, 270 seconds in all. The three main entities
            // start at their row's level, rise by 1 from hour 2 and by 3 from hour 4. For example,
            // Hermelin on night 3 goes 4, then 5, then 7. Ghost is appended last with a flat level
            // and no increases.
            return Enumerable.Range(0, 5).Select(night => new NightEntry
            {
                Hours = 6,
                HourDurationSeconds = 45f,
                Entities = definitions.Select((definition, i) => new EntityEntry
                {
                    Definition = definition,
                    Aggressiveness = levels[i][night],
                    AggressivenessIncreases = new[]
                    {
                        new EntityEntry.AggressivenessIncreaseEntry { Hour = 2, NewBaseAggressiveness = levels[i][night] + 1 },
                        new EntityEntry.AggressivenessIncreaseEntry { Hour = 4, NewBaseAggressiveness = levels[i][night] + 3 },
                    },
                }).Append(new EntityEntry { Definition = ghost, Aggressiveness = ghostLevels[night] }).ToArray(),
            }).ToArray();
        }

        private static T Definition<T>(string entityName, string startRoom, params (string, object)[] fields) where T : EntityDefinition
        {
            // Both assets are new instances named after the entity, e.g. "AimoDefinition" and
            // "AimoJumpscare".
            var definition = Asset<T>(entityName + "Definition");
            var jumpscare = Asset<JumpscareDefinition>(entityName + "Jumpscare");
            Set(jumpscare, ("Sound", Clip(entityName + "Scream", 1.5f)), ("Image", Blank(entityName + "JumpscareImage")));

            // Every entity shares a 0.8-second step sound and the one door thud. The caller's
            // extra fields are applied after these.
            Set(definition, ("EntityName", entityName), ("StartRoomName", startRoom), ("Jumpscare", jumpscare),
                ("DefaultMoveAudioEntries", new[] { Sound(entityName + "Steps", 0.8f, 6) }),
                ("DoorThudAudioEntries", new[] { Sound("DoorThud", 1f, -1) }));
            Set(definition, fields);
            return definition;
        }

        private static LightSwitch Switch(string side, float yaw)
        {
            // The switch sits 0.4 units up at its side's yaw and has a 0.6 cube collider so it can
            // be clicked. Its room name is BedroomDoorLeft or BedroomDoorRight.
            var lightSwitch = Add<LightSwitch>(side + "LightSwitch", null, Toward(yaw, 0.4f));
            lightSwitch.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
            Set(lightSwitch, ("targetRoomName", "BedroomDoor" + side), ("clickSound", Clip("LightClick", 0.1f)),
                ("lightSwitchRenderer", lightSwitch.gameObject.AddComponent<MeshRenderer>()),
                ("controlledLight", Add<Light>(side + "DoorLight", lightSwitch.transform)),
                ("EntityVisuals", EntityVisuals("BedroomDoor" + side, lightSwitch.transform)));
            // The material is set after Set, on the same renderer that Set handed over as
            // lightSwitchRenderer.
            lightSwitch.GetComponent<MeshRenderer>().material = new Material(side + "SwitchMaterial");
            return lightSwitch;
        }

        private static Door DoorAt(string side, float yaw)
        {
            var door = Add<Door>(side + "Door", null, Toward(yaw, 1.4f));
            door.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1f, 0.6f);
            // The hinge is a child of the door, placed at the door's own world position.
            Set(door, ("hinge", Point(side + "DoorHinge", door.transform, door.transform.position)),
                ("openSound", Clip("DoorOpen", 0.5f)), ("closeSound", Clip("DoorClose", 0.5f)));
            return door;
        }

        /// <summary>
        /// Rotates +z by yaw and scales it to 3 units. For yaw -70 that gives about (-2.82, height,
        /// 1.03), to the left of the desk.
        /// </summary>
        private static Vector3 Toward(float yaw, float height) => Quaternion.Euler(0f, yaw, 0f) * Vector3.forward * 3f + new Vector3(0f, height, 0f);

        /// <summary>
        /// One visual per entity name except the excluded one; with no exception, all four entities
        /// get one.
        /// </summary>
        private static List<EntityVisualEntry> EntityVisuals(string room, Transform parent, string except = null) =>
            EntityNames.Where(n => n != except)
                .Select(n => new EntityVisualEntry { EntityName = n, VisualObject = Visual($"{n}@{room}", parent) }).ToList();

        private static GameObject Visual(string name, Transform parent)
        {
            var visual = Add<MeshRenderer>(name, parent);
            // The material is built from the same string as the object's name, so Program's visual
            // listing shows both names alike.
            visual.material = new Material(name);
            return visual.gameObject;
        }

        private static MeshRenderer Renderer(string name, Transform parent, string material)
        {
            var renderer = Add<MeshRenderer>(name, parent);
            renderer.material = new Material(material);
            return renderer;
        }

        /// <summary>
        /// A new GameObject already has a Transform, so Add returns that instead of adding a
        /// component.
        /// </summary>
        private static Transform Point(string name, Transform parent, Vector3 position) => Add<Transform>(name, parent, position);

        private static CanvasGroup Panel(string name, Transform parent)
        {
            var panel = Add<CanvasGroup>(name, parent);
            panel.gameObject.AddComponent<RectTransform>();
            // Panels start inactive.
            panel.gameObject.SetActive(false);
            return panel;
        }

        private static TMP_Text Text(string name, Transform parent, string text)
        {
            var label = Add<TextMeshProUGUI>(name, parent);
            label.text = text;
            return label;
        }

        private static Button UIButton(string name, Transform parent, string label)
        {
            var button = Add<Button>(name, parent);
            // The background name ends in "Background", and Program's image listing skips it. The
            // label text's parent is the Button, so the text listing skips it too.
            Add<Image>(name + "Background", button.transform);
            Text(name + "Text", button.transform, label);
            return button;
        }

        private static Slider UISlider(string name, Transform parent, float min, float max)
        {
            var slider = Add<Slider>(name, parent);
            slider.minValue = min;
            // The value is left at its default; only the range is set.
            slider.maxValue = max;
            return slider;
        }

        private static RectTransform Zone(string name, Transform parent, float xMin, float yMin, float xMax, float yMax)
        {
            // Anchors are fractions of the parent rect, e.g. 0 to 0.1 in x is the leftmost tenth.
            var zone = Add<Image>(name, parent).rectTransform;
            zone.anchorMin = new Vector2(xMin, yMin);
            zone.anchorMax = new Vector2(xMax, yMax);
            return zone;
        }

        /// <summary>
        /// Volume is 0.8 and pitch is 0.9 to 1.1 for every entity sound; only the clip and MaxDepth
        /// differ.
        /// </summary>
        private static EntityDefinition.AudioEntry Sound(string clip, float seconds, int maxDepth) => new EntityDefinition.AudioEntry
        {
            Volume = 0.8f, PitchRange = new Vector2(0.9f, 1.1f), MaxDepth = maxDepth, Audio = Clip(clip, seconds),
        };

        private static EntityDefinition.MoveAudioEntry[] RoomSound(string room, string clip) =>
            new[] { new EntityDefinition.MoveAudioEntry { RoomName = room, MoveAudioEntries = new[] { Sound(clip, 0.8f, 6) } } };

        /// <summary>
        /// Length is seconds times 44100 mono samples at 44.1 kHz, e.g. 1.5 s gives 66150 samples.
        /// No sample data is written, so the clip is silent.
        /// </summary>
        private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

        private static Sprite Blank(string name)
        {
            // A 1x1 texture sprite with its pivot at the bottom-left corner.
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        private static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        private static T Add<T>(string name, Transform parent = null, Vector3 position = default) where T : Component
        {
            // The object is parented first with worldPositionStays false, then placed at a world
            // position; default is the origin.
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.position = position;
            // An existing component of type T is reused instead of a second one being added, e.g.
            // the Transform for Point.
            return go.TryGetComponent(out T component) ? component : go.AddComponent<T>();
        }

        /// <summary>
        /// Pairs are applied in the order given, each through Inspector.Set, with the field name as
        /// declared on the target. The target can be a component or a ScriptableObject asset.
        /// </summary>
        private static void Set(Object target, params (string Field, object Value)[] fields)
        {
            foreach (var (field, value) in fields)
                Inspector.Set(target, field, value);
        }
    }
}
