/*
 * A serializable camera view record that holds a name, a pose, yaw limits and a static strength,
 * and compares two entries field by field.
 */
using System;
using UnityEngine;

namespace ZenleVia.FiveNightsHosBengansMormor
{
    /// <summary>
    /// A camera view: the room it watches (or the desk or monitor view), where it stands and how far it swivels.
    /// </summary>
    [Serializable]
    public struct CameraEntry
    {
        public string name;
        public Vector3 position;
        public Quaternion rotation;
        [Tooltip("Min and max yaw in degrees")] public Vector2 swivelRange;
        [Range(0f, 1f)] public float staticStrength;

        /// <summary>
        /// Every field is left at its default, so the name is null and the rotation is all zeros
        /// rather than the identity quaternion.
        /// </summary>
        public static CameraEntry Empty => new CameraEntry();

        public static bool operator ==(CameraEntry a, CameraEntry b)
        {
            // The name compares by string value and the floats compare exactly, while Unity's
            // Vector3, Vector2 and Quaternion operators compare within a small tolerance.
            return a.name == b.name && a.position == b.position && a.rotation == b.rotation
                && a.swivelRange == b.swivelRange && a.staticStrength == b.staticStrength;
        }

        public static bool operator !=(CameraEntry a, CameraEntry b)
        {
            return !(a == b);
        }

        public readonly override bool Equals(object obj)
        {
            // A boxed value of any other type, or null, gives false.
            return obj is CameraEntry other && this == other;
        }

        public readonly override int GetHashCode()
        {
            return HashCode.Combine(name, position, rotation, swivelRange, staticStrength);
        }
    }
}
