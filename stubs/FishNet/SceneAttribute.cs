// Stand-in for FishNet's GameKit [Scene] attribute, which marks a field as a scene name.
using System;

namespace GameKit.Dependencies.Utilities.Types
{
    public sealed class SceneAttribute : Attribute
    {
    }
}
