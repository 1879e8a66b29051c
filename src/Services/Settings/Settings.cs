/*
 * Defines the data shapes that settings and layout files deserialize into: info modules that
 * attach themselves to an info config, rectangular floor-type overrides, per-layout animation
 * lists with anchor points, and remote logging switches. Every anchor struct delegates to
 * LayoutDefinition.MakeWorldPos, which may add a random horizontal jitter. LayoutSettings maps
 * each layout name to its definition.
 */
using Game.Session.Board;
using Game.Session.Entities.Config;
using MideTra.Math;
using System.Collections.Generic;
using Game.Entities.Config;
using Game.Session.Sim;

namespace Game.Services.Settings
{
	public class ModuleVariableRent : InfoModule
	{
		public ModuleVariableRent() : base()
		{
		}
		/// <summary>
		/// Stores this module on the config by reference, so applying another module of the same
		/// kind later replaces it.
		/// </summary>
		public override void ApplyToInfoConfig(InfoConfig config)
		{
			config.variableRent = this;
        }
	}
	public class ModuleHotelRoomInfo : InfoModule
	{
		public ModuleHotelRoomInfo() : base()
		{
		}
		public override void ApplyToInfoConfig(InfoConfig config)
		{
			config.hotelRoomInfo = this;
        }
	}
	public class ModuleEpilogue : InfoModule
	{
		public bool utilityprovided = false;
		public bool breakagetext = false;
		public bool mayberenovate = false;
		public bool adabutton = false;
		public bool evictbutton = false;
		public bool relocatebutton = false;
		public ModuleEpilogue() : base()
		{
		}
		public override void ApplyToInfoConfig(InfoConfig config)
		{
			config.epilogue = this;
        }
	}
	public class FloorTypeOverride
	{
		public FloorType type;
		public GridPos start = new GridPos(0, 0);
		public GridPos size = new GridPos(0, 0);
		/// <summary>
		/// Tests pos against a half-open rectangle placed relative to unitroot, where start is
		/// inclusive and start plus size is exclusive. For example, root (10,2), start (1,0) and
		/// size (2,1) cover x 11 and 12 at y 2 only. With the default zero size, no position is
		/// inside.
		/// </summary>
		public bool IsInside(GridPos unitroot, GridPos pos)
		{
			GridPos absstart = unitroot.Add(start);
			GridPos absend = absstart.Add(size);
			return pos.x >= absstart.x && pos.y >= absstart.y && pos.x < absend.x && pos.y < absend.y;
		}
	}
	public class FloorTypeOverrideDefs : List<FloorTypeOverride>
	{
		public FloorTypeOverrideDefs() : base()
		{
		}
		/// <summary>
		/// Returns the first override in list order whose rectangle contains pos, so earlier
		/// entries win where rectangles overlap. Returns null when none match or the list is empty.
		/// </summary>
		public FloorTypeOverride FindOverrideByPosition(GridPos unitroot, GridPos pos)
		{
			for (int i = 0, n = this.Count; i < n; i++)
			{
				var def = this[i];
                if (def.IsInside(unitroot, pos))
                {
                    return def;
                }
			}
			return null;
		}
	}
	public struct AnchorWorkstationDef
	{
		public float dx;
		public float dy;
		public float plusorminus;
        public PeepAnim anim;
		public WorldPos GetPos(IRandom rng = null)
		{
			return LayoutDefinition.MakeWorldPos(dx, dy, plusorminus, rng);
		}
	}
	public struct AnchorServiceDef
	{
		public float dx;
		public float dy;
		public float plusorminus;
        public PeepAnim anim;
		public SupportTaskType tasktype;
		public WorldPos GetPos(IRandom rng = null)
		{
			return LayoutDefinition.MakeWorldPos(dx, dy, plusorminus, rng);
		}
	}
	public struct AnchorVisitorDef
	{
		public float dx;
		public float dy;
		public float plusorminus;
		public WorldPos GetPos(IRandom rng = null)
		{
			return LayoutDefinition.MakeWorldPos(dx, dy, plusorminus, rng);
		}
	}
	public struct AnchorReservedDef
	{
		public float dx;
		public float dy;
		public float plusorminus;
		public string animm;
		public string animf;
		public bool adultonly;
		public bool childonly;
		public bool sleep;
		public WorldPos GetPos(IRandom rng = null)
		{
			return LayoutDefinition.MakeWorldPos(dx, dy, plusorminus, rng);
		}
	}
	public class LayoutDefinition
	{
		public List<AnimationEntry> construction;
		public List<AnimationEntry> open;
		public List<AnimationEntry> closed;
		public List<AnimationEntry> broken;
		public List<AnimationEntry> movein;
        public List<AnchorWorkstationDef> workstations;
        public List<AnchorServiceDef> serviceanchors;
        public List<AnchorVisitorDef> visitoranchors;
        public List<AnchorReservedDef> residentanchors;
		public List<AnchorReservedDef> patronanchors;
		/// <summary>
		/// Only x is jittered, by a value that rng generates between -plusorminus and plusorminus,
		/// and y is never changed. With a zero spread or no rng the result is exactly (x, y); for
		/// example, (1.5, 0.2, 0, rng) gives (1.5, 0.2).
		/// </summary>
		internal static WorldPos MakeWorldPos(float x, float y, float plusorminus, IRandom rng)
		{
			var dx = (plusorminus != 0 && rng != null) ? rng.Generate(-plusorminus, plusorminus) : 0f;
			return new WorldPos(x + dx, y);
		}
	}
	public class LayoutSettings
	{
		public Dictionary<string, LayoutDefinition> layouts = new Dictionary<string, LayoutDefinition>();
	}
	public class RemoteSettingsDefinition
	{
		public int logmod = 0;
		public bool logerrors = false;
		public bool rate = false;
		public uint minver = 9999999;
		/// <summary>
		/// Logging is enabled for users whose id is a multiple of logmod, and only when the game
		/// version is at least minver. A logmod of 0 disables logging, and the check also avoids a
		/// modulo by zero. For example, logmod 10 enables user 40 but not user 41. With the default
		/// minver of 9999999, every version below that value is excluded.
		/// </summary>
		public bool isLoggingEnabled(int userid)
		{
			return this.logmod != 0 && (userid % this.logmod) == 0 && !(Game.settings.version < this.minver);
		}
	}
}
