/*
 * The saved state of one entity: its id, its template name and one data object per component
 * that keeps state (same field names as the template's configs). Plain fields, for the serializer.
 */
namespace Game.Session.Entities.Data
{
    public class EntityData
    {
        public int id;
        public string template;

        public IdentityData ident;
        public PlacementData placement;
        public LayoutSwitcherData layoutswitcher;
        public UnitData unit;
        public FloorData floor;
        public PathData path;
        public PeepData peep;
        public ServiceData service;
        public WorkplaceData workplace;
        public ResidenceData residence;
        public VendingData vending;
        public MarqueeData marquee;
        public EventSpaceData eventspace;
        public CollectorData collector;
    }
}
