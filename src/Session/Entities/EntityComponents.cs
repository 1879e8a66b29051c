/*
 * The components of one entity, one field per kind; null when the entity's template has no config
 * for that kind. Field names match the EntityTemplate config fields.
 */
using Game.Components;
using Game.Session.Entities.Components;

namespace Game.Session.Entities
{
    /// <summary>
    /// Entity.Create fills these fields by reflection through EntityTemplate.Slots. A new field is
    /// only set if it has a slot whose name matches a template config field.
    /// </summary>
    public class EntityComponents
    {
        public IdentityComponent ident;
        public SpriteComponent sprite;
        /// <summary>
        /// IsSaved checks for a placement component when deciding whether to save non-person
        /// entities.
        /// </summary>
        public PlacementComponent placement;
        public LayoutSwitcherComponent layoutswitcher;
        public SelectionComponent selection;
        /// <summary>
        /// When this is set, Register puts the entity in the unit cache keyed by id.
        /// </summary>
        public UnitComponent unit;
        public FloorComponent floor;
        public PathComponent path;
        public NavigationComponent navigation;
        /// <summary>
        /// When this is set, the entity goes into the peep cache and is always saved.
        /// </summary>
        public PeepComponent peep;
        public ScriptComponent script;
        public ClosetComponent closet;
        public OfficeComponent office;
        public ServiceComponent service;
        public WorkplaceComponent workplace;
        public ResidenceComponent residence;
        public ReservationsComponent reservations;
        public HotelRoomComponent hotelroom;
        public EventSpaceComponent eventspace;
        /// <summary>
        /// When this is set, the entity goes into the dock cache.
        /// </summary>
        public DockComponent dock;
        public CollectorComponent collector;
        public VendingComponent vending;
        public EmptySpaceComponent emptyspace;
        public TrashComponent trash;
        public SpawnerComponent spawner;
        /// <summary>
        /// When this is set, the entity goes into the heatmap cache.
        /// </summary>
        public HeatmapComponent heatmap;
        public PrestigeComponent prestige;
        public MarqueeComponent marquee;
        public NotifComponent notif;
        public VfxComponent vfx;
    }
}
