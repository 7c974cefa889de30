using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.FiveNightsHosBengansMormor.Managers;
using Object = UnityEngine.Object;

namespace ZenleVia.FiveNightsHosBengansMormor.Tests
{
    /// <summary>One test a job of ../shared/jobs.md, driven as the example drives the game.</summary>
    public class JobTests : GameTest
    {
        private static Button[] NightButtons() => Object.FindObjectsByType<Button>(FindObjectsSortMode.None);

        [Fact]
        public void MainMenu_OffersUnlockedNights_KeepsSettings_AndStartsTheNight()
        {
            Assert.Equal(new[] { true, false, false, false, false }, NightButtons().Select(b => b.IsInteractable()));
            Run("click Start Night 2");
            Assert.Contains("'Start Night 2' can't be clicked now.", Output.ToString());

            Run("slide VolumeSlider 0.3", "slide BrightnessSlider 1.5");
            Assert.Equal(0.3f, PersistentSettings.Volume, 3);
            Assert.Equal(1.5f, PersistentSettings.Brightness, 3);

            Run("UnlockAllNights");
            Assert.Equal(5, NightButtons().Length);
            Assert.All(NightButtons(), b => Assert.True(b.IsInteractable()));

            Run("click Start Night 3", "wait 0.1");
            Assert.Equal(2, Manager.CurrentNight);
        }

        [Fact]
        public void Night_BuildsTheMap_SpawnsEntities_ShowsTheHud_AndPassesHours()
        {
            StartNight(hourSeconds: 5f, edit: nights => nights[0].Entities[0].Aggressiveness = 0);

            Assert.Equal(15, Manager.GameMap.Nodes.Count);
            Assert.Equal("Bedroom", Manager.GameMap.Root.Name);
            Assert.Equal(new[] { "Aimo", "Hermelin", "Soltalio", "Ghost" }, Manager.GetEntities().Select(e => e.Name));
            Assert.Equal("MormorsBedroom", Entity("Aimo").CurrentRoom.Name);
            Assert.Equal(100f, Manager.Power, 0);
            Assert.Equal("Night 1", Text("NightText"));
            Assert.Equal("12 AM", Text("TimeText"));
            Assert.Equal("100%", Text("PowerText"));
            Assert.Equal(1f / 6f, Named<Image>("UsageBar").fillAmount, 3);

            Run("wait 10.1");
            Assert.Equal("2 AM", Text("TimeText"));
            Assert.Equal(4, Entity("Aimo").ThreatLevel);
            Assert.Equal("99%", Text("PowerText"));
        }

        [Fact]
        public void NightEnd_UnlocksAndSavesTheNextNight_ThenStartsIt_AndTheLastReturnsToTheMenu()
        {
            StartNight(hourSeconds: 1f, calm: true);
            Run("wait 6.5");
            Assert.Equal(1, PersistentSettings.UnlockedNights);
            Assert.Equal("Night 1 Ended!", Text("NightEndedText"));
            Assert.NotNull(Named<CanvasGroup>("NightEndedPanel"));

            Run("wait 4");
            Assert.Null(Named<CanvasGroup>("NightEndedPanel"));
            Assert.Equal(1, Manager.CurrentNight);
            Assert.Equal("Night 2", Text("NightText"));

            Run("UnlockAllNights");
            Run("press Cancel", "click Main Menu", "wait 0.1");
            StartNight(5, hourSeconds: 1f, calm: true);
            Run("wait 11");
            Assert.NotNull(Object.FindAnyObjectByType<MainMenu>());
        }

        [Fact]
        public void Power_DrainsByUsage_AndAtZeroEverythingGoesDark()
        {
            StartNight(calm: true);
            Manager.ToggleLeftDoor();
            Manager.ToggleRightDoor();
            RaiseMonitor();
            Assert.Equal(4, Manager.CurrentUsage);
            float before = Manager.Power;
            Run("wait 1");
            Assert.Equal(before - (0.1f + 0.5f + 0.5f + 0.3f), Manager.Power, 1);

            Manager.DrainPower(100f);
            Run("wait 0.5");
            Assert.True(Manager.LeftDoorOpen && Manager.RightDoorOpen);
            Assert.Equal("Desk", CameraManager.Instance.CurrentEntry.name);
            Assert.False(Named<MeshRenderer>("ScreenFull").enabled);
            Assert.True(Named<MeshRenderer>("ScreenBase").enabled);
            Assert.False(Named<Light>("BedroomLight").enabled);

            Look(-1);
            Run("press ToggleDoor -1", "hold LightSwitch 0.5", "mouse 960 1060", "wait 0.5");
            Assert.True(Manager.LeftDoorOpen);
            Assert.Equal(0, Count("LightClick"));
            Assert.Equal("Desk", CameraManager.Instance.CurrentEntry.name);

            Manager.RestartCurrentNight();
            Run("mouse 960 540", "mouse 960 1060");
            Manager.DrainPower(100f);
            Run("wait 0.5");
            Assert.Equal("Desk", CameraManager.Instance.CurrentEntry.name);
        }

        [Fact]
        public void Doors_ShutByLookOrClick_NotWithoutPower_AndStopAnEntity()
        {
            StartNight(calm: true);
            Transform hinge = Named<Transform>("LeftDoorHinge");
            Look(-1);
            Run("press ToggleDoor -1", "wait 1");
            Assert.False(Manager.LeftDoorOpen);
            Assert.Equal(0f, hinge.localRotation.y, 3);
            Assert.Equal(1, Count("[sound] DoorClose"));

            Run("press ToggleDoor 1");
            Assert.True(Manager.RightDoorOpen);
            Run("press Interact", "wait 1");
            Assert.True(Manager.LeftDoorOpen);
            Assert.Equal(Quaternion.Euler(0f, 90f, 0f).y, hinge.localRotation.y, 3);

            Run("press ToggleDoor -1", "SetEntityRoom Aimo BedroomDoorLeft", "SetThreatLevel Aimo 20", "wait 4");
            Assert.Contains(Entity("Aimo").CurrentRoom.Name, new[] { "LeftCorridorNear", "LeftCorridorFar", "LivingRoom" });
            Assert.Equal(1, Count("[sound] DoorThud"));

            Manager.DrainPower(100f);
            Run("wait 0.1");
            Manager.ToggleLeftDoor();
            Assert.True(Manager.LeftDoorOpen);
        }

        [Fact]
        public void Lights_ShowTheDoorwayWhileHeld_AndStingANewEntity()
        {
            StartNight(calm: true);
            Look(-1);
            Action("LightSwitch").Press();
            Host.Frame();
            Assert.True(Manager.LeftLightOn);
            Assert.True(Named<Light>("LeftDoorLight").enabled);

            Run("SetEntityRoom Aimo BedroomDoorLeft");
            Assert.True(Active("Aimo@BedroomDoorLeft"));
            Assert.Equal(1, Count("[sound] HorrorSting"));

            Action("LightSwitch").Release();
            Run("wait 0.1");
            Assert.False(Manager.LeftLightOn);
            Assert.False(Active("Aimo@BedroomDoorLeft"));

            Run("mouse 960 290");
            Action("Interact").Press();
            Run("wait 0.5");
            Assert.True(Manager.LeftLightOn && Active("Aimo@BedroomDoorLeft"));
            Action("Interact").Release();

            Run("hold LightSwitch screen");
            Assert.Contains("Can't take 'hold LightSwitch'", Output.ToString());
        }

        [Fact]
        public void Monitor_RisesOntoTheLastRoom_SwitchesAndSwivels_WithStatic()
        {
            StartNight(calm: true);
            Material screen = Field<FullScreenPassRendererFeature>(Object.FindAnyObjectByType<CameraFlickerController>(), "fullScreenPassRendererFeature").passMaterial;

            Run("mouse 960 1060");
            Assert.Equal(1f, Named<CanvasGroup>("CameraMap").alpha);
            Run("wait 0.5", "mouse 960 540");
            Assert.Equal("LivingRoom", CameraManager.Instance.CurrentEntry.name);
            Assert.True(Manager.IsCameraMonitorUp());

            Run("click Kitchen");
            Assert.True(screen.GetFloat("_Intensity") > 0.5f);
            Run("wait 1");
            Assert.Equal(0.3f, screen.GetFloat("_Intensity"), 3);

            Run("mouse 1900 540", "wait 2");
            float yaw = Mathf.Abs(Vector3.Angle(CameraManager.Instance.Camera.transform.forward, CameraManager.Instance.CurrentEntry.rotation * Vector3.forward));
            Assert.Equal(30f, yaw, 1);

            Run("SetEntityRoom Hermelin Kitchen");
            Assert.True(screen.GetFloat("_Intensity") > 0.5f);

            Run("press Cancel", "wait 0.5");
            Assert.Equal("Desk", CameraManager.Instance.CurrentEntry.name);
            Run("mouse 960 540", "press Interact", "wait 0.5");
            Assert.Equal("Kitchen", CameraManager.Instance.CurrentEntry.name);
        }

        [Fact]
        public void RoomVisuals_ShowTheEntitiesInTheRoom_AndSoltaliosStage()
        {
            StartNight(calm: true);
            Assert.True(Active("Aimo@MormorsBedroom"));
            Assert.True(Active("Soltalio@DiningRoom:Hidden"));

            Run("SetEntityRoom Aimo Kitchen");
            Assert.True(Active("Aimo@Kitchen"));
            Assert.False(Active("Aimo@MormorsBedroom"));

            Run("SetSoltalioState 1");
            Assert.True(Active("Soltalio@DiningRoom:Peeking"));
            Assert.False(Active("Soltalio@DiningRoom:Hidden"));
        }

        [Fact]
        public void GenericEntity_MovesEveryFourSeconds_AvoidsForbiddenRooms_AndJumpscaresInTheBedroom()
        {
            Ghost("LivingRoom", "LivingRoom", 20, "LeftCorridorFar", "Kitchen", "MormorsBedroom");

            var visited = new List<string>();
            Manager.OnEntityMoved += (entity, from, to, quiet) => visited.Add(to.Name);
            Run("wait 3.9");
            Assert.Empty(visited);
            Run("wait 60");

            Assert.NotEmpty(visited);
            Assert.DoesNotContain("LeftCorridorFar", visited);
            Assert.DoesNotContain("Kitchen", visited);
            Assert.Equal("Bedroom", visited.Last());
            Assert.Contains("SCREECH! Ghost entered the root node!", Output.ToString());
            Assert.NotNull(Named<CanvasGroup>("GameOverPanel"));
        }

        [Fact]
        public void Aimo_HesitatesWhenWatched_AndWaitsForTheMonitorInTheBedroom()
        {
            StartNight(calm: true);
            Run("SetEntityRoom Aimo Kitchen", "SetThreatLevel Aimo 20");
            RaiseMonitor();
            Run("click Kitchen", "wait 8");
            Assert.Equal("Kitchen", Entity("Aimo").CurrentRoom.Name);

            Run("SetEntityRoom Aimo BedroomDoorLeft", "wait 4");
            Assert.Equal("Bedroom", Entity("Aimo").CurrentRoom.Name);
            Run("wait 2");
            Assert.Null(Named<CanvasGroup>("GameOverPanel"));

            LowerMonitor();
            Run("wait 0.5");
            Assert.NotNull(Named<CanvasGroup>("GameOverPanel"));
        }

        [Fact]
        public void Hermelin_IsSummonedByWatching_TrapsOnLowering_AndLeavesWhenTheMonitorRises()
        {
            StartNight(calm: true);
            Run("SetThreatLevel Hermelin 5");
            RaiseMonitor();
            Run("click Bathroom", "wait 5");
            Assert.Equal("Bathroom", Entity("Hermelin").CurrentRoom.Name);

            LowerMonitor();
            Assert.Equal("Bedroom", Entity("Hermelin").CurrentRoom.Name);
            Run("mouse 960 1060", "wait 0.4");
            Assert.Equal("Bathroom", Entity("Hermelin").CurrentRoom.Name);
            Assert.Null(Named<CanvasGroup>("GameOverPanel"));

            Run("click Bathroom", "wait 5", "mouse 960 20", "wait 2");
            Assert.Contains("Hermelin has jumpscared the player", Output.ToString());
            Assert.NotNull(Named<CanvasGroup>("GameOverPanel"));
        }

        [Fact]
        public void Soltalio_AdvancesStages_HidesInACorridor_AndRunsAtTheDoor()
        {
            StartNight(calm: true, edit: nights => nights[0].Entities[2].Aggressiveness = 20);
            for (int i = 0; i < 40 && Entity("Soltalio").CurrentRoom.Name == "DiningRoom"; i++) Run("wait 0.5");
            string corridor = Entity("Soltalio").CurrentRoom.Name;
            Assert.EndsWith("CorridorNear", corridor);
            Assert.True(Active("Soltalio@DiningRoom:Gone"));

            bool left = corridor.StartsWith("Left");
            if (left) Manager.ToggleLeftDoor(); else Manager.ToggleRightDoor();
            RaiseMonitor();
            Run($"click {corridor}", "wait 0.1");
            Assert.True(Active(left ? "Soltalio@LeftCorridorRun" : "Soltalio@RightCorridorRun"));
            Assert.Contains($"[sound] SoltalioRun volume 1.00 pitch 1.00 pan {(left ? "-1.00" : "1.00")} loop", Output.ToString());
            float power = Manager.Power;
            Run("wait 3");
            Assert.Equal("DiningRoom", Entity("Soltalio").CurrentRoom.Name);
            Assert.True(power - Manager.Power > 6f);

            Manager.RestartCurrentNight();
            Run("SetThreatLevel Soltalio 20");
            LowerMonitor();
            Run("wait 40");
            Assert.Contains("Running without visual confirm", Output.ToString());
            Assert.Contains("[sound] SoltalioStealth", Output.ToString());
            Assert.NotNull(Named<CanvasGroup>("GameOverPanel"));
        }

        [Fact]
        public void Jumpscare_ShowsImageAndSound_ThenGameOverRestartsOrQuits()
        {
            StartNight(calm: true);
            Run("SetEntityRoom Aimo BedroomDoorLeft", "SetThreatLevel Aimo 20", "wait 4.6");
            Assert.Equal("AimoJumpscareImage", Named<Image>("JumpscareImage").sprite.name);
            Assert.Equal(1, Count("[sound] AimoScream"));
            Assert.False(Named<Button>("Restart").IsInteractable());

            float power = Manager.Power;
            Run("wait 3.5");
            Assert.Equal(power, Manager.Power);
            Assert.Equal(1f, Named<CanvasGroup>("GameOverPanel").alpha);
            Run("click Restart", "wait 0.1");
            Assert.Null(Named<CanvasGroup>("GameOverPanel"));
            Assert.Equal("MormorsBedroom", Entity("Aimo").CurrentRoom.Name);
            Assert.Equal(100f, Manager.Power, 0);

            Run("SetEntityRoom Aimo BedroomDoorLeft", "SetThreatLevel Aimo 20", "wait 8", "click Quit", "wait 0.1");
            Assert.NotNull(Object.FindAnyObjectByType<MainMenu>());
        }

        [Fact]
        public void PauseMenu_PausesAndSetsBrightnessAndVolume_ThenResumesOrQuits()
        {
            StartNight(calm: true);
            Run("press Cancel");
            Assert.Equal(0f, Time.timeScale);
            Assert.NotNull(Named<CanvasGroup>("MenuPanel"));

            Run("slide BrightnessSlider 1.5", "slide VolumeSlider 0.5");
            var profile = Object.FindAnyObjectByType<Volume>().profile;
            Assert.True(profile.TryGet(out ColorAdjustments color));
            Assert.Equal(1.5f, color.postExposure.value);
            Assert.True(Field<AudioMixer>(FNHBMSoundManager.Instance, "mixer").GetFloat("MainVolume", out float db));
            Assert.Equal(-6.02f, db, 2);

            Run("click Close", "wait 0.1");
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(Named<CanvasGroup>("MenuPanel"));

            Run("press Cancel", "press Cancel", "wait 0.1");
            Assert.Equal(1f, Time.timeScale);
            Run("press Cancel", "click Main Menu", "wait 0.1");
            Assert.NotNull(Object.FindAnyObjectByType<MainMenu>());
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void Sound_MovesByRoom_FainterWithDepth_DoorThuds_AndTemporarySourcesGo()
        {
            StartNight(calm: true);
            Run("SetEntityRoom Aimo Kitchen", "SetEntityRoom Aimo LeftCorridorNear");
            Assert.Matches(@"\[sound\] AimoSteps volume 0\.20 ", Output.ToString());
            Assert.Matches(@"\[sound\] AimoSteps volume 0\.56 ", Output.ToString());
            Assert.Contains(FNHBMSoundManager.Instance.transform.Cast<Transform>(), t => t.name == "TempAudio_AimoSteps");

            Run("wait 1.5");
            Assert.DoesNotContain(FNHBMSoundManager.Instance.transform.Cast<Transform>(), t => t.name == "TempAudio_AimoSteps");

            Run("SetEntityRoom Aimo Hall", "SetEntityRoom Aimo LivingRoom", "SetEntityRoom Aimo Hall", "SetEntityRoom Aimo Kitchen");
            Assert.Equal(1, Count("[sound] LivingRoomFloor"));
            Assert.Equal(1, Count("[sound] HallDoor"));
        }

        [Fact]
        public void Settings_AreKeptBetweenRuns_AndFpsSettingsApplyOnChange()
        {
            Run("slide VolumeSlider 0.4", "SetVSync 0", "SetFPSLimit 30");
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal(30, Application.targetFrameRate);

            Application.Quit();
            Assert.Equal(0.4f, PersistentSettings.Volume, 3);
            Assert.Equal(30, PersistentSettings.FPSLimit);
            Assert.Equal(0, PersistentSettings.VSync);
        }

        [Fact]
        public void ConsoleCommands_EachAnswer()
        {
            StartNight(calm: true);
            string[] answers =
            {
                "SetThreatLevel Aimo 12", "Set aggressiveness of Aimo from 0 to 12.",
                "SetThreatLevel Nobody 1", "Entity 'Nobody' not found.",
                "SetEntityRoom Aimo Garage", "Moved Aimo to room 'Garage'.",
                "SetEntityRoom Aimo Attic", "Room 'Attic' not found.",
                "SetSoltalioState 2", "SetSoltalioState done.",
                "ShowFPS true", "FPS display enabled.",
                "SetFPSLimit 0", "FPS limit set to: 0",
                "SetVSync 2", "VSync set to: 2",
                "ToggleMapVisualizer true", "MapVisualizer enabled.",
                "ClearSettings", "Cleared Persistent Settings:",
                "UnlockAllNights", "All nights unlocked.",
                "LockAllNights", "All nights locked.",
            };
            for (int i = 0; i < answers.Length; i += 2)
            {
                Run(answers[i]);
                Assert.Contains(answers[i + 1], Output.ToString());
            }
            Assert.Equal("Garage", Entity("Aimo").CurrentRoom.Name);
            Assert.True(Active("Soltalio@DiningRoom:Ready"));
            Assert.Equal(-1, PersistentSettings.FPSLimit);
            Assert.Equal(0, PersistentSettings.UnlockedNights);
            Assert.Contains(GUI.Drawn, d => d.text != null && d.text.StartsWith("FPS: "));
        }

        [Fact]
        public void MapVisualizer_DrawsRoomsEntitiesLinksAndDoors_AndReportsAClick()
        {
            StartNight(calm: true);
            Manager.ToggleLeftDoor();
            Run("ToggleMapVisualizer true");

            Assert.Equal(15, GUI.Drawn.Count(d => d.kind == "button"));
            Assert.Contains(GUI.Drawn, d => d.text == "Bedroom (D0) [Player]");
            Assert.Contains(GUI.Drawn, d => d.text == "Kitchen (D5)");
            Assert.Contains(GUI.Drawn, d => d.kind == "label" && d.text == "Aimo (Lv0)");
            Assert.Equal(1, GUI.Drawn.Count(d => d.kind == "texture" && d.color == Color.red));
            Assert.Equal(1, GUI.Drawn.Count(d => d.kind == "texture" && d.color == Color.green));

            Run("click Kitchen (D5)");
            Assert.Contains("Clicked on: Kitchen", Output.ToString());

            Run("ToggleMapVisualizer false");
            Assert.Empty(GUI.Drawn);
        }

        [Fact]
        public void EditorHelpers_AddAndRestoreEntries_ValidateAndDrawGizmos()
        {
            StartNight(calm: true);
            CameraManager cameras = CameraManager.Instance;
            Assert.Equal("Desk", cameras.DeskCameraEntry.name);
            Assert.Equal("Monitor", cameras.MonitorCameraEntry.name);
            Assert.True(Gizmos.drawn > 0);

            Transform camera = cameras.Camera.transform;
            camera.position = new Vector3(5f, 5f, 5f);
            Run("click Add Current Pos As Entry");
            Assert.Equal(new Vector3(5f, 5f, 5f), cameras[null].position);

            Run("click Restore To Current");
            Assert.Equal(cameras.DeskCameraEntry.position, camera.position);

            var entries = Field<List<CameraEntry>>(cameras, "cameraEntries");
            Inspector.Set(cameras, "cameraEntries", entries.Skip(2).ToList());
            Assert.Equal("LivingRoom", cameras.DeskCameraEntry.name);

            var hermelin = (HermelinDefinition)Entity("Hermelin").Definition;
            Inspector.Set(hermelin, "StartRoomName", "Garage");
            Assert.Equal("Garage", hermelin.ReturnRoomName);
            var soltalio = (SoltalioDefinition)Entity("Soltalio").Definition;
            Inspector.Set(soltalio, "StartRoomName", "Hall");
            Assert.Equal("Hall", soltalio.ReturnRoomName);
        }
    }
}
