// Stand-in for the Unity engine (not rebuilt): inspector attributes SerializeField and HideInInspector.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HideInInspector : Attribute { }
}
