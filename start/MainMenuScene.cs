// The MainMenu scene.
using UnityEngine;

public static class MainMenuScene
{
    public static void Build()
    {
        new GameObject("Main Camera");
    }
}
