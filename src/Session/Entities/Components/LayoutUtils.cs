/*
 * Finds the layout definition (anchors, workstations, animations) that a unit currently shows,
 * through its sprite component; null when the entity has no sprite or no layout.
 */
using Game.Services.Settings;

namespace Game.Session.Entities.Components
{
    public static class LayoutUtils
    {
        public static LayoutDefinition FindUnitActiveLayout(Entity unit)
        {
            if (unit == null || unit.components.sprite == null) { return null; }
            return unit.components.sprite.FindActiveLayout();
        }
    }
}
