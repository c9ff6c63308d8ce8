// Stand-in for the Unity engine: the UnityEngine.Assertions namespace (imported by the scripts, nothing of it called).
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
