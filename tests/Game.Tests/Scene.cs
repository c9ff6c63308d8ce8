using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Test helper: boots the game on the engine stand-in with a fresh persistent folder.
static class Scene
{
    public static void Boot()
    {
        Application.dataPath = System.AppContext.BaseDirectory.TrimEnd('/');
        string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = dir;
        Engine.Boot(typeof(MainMenuScene).Assembly);
    }
}
