/*
 * Unit settings of a template (offices, shops, apartments, closets, deco...): names, tags, costs
 * (build, daily operating costs, rent by location), the utilities it needs, satisfaction rules,
 * move-out and eviction rules, grime and trash, and relocation.
 */
using System.Collections.Generic;
using Game.Services;
using Game.Session.Board;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using Game.Systems;
using Game.Systems.Values;

namespace Game.Session.Entities.Config
{
    public class UnitConfig : BaseConfig
    {
        public const float GRIME_REPAIR_THRESHOLD = 0.5f;

        public class TrashProduced
        {
            public TrashType item;
            public float perday = 1f;
        }

        public string locname;
        public string loccat;
        public string locdesc;
        public TagList tags;
        public TagList favrestaurants;
        public LobbyType lobbytype;

        public SmartValueConfig buildcost;
        public SmartValueConfig opx;                    // daily operating cost
        public SmartValueLocationBasedConfig rent;      // daily rent at a grid position
        public SmartValueConfig satisfaction;           // 0..1
        public List<UtilityValuePair> needutilities;

        public MoveOutConfig moveout;
        public EvictionConfig eviction;

        public bool grimeenabled;
        public float grimeperday;

        public List<TrashProduced> trashproduced;
        public List<ServiceRequestConfig> services;     // support services the tenant asks for
        public RelocationConfig relocation;

        public bool IsRelocationPossible { get { return relocation != null; } }

        public string GetLocalizedNameOrCategory()
        {
            string key = locname ?? loccat;
            return key != null ? Loc.Get(key) : string.Empty;
        }

        public string GetLocalizedCategoryOrName()
        {
            string key = loccat ?? locname;
            return key != null ? Loc.Get(key) : string.Empty;
        }

        // daily rent a tenant of that kind would pay at this position
        public static Money GetRentMarketRate(GridPos location, UnitInstanceData unit)
        {
            EntityTemplate template = unit.FindTemplate();
            if (template == null || template.unit == null || template.unit.rent == null) { return new Money(0f); }
            return new Money(template.unit.rent.Evaluate(location, template));
        }
    }
}
