/*
 * A component that does its work at most once per _minUpdateDeltaSeconds of sim time, handed
 * the sim seconds gathered since its last update.
 */
namespace Game.Session.Entities.Components
{
    public abstract class ThrottledComponent : BaseComponent
    {
        protected float _minUpdateDeltaSeconds = 0.25f;
        private float _elapsed;

        protected abstract void UpdateThrottled(float dt);

        public void Update()
        {
            if (_entity == null || !_entity.initialized) { return; }

            _elapsed += Game.ctx.clock.deltaTimeSim;
            if (_elapsed < _minUpdateDeltaSeconds) { return; }

            float dt = _elapsed;
            _elapsed = 0f;
            UpdateThrottled(dt);
        }
    }
}
