/*
 * Runs the game's night loop as a scene singleton. Start opens both doors, builds the room graph,
 * bakes each node's depth-based directions and starts the chosen night. Update then drives
 * everything while isNightActive is set: every 4 seconds it moves each entity, it advances hours
 * on the night's timer until the night ends, and it drains power according to the closed doors,
 * lit lights and raised camera. The class also serves as the entities' IGameContext, turning their
 * reports into events for listeners. A jumpscare, the end of a night or a restart clears
 * isNightActive, which freezes the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenleVia.FiveNightsHosBengansMormor.Entities;
using ZenleVia.Util.DevCon;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZenleVia.FiveNightsHosBengansMormor.Managers
{
    /// <summary>
    /// Negative execution order runs this script's Awake, OnEnable and Update before default-order
    /// scripts, so Instance and the door subscriptions exist early.
    /// </summary>
    [DefaultExecutionOrder(-100)]
    public class FNHBMManager : MonoBehaviour, IGameContext
    {
        private static FNHBMManager _instance;
        public GameMap GameMap { get; private set; } = new();

        [SerializeField] private NightEntry[] nights;

        #region UI Controls
        [Header("Doors")]
        [SerializeField] private Door rightDoor;
        [SerializeField] private Door leftDoor;

        [Header("Light Switches")]
        [SerializeField] private LightSwitch rightLightSwitch;
        [SerializeField] private LightSwitch leftLightSwitch;
        #endregion


        public static FNHBMManager Instance
        {
            get
            {
                // Falls back to a scene search when Awake has not run yet, and returns null if no
                // manager exists.
                if (_instance == null)
                    _instance = FindAnyObjectByType<FNHBMManager>();
                return _instance;
            }
            private set => _instance = value;
        }

        private readonly List<Entity> entities = new();

        private NightEntry currentNightEntry;

        public bool RightDoorOpen { get; private set; } = true;
        public bool LeftDoorOpen { get; private set; } = true;
        public Door PhysicalRightDoor => rightDoor;
        public Door PhysicalLeftDoor => leftDoor;

        public bool RightLightOn => rightLightSwitch.IsOn;
        public bool LeftLightOn => leftLightSwitch.IsOn;

        public int CurrentHour { get; private set; }
        public int CurrentNight { get; private set; }
        /// <summary>
        /// Static, so the value survives scene loads. Start hands it to StartNight as the first
        /// night to play.
        /// </summary>
        public static int InitialNight { get; set; }

        #region Power/Usage Logic
        [Header("Power Settings")]
        [SerializeField] private float startPower = 100f;
        [Tooltip("Power drained per second just by existing.")]
        [SerializeField] private float passiveDrain = 0.1f;
        [Tooltip("Additional power drained per second PER closed door.")]
        [SerializeField] private float doorDrainCost = 0.5f;
        [SerializeField] private float lightDrainCost = 0.3f;
        [SerializeField] private float cameraDrainCost = 0.3f;
        /// <summary>
        /// Starts at the base usage of 1, so CalculateUsage raises OnUsageChanged only once
        /// something adds to it.
        /// </summary>
        public int CurrentUsage { get; private set; } = 1;

        public float Power { get; private set; }
        public bool HasPower => Power > 0;
        #endregion


        /// <summary>
        /// These timers stay at -1 until StartNight zeroes them, and Update ignores them while no
        /// night is active.
        /// </summary>
        private float moveTimer = -1f;
        private float hourTimer = -1f;
        private bool isNightActive;

        private MapNode watchedNode;

        public delegate void EntityMovedDelegate(Entity entity, MapNode from, MapNode to, bool isQuiet);

        public event EntityMovedDelegate OnEntityMoved;
        public event Action<Entity> OnEntityBlocked;
        public event Action<Entity> OnEntityJumpscared;
        public event Action<SoltalioEntity, bool, float, bool> OnSoltalioRunTriggered;
        public event Action<Entity, int> OnEntityStateUpdated;
        public event Action<EntityDefinition.AudioEntry[], MapNode> OnRandomSoundEffectTriggered;
        public event Action<int> OnHourChanged;
        public event Action OnNightEnded;
        public event Action OnNightStarted;
        public event Action<float> OnPowerChanged;
        public event Action OnPowerDepleted;
        public event Action<int> OnUsageChanged;


        #region Input

        public void ToggleLeftDoor()
        {
            // With no power the doors cannot be toggled. The door reports its new state through
            // OnDoorStateChanged, which updates LeftDoorOpen and the usage.
            if (!HasPower) return;
            leftDoor.Toggle();
        }

        public void ToggleRightDoor()
        {
            if (!HasPower) return;
            rightDoor.Toggle();
        }
        #endregion



        #region Interface Methods
        public void NotifyEntityMoved(Entity entity, MapNode from, MapNode to, bool isQuiet) =>
            OnEntityMoved?.Invoke(entity, from, to, isQuiet);
        public void NotifyEntityBlocked(Entity entity) => OnEntityBlocked?.Invoke(entity);

        /// <summary>
        /// A jumpscare also stops the night loop, so no further moves, drain or hour changes happen
        /// after it.
        /// </summary>
        public void NotifyEntityJumpscare(Entity entity)
        {
            OnEntityJumpscared?.Invoke(entity);
            isNightActive = false;
        }

        public void UpdateEntityState(Entity entity, int state) => OnEntityStateUpdated?.Invoke(entity, state);

        public void TriggerSoltalioRun(SoltalioEntity soltalio, bool attackLeft, float runDuration, bool visualConfirm)
        {
            OnSoltalioRunTriggered?.Invoke(soltalio, attackLeft, runDuration, visualConfirm);
            // Listeners hear about the run immediately, while its outcome is decided only after
            // runDuration elapses.
            StartCoroutine(SoltalioRunCoroutine(soltalio, attackLeft, runDuration));
        }

        public bool IsPlayerWatchingNode(MapNode node) => watchedNode == node;

        /// <summary>
        /// Returns true if the player is currently viewing the Monitor/Camera UI.
        /// </summary>
        public bool IsCameraMonitorUp()
        {
            // Without a CameraManager the monitor counts as down. Otherwise the monitor counts as
            // up only while the current entry is neither the desk view nor the monitor view,
            // meaning a room camera is showing.
            if (CameraManager.Instance == null) return false;

            // 1. Get the camera the player is currently watching
            CameraEntry current = CameraManager.Instance.CurrentEntry;
            HashSet<CameraEntry> list = new HashSet<CameraEntry>()
            {
                CameraManager.Instance.DeskCameraEntry,
                CameraManager.Instance.MonitorCameraEntry,
            };
            return (!list.Contains(current));
        }

        /// <summary>
        /// Listeners receive a value clamped at 0. Any drain that reaches 0 triggers the outage.
        /// </summary>
        public void DrainPower(float amount)
        {
            Power -= amount;
            OnPowerChanged?.Invoke(Mathf.Max(0, Power));

            if (Power <= 0)
            {
                TriggerPowerOutage();
            }
        }

        public Coroutine RunCoroutine(IEnumerator routine) => StartCoroutine(routine);

        public void TriggerRandomSoundEffect(EntityDefinition.AudioEntry[] audioEntries, MapNode node) =>
            OnRandomSoundEffectTriggered?.Invoke(audioEntries, node);

        private IEnumerator SoltalioRunCoroutine(SoltalioEntity soltalio, bool attackLeft, float runDuration)
        {
            yield return new WaitForSeconds(runDuration);

            // Once the night has stopped, for example after a jumpscare or the end of the night,
            // the run has no outcome.
            if (!isNightActive)
                yield break;

            // The door on the attacked side is checked only at the moment the wait ends, so
            // closing it any time before then blocks the run.
            if (attackLeft ? !LeftDoorOpen : !RightDoorOpen)
            {
                Debug.Log($"<color=green>{soltalio.Name} was stopped by the {(attackLeft ? "LEFT" : "RIGHT")} door!</color>");
                NotifyEntityBlocked(soltalio);
                soltalio.OnAttackBlocked();
            }
            else
            {
                Debug.Log($"<color=red>{soltalio.Name} ran into the bedroom!</color>");
                soltalio.OnAttackSuccessful();
            }
        }

        #endregion


        #region Cheats

        [ConsoleCommand("SetSoltalioState", "Sets the state of Soltalio (0=Hidden, 1=Peeking, 2=Ready, 3=GONE)")]
        private void SetSoltalioState(Action<string, bool> response, int state)
        {
            // Targets the first SoltalioEntity in the spawned list and sets its state through the
            // same event that the entities use.
            var soltalio = entities.Find(e => e is SoltalioEntity) as SoltalioEntity;
            UpdateEntityState(soltalio, state);
        }


        #endregion


        /// <summary>
        /// AsReadOnly wraps the live list, so a caller sees later respawns without calling again.
        /// </summary>
        public IReadOnlyCollection<Entity> GetEntities() => entities.AsReadOnly();

        #region Unity Lifecycle
        private void Awake()
        {
            // The Instance getter may already have found this same object, hence the `!= this`
            // check. Only a second manager destroys its own GameObject.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
        }

        private void OnEnable()
        {
            if (rightDoor) rightDoor.OnDoorStateChanged += HandleRightDoorState;
            if (leftDoor) leftDoor.OnDoorStateChanged += HandleLeftDoorState;

            // If CameraManager does not exist yet at this point, no subscription is made, and
            // watchedNode is never updated.
            if (CameraManager.Instance)
                CameraManager.Instance.OnCameraEntryChanged += HandleCameraChanged;
        }

        private void OnDisable()
        {
            if (rightDoor) rightDoor.OnDoorStateChanged -= HandleRightDoorState;
            if (leftDoor) leftDoor.OnDoorStateChanged -= HandleLeftDoorState;

            if (CameraManager.Instance)
                CameraManager.Instance.OnCameraEntryChanged -= HandleCameraChanged;
        }

        private void HandleRightDoorState(bool isOpen)
        {
            RightDoorOpen = isOpen;
            CalculateUsage();

        }

        private void HandleLeftDoorState(bool isOpen)
        {
            LeftDoorOpen = isOpen;
            CalculateUsage();
        }

        /// <summary>
        /// The camera entry's object name doubles as the map node name. For example, a camera named
        /// "Kitchen" marks the Kitchen node as watched, which is what makes Aimo hesitate.
        /// </summary>
        private void HandleCameraChanged(CameraEntry entry) => watchedNode = GameMap[entry.name];

        /// <summary>
        /// The graph must be built before baking, because baking reads the connections and the
        /// root. StartNight comes last because spawning resolves rooms through GameMap.
        /// </summary>
        private void Start()
        {
            if (rightDoor)
                rightDoor.SetOpen(true);

            if (leftDoor)
                leftDoor.SetOpen(true);

            InitializeMap();
            BakeMapDirections();
            StartNight(InitialNight);
        }

        /// <summary>
        /// Stopping all coroutines cancels pending Soltalio runs and Aimo jumpscare waits, so they
        /// cannot fire into the restarted night.
        /// </summary>
        public void RestartCurrentNight()
        {
            Debug.Log($"Restarting Night {CurrentNight}...");
            isNightActive = false;
            StopAllCoroutines();
            if (rightDoor)
                rightDoor.SetOpen(true);
            if (leftDoor)
                leftDoor.SetOpen(true);
            StartNight(CurrentNight);

        }

        public void StartNight(int nightNumber)
        {
            // Asking for a night past the configured ones leaves the game. For example, with 5
            // nights, night index 5 loads MainMenu.
            if (nightNumber >= nights.Length)
            {
                SceneManager.LoadScene("MainMenu");
                return;
            }

            CurrentNight = nightNumber;
            CurrentHour = 0;
            currentNightEntry = nights[nightNumber];

            // Reset Power on night start
            Power = startPower;
            CalculateUsage();

            // Raised explicitly because CalculateUsage fires only on a change, and listeners need
            // the starting value even when it is unchanged.
            OnUsageChanged?.Invoke(CurrentUsage);
            OnPowerChanged?.Invoke(Power);

            // SpawnEntities clears the previous list, so a restart replaces the old entities
            // instead of adding to them.
            SpawnEntities();

            moveTimer = 0;
            hourTimer = 0;
            isNightActive = true;

            Debug.Log($"Starting Night {CurrentNight}.");

            OnHourChanged?.Invoke(0);
            OnNightStarted?.Invoke();
        }

        private void Update()
        {
            if (!isNightActive) return;

            float dt = Time.deltaTime;

            moveTimer += dt;
            // The timer is reset to 0 rather than reduced by 4, so any overshoot is dropped: a
            // frame reaching 4.03 s starts the next interval at 0.
            if (moveTimer >= 4f)
            {
                moveTimer = 0;
                UpdateEntityMovements();
            }

            hourTimer += dt;
            // The hour length comes from the night's entry, so each night can run at its own pace.
            if (hourTimer >= currentNightEntry.HourDurationSeconds)
            {
                hourTimer = 0;
                AdvanceHour();
            }


            // 2. Power Drain Logic
            if (HasPower)
            {
                // Drain is a rate per second. For example, passive 0.1 + two closed doors (0.5
                // each) + camera 0.3 = 1.4 per second, which empties 100 power in about 71
                // seconds.
                float drain = passiveDrain;

                if (!RightDoorOpen) drain += doorDrainCost;
                if (!LeftDoorOpen) drain += doorDrainCost;

                if (RightLightOn) drain += lightDrainCost;
                if (LeftLightOn) drain += lightDrainCost;

                if (IsCameraMonitorUp()) drain += cameraDrainCost;

                Power -= drain * dt;
                OnPowerChanged?.Invoke(Mathf.Max(0, Power));

                if (Power <= 0) TriggerPowerOutage();
            }

            // Recomputed every frame because light and camera changes do not pass through the door
            // handlers.
            CalculateUsage();

            foreach (Entity entity in entities)
            {
                // Entities flagged for continuous ticking get a per-frame Tick on top of the
                // 4-second MoveAI.
                if (entity.ShouldTickContinously)
                    entity.Tick();
            }
        }


        private void CalculateUsage()
        {
            // Calculate usage: 1 (Base) + Closed Doors + Lights On + Cams Up
            int usage = 1;
            // Example: both doors closed plus the right light on gives 1 + 2 + 1 = 4.
            if (!RightDoorOpen) usage++;
            if (!LeftDoorOpen) usage++;

            if (RightLightOn) usage++;
            if (LeftLightOn) usage++;
            if (IsCameraMonitorUp()) usage++;

            if (usage != CurrentUsage)
            {
                CurrentUsage = usage;
                OnUsageChanged?.Invoke(CurrentUsage);
            }
        }


        #endregion


        #region Core Logic Methods

        private void TriggerPowerOutage()
        {
            Debug.Log("<color=red>POWER OUTAGE!</color>");
            // Power is clamped to 0 so that HasPower turns false and Update stops draining.
            Power = 0;

            // Force doors open
            if (!RightDoorOpen) rightDoor.SetOpen(true);
            if (!LeftDoorOpen) leftDoor.SetOpen(true);

            // Kill lights
            if (RightLightOn) rightLightSwitch.SetOn(false);
            if (LeftLightOn) leftLightSwitch.SetOn(false);

            // Notify listeners
            OnPowerDepleted?.Invoke();
        }

        /// <summary>
        /// Entities hear the new hour before the end check, so the final hour is still delivered.
        /// With Hours = 6, the sixth call ends the night.
        /// </summary>
        private void AdvanceHour()
        {
            CurrentHour++;
            OnHourChanged?.Invoke(CurrentHour);

            foreach (Entity entity in entities)
                entity.NotifyHourChanged(CurrentHour);

            if (CurrentHour >= currentNightEntry.Hours)
            {
                EndNight();
            }
        }

        private void EndNight()
        {
            isNightActive = false;
            Debug.Log($"<color=yellow>Night {CurrentNight} Completed!</color>");
            // Unlocks the following night. Math.Max keeps a higher unlock when an earlier night is
            // replayed.
            PersistentSettings.UnlockedNights = Math.Max(PersistentSettings.UnlockedNights, CurrentNight + 1);

            OnNightEnded?.Invoke();
        }

        /// <summary>
        /// Entity definitions and camera entries look nodes up by name, so these strings must match
        /// the names they use.
        /// </summary>
        private void InitializeMap()
        {
            // 1. CREATE THE NODES
            MapNode bedroom = new("Bedroom");

            // Hallway Structure
            MapNode hd_r = new("BedroomDoorRight");
            MapNode hd_l = new("BedroomDoorLeft");
            MapNode hc_l_n = new("LeftCorridorNear");
            MapNode hc_l_f = new("LeftCorridorFar");
            MapNode hc_r_n = new("RightCorridorNear");
            MapNode hc_r_f = new("RightCorridorFar");

            // Main House Structure
            MapNode livingroom = new("LivingRoom");
            MapNode hall = new("Hall");
            MapNode bathroom = new("Bathroom");
            MapNode mormo = new("MormorsBedroom");
            MapNode kitchen = new("Kitchen");
            MapNode porch = new("FrontPorch");
            MapNode diningroom = new("DiningRoom");
            MapNode garage = new("Garage");

            // 2. CONNECT THE NODES

            // Bedroom Door Locks (one-way links into the bedroom)
            hd_r.ConnectOneWay(bedroom);
            hd_l.ConnectOneWay(bedroom);

            // The lambdas read the door flags each time they are invoked, so passability follows
            // the door's state at the moment of a move, not at build time.
            hd_r.AddDoor(bedroom, () => RightDoorOpen);
            hd_l.AddDoor(bedroom, () => LeftDoorOpen);

            // Left Hallway Chain
            hc_l_f.ConnectOneWay(hc_l_n);
            hc_l_n.ConnectOneWay(hd_l);

            // Right Hallway Chain
            hc_r_f.ConnectOneWay(hc_r_n);
            hc_r_n.ConnectOneWay(hd_r);

            // House Connections
            livingroom.ConnectOneWay(hc_l_f); // Door into Left Corridor
            hall.ConnectOneWay(hc_r_f);      // Door into Right Corridor

            // Internal House Links
            livingroom.Connect(hall);
            hall.Connect(bathroom);
            livingroom.Connect(mormo);

            livingroom.Connect(kitchen);
            kitchen.Connect(mormo);
            // Nothing links back to the porch or the garage. Entities can leave them only toward
            // the kitchen.
            porch.ConnectOneWay(kitchen);

            kitchen.Connect(diningroom);
            garage.ConnectOneWay(kitchen);

            // 3. ADD TO MAP
            GameMap.AddRange(new[]
            {
                bedroom, hd_r, hd_l, hc_l_n, hc_l_f, hc_r_n, hc_r_f,
                livingroom, hall, bathroom, mormo, kitchen, porch, diningroom, garage
            });
        }

        /// <summary>
        /// Spawns entities based on the current night configuration
        /// </summary>
        private void SpawnEntities()
        {
            // Any entities left over from a previous night are discarded before the new set is
            // built.
            entities.Clear();

            foreach (EntityEntry entityEntry in currentNightEntry.Entities)
            {
                Entity newEntity = entityEntry.Definition.MakeEntity(entityEntry, GameMap);
                entities.Add(newEntity);
                Debug.Log($"Spawned {newEntity.Name} in {newEntity.StartRoom.Name} (Start AI: {newEntity.ThreatLevel})");
            }
        }

        /// <summary>
        /// Calculates:
        /// Forward: [Closer to the root]
        /// Backwards: [Further from the root]
        /// Sideways: [Same distance from the root]
        /// </summary>
        private void BakeMapDirections()
        {
            // Depth is the fewest moves from a node to the root along Connections, found by a
            // breadth-first search over reversed edges. A node linking straight into the root gets
            // 1, and a node two links away gets 2. Nodes that cannot reach the root keep -1.
            if (GameMap.Nodes.Count == 0) return;

            // 1. Build Incoming Connections Map (To traverse backwards from the root)
            // Dictionary<NodeWeAreCheckingFrom, List<NodesPointingToIt>>
            var reverseMap = new Dictionary<MapNode, List<MapNode>>();

            foreach (MapNode node in GameMap.Nodes)
            {
                reverseMap[node] = new List<MapNode>();
            }

            foreach (MapNode node in GameMap.Nodes)
            {
                foreach (MapNode neighbor in node.Connections)
                {
                    // Connections to nodes that were never added to the map are ignored here, so
                    // they never receive a depth.
                    if (reverseMap.ContainsKey(neighbor))
                    {
                        reverseMap[neighbor].Add(node);
                    }
                }
            }

            // 2. BFS to calculate Depth (How far from the root)
            MapNode root = GameMap.Root;

            // Reset depths
            foreach (MapNode node in GameMap.Nodes)
            {
                node.Depth = -1;
            }

            Queue<MapNode> queue = new Queue<MapNode>();

            queue.Enqueue(root);
            root.Depth = 0;

            while (queue.Count > 0)
            {
                MapNode curr = queue.Dequeue();

                // Look at nodes that connect TO this one (The rooms further away)
                foreach (MapNode neighbor in reverseMap[curr])
                {
                    if (neighbor.Depth == -1)
                    {
                        neighbor.Depth = curr.Depth + 1;
                        queue.Enqueue(neighbor);
                    }
                }
            }

            // 3. Assign Directions based on Depth Comparison
            foreach (MapNode node in GameMap.Nodes)
            {
                node.ForwardNodes.Clear();
                node.BackwardNodes.Clear();
                node.SidewaysNodes.Clear();

                // Each outgoing link is classed against the node's own depth. From a depth-3 node,
                // a depth-2 neighbour is Forward, a depth-4 neighbour is Backward and a depth-3
                // neighbour is Sideways. A two-way link appears in both nodes' lists.
                foreach (MapNode neighbor in node.Connections)
                {
                    // Skip nodes that are disconnected from the main path (Depth -1)
                    if (neighbor.Depth == -1) continue;

                    if (neighbor.Depth < node.Depth)
                    {
                        // Neighbor is CLOSER to the root
                        node.ForwardNodes.Add(neighbor);
                    }
                    else if (neighbor.Depth > node.Depth)
                    {
                        // Neighbor is FURTHER from the root
                        node.BackwardNodes.Add(neighbor);
                    }
                    else
                    {
                        // Neighbor has same distance
                        node.SidewaysNodes.Add(neighbor);
                    }
                }
            }
        }


        /// <summary>
        /// Every entity gets one MoveAI call per 4-second interval, in spawn order.
        /// </summary>
        private void UpdateEntityMovements()
        {
            foreach (Entity entity in entities)
            {
                entity.MoveAI();
            }
        }
        #endregion

    }

}
