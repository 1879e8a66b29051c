/*
 * A vending machine: successive machines take successive layouts of the template.
 */
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;

namespace Game.Session.Entities.Components
{
    public class VendingComponent : BaseComponent
    {
        public VendingConfig config { get { return _baseConfig as VendingConfig; } }

        public void IncrementIndex()
        {
            var layouts = _entity.config.sprite != null ? _entity.config.sprite.layouts : null;
            int count = layouts != null && layouts.Count > 0 ? layouts.Count : 1;
            // Wraps the index to the template's layout count: with 3 layouts, 2 becomes 0. A
            // missing or empty layout list gives a count of 1, so the index stays 0.
            VendingData.vendingindex = (VendingData.vendingindex + 1) % count;
        }
    }
}
