using System;
using System.Collections;
using Game.Services;
using Game.Session.Entities;
using Game.Util;
using MideTra.Math;
using MideTra.Util;
using UnityEngine;
using Game.Services.Settings;
using System.Collections.Generic;

namespace Game.Session.Sim
{

public class CameraPosition
{
    public float x;
    public float y;
    public float zoom;
}

public class PlayerData
{
    public StartupSettings startup;
    public Money money;
    public CameraPosition camera;
    public List<int> tokens = new List<int>();
    // per-player rng's
    public Dictionary<string, Xorshift> rngs = new Dictionary<string, Xorshift>();
}

// Entity that sits in the map but isn't visible for tracking the player's cash history
// and anything else in the future that might be of later interest.
public class Player : SubManager<SimManager>, ISaveLoadProvider, ISaveLoadObserver
{
    public readonly float AUTOSAVE_HOUR = 0.1f; // just after 12am b/c data is saved at start of the day before doing anything else.

    public BudgetHistory history = new BudgetHistory();

    public Listeners<Money, Money> OnCashChange;
    public Listeners<TokenType, int, int> OnTokenChange;
    public Listeners OnHistoryChange;

    private SimManager _manager;
    private PlayerData _data;
    private AlarmId _autosaveAlarm;
    private int _lastAutosaveDay = -1;

    public void Initialize(SimManager manager)
    {
        _data = new PlayerData();
        _manager = manager;
        _manager.biz.BeforeDailyRevUpdate.Add(BeforeBusinessUpdates);
        _autosaveAlarm = Game.ctx.clock.ScheduleDailyAlarm(AUTOSAVE_HOUR, this.DoAutosave);
        Game.serv.scenarios.OnScenarioGameStartedOrLoaded.Add(this.OnScenarioStarted);
        this.OnCashChange = new Listeners<Money, Money>();
        this.OnTokenChange = new Listeners<TokenType, int, int>();
        this.OnHistoryChange = new Listeners();
        this.InitializeMoneyAtStartup(Game.ctx.scenario.startup.startingMoney);
    }

    public void InitializeMoneyAtStartup(Money amt)
    {
        _data.money = amt; // start of day is reset in biz.daily update
        // populate all days when new scenario is started or old one is reset
        this.history.ResetAllHistory(_data.money);
    }

    public void Release()
    {
        this.history = null;
        this.OnHistoryChange.Clear();
        this.OnTokenChange.Clear();
        this.OnCashChange.Clear();
        Game.serv.scenarios.OnScenarioGameStartedOrLoaded.Remove(this.OnScenarioStarted);
        Game.ctx.clock.UnscheduleDailyAlarm(ref _autosaveAlarm);
        _manager.biz.BeforeDailyRevUpdate.Remove(BeforeBusinessUpdates);
        _manager = null;
    }

    // Automatically triggers once a day on a preset schedule, as
    // long as autosave is enabled. For all intents and purposes the function
    // is responsible for saving the game, and writing over the existing save if present.
    private void DoAutosave()
    {
        if (!Game.serv.tutorial.IsAnyRunning && Game.serv.saveload.player.prefs.game.autosave) {
            // Check if a save has already been completed today, won't autosave if so.
            int now = Game.ctx.clock.currentDayNumber;
            if (now != _lastAutosaveDay) {
                _lastAutosaveDay = now;
                // Record the date of the last autosave so one isn't repeatedly attemptd each save.
                Game.ctx.AutosaveGameAndMaybeQuit(false);
            }
        }
    }

    public Money cash
    {
        get { return _data.money; }
    }

    // Positive money amount plus any fees <= current
    // Negative money (cost to buy) <= more negative current
    public bool CanSpend(Money cost)
    {
        return (cost == 0 || (cost < 0 && -cost <= this.cash));
    }

    public void DoAdd(Money income, Reason reason, GridPosF flyouttarget)
    {
        DoAdd(income, reason);
        Game.ctx.hud.flyouts.MakeMoneyFlyout(flyouttarget, income);
    }
    public void DoAdd(Money income, Reason reason, Entity flyouttarget)
    {
        DoAdd(income, reason);
        Game.ctx.hud.flyouts.MakeMoneyFlyout(flyouttarget, income);
    }
    public void DoAdd(Money income, Reason reason)
    {
        var oldcash = cash;
        _data.money += income;
        history.RecordChange(income, reason, 0);
        OnCashChange.Invoke(oldcash, cash);
    }

    public void DoAddBatch(Money income, Reason reason, int eid)
    {
        _data.money += income;
        history.RecordChange(income, reason, eid);
    }

    // this daily update must be after the daily update of any operation that changes revenue
    public void BeforeBusinessUpdates()
    {
        history.SwitchToNextDay();
        this.OnHistoryChange.Invoke();
    }

    public int GetTokens(TokenType type)
    {
        return _data.tokens.GetWithAutofill((int)type, 0);
    }

    public bool CanSpendTokens(TokenType type, int cost)
    {
        return (cost <= 0 && -cost <= this.GetTokens(type));
    }
    public void SetTokens(TokenType type, int value)
    {
        var oldval = _data.tokens.GetWithAutofill((int)type, 0);
        _data.tokens[(int)type] = value;
        this.OnTokenChange.Invoke(type, oldval, value);
    }
    public void IncrementTokens(TokenType type, int delta, Entity target=null)
    {
        var oldtokens = this.GetTokens(type);
        this.SetTokens(type, oldtokens + delta);
        if (target != null)
            Game.ctx.hud.flyouts.MakeTokenFlyout(target, type, delta);
    }

    public IRandom GetRng (string id)
    {
        Xorshift outrng;
        if (!_data.rngs.TryGetValue(id, out outrng))
        {
            uint xrandseed = Game.ctx.scenario.rngseed ^ (uint)id.GetStableHashCode();
            outrng = new Xorshift();
            outrng.Init(xrandseed);
            _data.rngs[id] = outrng;
        }
        return outrng;
    }

    private void OnScenarioStarted (ScenarioService.Type type, ScenarioDefinition def)
    {
        if (type == ScenarioService.Type.StartedFromFile) {
            this.InitializeMoneyAtStartup((Money)def.starting.startingMoney);
            _manager.economy.InitializeEconomy(def.starting.startingEconomy);
        }
        this.OnCashChange.Invoke(_data.money, _data.money); // to trigger player HUD money text update
    }

    public Hashtable Save ()
    {
        Hashtable data = new Hashtable();
        data["data"] = Game.serv.serializer.Serialize(_data);
        data["budget"] = Game.serv.serializer.Serialize(this.history);
        return data;
    }

    public void Load (Hashtable data)
    {
        SaveLoadUtils.DeserializeSingleKey<PlayerData>(data, "data", delegate(PlayerData player) {
            _data = player;
        });
        SaveLoadUtils.DeserializeSingleKey<BudgetHistory>(data, "budget", delegate(BudgetHistory budget) {
            this.history = budget;
        });
    }

    public void OnBeforeSave()
    {
        Vector2 position = Game.serv.camera.GetPosition();
        float zoom = Game.serv.camera.GetZoom();
        _data.camera = new CameraPosition() {x=position.x, y=position.y, zoom=zoom};
    }

    public void OnAfterLoad()
    {
        // Player is loaded before camera, so wait until here
        if (_data.camera != null) {
            Game.serv.camera.SetPosition(new Vector2(_data.camera.x, _data.camera.y), false, 1f);
            Game.serv.camera.SetZoom(_data.camera.zoom, false, 0.3f);
        }
    }
};

} // end ns
