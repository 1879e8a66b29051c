/*
 * Describes the UI ribbons and their buttons. Each button checks its own requirements and, for
 * buttons that place entities, whether its entity template can be placed.
 */
using System.Collections.Generic;
using Game.Session.Entities.Config;
using Game.Session.Input;
using Game.Util;
using Game.Systems.Requirements;
using Game.UI.Session;
using Game.Session.Board;

namespace Game.Services.Settings
{
	public class UISettings
	{
		public List<UIRibbonDef> ribbons;
	}

	public class UIRibbonDef
	{
		public string id;
		public string locdesc;
		public ShowUtil showutil;
		public List<UIButtonDef> buttons;

		public struct ShowUtil
		{
			public bool show;
			public Session.Board.RangeType type;
		}
	}

	public class UIButtonDef
	{
		public UIButtonType type;
		public UIRibbonCallback callback;
		public string id;
		public string locname;
		public string locdesc;
		public Services.Platform.PackID packid;
		public GameStateRequirements reqs = new GameStateRequirements();
		public GameStateRequirements visreqs = new GameStateRequirements();

		/// <summary>
		/// Falls back to locname when id is null.
		/// </summary>
		public string name { get { return id ?? locname;}}

		/// <summary>
		/// A button is active only if both requirement sets pass. After that, ribbon buttons and
		/// buttons whose callback is not a template are active. Every other button looks up its id
		/// as an entity template and defers to FeedbackUtil.CanPlace.
		/// </summary>
		public bool Active()
		{
			if(!reqs.AllSatisfied() || !visreqs.AllSatisfied())
			{
				return false;
			}

			if(type == UIButtonType.ribbon)
			{
				return true;
			}
			else if(callback != null && !callback.template)
			{
				return true;
			}
			else
			{
				EntityTemplate def = Game.ctx.entityman.FindTemplate(id);
				return FeedbackUtil.CanPlace(def);
			}
		}
	}

	public class UIRibbonCallback
	{
		public UIRibbonCallbackType type;
		public Session.Board.RangeType rangetype;		// if we're using ServiceRange/HeatmapRange
		public BuildMode buildmode;
		public ServiceType servicetype;		// for heatmapservice
		public bool template = false;
		public bool showheader = true;
	}

}
