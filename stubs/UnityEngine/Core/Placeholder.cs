// Stand-in for the Unity engine: placeholder so the project builds while the engine stand-in is written.
namespace UnityEngine { internal static class Placeholder { } }
