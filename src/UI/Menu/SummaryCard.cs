/*
 * Shows the last new-game card: it fills in text from the chosen startup settings and board,
 * suggests a tower name, and on confirm builds a scenario config and pushes the session-start
 * screen. One seeded generator, _random, supplies the first name, each randomized name and the
 * session seed, so all of them share one stream. The name is kept both in _name and in the input
 * field, and the handlers keep the two in step. OkayClick reads _name and the Unlimited toggle
 * only at the moment of the click.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using MideTra.Math;

using Game.Util;
using Game.Services;
using Game.Services.Settings;
using Game.Session;
using Game.UI.Popups;


namespace Game.UI.Menu
{
    public class SummaryCard : MainMenuHolder
    {
        private StartupSettings _startup;
        private BoardDefinition _board;
        private GameObject _panel;
        private string _name;
        /// <summary>
        /// Must be seeded, which InitializeGameObject does, before any name or seed is drawn from
        /// it.
        /// </summary>
        private IRandom _random = new TinyMT();
        
        public SummaryCard(MainMenuDialog menu, StartupSettings startup, BoardDefinition board) 
            : base(UIPrefab.MenuSummary, menu)
        {
            _startup = startup;
            _board = board;
        }

        protected override void InitializeGameObject()
        {
            // Casting the tick count to uint keeps only its low 32 bits, so opening the card again
            // usually gives a different stream.
            _random.Init((uint)System.DateTime.Now.Ticks);
            
            _panel = UIUtil.GetChild(_go, "Container/Scroll View");
            
            UIUtil.GetButton(_go, "Back Button").onClick.SetListener(OnBack);
            UIUtil.GetButton(_panel, "Ok Panel/Ok Button").onClick.SetListener(OnOkayClick);
            UIUtil.GetButton(_panel, "Name Panel/Randomize Button").onClick.SetListener(OnRandomizeClick);
            UIUtil.GetButton(_panel, "Name Panel/Edit Button").onClick.SetListener(OnEditClick);

            // Hook up the data
            var desc = Loc.Get(_startup.locdesc) + " " + Loc.Get(_board.locdesc);
            UIUtil.GetTextMesh(_panel, "Description").text = desc;
            UIUtil.GetTextMesh(_panel, "Difficulty/Title").text = Loc.Get("newgame.options");
            UIUtil.GetTextMesh(_panel, "Difficulty/Field").text = Loc.Get(_startup.locname);
            UIUtil.GetTextMesh(_panel, "Lot Size/Title").text = Loc.Get("newgame.lotsize");
            UIUtil.GetTextMesh(_panel, "Lot Size/Field").text = Loc.Get(_board.locname);
            // The first suggestion is stored in _name as well as shown, so OnEndEditName sees no
            // change if the player leaves the field untouched.
            _name = Loc.Get("newgame.randomtowername", _random);
            var input = UIUtil.GetUIComp<InputField>(_panel, "Name Panel/Name Text");
            input.text = _name;
            input.onEndEdit.AddListener(OnEndEditName);

            // Sets the label to its off text before the listener exists; after that, only changes
            // to the toggle update it.
            SetUnlimitedDescription(false);
            UIUtil.GetUIComp<Toggle>(_panel, "Unlimited/Unlimited Toggle").onValueChanged.AddListener((bool unlimited) => {
                SetUnlimitedDescription(unlimited);
            });
        }

        void OnEditClick()
        {
            UIUtil.GetUIComp<InputField>(_panel, "Name Panel/Name Text").ActivateInputField();
        }

        void OnRandomizeClick()
        {
            _name = Game.serv.loc.GetPattern("#pattern-newgame-randomtowername", _random);
            UIUtil.GetUIComp<InputField>(_panel, "Name Panel/Name Text").text = _name;
        }

        /// <summary>
        /// Reads the field's text instead of the name argument. Only a real change updates _name
        /// and checks for an existing save, and a match only warns with a popup; it does not stop
        /// the game from starting.
        /// </summary>
        void OnEndEditName(string name)
        {
            var candidate = UIUtil.GetUIComp<InputField>(_panel, "Name Panel/Name Text").text;
            if (candidate != _name)
            {
                _name = candidate;
                var exists = Game.serv.saveload.GameExists(_name);
                if (exists)
                {
                    OkPopup.Show(Loc.Get("newgame.fileexists", "name", _name));
                }
            } 
        }

        void SetUnlimitedDescription(bool unlimited)
        {
            UIUtil.GetTextMesh(_panel, "Unlimited/Label").text = unlimited ? Loc.Get("newgame.unlimited.on") : Loc.Get("newgame.unlimited");
        }

        void OnOkayClick()
        {
            // While the core game is locked, confirming opens the purchase flow for the demo pack
            // and starts nothing.
            if (Game.serv.iap.IsCoreGameLocked())
            {
                IAPCardUtil.StartPurchaseFlow(Services.Platform.PackID.Demo);
                return;
            }

            var name = _name;
            // Drawn from the same generator as the names, so the seed depends on how many times
            // Randomize was pressed before confirming.
            var seed = _random.Generate();
            var newGameParameters = new ScenarioConfig.NewGameParameters
            {
                bldgname = name,
                rngseed = seed,
                scenarioid = null,
                unlimited = IsUnlimited(),
                randomevents = true,
                backdrop = ScenarioDefinition.BackdropStyle.Default,
            };
            
            var scenarioConfig = ScenarioConfig.MakeForNewGame(_startup, _board.def, newGameParameters);
            Game.serv.screens.Push(new Screens.GSStartSession(scenarioConfig));
        }

        bool IsUnlimited()
        {
            return UIUtil.GetUIComp<Toggle>(_panel, "Unlimited/Unlimited Toggle").isOn;
        }
    }
}
