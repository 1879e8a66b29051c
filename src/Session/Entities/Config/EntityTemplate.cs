/*
 * A named entity template from the Entities data file: one config per component the entity has
 * (a field left out means no such component; ident, with the template name, is always there). Entity.Create makes one
 * component per config that is set, in the order of Slots.
 */
using System.Collections.Generic;
using System.Reflection;
using MideTra.Serializer;
using Game.Entities.Config;
using Game.Session.Entities.Components;
using Game.Session.Entities.Data;
using Game.Components;

namespace Game.Session.Entities.Config
{
    public class EntityTemplate
    {
        // the template id, kept in the identity config
        public string template { get { return ident != null ? ident.template : null; } }

        // component configs; keep the order of SLOT_NAMES in mind when adding one
        public IdentityConfig ident;
        public SpriteConfig sprite;
        public PlacementConfig placement;
        public LayoutSwitcherConfig layoutswitcher;
        public SelectionConfig selection;
        public UnitConfig unit;
        public FloorConfig floor;
        public PathConfig path;
        public NavigationConfig navigation;
        public PeepConfig peep;
        public ScriptConfig script;
        public ClosetConfig closet;
        public OfficeConfig office;
        public ServiceConfig service;
        public WorkplaceConfig workplace;
        public ResidenceConfig residence;
        public ReservationsConfig reservations;
        public HotelRoomConfig hotelroom;
        public EventSpaceConfig eventspace;
        public DockConfig dock;
        public CollectorConfig collector;
        public VendingConfig vending;
        public EmptySpaceConfig emptyspace;
        public TrashConfig trash;
        public SpawnerConfig spawner;
        public HeatmapConfig heatmap;
        public PrestigeConfig prestige;
        public MarqueeConfig marquee;
        public NotifConfig notif;
        public VfxConfig vfx;

        public override string ToString() { return template; }

        // every config (and the structs in them: GridPos, DailyInterval...) is made with its default
        // constructor and filled field by field, so templates need no special factories
        public static void RegisterFactories(Serializer serializer)
        {
        }

        // type names in the data (requirements, modifiers, grants, configs) are looked up in these
        public static void RegisterImplicitNamespaces(Serializer serializer)
        {
            serializer.AddImplicitNamespace("Game.Session.Entities.Config", true);
            serializer.AddImplicitNamespace("Game.Session.Entities.Data", true);
            serializer.AddImplicitNamespace("Game.Entities.Config", true);
            serializer.AddImplicitNamespace("Game.Systems.Values", true);
            serializer.AddImplicitNamespace("Game.Systems.Requirements", true);
            serializer.AddImplicitNamespace("Game.Systems.Grants", true);
        }

        /* One slot per component kind: template config field, EntityComponents field and EntityData field
           (null when the component keeps no data), all of the same name. */
        public class Slot
        {
            public FieldInfo config;
            public FieldInfo component;
            public FieldInfo data;
        }

        private static readonly string[] SLOT_NAMES = {
            "ident", "sprite", "placement", "layoutswitcher", "selection", "unit", "floor", "path", "navigation",
            "peep", "script", "closet", "office", "service", "workplace", "residence", "reservations",
            "hotelroom", "eventspace", "dock", "collector", "vending", "emptyspace", "trash", "spawner",
            "heatmap", "prestige", "marquee", "notif", "vfx",
        };

        private static List<Slot> _slots;

        public static List<Slot> Slots
        {
            get
            {
                if (_slots == null)
                {
                    _slots = new List<Slot>();
                    foreach (var name in SLOT_NAMES)
                    {
                        _slots.Add(new Slot {
                            config = typeof(EntityTemplate).GetField(name),
                            component = typeof(EntityComponents).GetField(name),
                            data = typeof(EntityData).GetField(name),
                        });
                    }
                }
                return _slots;
            }
        }
    }
}
