/*
 * Keeps a list of saved camera poses and moves the child Camera between them, either at once
 * through RestoreToEntry or smoothly through LerpToEntry, raising OnCameraEntryChanged with the
 * chosen entry in both cases. The first two entries serve as the desk and monitor poses, and
 * RestoreToEntry remembers the last pose that was neither so RestorePrevious can return to it. The
 * manager is a lazily found static singleton whose duplicates destroy themselves, and gizmos draw
 * each pose with its swivel range.
 */
using ZenleVia.Utils.Common.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
    /// <summary>
    /// Runs Awake ahead of default-order scripts, so the singleton is claimed before others in the
    /// scene reach it in their own Awake.
    /// </summary>
    [DefaultExecutionOrder(-100)]
    public class CameraManager : MonoBehaviour
    {
        private static CameraManager _instance;
        public static CameraManager Instance
        {
            get
            {
                // Falls back to a scene search when nothing has assigned the instance yet, which
                // lets callers reach the manager before its Awake has run.
                if (_instance == null) _instance = FindAnyObjectByType<CameraManager>();
                return _instance;
            }
            private set => _instance = value;
        }

        /// <summary>
        /// Looks up by name with a linear search; the first matching entry wins when names repeat.
        /// </summary>
        public CameraEntry this[string name] => cameraEntries.Find(e => e.name == name);
        [SerializeField] private List<CameraEntry> cameraEntries;

        [SerializeField] private int currentEntryIndex = 0;

        /// <summary>
        /// Filled by OnValidate from entries 0 and 1 rather than set directly.
        /// </summary>
        [SerializeField, ReadOnlyField] private CameraEntry deskCameraEntry;
        [SerializeField, ReadOnlyField] private CameraEntry monitorCameraEntry;
        public CameraEntry DeskCameraEntry => deskCameraEntry;
        public CameraEntry MonitorCameraEntry => monitorCameraEntry;

        public Camera Camera => GetComponentInChildren<Camera>();
        public CameraEntry CurrentEntry => cameraEntries[currentEntryIndex];

        private Coroutine lerpCoroutine;
        private CameraEntry previousEntry;

        public event Action<CameraEntry> OnCameraEntryChanged;

        private void Awake()
        {
            // Reading Instance here may itself trigger the scene search, so a second manager sees
            // the first one and destroys its own GameObject.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
        }

        public void Start()
        {
            if(cameraEntries.Count > 0)
                RestoreToEntry(cameraEntries[currentEntryIndex]);
        }

        [ButtonMethod("Add Current Pos As Entry")]
        public void AddCurrentPosAsEntry()
        {
            var entry = new CameraEntry()
            {
                position = Camera.transform.position,
                rotation = Camera.transform.rotation,
            };

            cameraEntries.Add(entry);
        }

        [ButtonMethod("Restore To Current")]
        public void RestoreToCurrent()
        {
            RestoreToEntry(cameraEntries[currentEntryIndex]);
        }

        public void RestoreToEntry(CameraEntry entry)
        {
            // Get current entry
            var currentEntry = CurrentEntry;

            // Save if not desk or monitor
            if (currentEntry != deskCameraEntry && currentEntry != monitorCameraEntry)
            {
                // Desk and monitor poses are never stored as previous, so RestorePrevious returns
                // to the last other view.
                previousEntry = currentEntry;
            }

            currentEntryIndex = cameraEntries.IndexOf(entry);
            // An entry not in the list falls back to index 0, which OnValidate treats as the desk
            // pose; the list's copy is then used instead of the argument.
            if (currentEntryIndex < 0) currentEntryIndex = 0;

            entry = cameraEntries[currentEntryIndex];

            // Set transform
            Camera.transform.SetPositionAndRotation(entry.position, entry.rotation);

            OnCameraEntryChanged?.Invoke(entry);
        }

        public CameraEntry GetFirstNonDeskMonitorEntry()
        {
            foreach (var entry in cameraEntries)
            {
                if (entry != deskCameraEntry && entry != monitorCameraEntry)
                {
                    return entry;
                }
            }

            // With no entry beyond the desk and monitor poses, Empty is returned and
            // RestorePrevious does nothing.
            return CameraEntry.Empty;
        }

        public void RestorePrevious()
        {
            if(previousEntry == CameraEntry.Empty)
            {
                previousEntry = GetFirstNonDeskMonitorEntry();
            }

            if (previousEntry != CameraEntry.Empty)
            {
                RestoreToEntry(previousEntry);
            }
        }

        public CameraEntry GetPreviousEntry()
        {
            if (previousEntry == CameraEntry.Empty)
            {
                previousEntry = GetFirstNonDeskMonitorEntry();
            }

            return previousEntry;
        }

        /// <summary>
        /// Updates the index and fires OnCameraEntryChanged at once, before the camera has moved;
        /// unlike RestoreToEntry it does not record a previous entry. A lerp already running is
        /// stopped, so the new one starts from wherever the camera is now.
        /// </summary>
        public Coroutine LerpToEntry(CameraEntry entry, float duration)
        {
            currentEntryIndex = cameraEntries.IndexOf(entry);
            if (currentEntryIndex < 0) currentEntryIndex = 0;

            entry = cameraEntries[currentEntryIndex];
            OnCameraEntryChanged?.Invoke(entry);

            if (lerpCoroutine != null) StopCoroutine(lerpCoroutine);
            lerpCoroutine = StartCoroutine(LerpToEntryCoroutine(entry, duration));

            return lerpCoroutine;
        }

        private IEnumerator LerpToEntryCoroutine(CameraEntry entry, float duration)
        {
            Camera.transform.GetPositionAndRotation(out var initialPos, out var initialRot);

            float time = 0f;

            while (time < duration)
            {
                time += Time.deltaTime;
                // With duration 0.5 and frames of 0.1 s, t runs 0.2, 0.4 … 1.0; the clamp keeps an
                // overshooting last frame from passing the target.
                float t = Mathf.Clamp01(time / duration);
                Camera.transform.SetPositionAndRotation(
                    Vector3.Lerp(initialPos, entry.position, t),
                    Quaternion.Slerp(initialRot, entry.rotation, t)
                );
                yield return null;
            }

            // Snaps to the exact target, which also covers a duration of zero or less, where the
            // loop never runs.
            Camera.transform.SetPositionAndRotation(entry.position, entry.rotation);

            lerpCoroutine = null;
        }

        /// <summary>
        /// Unity calls this in the editor when values change; with fewer than two entries the desk
        /// and monitor fields keep their old values.
        /// </summary>
        private void OnValidate()
        {
            if (cameraEntries != null && cameraEntries.Count > 1)
            {
                deskCameraEntry = cameraEntries[0];
                monitorCameraEntry = cameraEntries[1];
            }
        }

        private void OnDrawGizmos()
        {
            if (cameraEntries == null)
                return;

            for (int i = 0; i < cameraEntries.Count; i++)
            {
                CameraEntry entry = cameraEntries[i];
                Gizmos.color = Color.cyan;

                // Draw the position marker
                Gizmos.DrawSphere(entry.position, 0.1f);

                // Draw forward rotation arrow
                Gizmos.DrawLine(entry.position, entry.position + (entry.rotation * Vector3.forward));

                // Draw swivel range arcs from left to right (Y-axis)
                float minAngle = entry.swivelRange.x;
                float maxAngle = entry.swivelRange.y;

                // swivelRange x and y are yaw offsets in degrees around the entry's own rotation;
                // for (-30, 30) the outer lines point 30 degrees to either side.
                Quaternion leftRotation = entry.rotation * Quaternion.Euler(0, minAngle, 0);
                Quaternion rightRotation = entry.rotation * Quaternion.Euler(0, maxAngle, 0);

                Vector3 leftDir = leftRotation * Vector3.forward;
                Vector3 rightDir = rightRotation * Vector3.forward;

                Gizmos.color = Color.yellow;
                float arcLength = 1.5f;

                // Draw left and right bounds
                Gizmos.DrawLine(entry.position, entry.position + (leftDir * arcLength));
                Gizmos.DrawLine(entry.position, entry.position + (rightDir * arcLength));

                // Draw intermediate arc steps for clarity
                Gizmos.color = Color.Lerp(Color.yellow, Color.red, 0.5f);
                int steps = 20;
                for (int j = 0; j < steps; j++)
                {
                    // Splits the range into 20 segments on a 1.5-unit radius; a range of -30 to 30
                    // gives 3-degree steps.
                    float t1 = Mathf.Lerp(minAngle, maxAngle, j / (float)steps);
                    float t2 = Mathf.Lerp(minAngle, maxAngle, (j + 1) / (float)steps);

                    Vector3 dir1 = (entry.rotation * Quaternion.Euler(0, t1, 0)) * Vector3.forward * arcLength;
                    Vector3 dir2 = (entry.rotation * Quaternion.Euler(0, t2, 0)) * Vector3.forward * arcLength;

                    Gizmos.DrawLine(
                        entry.position + dir1,
                        entry.position + dir2
                    );
                }
            }
        }
    }
}
