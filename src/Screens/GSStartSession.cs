/*
 * Starts a game session from either a scenario or a save file. On activation it installs a fresh
 * session context, configures it, and starts manager initialization with a callback that starts
 * default input and marks the screen initialized. On deactivation it flushes input, releases the
 * context only if that callback ran, and then clears the session context.
 */
using Game.Services.Filesystem;
using Game.Session;
using Game.Session.Input;
using System;
using UnityEngine;

namespace Game.Screens
{
    public class GSStartSession : GSBase
    {
        private readonly SaveFile savefile;
        private ScenarioConfig scenario;
        private bool _initialized = false;

        public GSStartSession(ScenarioConfig scenario)
        {
            this.scenario = scenario;
        }

        public GSStartSession(SaveFile savefile)
        {
            this.savefile = savefile;
        }

        public override void OnActivated()
        {
            base.OnActivated();
            // A non-null save file selects loading, and the scenario is then read from the save
            // data instead of coming from the constructor.
            var isLoading = (savefile != null);
            Game.instance.SetSessionContext( new SessionContext() );
            try
            {
                if (isLoading)
                {
                    scenario = Game.ctx.LoadConfig(savefile.data);
                    Game.ctx.Initialize(scenario, true);
                }
                else
                {
                    Game.ctx.Initialize(scenario, false);
                }

            }
            catch (Exception ex)
            {
                Logger.Error("GSStartSession error: " + ex);
                // On a setup failure the screen pops itself and skips manager initialization.
                Game.serv.screens.Pop();
                return;
            }

            Game.ctx.StartInitializeManagers(
                savefile,
                () =>
                {
                    DefaultInputMode.Start(false /* enableGizmos */);
                    _initialized = true;
                }
            );
        }

        public override void OnDeactivated()
        {
            Game.serv.input.Flush();

            // This stays false if setup failed or the callback has not run yet, so Release is
            // skipped in those cases.
            if (_initialized)
            {
                Game.ctx.Release();
            }

            Game.instance.SetSessionContext(null);
            base.OnDeactivated();
        }
    }
}
