// The Intro and Outro scenes: a timeline that plays once the scene has loaded (PlayWhenLoaded) and, at
// its end, enables a LoadSceneOnEnabled that loads the next scene; the Intro can be skipped by holding the
// secondary button (SkipIntroManager).
using Common;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using static SceneKit;

public static class CutsceneScenes
{
    public static void Intro()
    {
        var canvas = Timeline("IntroTimeline", 40, Scenes.Base);
        var skip = UINode("SkipIntro", canvas).AddComponent<SkipIntroManager>();
        Set(skip, "canvas", skip.gameObject.AddComponent<CanvasGroup>());
        Set(skip, "skipText", Text("Text", skip.transform));
    }

    public static void Outro() => Timeline("OutroTimeline", 30, Scenes.MainMenu);

    /// <summary>The camera, the services, the timeline that loads the next scene at its end; returns the
    /// canvas.</summary>
    static Transform Timeline(string name, double seconds, Scenes next)
    {
        var camera = Node("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        MainMenuScene.Services();

        var timeline = new TimelineAsset { name = name, duration = seconds };
        var director = Node(name).AddComponent<PlayableDirector>();
        director.playOnAwake = false;
        director.playableAsset = timeline;
        Set(director.gameObject.AddComponent<PlayWhenLoaded>(), "director", director);

        var load = Node("LoadNextScene", director.transform, false);
        Set(load.AddComponent<LoadSceneOnEnabled>(), "sceneId", next);
        StandIn.Timelines.AddActivation(timeline, load, seconds - 0.5, seconds);
        return UINode("Canvas", null).transform;
    }
}
