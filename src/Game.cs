/*
 * Root behaviour that creates global settings and services on Start. Once the services report they
 * are initialized, it pushes the first screens and subscribes to low-memory events. Each frame it
 * updates services and then the session context, skipping whichever is null. The static fields
 * give the rest of the code access to the instance, settings, services and session, and ctx is set
 * through SetSessionContext. Stop clears the screens, releases the services and quits.
 */
using Game.AI;
using Game.Screens;
using Game.Services;
using Game.Services.Settings;
using Game.Session;
using Game.Util;
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Game {
  public class Game : MonoBehaviour {

    public static Game instance { get; private set; }

    public static GameSettings settings;
    public static ServiceContext serv;
    public static SessionContext ctx;

    public const int INVALID_ID = 0;

    void Start () {
      instance = this;
      settings = new GameSettings();
      serv = new ServiceContext();
      Logger.Log("Initializing Project Highrise version " + settings.GetVersionAndBuildString());
      serv.Initialize(OnInitialized);
    }

    void OnInitialized () {
      Logger.Log("Services initialized.");
      serv.screens.Push(new GSServicesInitialized());
      serv.screens.Push(new GSMainMenu());

      Application.lowMemory += OnLowMemory;
    }

    int _lastLowMemoryFrame = 0;
    /// <summary>
    /// Handles at most one low-memory event per 61 frames. For example, after one is handled at
    /// frame 100, an event at frame 150 (50 frames later) is ignored. Since the counter starts at
    /// 0, an event before frame 61 is also ignored.
    /// </summary>
    public void OnLowMemory () {
      int passedFrames = Time.frameCount - _lastLowMemoryFrame;
      bool enoughTimeHasPassed = passedFrames > 60;
      if (enoughTimeHasPassed) {
        _lastLowMemoryFrame = Time.frameCount;
        ReclaimMemoryAsync(waitForGC: true);
      }
    }

    void Update () {
      if (serv != null)
        serv.Update();
      if (ctx != null)
        ctx.Update();
    }

    public void SetSessionContext (SessionContext ctx) {
      // attach the given context to us and return.
      Game.ctx = ctx;
    }

    /// <summary>
    /// After the delay, runs a garbage collection, unloads unused assets, and optionally blocks
    /// until pending finalizers finish.
    /// </summary>
    public void ReclaimMemoryAsync (bool waitForGC = false, float seconds = 0) {
      TimerUtil.RunAfterTime(delegate () {
        GC.Collect();
        Resources.UnloadUnusedAssets();
        if (waitForGC) {
          GC.WaitForPendingFinalizers();
        }
      }, seconds);
    }

    public void DrawDebug () {
      if (ctx != null && ctx.board != null)
        ctx.board.DrawDebug();
    }

    public void Stop () {
      serv.screens.Clear();
      serv.Release();
      serv = null;
      settings = null;

      Application.Quit();
    }

  }
}
