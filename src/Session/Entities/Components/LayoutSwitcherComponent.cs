/*
 * Chooses, stores and reapplies a named custom layout and a layout type for an entity's sprite. On
 * add it moves any legacy layout name from vending data into layout-switcher data, then reapplies
 * the saved name. SelectLayout dispatches on the configured selector, and every choice goes
 * through SetCustomLayout, which stores the name and refreshes the sprite. ForceRefresh only
 * changes the sprite's layout type, while ReplaceAndPersist also saves it.
 */
using Game.Entities.Config;
using Game.Session.Board;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;

namespace Game.Session.Entities.Components
{
    public class LayoutSwitcherComponent : BaseComponent
    {
        public LayoutSwitcherComponent()
        {
        }

        public LayoutSwitcherConfig config { get { return _baseConfig as LayoutSwitcherConfig; } }

        public LayoutSwitcherData data { get { return _entity.data.layoutswitcher; } }

        public override void OnAfterEntityAdded(bool loaded)
        {
            base.OnAfterEntityAdded(loaded);

            // Migrate legacy vending data.
            var vendingdata = _entity.data.vending;
            if (vendingdata != null && vendingdata.layoutname != null)
            {
                _entity.data.layoutswitcher.layoutname = vendingdata.layoutname;
                // The vending copy is cleared, so the migration happens only once.
                vendingdata.layoutname = null;
            }

            RefreshCustomLayout();
        }

        public void ReplaceAndPersist(Assets.LayoutType layout)
        {
            ForceRefresh(layout);
            this.data.currenttype = layout;
        }

        public void ForceRefresh(Assets.LayoutType layout)
        {
            _entity.components.sprite.ReplaceLayoutType(layout);
        }

        public void SelectLayout(GridPos? pos)
        {
            bool hasarg = pos.HasValue;
            switch(this.config.selector)
            {
                // Vending and hvac-cursor choices apply only without a position; hvac and
                // hotel-room choices apply only with one; event spaces change nothing.
                case LayoutSelector.Vending: if (!hasarg) { SelectVendingLayout(); } break;
                case LayoutSelector.Hvac:
                    if (hasarg) { SelectHvacLayout(pos.Value, _entity.config); }
                    else { SelectHvacCursor(); }
                    break;
                case LayoutSelector.Hotelrooms: if (hasarg) { SelectHotelLayout(); } break;
                case LayoutSelector.Eventspaces: break;
                default: Logger.Error("Used a selector of invalid type " + this.config.selector);break;
            }
        }

        private void SelectVendingLayout()
        {
            var layoutnames = entity.config.sprite.layouts;
            // Reads the shared VendingData.vendingindex, then asks the vending component to
            // increment it.
            SetCustomLayout(layoutnames[VendingData.vendingindex]);
            _entity.components.vending.IncrementIndex();
        }

        private void SelectHvacCursor()
        {
            SetCustomLayout(entity.config.sprite.layouts[0]);
        }

        private void SelectHvacLayout(GridPos pos, EntityTemplate template)
        {
            GridCell middle = Game.ctx.board.grid.FindGridCell(pos);
            GridCell left = middle.GetLeftNeighbor();
            // An empty left neighbor (no floor, no unit) selects layouts[0].
            if (!left.hasFloor && !left.hasUnit)
            {
                SetCustomLayout(entity.config.sprite.layouts[0]); 
                return;
            }

            // The right neighbor sits just past the footprint: for a position of (4, 1) and a
            // size.x of 2 it is (6, 1). If it is empty, layouts[1] is selected.
            GridCell right = Game.ctx.board.grid.FindGridCell(middle.pos.Add(template.placement.size.x, 0));
            if (!right.hasFloor && !right.hasUnit)
            {
                SetCustomLayout(entity.config.sprite.layouts[1]); 
                return;
            }

            // When both sides are occupied, only the error is logged and the layout name is left
            // as it was.
            Logger.Error("Invalid placement for hvac.");
        }

        private void SelectHotelLayout()
        {
            // The layout is chosen by the id hash modulo the layout count. For example, a hash of
            // 10 with 3 layouts gives index 1.
            int index = (int)(_entity.components.ident.ConvertIdToHashUInt(0) % _entity.config.sprite.layouts.Count);
            SetCustomLayout(_entity.config.sprite.layouts[index]);
        }

        private void SetCustomLayout(string newname)
        {
            this.data.layoutname = newname;
            RefreshCustomLayout();
        }

        private void RefreshCustomLayout()
        {
            bool hasname = _entity.components.sprite.ForceLayoutName(this.data.layoutname);
            // A name the sprite rejects is cleared, so it is not reapplied on the next add.
            if (hasname) { _entity.components.sprite.ReinitializeLayoutPieces(); }
            else { this.data.layoutname = null; }
        }
    }
}
