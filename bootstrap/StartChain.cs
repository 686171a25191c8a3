// The start-up chain as the init scene's PlayMaker states run it: InitializeViewAction (downloaded content), then
// LocalInitializationAction's steps. The FSM graph is scene data; here the host enters each state's action in turn
// and runs the player loop until the action finishes.
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;

public class StartChain : LocalInitializationAction
{
    /// <summary>LocalInitializationAction's own steps, without the loading panel that its OnEnter shows.</summary>
    public void RunSteps(Action done, Action<float> progress) { pageLoading(done, progress); }

    /// <summary>A loading panel as the scene holds it: the view with its text and slider.</summary>
    public static LoadingPanelView MakeLoadingPanel()
    {
        GameObject go = new GameObject("Loading");
        go.SetActive(false);
        LoadingPanelView view = go.AddComponent<LoadingPanelView>();
        view.txt_loading = new GameObject("txt").AddComponent<Text>();
        view.slr_loading = new GameObject("slr").AddComponent<Slider>();
        go.SetActive(true);
        return view;
    }

    /// <summary>Runs InitializeViewAction; true when the content check completed, false on its error.</summary>
    public static bool DownloadContent(Action<string> report, int maxFrames = 20000)
    {
        string error = null;
        int downloads = 0;
        InitializeViewAction action = new InitializeViewAction();
        DLCManager.AddStartCallback(count => downloads = count);
        action.loadingViewObject = new FsmObject { Value = MakeLoadingPanel() };
        DLCManager.AddErrorCallback((task, e) => { error = e; });
        action.OnEnter();
        PlayerLoop.RunUntil(() => action.Finished || error != null, maxFrames);
        if (error != null) report("content check failed: " + error);
        else report("content check: " + downloads + " item(s) downloaded from the server");
        return action.Finished;
    }

    /// <summary>Runs LocalInitializationAction's steps; true when every step called back.</summary>
    public static bool LocalInitialization(Action<float> progress, int maxFrames = 20000)
    {
        bool done = false;
        new StartChain().RunSteps(() => done = true, progress);
        PlayerLoop.RunUntil(() => done, maxFrames);
        return done;
    }
}
