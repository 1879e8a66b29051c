/*
 * Shows scenario maps in a popup that sits above another popup, and also defines a padded
 * collapsing panel layout. Two instances of the map prefab take turns: _current is rebuilt from
 * _currentdef, and after each switch the old one is tweened away and hidden. A drag detector on
 * the shared container reports an axis-locked pointer offset every frame. OnDragUpdate moves the
 * current map by that offset and switches maps once the drag is long enough. InitializeGameObject
 * subscribes to purchase results, which rebuild the current map, and ReleaseGameObject removes
 * that subscription and destroys the objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Services;
using Game.Services.Platform;
using Game.UI.Menu;
using Game.UI.Popups;
using Game.UI.Session.Quests;
using Game.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Session {
    /// <summary>
    /// _current and _pending swap roles on every switch, so neither field always refers to the same
    /// game object.
    /// </summary>
    public class ScenarioMapsPopup : BasePopup {
        GameObject _container;
        GameObject _current;
        GameObject _pending;
        /// <summary>
        /// A drag offset of this length or more switches maps; the same offset is also written to
        /// the current map's local position.
        /// </summary>
        readonly float mapSwitchDistance = 100f;
        /// <summary>
        /// The detector is added to the container, not to a map, so it keeps receiving pointer
        /// events after the two map instances swap.
        /// </summary>
        DragDetector _drag; // attached to _current only
        /// <summary>
        /// Every Initialize step and both click handlers read this, so SwitchMaps assigns it before
        /// rebuilding a map.
        /// </summary>
        ScenarioMapDef _currentdef;

        public ScenarioMapsPopup() {}

        // Always sit above the Sessionpopup.
        protected override bool _showUnderAnother => true;

        protected override GameObject CreateAndAttachGameObject() {
            return UIUtil.MakeUIPrefab(UIPrefab.ScenarioMapsPopup, UIUtil.FindCanvas());
        }

        protected override void InitializeGameObject() {
            UIUtil.GetButton(_go, "Panel/Button").onClick.SetListener(Close);
            _container = UIUtil.GetChild(_go, "Maps Container");
            _current = UIUtil.MakeUIPrefab(UIPrefab.ScenarioMap, _container);
            _current.name = "Current Map";
            _pending = UIUtil.MakeUIPrefab(UIPrefab.ScenarioMap, _container);
            _pending.name = "Pending Map";

            // no longer have the distinction of map 0; first default map is it
            _currentdef = Game.serv.scenarios.settings.mapdefs.FirstOrDefault(def => def.defaultmap);

            // The detector calls OnUpdate every frame, so OnDragUpdate also runs when no pointer
            // is down and then receives a zero offset.
            _drag = _container.AddComponent<DragDetector>();
            _drag.OnUpdate = OnDragUpdate;

            InitializeMap(_current);
            // The pending instance stays inactive until SwitchMaps swaps it in.
            HideMap(_pending);

            // A successful purchase rebuilds the current map, so owned content loses its lock text
            // and buy button.
            Game.serv.iap.OnHandlerPurchase.Add(OnPurchaseResult);
        }

        protected override void ReleaseGameObject() {
            Game.serv.iap.OnHandlerPurchase.Remove(OnPurchaseResult);
            UnityEngine.Object.Destroy(_drag);
            UnityEngine.Object.Destroy(_current);
            UnityEngine.Object.Destroy(_pending);
            _drag = null;
            _current = _pending = null;
            _container = null;
        }

        void OnPurchaseResult(bool result){
            if(result){
                RefreshCurrentMap();
            }
        }
        
        void HideMap(GameObject map) {
            map.SetActive(false);
        }

        void RefreshCurrentMap() {
            InitializeMap(_current);
        }

        /// <summary>
        /// Builds the given instance from _currentdef rather than from a parameter, so callers must
        /// set _currentdef first. Because an instance is rebuilt many times, listeners are replaced
        /// with SetListener instead of being added.
        /// </summary>
        void InitializeMap(GameObject map) {
            // These values in the scenes are broken? I'm going to use 0,0 all around which is what they are on editor.
            map.GetComponent<RectTransform>().localPosition = new Vector3(0, 0);
            UnityKluges.KlugeGoddamnUnity2017LocalPositionBug(map);

            map.SetActive(true);
            UIUtil.GetButton(map, "Close Button").onClick.SetListener(Close);

            InitializeInfoBoxAndImage(map, _currentdef);
            InitializeIAPPanel(map, _currentdef);

            foreach (var b in _currentdef.buttons) {
                InitializeButton(map, b);
            }

            var pincontainer = UIUtil.GetChild(map, "Pins");
            // New pins come from the prefab callback so that InitializePin can fetch child i for
            // every pin index in the definition.
            UIUtil.EnsureEntryCount(pincontainer, _currentdef.pins.Count,
                container => UIUtil.MakeUIPrefab(UIPrefab.ScenarioPin, container));
            for (var i = 0; i < _currentdef.pins.Count; i++) {
                InitializePin(pincontainer, i, _currentdef, _currentdef.pins[i]);
            }

            UIUtil.AttachSFXToAllButtons(map);
        }

        /// <summary>
        /// Picks the image named by the definition and fills the title box; the description shows
        /// the long text when owned and the short text otherwise.
        /// </summary>
        void InitializeInfoBoxAndImage(GameObject map, ScenarioMapDef def) {
            // Select one of the images.
            var images = UIUtil.GetChild(map, "Images");
            UIUtil.ShowOnlyNamedChild(images, def.image);

            // The info tooltip
            var title = UIUtil.GetChild(map, "Title");
            title.SetActive(def.info != null);
            if(def.info != null) {
                // Maps with no pack count as owned, e.g. pack None gives the long description and
                // a hidden buy button.
                var isOwned = def.pack == PackID.None || Game.serv.iap.handler.IsOwned(def.pack);

                var txt = $"{Loc.Get(def.info.locname)}\n{Loc.Get(isOwned ? def.info.locdesc : def.info.locshort)}";
                // y is negated, so definition coordinates grow downward from the anchor.
                title.GetComponent<RectTransform>().anchoredPosition = new Vector2(def.info.x, -def.info.y);

                UIUtil.GetTextMesh(title, "Text").text = txt;

                if (def.pack != PackID.None) {
                    // Banner
                    var pack = Game.serv.globals.settings.platform.FindIAP(def.pack);
                    var sprite = Game.serv.dialogs.multisprites.FindOrTryResourceLoad(pack.banner);
                    UIUtil.GetUIComp<Image>(title, "Banner/Image").sprite = sprite;
                }
                
                // Buy it button

                UIUtil.GetChild(title, "Button").SetActive(!isOwned);

                if(!isOwned) {
                    UIUtil.GetTextMesh(title, "Button/Text").text = Loc.Get("scenario.mappopup.button");
                    Button btn = UIUtil.GetButton(title, "Button");
                    btn.interactable = true;
                    // SetListener replaces the previous listener, so repeated rebuilds do not
                    // stack purchase flows.
                    btn.onClick.SetListener(() => { OnCurrentMapPurchaseClick(); });
                }
            }
        }

        public void OnCurrentMapPurchaseClick(){
            IAPCardUtil.StartPurchaseFlow(_currentdef.pack);
        }

        void InitializeIAPPanel(GameObject map, ScenarioMapDef def) {
            var panel = UIUtil.GetChild(map, "IAP Panel");
            panel.SetActive(def.iaps);
            if (def.iaps) {
                RedoAllIapCards(panel);
            }
        }

        /// <summary>
        /// Cards are destroyed and recreated on every map build, keeping only the platform offers
        /// that ShouldShowCard accepts.
        /// </summary>
        void RedoAllIapCards(GameObject parent){
            var scrollrect = UIUtil.GetUIComp<ScrollRect>(parent, "Container/Scroll View");
            var gradient = UIUtil.GetUIComp<ScrollGradient>(parent, "Container/Scroll View");
            gradient.Initialize(scrollrect);

            var container = UIUtil.GetChild(parent, "Container/Scroll View/Cards");
            UIUtil.DestroyAllChildren(container);
            var list = Game.serv.globals.settings.platform.iaps;
            foreach(var offer in list) {
                if (!IAPCardUtil.ShouldShowCard(offer, true)) continue;
                IAPCardUtil.MakeCard(offer, container);
            }
        }

        void InitializeButton(GameObject map, ScenarioMapDef.ButtonDef def) {
            var buttongo = UIUtil.GetChild(map, def.button);
            // A button with no target map is hidden, but its listener is still set.
            buttongo.SetActive(def.map != null);
            buttongo.GetComponent<Button>().onClick.SetListener(() => { OnButtonClick(def.map); });
        }

        void OnButtonClick(string next) {
            var nextmap = Game.serv.scenarios.settings.FindMap(next);
            // Unknown map names are logged and ignored, so the current map stays as it is.
            if (nextmap == null) {
                Logger.Warning("Unknown next map: " + next);
                return;
            }

            SwitchMaps(nextmap);
        }

        /// <summary>
        /// The new map moves in its own movedir, or opposite to the previous map's movedir when it
        /// has none. For example, previous Left and next None give currentdir Right and pendingdir
        /// Left.
        /// </summary>
        void SwitchMaps(ScenarioMapDef nextmap) {
            var previousdef = _currentdef;
            _currentdef = nextmap;

            // Configure the direction we'll move in.
            var currentdir = nextmap.movedir;
            if (currentdir == MoveDirection.None)
                currentdir = UIUtil.GetOppositeDirection(previousdef.movedir);
            var pendingdir = UIUtil.GetOppositeDirection(currentdir);

            // Swap the maps
            {
                // The old current instance becomes pending so it can be tweened away while the
                // other instance is rebuilt with the new definition.
                var tmp = _current;
                _current = _pending;
                _pending = tmp;
            }

            InitializeMap(_current);
            // The instance is hidden only when the tween finishes, so it stays visible while it
            // slides out.
            UIUtil.TweenAway(_pending, pendingdir, () => { HideMap(_pending); });
            UIUtil.MoveAndTweenBack(_current, currentdir);
        }

        void InitializePin(GameObject pincontainer, int i, ScenarioMapDef map, ScenarioMapDef.PinDef pindef) {
            // Relies on InitializeMap having created at least i + 1 pin children.
            var pin = pincontainer.transform.GetChild(i).gameObject;
            var scenario = Game.serv.scenarios.GetScenarioDefinition(pindef.scenario);

            // y is negated as in the title box.
            pin.GetComponent<RectTransform>().localPosition = new Vector3(pindef.x, -pindef.y);
            UnityKluges.KlugeGoddamnUnity2017LocalPositionBug(pin);

            // Setup the lock button
            UIUtil.GetButton(pin, "Button")
                .onClick.SetListener(() => { OnPinClick(pindef); });
            // Enable lock if IAP not Owned
            var mapOwned = map.IsPackOwned();
            var levelUnlocked = true;
            // With levelUnlocked set to true, show equals !mapOwned, so the text appears only when
            // the map's pack is not owned.
            var show = !(mapOwned && levelUnlocked);
            UIUtil.GetChild(pin, "Button/Text").SetActive(show);
            // Get no-to-be-played level item
            UIUtil.GetTextMesh(pin, "Button/Text").text = show ? mapOwned ? "/" : Loc.Get("ui.icon.lock") : string.Empty;
            
            // Setup the medals
            InitializeMedals(pin, scenario, mapOwned);
        }

        /// <summary>
        /// Shows medal child i for each of the first three medal definitions the player has
        /// achieved. The medal row and the building icon appear only when the show argument, the
        /// map's ownership, is true.
        /// </summary>
        void InitializeMedals(GameObject pin, ScenarioDefinition scenario, bool show) {
            var medalspin = UIUtil.GetChild(pin, "Button/Medals").transform;
            var medaldefs = Game.serv.scenarios.GetMedalDefinitions(scenario.id);
            var medalsearned = false;
            for (int i = 0; i <= 2; i++) {
                // A null or short medal list gives null for the remaining slots, so those medals
                // stay hidden.
                var medaldef = i < (medaldefs?.Count ?? 0) ? medaldefs?[i] : null;
                var medalearned = medaldef != null && Game.serv.scenarios.GetGlobalMedalAchieved(medaldef);
                medalsearned |= medalearned;
                medalspin.GetChild(i).gameObject.SetActive(medalearned);
            }
            
            UIUtil.GetChild(pin, "Button/Bldg").SetActive(show);
            medalspin.gameObject.SetActive(show);
        }

        void OnPinClick(ScenarioMapDef.PinDef pindef) {
            // While the core game is locked, pins on pack maps show a message instead of opening
            // the scenario info.
            if (Game.serv.iap.IsCoreGameLocked() && _currentdef.pack != PackID.None){
                OkPopup.Show(Loc.Get("iap.demo.maplocked"));
                return;
            }

            var scenario = Game.serv.scenarios.GetScenarioDefinition(pindef.scenario);
            Game.serv.dialogs.AddPopup(new ScenarioInfoPopup(_currentdef, scenario));
        }

        /// <summary>
        /// Receives the detector's per-frame offset and moves the current map by it, so the map
        /// follows the finger and returns to the origin on release.
        /// </summary>
        void OnDragUpdate(Vector2 drag) {
            // During a switch tween the tween owns the map's position, so drag input is ignored.
            if(LeanTween.isTweening(_current)) {
                return;
            }

            var rt = _current.GetComponent<RectTransform>();
            // Before the drag threshold is crossed, or with no pointer down, the map snaps back to
            // the origin.
            if(!_drag.isDragging) {
                drag = Vector2.zero;
            }
            else if(_currentdef.movedir != MoveDirection.None) {
                // Figure out if "reverse dragging" is happening, in which case we should cancel it (no map switch, no move.)
                var expectDir = UIUtil.MoveDirectionToNormalizedVector(_currentdef.movedir);
                // A drag pointing against or across the map's movedir gives a dot product of at
                // most zero and is cancelled.
                if(Vector2.Dot(expectDir, drag) <= 0) {
                    drag = Vector2.zero;
                }
            }

            rt.localPosition = drag;
            UnityKluges.KlugeGoddamnUnity2017LocalPositionBug(rt);

            // For example, a drag of (-120, 0) reaches the threshold of 100 and looks for a button
            // to switch with.
            if(drag.magnitude >= mapSwitchDistance) {
                // With a movedir set, the button opposite it is used; otherwise the button
                // opposite the drag vector is used.
                var dir = _currentdef.movedir != MoveDirection.None
                    ? UIUtil.GetOppositeDirection(_currentdef.movedir)
                    : UIUtil.NormalizedVectorToMoveDirection(drag * -1);
                var button = _currentdef.FindButton(dir);
                // Without a matching button or target map, the map only follows the drag.
                if(button != null && button.map != null) {
                    var nextmap = Game.serv.scenarios.settings.FindMap(button.map);
                    SwitchMaps(nextmap);
                    // Aborting clears the press, so later frames report zero until a new pointer
                    // down.
                    _drag.Abort();
                }
            }
        }

        /// <summary>
        /// Tracks one pointer press and reports its offset from the press point every frame. Once
        /// the pointer has moved dragThreshold units, the offset is locked to a single axis.
        /// </summary>
        class DragDetector : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
            public Action<Vector2> OnUpdate = _ => {};
            /// <summary>
            /// Compared with differences of eventData.position, which are screen coordinates.
            /// </summary>
            public readonly float dragThreshold = 5;
            public Vector2? pointerOrigin;
            public Vector2? pointerCurrent;
            public Vector2? dragDirection;

            public bool isActive => pointerOrigin != null;
            public bool isDragging => dragDirection != null;

            /// <summary>
            /// Zero while no press is active.
            /// </summary>
            Vector2 pointerDelta => isActive ? pointerCurrent.Value - pointerOrigin.Value : Vector2.zero;

            public void OnPointerDown(PointerEventData eventData) {
                pointerOrigin = pointerCurrent = eventData.position;
            }

            public void OnPointerUp(PointerEventData eventData) {
                pointerOrigin = pointerCurrent = dragDirection = null;
            }

            public void OnDrag(PointerEventData eventData) {
                // Drag events that arrive after Abort have no origin, so the current point is
                // cleared and the rest of the gesture is ignored.
                if(pointerOrigin != null) {
                    pointerCurrent = eventData.position;
                } else if(pointerCurrent != null) {
                    pointerCurrent = null;
                }
            }

            public void Abort() {
                OnPointerUp(null);
            }

            /// <summary>
            /// The axis is chosen once per press by its larger component. For example, a delta of
            /// (8, 3) has a length of about 8.5, which is at least 5, so dragDirection becomes (1,
            /// 0).
            /// </summary>
            void Update() {
                if(isActive && !isDragging) {
                    if(pointerDelta.magnitude >= dragThreshold) {
                        var d = pointerDelta;
                        if(Math.Abs(d.x) > Math.Abs(d.y)) {
                            d.y = 0;
                        } else {
                            d.x = 0;
                        }
                        // On a tie such as (4, 4), x is not larger, so x is zeroed and the drag is
                        // vertical.
                        dragDirection = d.normalized;
                    }
                }
                var output = pointerDelta;
                if(dragDirection != null) {
                    // After the axis is chosen, every frame zeroes the other component of the
                    // reported offset.
                    if(dragDirection.Value.x != 0) {
                        output.y = 0;
                    } else {
                        output.x = 0;
                    }
                }
                OnUpdate(output);
            }
        }
    }

    /// <summary>
    /// A collapsing panel that shrinks a padding rect as the panel grows and pads short cards up to
    /// MinimumCardHeight.
    /// </summary>
    public class PaddedCollapsingLayout : CollapsingPanelLayout {
        public RectTransform padding;
        public LayoutElement InternalPadding;
        public float MinimumCardHeight;

        /// <summary>
        /// Captured only on the initializing call, so it keeps the padding's full size as the
        /// reference.
        /// </summary>
        Vector2 _paddingOriginalSize;

        void Start() {
            Initialize();
        }

        protected override void SetChevronAndParent(bool initializing) {
            base.SetChevronAndParent(initializing);
            if(initializing) {
                _paddingOriginalSize = padding.sizeDelta;
            }
        }

        /// <summary>
        /// Cancels running tweens so an unfinished collapse cannot fight the expansion. It then
        /// tweens the height from 0 to 1, followed by a 0.1 second tween held at 1 whose updates
        /// reapply full height and refresh the chevron and parent.
        /// </summary>
        public override void Show() {
            IsShowing = true;
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, SetPanelHeight, 0f, 1f, tweenSeconds).setOnComplete(() => {
                LeanTween.value(gameObject, CleanUpExpansion, 1f, 1f, 0.1f);
            });

            var parent = transform.GetComponentInParent<CollapsingPanelLayoutGroup>();
            if(parent != null) {
                parent.HandleChildExpanded(this);
            }

            OnShow.Invoke(gameObject);
        }

        void CleanUpExpansion(float p) {
            SetPanelHeight(1f);
            UpdateChevronAndParent();
        }

        protected override void SetPanelHeight(float p) {
            base.SetPanelHeight(p);
            UpdatePaddingSize();
            UpdateInternalPadding();
        }

        /// <summary>
        /// Padding height is its original height minus the panel's current height, clamped to [0,
        /// original]. For example, an original of 300 with a panel of 120 gives 180, and a panel of
        /// 400 gives 0.
        /// </summary>
        protected void UpdatePaddingSize() {
            var panelExpHeight = _rt.sizeDelta.y;
            var paddingFullHeight = _paddingOriginalSize.y;
            var newHeight = MathUtil.Clamp(paddingFullHeight - panelExpHeight, 0, paddingFullHeight);
            padding.sizeDelta = new Vector2(_paddingOriginalSize.x, newHeight);
        }

        /// <summary>
        /// Heights under 10 are skipped. Below the minimum, minHeight takes the difference, e.g. a
        /// minimum of 200 and an expanded height of 150 give 50. At or above the minimum, minHeight
        /// is left unchanged.
        /// </summary>
        protected void UpdateInternalPadding() {
            if(GetPanelExpandedHeight() < 10) {
                return;
            }

            if(GetPanelExpandedHeight() < MinimumCardHeight) {
                InternalPadding.minHeight = MinimumCardHeight - GetPanelExpandedHeight();
            }
        }
    }
}
