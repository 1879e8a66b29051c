/*
 * Move-ins of one kind of empty space: the kinds of tenants (entries) advertised for it, or an
 * instant move-in with its own title.
 */
using System.Collections.Generic;
using Game.Session.Entities.Config;

namespace Game.Services.Settings
{
	public class MoveInsDefinition
	{
		public class InstantDef
		{
			public string title;
		}

		public string id;
		public EmptySpaceType type = EmptySpaceType.None;
		public InstantDef instant;
		public List<MoveInsEntry> entries = new List<MoveInsEntry>();
	}
}
