// Stand-in for Unity (the render pipeline, URP): volumes, their overrides and renderer features hold the values set on them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Profiles, parameters and renderer features only store the values set on them.
    /// </summary>
    public class VolumeComponent : ScriptableObject { }

    public class FloatParameter
    {
        public float value { get; set; }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components { get; } = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent
        {
            T component = CreateInstance<T>();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class Volume : MonoBehaviour
    {
        public VolumeProfile profile { get; set; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure { get; } = new FloatParameter();
    }

    public class ScriptableRendererFeature : ScriptableObject
    {
        private bool active;
        /// <summary>
        /// The flag is only stored and nothing reads it.
        /// </summary>
        public void SetActive(bool active) => this.active = active;
    }

    public class FullScreenPassRendererFeature : ScriptableRendererFeature
    {
        public Material passMaterial;
    }
}
