using System.Collections;
using System.Linq;
using System.Text;
using Game.Services;
using Game.Systems.Events;
using System.Collections.Generic;
using Game.Services.Platform;
using Game.Services.Settings;
using Game.Session.Entities.Config;
using Game.Systems.Requirements;
using Game.UI.Popups;
using Game.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Session.HUD {
    using Input = global::Game.Session.Input;

    /**
     * Keeps track of records for every button in the main
     * ribbon and any ribbons that are connected to it,
     * basically anywhere it is needed.
     */
    public class ButtonRecords : ISaveLoadProvider
    {
        private ButtonRecordsData _data;

        public ButtonRecords()
        {
        }

        private class ButtonRecordsData
        {
            public Dictionary<string, ButtonRecord> data = new Dictionary<string, ButtonRecord>();
        }

        private Dictionary<string, ButtonRecord> records
        {
            get { return _data.data; }
        }

        public ButtonRecord GetOrNull(UIButtonDef def)
        {
            var id = def.name;
            return records.FindOrNull(id);
        }

        public ButtonRecord SetRecord(UIButtonDef def)
        {
            var record = new ButtonRecord
            {
                id = def.name
            };

            records.Add(record.id, record);
            return GetOrNull(def);
        }

        public void Initialize()
        {
            _data = new ButtonRecordsData();

            Game.ctx.events.AddListener(GameEventType.GameStartedWithoutLoading, InitializeRibbons);
            Game.ctx.events.AddListener(GameEventType.GameStartedFinishedLoading, InitializeAfterLoading);
        }

        public void Release()
        {
            Game.ctx.events.RemoveListener(GameEventType.GameStartedWithoutLoading, InitializeRibbons);
            Game.ctx.events.RemoveListener(GameEventType.GameStartedFinishedLoading, InitializeAfterLoading);
            _data = null;
        }

        /**
         * When the game has fully started without any loading.
         */
        private void InitializeRibbons(GameEvent obj)
        {
            InitializeRibbon(UIRibbonsUtil.GetConfigOrNull("main"), true);
        }

        /**
         * Sometimes we do not initialize at GameStartedWithoutLoading,
         * because we already were previously loaded with a save file.
         * That means we will never initialize here. To fix this,
         * we initialize whenever a tutorial is in progress, because those
         * can be reloaded.
         */
        private void InitializeAfterLoading(GameEvent obj)
        {
            if (Game.serv.tutorial.IsAnyRunning)
            {
                InitializeRibbons(null);
            }

            if (Game.serv.scenarios.sessionType == ScenarioService.Type.StartedFromFile)
            {
                // This is important because some buttons not in tutorial need to be visible in order
                // to see them on the right side.
                InitializeRibbons(null);
            }
        }

        // Is this ribbon visible to player
        private void InitializeRibbon(UIRibbonDef ribbon, bool ribbonunlocked)
        {
            foreach (var button in ribbon.buttons)
            {
                var unlocked = ribbonunlocked && button.Active();

                var record = GetOrNull(button);
                if (record == null)
                {
                    record = SetRecord(button);
                }

                if (unlocked)
                {
                    record.Unlock();
                }
                record.MarkSeen(button);

                if (button.type == UIButtonType.ribbon)
                {
                    InitializeRibbon(UIRibbonsUtil.GetConfigOrNull(button.id), unlocked);
                }
            }
        }

        private static List<PackID> packs
        {
            get { return Game.serv.saveload.player.progress.packsseen; }
        }

        private void MarkAllPacks(UIRibbonDef ribbon)
        {
            foreach (var button in ribbon.buttons)
            {
                var add = button.packid != PackID.Base && Game.serv.iap.handler.IsOwned(button.packid) && !packs.Contains(button.packid);
                if (add) { packs.Add(button.packid); }

                if (button.type == UIButtonType.ribbon)
                {
                    MarkAllPacks(UIRibbonsUtil.GetConfigOrNull(button.id));
                }
            }
        }

        /**
         * Depends upon HUD services being saved before this.
         */
        public Hashtable Save()
        {
            Game.ctx.hud.build.ForceFlushAll();

            MarkAllPacks(UIRibbonsUtil.GetConfigOrNull("main"));
            Game.serv.saveload.player.SaveProgress();

            var data = new Hashtable
            {
                {"records", Game.serv.serializer.Serialize(_data, false)}
            };
            return data;
        }

        public void Load(Hashtable data)
        {
            if (!data.ContainsKey("records")) { return; }
            _data = Game.serv.serializer.Deserialize<ButtonRecordsData>(data["records"]);
        }
    }

    /**
     * Every button that exists in the ribbon has a bool for tracking when it
     * has been seen when added it counts as seen. So if it was added 20 levels ago
     * we don't care. If it was added in a way that would have entertained to the
     * player when added, then when we said to show the add room item, we should say
     * so directly then. If you are not seen opening it will show a star or highlight
     * in the ribbon on the left.
     */
    public class ButtonRecord
    {
        public string id; // UIButtonDef.name

        public bool _unlocked; // Is this button active?
        public bool _seen; // Has the user clicked on this button and made it seen?
        public bool _dirty; // Do we need to make this seen on next save?

        public bool _starseen; // Has the user clicked on this button for the star?
        public bool _stardirty; // Does the star need to be seen on next save?

        private static ButtonRecords records
        {
            get { return Game.ctx.hud.buttonrecords; }
        }

        /**
         * We need to check all buttons recursively because we want to know whether
         * to highlight the ribbon globally as long as any item inside should be highlighted.
         */
        public static bool CheckHighlight(ButtonRecord record, UIButtonDef def) {
            var showPack =  def.packid == PackID.Base || Game.serv.iap.handler.IsOwned(def.packid);
            if (!showPack) { return false; }

            if (record == null) { record = records.SetRecord(def); }

            if (!record._seen && record._unlocked) return true;

            if (def.type != UIButtonType.ribbon) return false;

            var newribbon = UIRibbonsUtil.GetConfigOrNull(def.id);
            foreach (var newbutton in newribbon.buttons)
            {
                var newrecord = records.GetOrNull(newbutton);
                if (newrecord == null) { newrecord = records.SetRecord(newbutton); }

                var highlight = CheckHighlight(newrecord, newbutton);
                if (highlight)
                {
                    return true;
                }
            }
            return false;
        }

        /**
         * We also need to check all buttons recursively because we want to know whether
         * to star the ribbon as long as any item inside should be starred.
         */
        public static bool CheckStar(ButtonRecord record, UIButtonDef def)
        {
            // If the tutorial is on, don't show any stars anywhere
            if (Game.serv.tutorial.IsAnyRunning) { return false; }

            // We want to return early for something we know will not show a star. The first parameter records are inaccurate.
            var hasdefpack = def.packid != PackID.Base;
            var isribbonheader = def.type == UIButtonType.ribbon;
            if (!hasdefpack && !isribbonheader) { return false; }

            if (record == null) { record = records.SetRecord(def); }

            if (hasdefpack && !record._starseen)
            {
                return Game.serv.iap.handler.IsOwned(def.packid);
            }

            if (!isribbonheader) return false;

            var newribbon = UIRibbonsUtil.GetConfigOrNull(def.id);
            foreach (var newbutton in newribbon.buttons)
            {
                var newrecord = records.GetOrNull(newbutton);
                if (newrecord == null) { newrecord = records.SetRecord(newbutton); }

                var star = CheckStar(newrecord, newbutton);
                if (star)
                {
                    return true;
                }
            }
            return false;
        }

        public void MarkDirty()
        {
            _dirty = _unlocked; // We do this so that new items will become dirty and not instantly be seen
            _stardirty = true; // We just want to show them a star whenever they go in and let them manually ignore it
        }

        public void MarkSeen(UIButtonDef def)
        {
            _seen = _unlocked;
            _starseen = Game.serv.saveload.player.progress.packsseen.Contains(def.packid);
        }

        public void Unlock()
        {
            _unlocked = true;
        }

        /**
         * If we unlock a ribbon, we want to also unlock all its children if those children
         * have their requirements met. This will recursively find those.
         */
        public static void UnlockRecursive(ButtonRecord record, UIButtonDef def)
        {
            record.Unlock();

            var newribbon = UIRibbonsUtil.GetConfigOrNull(def.id);
            foreach (var newbutton in newribbon.buttons)
            {
                var unlocked = newbutton.Active();
                if (!unlocked) { continue; }

                var newrecord = Game.ctx.hud.buttonrecords.GetOrNull(newbutton);
                if (newrecord == null) { newrecord = Game.ctx.hud.buttonrecords.SetRecord(newbutton); }

                newrecord.Unlock();
                if (newbutton.type == UIButtonType.ribbon)
                {
                    UnlockRecursive(newrecord, newbutton);
                }
            }
        }

        public void Flush()
        {
            if (_dirty) {
                _seen = true;
            }

            if (_stardirty) {
                _starseen = true;
            }
        }
    }

    public class ButtonContext : MonoBehaviour
    {
        private Button _button;
        private UIButtonDef _def;
        private EntityTemplate _template; // If this is not null we know it is an entity
        private static StringBuilder _sb = new StringBuilder();
        private Ribbon _ribbon;

        private static ButtonRecords records
        {
            get { return Game.ctx.hud.buttonrecords; }
        }

        public ButtonRecord record { get; private set; }

        public void Initialize(UIButtonDef def, Button button, Ribbon ribbon)
        {
            _def = def;
            _button = button;
            _ribbon = ribbon;

            record = records.GetOrNull(def);
            if (record == null) { record = records.SetRecord(_def); }

            // Preload the template so it will run faster when we query a few frames later
            if (def.type == UIButtonType.template || (def.callback != null && def.callback.template))
            {
                _template = Game.ctx.entityman.FindTemplate(def.id);
            }
        }

        public bool Active()
        {
            if (!_def.reqs.AllSatisfied(null)) return false;
            if (_template == null) return true;

            return FeedbackUtil.CanPlace(_template);
        }

        public void Refresh()
        {
            _button.onClick.SetListener(OnClick);

            var active = Active();
            if (active)
            {
                record.Unlock();
                if (_def.type == UIButtonType.ribbon)
                {
                    ButtonRecord.UnlockRecursive(record, _def);
                }
            }
            record.MarkDirty();

            var isselected = _button == Game.ctx.hud.build.selected;
            var selected = UIUtil.GetChild(_button.gameObject, "Selected");
            selected.SetActive(isselected);

            if (isselected && _def.type == UIButtonType.ribbon)
            {
                ShowInfoOnClick();
            }

            var highlight = ButtonRecord.CheckHighlight(record, _def);
            var star = ButtonRecord.CheckStar(record, _def);

            var loc = Loc.Get(_def.locname);
            var color = !active ? "808080FF" : highlight ? "FFA500FF" : "FFFFFFFF";

            UIUtil.GetTextMesh(_button.gameObject, "Text").text = TextUtil.ColorifyTextMesh(loc, color, true);

            var star2 = UIUtil.GetChild(_button.gameObject, "Star");
            star2.SetActive(star);
        }

        private void OnClick()
        {
            var active = Active();
            if (active)
            {
                record.Flush();
            }

            // If we push one ribbon as an onclick while the other was selected
            if (_button == Game.ctx.hud.build.selected)
            {
                _ribbon.ToggleHeader(false);
                Game.ctx.hud.build.SelectButton(_button);
                return;
            }

            if (_def.type != UIButtonType.ribbon || !_def.reqs.AllSatisfied(null))
            {
                Game.ctx.hud.build.SelectButton(_button);
            }

            // On click we want to double-check our requirements from edge cases where the click
            // changed things whilst the buttons were already refreshed
            if (active)
            {
                var action = UIRibbonsUtil.GetAction(_def);
                action();
            }
            else
            {
                UIRibbonsUtil.GetResetAction()();
            }
            ShowInfoOnClick();
        }

        private void ShowInfoOnClick()
        {
            // Do not show any popup for popup buttons if they should be showing.
            if (_def.callback != null && !_def.callback.showheader && _def.reqs.AllSatisfied(null))
            {
                _ribbon.ToggleHeader(false);
                return;
            }

            if (_def.type != UIButtonType.ribbon)
            {
                _ribbon.ToggleHeader(false);
                Game.ctx.hud.placing.ShowLockedByRibbonButton(_def, _template);
                return;
            }

            if (_def.locdesc != null)
            {
                _sb.AppendLine(Loc.Get(_def.locdesc));
            }
            else
            {
                _sb.AppendLine("Missing locdesc for: " + _def.name);
            }

            foreach (var req in _def.reqs)
            {
                var satisfied = req.IsSatisfied(null);
                FeedbackUtil.AddRequirementFeedbackString(_sb, req, satisfied);
            }

            _ribbon.SetHeader(_sb.ToStringAndReset());
        }
    }

    public static class UIRibbonsUtil
    {
        private static UISettings settings
        {
            get { return Game.serv.globals.settings.ui; }
        }

        public static UIRibbonDef GetConfigOrNull(string name)
        {
            return settings.ribbons.First(item => item.id == name);
        }

        public static UnityEngine.Events.UnityAction GetResetAction()
        {
            return () =>
            {
                Input.DefaultInputMode.Start(false);
            };
        }

        public static UnityEngine.Events.UnityAction GetAction(UIButtonDef def)
        {
            switch (def.type)
            {

                case UIButtonType.ribbon:
                    return RibbonCallback(def.id);
                case UIButtonType.callback:
                    return ActionCallback(def);
                case UIButtonType.template:
                    return TemplateCallback(def.id);
            }
            return null;
        }

        private static UnityEngine.Events.UnityAction ActionCallback(UIButtonDef button)
        {
            var def = button.callback;
            // a lot of these can move to strategy pattern classes
            switch (def.type)
            {
                case UIRibbonCallbackType.Bulldoze:
                    return () =>
                    {
                        Game.serv.input.Replace(new Input.DeleteEntityMode());
                    };
                case UIRibbonCallbackType.Floor:
                    return () =>
                    {
                        Game.serv.input.Replace(new Input.AddFloorInputMode(def.buildmode));
                    };
                case UIRibbonCallbackType.Elevator:
                    return () =>
                    {
                        Game.serv.input.Replace(new Input.BuyElevatorInputMode(button.id, null));
                    };
                case UIRibbonCallbackType.UtilAdd:
                    return () =>
                    {
                        Game.serv.input.Replace(new Input.AddPipeInputMode(def.rangetype));
                    };
                case UIRibbonCallbackType.UtilRemove:
                    return () =>
                    {
                        Game.serv.input.Replace(new Input.DeletePipeInputMode(def.rangetype));
                    };
                case UIRibbonCallbackType.UtilCloset:
                    return () =>
                    {
                        Game.serv.input.Replace(new Input.BuyUtilityEntityInputMode(button.id, def.rangetype, null));
                    };
                case UIRibbonCallbackType.Services:
                    return () =>
                    {
                        Game.serv.dialogs.AddPopup(new MoveIns.ServicesPopup(def.servicetype));
                    };
                case UIRibbonCallbackType.Vending:
                    return () =>
                    {
                        Game.serv.dialogs.AddPopup(new Vending.VendingPopup());
                    };
                case UIRibbonCallbackType.Wallpaper:
                    return () =>
                    {
                        Game.serv.input.Replace(new Input.AddWallpaperInputMode(button.id));
                    };
                case UIRibbonCallbackType.Lobby:
                    return () =>
                    {
                        Game.serv.input.Replace(new Input.AddLobbyInputMode(button.id));
                    };
            }
            return null;
        }

        private static UnityEngine.Events.UnityAction RibbonCallback(string id)
        {
            return () =>
            {
                Game.ctx.hud.build.Push(GetConfigOrNull(id));
            };
        }

        private static UnityEngine.Events.UnityAction TemplateCallback(string id)
        {
            return () =>
            {
                Game.serv.input.Replace(new Input.BuyEntityInputMode(id, null));
            };
        }
    }
}
