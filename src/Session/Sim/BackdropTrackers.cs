using System;
using System.Collections.Generic;
using UnityEngine;
using MideTra.Math;
using Game.Entities.Config;
using Game.Services;
using Game.Util;
using Game.Components;
using Game.Session.Board;
using Game.Session.Assets;
using Game.Session.Entities;
using Game.Systems.Events;
using Game.UI.Session;

namespace Game.Session.Sim {
    public class WeatherTracker {

        /// bg graphics relies on specific names for weather prefabs
        private const string RAIN_PREFAB_NAME = "RainMan";
        private const string SNOW_PREFAB_NAME = "SnowMan";

        /// start and end rain at specific hours
        private const int RAIN_START_HOUR = 6;
        private const int RAIN_END_HOUR = 22;

        /// constants
        public const float fognear = 500f;
        public const float fogfar = 1100f;
        public const float fogdepth = 500f;

        /// colors
        public readonly Color32 foglight = new Color32(139, 140, 141, 255);
        public readonly Color32 fogdark = new Color32(81, 84, 82, 255);

        /// represent target world state as rain goal amount
        private float raingoal;

        /// keep track of current world weather
        private float rainnow;

        private GameObject _fxgo;
        private ParticleSystem _fxemitter;

        private Mode _mode;

        /// so we don't have to do state checks every frame
        private enum Mode { Rain, Snow }

        // speed of rain update animation
        private float speed = 0.05f;

        internal void Initialize (Vector3 pos, float bgwidth) {

            // decide on initial weather
            _mode = FindPrecipitationMode();

            // setup initial fog values
            RenderSettings.fogColor = _mode == Mode.Rain ? fogdark : foglight;

            // create rain using pre-loaded object
            var src = Game.serv.resources.GetOrLoadGlobalResource(_mode == Mode.Rain ? RAIN_PREFAB_NAME : SNOW_PREFAB_NAME);
            this._fxgo = GameObject.Instantiate(src) as GameObject;
            this._fxgo.name = "Weather FX";

            // scale x to backdrop bounds, 1000f is a magic number
            var xscale = bgwidth / 1000f;
            xscale *= 2f; // overlap 2x

            // update transform
            this._fxgo.transform.localPosition = pos;
            this._fxgo.transform.localScale = new Vector3(xscale, this._fxgo.transform.localScale.y, this._fxgo.transform.localScale.z);

            // fetch emitter component
            this._fxemitter = this._fxgo.GetComponent<ParticleSystem>();

            // set initial value
            this._fxgo.SetActive(false);

            // apply current state
            UpdateWeatherVisuals();
        }

        internal void Release () {
            _fxemitter = null;
            GameObject.Destroy(_fxgo);
            _fxgo = null;
        }

        internal void Update () {

            // update rain decision timer
            if (Game.ctx.clock.DidHourChangeOnLastFrame(0)) {
                MakeRainDecision();
            }

            // do i need to animate the fog?
            var delta = (this.raingoal - this.rainnow);

            // begin rain update
            if (delta != 0) {
                UpdateCurrentRain(delta);
            }

            // simulate particle emitter if active
            if(_fxgo.activeSelf) {
                this._fxemitter.Simulate(Game.ctx.clock.deltaTimeSim, true, false);
            }
        }

        public float currentRain {
            get {
                return rainnow;
            }
        }

        public float debugRainGoal {
            get {
                return raingoal;
            }
            set {
                raingoal = value;
            }
        }

        /// decides if rain or snow is more appropriate
        private Mode FindPrecipitationMode () {

            DateTime now = DateTime.Now;
            int day = now.DayOfYear;

            // pure december, january months == snow
            if (day >= 350 || day <= 31) {
                return Mode.Snow;
            }

            // half the time snow in late november, early december and february
            if (day >= 324 || day <= 59) {
                var snow = now.Second.IsEven();
                return snow ? Mode.Snow : Mode.Rain;
            }

            // rain the rest of the year
            return Mode.Rain;
        }

        private IRandom GetRng () {
            return Game.ctx.sim.player.GetRng("weather");
        }

        private void MakeRainDecision () {

            // no rain on this backdrop style
            if (Game.ctx.scenario.backdrop == ScenarioDefinition.BackdropStyle.EP1) {
                raingoal = 0;
                return;
            }

            int hour = Game.ctx.clock.currentHourOfDay;

            // make sure rain turns off, debugging parameter
            if(hour == RAIN_END_HOUR && raingoal > 0) {
                raingoal = 0;
            }

            // (re)start rain, hour change should only occur once per call to Update
            if(hour == RAIN_START_HOUR && raingoal == 0) {
                float prob = Game.serv.globals.settings.world.weather.dailyrainprobability;
                if(GetRng().GenerateFloat() < prob) {
                    raingoal = 1;
                    OneTimeHintUtil.ShowHint("hints.rain");
                }
            }
        }

        private void UpdateCurrentRain (float delta) {

            // speed of recovery, assumes sim is already sped up appropriately
            float newspeed = Game.ctx.clock.deltaTimeSim * speed;

            // clamp delta to not exceed `speed`
            float newdelta = delta.Clamp(-newspeed, newspeed);

            // clamp rainnow value to [0, 1]
            float newrainnow = (rainnow + newdelta).Clamp(0, 1);

            // ignore tiny changes
            bool skip = Math.Abs(newrainnow - rainnow) <= 0.0001f;
            if (!skip) {
                rainnow = newrainnow;
                UpdateWeatherVisuals();
            }
        }

        private void UpdateWeatherVisuals() {
            UpdateFog();
            UpdateParticleEmitter();
        }

        internal void UpdateFog() {
            
            // fog is inversely proportional to rainnow
            float fogforce = 1f - rainnow;

            // interpolate distance, result in [near, far]
            float currentfar = fogforce.Interpolate(fognear, fogfar);
            RenderSettings.fogStartDistance = currentfar;
            RenderSettings.fogEndDistance = currentfar + fogdepth;

            // turn off fog when undetectable?
            bool fogenable = RenderSettings.fog;
            bool fogdesired = currentfar < fogfar;
            if (fogdesired && !fogenable) {
                RenderSettings.fog = true;
            }
            if (!fogdesired && fogenable) {
                RenderSettings.fog = false;
            }
        }

        internal void UpdateParticleEmitter() {

            bool enabled = rainnow > 0.9f;
            var activated = _fxgo.activeSelf;

            if(enabled && !activated) {
                _fxgo.SetActive(true);
            }
            if(!enabled && activated) {
                _fxgo.SetActive(false);
            }
        }

    }

    public class CloudGate {
        private bool _active;
        private Rect _bounds;
        private GameObject _cloudContainer;
        private IRandom _rng;

        /// keep track of delta time for simulating
        private float _lastUpdateTime;
        private float _lastUpdateDt;

        /// cached async callbacks
        private Action<CloudInfo, Entity> _updateCloud;

        private List<CloudInfo> _defs = new List<CloudInfo> {
            new CloudInfo() { template = "backdrop-cloud-large", max = 4, velocity = 2, height = new RandomRangeF(2000, 4000) },
            new CloudInfo() { template = "backdrop-cloud-medium", max = 4, velocity = 3, height = new RandomRangeF(1500, 3000) },
            new CloudInfo() { template = "backdrop-cloud-small", max = 5, velocity = 5, height = new RandomRangeF(1200, 2500) }
        };

        /// All cloud prefabs follow this pattern, 0 is the cloud "on", 1 is the cloud "off"
        private SpriteConfig.SpritePicker _cloudPicker;

        public CloudGate () {
            
        }

        public void Initialize () {

            // run clouds on most expensive visual settings only
            _active = Game.serv.camera.IsQualityHighest;

            // generate bounds for cloud gate
            _bounds = BoardManager.GenerateBackdropBounds();

            // make random number generators
            _rng = new Xorshift();
            _rng.Init(System.DateTime.Now);

            // make cloud container
            _cloudContainer = new GameObject();
            _cloudContainer.name = "clouds";

            // make cached callbacks
            _cloudPicker = AnimPicker;
            _updateCloud = UpdateCloud;

            // init clouds
            if (_active) {
                _defs.ForEach(GenerateInitialClouds);
            }

            // add listeners
            Game.ctx.events.AddListener(GameEventType.GameStartedFinishedLoading, OnGameReady);
            Game.ctx.events.AddListener(GameEventType.GameStartedWithoutLoading, OnGameReady);
        }

        public void Release () {

            // remove listeners
            Game.ctx.events.RemoveListener(GameEventType.GameStartedFinishedLoading, OnGameReady);
            Game.ctx.events.RemoveListener(GameEventType.GameStartedWithoutLoading, OnGameReady);

            // clean up clouds
            _defs.ForEach(RemoveAllCloudsOnShutdown);

            // destroy containter
            GameObject.Destroy(_cloudContainer);
            _cloudContainer = null;
        }

        private void OnGameReady (GameEvent gev) {
            // on game ready, reset simulation time to zero
            // this ensures clouds don't go flying unpredictably once startup is complete
            _lastUpdateTime = Game.ctx.clock.elapsedSimSeconds;
        }

        private void ForEachCloud (Action<CloudInfo, Entity> fn) {
            for (int i = 0, ni = _defs.Count; i < ni; i++) {
                var def = _defs[i];
                for (int j = 0, nj = def.clouds.Count; j < nj; j++) {
                    fn.Invoke(def, def.clouds[j]);
                }
            }
        }

        internal void Update () {

            // skip if not needed
            if (!_active) {
                return;
            }

            // calculate delta
            _lastUpdateDt = Game.ctx.clock.elapsedSimSeconds - _lastUpdateTime;
            _lastUpdateTime = Game.ctx.clock.elapsedSimSeconds;

            // update clouds positions
            ForEachCloud(_updateCloud);
        }

        private AnimationEntry AnimPicker (List<AnimationEntry> list) {
            return _rng.PickElement(list);
        }

        private void UpdateCloud (CloudInfo def, Entity cloud) {

            // cloud is existing cloud
            var pos = cloud.components.sprite.GetAnimationPosition();
            pos.x += (def.velocity * _lastUpdateDt);

            // cloud transitioned off screen
            if (pos.x > _bounds.xMax) {
                pos.x = _bounds.xMin - _rng.Generate(def.distance);

                // cloud maintains its height, but randomize which cloud is used
                cloud.components.sprite.SetAnimation(SpriteComponent.DEFAULT_ANIMATION, true, _cloudPicker);
            }

            // $HACK - updates a cached vector locally (doesn't trigger events)
            // this is to work around a current limitation of content layer not supporting updating sprite locations
            // this is much faster, and doesn't trigger events
            cloud.components.sprite.MoveAnimation(pos);
        }

        private void GenerateInitialClouds (CloudInfo def) {
            for (int i = 0; i < def.max; i++) {
                GenerateCloud(def, true);
            }
        }

        private Entity GenerateCloud (CloudInfo def, bool anywhere) {

            // determine location
            var height = _rng.Generate(def.height);
            var x = anywhere ? _rng.Generate(_bounds.xMin - 1000f, _bounds.xMax) : _bounds.xMin - _rng.Generate(def.distance);

            // create entity, move it to position
            var cloud = Game.ctx.entityman.CreateByName(def.template, 0);
            cloud.components.sprite.MoveAnimation(new WorldPos(x, height));
            cloud.components.sprite.SetRecoloring(true);
            cloud.go.transform.SetParent(_cloudContainer.transform, true);

            // cache cloud
            def.clouds.Add(cloud);

            // done
            return cloud;
        }

        private void RemoveAllCloudsOnShutdown (CloudInfo def) {
            while (def.clouds.Count > 0) {
                RemoveCloud(def, def.clouds[0], true);
            }
        }

        private void RemoveCloud (CloudInfo def, Entity cloud, bool shutdown) {
            def.clouds.Remove(cloud);
            Game.ctx.entityman.DestroyEntity(cloud, shutdown);
        }

        private class CloudInfo {
            public string template;
            public int max;
            public float velocity;
            public RandomRangeF height;
            public RandomRangeF distance = new RandomRangeF(1000f, 2000f);
            public List<Entity> clouds = new List<Entity>();
        }
    }

    public class MonsterTracker {

        private const float DELAY_SECONDS = 10f * 60;
        private const string TEMPLATE = "backdrop-monster";

        private Entity _monster;
        private UnityEngine.Rect _bounds;

        // keep a static reference to track when to start monster activity
        private static State _state = State.NotSeen;
        private enum State { NotSeen, Walking, Escaping, Done };

        /// returns true when conditions are suitable for monster to be triggered
        public bool CanStart { get { return _state == State.NotSeen; } }

        public void Initialize () {
            Game.ctx.clock.onRealTick.Add(OnRealTick);
            _bounds = BoardManager.GenerateBackdropBounds();
        }

        public void Release () {
            Destroy();
            Game.ctx.clock.onRealTick.Remove(OnRealTick);
        }

        private void OnRealTick () {

            // decide on monster state
            bool inputstale = Game.serv.input.secondsSinceLastInput >= DELAY_SECONDS;

            // start monster walking?
            if (_state == State.NotSeen && inputstale) {
                Start();
            }

            // is current monster animation valid?
            if (_state == State.Walking && !inputstale) {
                Escape();
            }
        }

        public void Start () {

            if (_state != State.NotSeen) {
                return;
            }

            // update state
            _state = State.Walking;

            // create entity
            this._monster = Game.ctx.entityman.CreateByName(TEMPLATE, 0);
            this._monster.components.sprite.SetScale(3f, 3f);
            this._monster.components.sprite.SetRecoloring(true);
            this._monster.components.sprite.MoveAnimation(new WorldPos(_bounds.xMin - 1000f, 0));
        }

        public void Escape () {

            if(_state != State.Walking) {
                return;
            }

            // update state
            _state = State.Escaping;

            // define my own parameters
            float delay = 1f;
            float tweenTime = 0.5f;

            // switch to closed eyelid mode immediately
            TimerUtil.RunNextFrame(() => {
                _monster.components.sprite.ActivateLayout(LayoutType.Closed);
            });

            // kick off sliding animation at start time
            TimerUtil.RunAfterTime(() => {

                // determine target x coordinate
                var currx = _monster.components.sprite.GetAnimationPosition().x;
                var xescape = currx > 0 ? _bounds.xMax : _bounds.xMin - 1000f;

                // kick off tween
                LeanTween.moveX(_monster.go, xescape, tweenTime).setEase(LeanTweenType.easeInSine);
            }, delay);

            // auto destroy self at end of animation
            TimerUtil.RunAfterTime(Destroy, delay + tweenTime);
        }

        public void Destroy () {

            // double destroy is valid
            if (_monster != null) {

                // update state - for good
                _state = State.Done;

                // remove monster
                Game.ctx.entityman.DestroyEntity(_monster, true);
                _monster = null;
            }
        }

        internal void Update () {

            if (_monster == null) {
                return;
            }

            // only animate while walking
            if (_state != State.Walking) {
                return;
            }

            // avoid zero time division
            var dt = Time.deltaTime;
            if (dt > 0f) {

                // important - determine speed in terms of framerate - not constant framerate
                var speed = 50f;

                // retrieve sprite, and move it
                var pos = _monster.components.sprite.GetAnimationPosition();
                pos.x += speed * dt;
                pos.y = Mathf.Abs(Mathf.Sin(Game.ctx.clock.elapsedSimSeconds / 2f)) * 30f;
                _monster.components.sprite.MoveAnimation(pos);

                // destroy after it has walked far enough?
                if (pos.x > _bounds.xMax) {
                    Destroy();
                }
            }
        }

        internal void Colorize (UnityEngine.Color c) {
            if (_monster != null) {
                _monster.components.sprite.SetColor(c, false);
            }
        }
    }

    public class Fireworks {
        private const string FIREWORKS_PREFAB = "Fireworks";

        private float _endtime;
        private ParticleSystem _fireworks;

        public void Initialize () {
            // nop
        }

        public void Release () {
            StopFireworks();
        }

        public void Update () {
            if (_fireworks == null) {
                return;
            }

            if (Game.ctx.clock.elapsedSimSeconds > _endtime) {
                StopFireworks();
            } else {
                _fireworks.Simulate(Game.ctx.clock.deltaTimeSim, true, false);
            }
        }

        public void StartFireworks () {

            // check if they're already running
            if (_fireworks != null) {
                return;
            }

            // copy prefab
            var prefab = Game.serv.resources.GetOrLoadGlobalResource(FIREWORKS_PREFAB);
            var copy = GameObject.Instantiate(prefab) as GameObject;

            // check for failure
            if (copy == null) {
                return;
            }

            // extract components
            _fireworks = copy.GetComponent<ParticleSystem>();
            _fireworks.gameObject.name = FIREWORKS_PREFAB;
            _endtime = Game.ctx.clock.elapsedSimSeconds + _fireworks.main.duration + 7f;
        }

        public void StopFireworks () {

            // fast exit if not active
            if (_fireworks == null) {
                return;
            }

            // turn off
            GameObject.Destroy(_fireworks.gameObject);
            _fireworks = null;
            _endtime = 0;
        }
    }

}
