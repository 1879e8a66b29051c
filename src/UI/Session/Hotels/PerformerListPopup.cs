/*
 * Shows performer cards that pass the filter toggles, ordered by booking state and then by cost.
 * OnActivated gathers the toggles, restores their on/off state from a static list kept between
 * popup openings, and builds the cards; every toggle change rewrites that list and rebuilds. A
 * performer passes only if it matches at least one enabled tag in every filter group. Clicking a
 * card opens a details popup for the record stored on that card.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Components;
using Game.Session;
using Game.Session.Sim;
using Game.Systems;
using Game.UI.Popups;
using Game.Util;
using UnityEngine;
using UnityEngine.UI;


namespace Game.UI.Session.Hotels {

public class PerformerListPopup : BasePopup {

	/// <summary>
	/// Static, so toggle choices survive closing and reopening; null until the first activation
	/// fills it with every tag.
	/// </summary>
	private static List<string> _filtersEnabled;
	private List<PerformerListFilterContext> _filters;

	public PerformerListPopup() {}

	protected override bool _showUnderAnother {get {return true;}}

	protected override GameObject CreateAndAttachGameObject() {
		return UIUtil.MakeUIPrefab(UIPrefab.HotelPerformerListPopup, UIUtil.FindCanvas());
	}

	protected override void InitializeGameObject() {
		UIUtil.GetButton(_go, "Panel/Close Button").onClick.SetListener(Close);
	}

	public override void OnActivated() {
		base.OnActivated();

		// Set up
		_filters = new List<PerformerListFilterContext>();
		InitializeFilters(UIUtil.GetChild(_go, "Panel/Filters"));
		RefreshCards();
	}

	protected override void ReleaseGameObject() {
		// The filters are collected again on each activation, so clearing here stops the list from
		// holding duplicates.
		_filters.Clear();
		UIUtil.DestroyAllChildren(GetCardContainer());
	}

	//
	// Internal Methods
	//

	private GameObject GetCardContainer() {
		return UIUtil.GetChild(_go, "Panel/Scroll View/Contents");
	}

	private void RefreshCards() {
		GameObject cards = GetCardContainer();

		var list = GetFilteredSortedPerformers();
		// The loop below indexes children 0 to Count-1, so it relies on this call leaving at least
		// list.Count cards.
		UIUtil.EnsureEntryCount(cards, list.Count, CreateCard);

		for( int n=0, nend=list.Count; n<nend; ++n ) {
			Transform ofs = cards.transform.GetChild(n);
			UpdateCard(ofs.gameObject, list[n]);
		}

		// The extras panel appears only when nothing passes the filters.
		UIUtil.GetChild(_go, "Panel/Extras").SetActive(list.Count == 0);
		UIUtil.RepositionScrolledContainerEntries(cards, 0, 0);
		UIUtil.SetScrollRectElasticity(cards.transform.parent.gameObject); // ScrollRect is the parent
	}

	private List<PerformerRecord> GetFilteredSortedPerformers() {
		List<TagList> taglists = MakeTagLists();
		List<PerformerRecord> result = Game.ctx.sim.eventspaces.data.performers.Where((PerformerRecord rec) => {
			return RecMatchesAllTagLists(rec, taglists);
		}).ToList();
		// Booked sorts before Available, which sorts before every other state, and equal states
		// sort by ascending cashcost. For example, Booked at 50 against Available at 10 returns
		// -1, so the booked one comes first; two Available at 30 and 20 give a delta of 10,
		// putting the cheaper one first.
		result.Sort(delegate(PerformerRecord a, PerformerRecord b) {
			const PerformerRecord.UIState order_first = PerformerRecord.UIState.Booked;
			const PerformerRecord.UIState order_second = PerformerRecord.UIState.Available;
			PerformerRecord.UIState statea = a.GetBookingState();
			PerformerRecord.UIState stateb = b.GetBookingState();
			int costdelta = a.cashcost - b.cashcost;
			// Don't use enum ordering. Check if we need to reverse the order.
			if( statea == order_first || stateb == order_first ) { return statea == stateb ? costdelta : statea == order_first ? -1 : 1; }
			if( statea == order_second || stateb == order_second ) { return statea == stateb ? costdelta : statea == order_second ? -1 : 1; }
			return costdelta;
		});
		return result;
	}

	private bool RecMatchesAllTagLists(PerformerRecord rec, List<TagList> taglists) {
		// An empty tag list fails the check, so a group with every toggle off hides all
		// performers.
		return taglists.All((TagList taglist)=> {return taglist.Count>0 && rec.def.tags.ContainsAtLeastOneOf(taglist);});
	}

	private List<TagList> MakeTagLists() {
		var groups = new Dictionary<PerformerListFilterContext.Group, List<string>>();
		foreach( var filter in _filters ) {
			if( filter.gameObject.GetComponent<Toggle>().isOn ) {
				DictionaryUtil.Add(groups, filter.group, filter.tagname);
			}
		}
		// Groups with no enabled toggle still get an empty list here, which is what lets them
		// reject every record.
		foreach( var group in PerformerListFilterContext.ALL_GROUPS ) {
			if( !groups.ContainsKey(group) ) {
				groups.Add(group, new List<string>());
			}
		}
		return groups.Values.Select((List<string> list)=>{return new TagList(list);}).ToList();
	}

	private void InitializeFilters(GameObject filterPanel) {
		foreach( Transform ofs in filterPanel.transform ) {
			var filter = ofs.gameObject.GetComponent<PerformerListFilterContext>();
			if( filter != null ) { _filters.Add(filter); }
		}

		// Select all filters by default
		if( _filtersEnabled == null ) {
			// Taken from the first filter panel seen, this means all filters start on.
			_filtersEnabled = _filters.Select((PerformerListFilterContext ctx)=> {return ctx.tagname;}).ToList();
		}

		// Now set toggle states
		foreach( var filter in _filters ) {
			Toggle toggle = filter.gameObject.GetComponent<Toggle>();
			toggle.isOn = _filtersEnabled.Contains(filter.tagname);
			// Listeners are attached after isOn is set, so restoring the saved states does not
			// trigger a rebuild.
			toggle.onValueChanged.SetListener(OnFiltersChanged);
		}
	}

	private void OnFiltersChanged(bool ignorethis) {
		// The bool is ignored and every toggle is read again, so the saved list always mirrors the
		// whole panel.
		_filtersEnabled.Clear();
		foreach( var filter in _filters ) {
			Toggle toggle = filter.gameObject.GetComponent<Toggle>();
			if( toggle.isOn ) {
				_filtersEnabled.Add(filter.tagname);
			}
		}
		RefreshCards();
	}

	//
	// UI Cards
	//

	private GameObject CreateCard(GameObject parent) {
		GameObject card = UIUtil.MakeUIPrefab(UIPrefab.HotelPerformerListCard, parent);
		card.GetComponent<Button>().onClick.SetListener(()=>{OnCardClick(card);});
		// The context carries the record from UpdateCard to the click handler, since cards are
		// reused for different performers.
		card.AddComponent<CardContext>();
		return card;
	}

	private void UpdateCard(GameObject card, PerformerRecord rec) {
		PerformerRecord.UIState state = rec.GetBookingState();
		card.GetComponent<CardContext>().rec = rec;
		UIUtil.GetTextMesh(card, "Name").text = Services.Loc.Get("ui.performerlist.cardname", "name", rec.name, "desc", rec.category);
		// Locked and Booked have their own icons; every other state shows the waiting icon.
		UIUtil.GetTextMesh(card, "Icon").text = Services.Loc.Get(state == PerformerRecord.UIState.Locked ? "ui.performerlist.icon.locked" : state == PerformerRecord.UIState.Booked ? "ui.performerlist.icon.booked" : "ui.performerlist.icon.waiting");
		int index = rec.GetUIImageIndex();
		UIUtil.ShowOnlyNthChild(UIUtil.GetChild(card, "Images"), index);
	}

	private void OnCardClick(GameObject go) {
		CardContext context = go.GetComponent<CardContext>();
		Game.serv.dialogs.AddPopup(new PerformerDetailsPopup(context));
	}

	internal class CardContext : MonoBehaviour {
		public PerformerRecord rec;
	}

}}
