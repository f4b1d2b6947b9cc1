// Stand-in for UnityEngine.Rendering and the Universal Render Pipeline: a volume profile holding its
// overrides, and the Vignette override as values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject { public bool active = true; }

    public class ClampedFloatParameter { public float value; }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new();
        public bool TryGet<T>(Type type, out T component) where T : VolumeComponent
        {
            component = components.FirstOrDefault(type.IsInstanceOfType) as T;
            return component != null;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Vignette : VolumeComponent { public ClampedFloatParameter intensity = new(); }
}
