/*
 * Dialog of an empty space that lists the kinds of tenants one can advertise for (the entries of
 * the space's move-ins definition). Picking a kind starts its ad; once the ad has candidates,
 * picking it opens the tenants dialog for them.
 */
using System.Collections.Generic;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Entities;
using Game.Session.Sim;
using Game.UI.Session.InfoDialogs;
using Game.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Session.MoveIns
{
	public class MoveInAdDialog : TweeningEntityInfoDialog
	{
		public MoveInAdDialog() : base(true, false)
		{
		}

		public override MoveDirection TweenDirection
		{
			get { return MoveDirection.Right; }
		}

		protected override GameObject CreateGameObject()
		{
			return UIUtil.MakeUIPrefab(UIPrefab.MoveInsAdDialog, UIUtil.FindCanvas());
		}

		protected override void InitializeGameObject()
		{
			UIUtil.GetButton(_go, "Close Button").onClick.AddListener(OnCancel);
			UIUtil.SetScrollRectElasticity(_go, "Scroll View");
		}

		protected override void ReleaseGameObject()
		{
			UIUtil.GetButton(_go, "Close Button").onClick.RemoveAllListeners();
		}

		/// <summary>
		/// The move-ins definition for the kind of empty space that e is, or null.
		/// </summary>
		public static MoveInsDefinition FindDefinition(Entity e)
		{
			if (e == null || e.config.emptyspace == null)
			{
				return null;
			}
			var type = e.config.emptyspace.type;
			return Game.serv.globals.settings.economy.moveins.Find(def => def.type == type);
		}

		protected override void RefreshContents()
		{
			Entity e = GetEntity();
			MoveInsDefinition def = FindDefinition(e);
			if (e == null || !e.initialized || def == null)
			{
				Game.serv.sequencer.CallNextFrame(() =>
				{
					if (showing)
					{
						OnCancel();
					}
				});
				return;
			}

			UIUtil.GetTextMesh(_go, "Title").text = Loc.Get("ui.moveins.adtitle", "name", Loc.Get(e.config.unit.locname));

			GameObject container = UIUtil.GetChild(_go, "Scroll View/Contents");
			UIUtil.EnsureEntryCount(container, def.entries.Count, MakeEntry);
			for (int i = 0; i < def.entries.Count; i++)
			{
				UpdateEntry(e, container.transform.GetChild(i).gameObject, def.entries[i]);
			}

			UIUtil.ShowOrHideScrollbar(container, UIUtil.GetChild(_go, "Scroll View/Scrollbar"), true);
		}

		private GameObject MakeEntry(GameObject parent)
		{
			GameObject go = UIUtil.MakeUIPrefab(UIPrefab.MoveInsAdEntry, parent);
			AdEntryContext ctx = go.AddComponent<AdEntryContext>();
			go.GetComponent<Button>().onClick.SetListener(() => OnEntryClick(ctx));
			return go;
		}

		private void UpdateEntry(Entity e, GameObject go, MoveInsEntry entry)
		{
			go.GetComponent<AdEntryContext>().entry = entry;

			MoveInsEntryStatus status = Game.ctx.sim.moveins.FindSavedStatus(entry.id);
			int count = (status.IsNotAdvertising || status.candidates == null) ? 0 : status.candidates.Count;

			UIUtil.GetTextMesh(go, "Name").text = Loc.Get(entry.locname);
			UIUtil.GetTextMesh(go, "Description").text = status.IsNotAdvertising
				? Loc.Get("ui.moveins.adstart")
				: Loc.GetPluralized("ui.moveins.adready", count, "name", Loc.Get(e.config.unit.locname), "type", Loc.Get(entry.locname));
		}

		/// <summary>
		/// Starts the ad for this kind of tenant, or shows its candidates when it already runs.
		/// </summary>
		private void OnEntryClick(AdEntryContext ctx)
		{
			Entity e = GetEntity();
			MoveInsManager moveins = Game.ctx.sim.moveins;
			MoveInsEntryStatus status = moveins.FindSavedStatus(ctx.entry.id);
			if (status.IsNotAdvertising)
			{
				moveins.StartAdvertising(e, ctx.entry.id);
				RefreshContents();
			}
			else
			{
				Hide();
				Game.ctx.hud.tenantsdialog.Show(e, ctx.entry.id, false);
			}
		}

		public class AdEntryContext : MonoBehaviour
		{
			public MoveInsEntry entry;
		}
	}
}
