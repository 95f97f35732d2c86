// The scenes of the game's build settings, built in code as Unity's scene loader would build them
// from its scene files: build index 0 is the splash scene with LevelLoader, build index 1 the menu
// scene GMenu (Globals.Scenes). Art is left blank.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene(0, "Splash", Splash);
        Engine.RegisterScene(1, Globals.Scenes.GMenu.ToString(), Menu);
    }

    static void Splash()
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
        var loader = new GameObject("LevelLoader").AddComponent<LevelLoader>();
        loader.MainCanvas = canvas;
        loader.LoadTime = 3f;
        loader.LoadImage = new GameObject("LoadImage", typeof(RectTransform));
        loader.LoadImage.transform.SetParent(canvas.transform, false);
        loader.LoadImage.SetActive(false);
        loader.TextVersion = new GameObject("TextVersion", typeof(RectTransform)).AddComponent<Text>();
        loader.TextVersion.transform.SetParent(canvas.transform, false);
        loader.TextVersion.gameObject.SetActive(false);
    }
}
