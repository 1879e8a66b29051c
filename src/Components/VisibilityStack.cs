/*
 * The reasons an entity's sprite is hidden, one flag per VisibilityConstraint; the sprite shows
 * only while no reason hides it. A change turns the entity's renderers off or back on.
 */
using UnityEngine;
using Game.Session.Entities;

namespace Game.Components
{
    public class VisibilityStack
    {
        private bool[] _hidden = new bool[(int)VisibilityConstraint.TOTAL];
        private bool _visible = true;

        public bool IsVisible { get { return _visible; } }

        public void Set(Entity entity, VisibilityConstraint constraint, bool visible)
        {
            _hidden[(int)constraint] = !visible;

            bool now = true;
            for (int i = 0; i < _hidden.Length; i++) { now = now && !_hidden[i]; }
            if (now == _visible) { return; }
            _visible = now;

            if (entity == null || entity.go == null) { return; }
            var root = entity.go.GetComponent<Renderer>();
            foreach (var r in entity.go.GetComponentsInChildren<Renderer>(true))
            {
                // the entity's own quad only draws when it has animations (layouts draw as children)
                r.enabled = now && (r != root || entity.config.sprite == null || entity.config.sprite.hasanimations);
            }
        }
    }
}
