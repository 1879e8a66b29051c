/*
 * Fixed string identifiers shared by the session's entity code: cursor and base names for floors,
 * extended floors, skybridges and two tall-lobby sizes, plus a casino tag, trash actions, support
 * offices, an event-prep service key and animation state names.
 */
namespace Game.Session.Entities
{
	public class EntityConstants
	{
		/// <summary>
		/// Being const, each value is copied into the code that uses it, so callers must be rebuilt
		/// before a changed value takes effect.
		/// </summary>
		public const string FLOOR_CURSOR = "floor-cursor";

		public const string FLOOR_TEMPLATE = "floor-base";

		public const string EXTENDED_CURSOR = "extended-cursor";

		public const string EXTENDED_TEMPLATE = "extended-base";

		public const string SKYBRIDGE_CURSOR = "skybridge-cursor";

		public const string SKYBRIDGE_TEMPLATE = "skybridge-base";

		public const string TALL_LOBBY_CURSOR_2 = "talllobby-cursor-2";

		public const string TALL_LOBBY_TEMPLATE_2 = "talllobby-base-2";

		public const string TALL_LOBBY_CURSOR_3 = "talllobby-cursor-3";

		public const string TALL_LOBBY_TEMPLATE_3 = "talllobby-base-3";

		public const string CASINO_TAG = "casino";

		public const string PIPE_CURSOR = "pipe-cursor";

		public const string TRASH_MOVEOUT = "trash-moveout";

		public const string TRASH_RELOCATE = "trash-relocate";

		public const string MAINTENANCE_OFFICE = "support-maintenance";

		public const string MAINTENANCE_OFFICE_EXPANDED = "support-maintenance-expanded";

		public const string CONSTRUCTION_OFFICE = "support-construction";

		/// <summary>
		/// The name says upgraded, yet the value ends in -expanded, like the expanded maintenance
		/// office above.
		/// </summary>
		public const string CONSTRUCTION_OFFICE_UPGRADED = "support-construction-expanded";

		public const string FLOOR_ANIM_DEFAULT = "default";

		public const string FLOOR_ANIM_DELETE = "delete";

		public const string FLOOR_ANIM_ERROR = "error";

		/// <summary>
		/// Both tall-lobby animation names hold the same strings as the floor ones, so a check on
		/// the value alone cannot tell them apart.
		/// </summary>
		public const string TALL_LOBBY_ANIM_DEFAULT = "default";

		public const string TALL_LOBBY_ANIM_ERROR = "error";

		public const string EVENT_SPACE_PREP_SERVICE = "service-hotel-eventprep";
	}
}
