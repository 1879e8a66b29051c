/*
 * Lets the player choose a room for a performer record among the entities whose templates appear
 * in the record's eventspaces list. Cards are built once in InitializeGameObject, each a toggle in
 * the container's ToggleGroup, and only ready rooms can be picked. Selecting a card enables Ok and
 * remembers that card; Ok closes the popup and then passes the chosen room to the success
 * callback.
 */
using System;
using System.Collections.Generic;
using Game.Session.Entities;
using Game.Session.Sim;
using Game.UI.Popups;
using Game.Util;
using UnityEngine;
using UnityEngine.UI;


namespace Game.UI.Session.Hotels {

public class PerformerRoomPopup : BasePopup {

	private PerformerRecord _rec;
	private Action<Entity> _successFn;
	private CardContext _lastcard;

	public PerformerRoomPopup(PerformerRecord rec, Action<Entity> successFn) {
        _rec = rec;
        _successFn = successFn;
	}

	protected override GameObject CreateAndAttachGameObject() {
		return UIUtil.MakeUIPrefab(UIPrefab.HotelPerformerRoomPopup, UIUtil.FindCanvas());
	}

	protected override void InitializeGameObject() {
		UIUtil.GetButton(_go, "Panel/Close Button").onClick.SetListener(Close);
		UIUtil.GetButton(_go, "Panel/Back Button").onClick.SetListener(Close);
		UIUtil.GetButton(_go, "Panel/Ok Button").onClick.SetListener(OnConfirm);
		// Ok stays disabled until a card is selected.
		UIUtil.GetButton(_go, "Panel/Ok Button").interactable = false;
		UIUtil.GetTextMesh(_go, "Panel/Description").text = Services.Loc.Get("ui.performerroom.desc");

		GameObject cards = GetCardContainer();
		// Stale cards are cleared before building, so the list holds only the current rooms.
		UIUtil.DestroyAllChildren(cards.transform);
		CreateCards(cards);
		UIUtil.SetScrollRectElasticity(cards.transform.parent.gameObject); // ScrollRect is the parent
	}

	protected override void ReleaseGameObject() {
		_rec = null;
		_successFn = null;
		_lastcard = null;
	}

	//
	// Internal Methods
	//

	private GameObject GetCardContainer() {
		return UIUtil.GetChild(_go, "Panel/Scroll View/Contents");
	}

	private bool IsAnyCardSelected() {
		return GetCardContainer().GetComponent<ToggleGroup>().AnyTogglesOn();
	}

	//
	// UI Cards
	//

	private void CreateCards(GameObject container) {
		foreach( string template in _rec.def.eventspaces ) {
			CreateCards(container, template);
		}
	}

	private void CreateCards(GameObject container, string template) {
		HashSet<Entity> rooms = Game.ctx.entityman.GetCachedEntitiesByTemplateUnsafe(template);
		// A null set means no cached rooms for that template, so it adds no cards.
		if( rooms != null ) {
			foreach( var room in rooms ) {
				CreateCard(container, room);
			}
		}
	}

	internal class CardContext :MonoBehaviour {
		public Entity room;
	}

	private void CreateCard(GameObject container, Entity room) {
		GameObject card = UIUtil.MakeUIPrefab(UIPrefab.HotelPerformerRoomCard, container);
		CardContext context = card.AddComponent<CardContext>();
		context.room = room;
		// Get data for UI update
		bool isbooked, isready;
		Game.ctx.sim.eventspaces.GetRoomAssignmentState(room, out isbooked, out isready);
		// Ready takes priority over booked, and a room that is neither is shown as dirty.
		string label = isready ? "ui.performerroom.toggle.ready" : (isbooked ? "ui.performerroom.toggle.booked" : "ui.performerroom.toggle.dirty");
		// The event-space record is looked up only for booked rooms; other rooms get an empty
		// name.
		string ename = isbooked ? Game.ctx.sim.eventspaces.FindRecordForEventSpace(room).name : string.Empty;
		// Update the widget
		Toggle toggle = card.GetComponent<Toggle>();
		toggle.isOn = false;
		toggle.group = container.GetComponent<ToggleGroup>();
		toggle.onValueChanged.SetListener((bool val)=> {OnCardValueChange(card, val);});
		// Non-ready rooms still get a card for their status label but cannot be selected.
		toggle.interactable = isready;
		UIUtil.GetTextMesh(card, "Label").text = Services.Loc.Get(label, "roomname", room.components.unit.GetInstanceOrCategoryName(), "floor", room.data.placement.gridpos.y, "name", ename);
	}

	private void OnCardValueChange(GameObject card, bool value) {
		// Switching cards inside the group also sends false to the old card, and skipping it keeps
		// _lastcard on the newly selected one.
		if( !value ) { return; } // off states don't matter
		UIUtil.GetButton(_go, "Panel/Ok Button").interactable = IsAnyCardSelected();
		_lastcard = card.GetComponent<CardContext>();
	}

	private void OnConfirm() {
		if( _lastcard == null ) { return; }
		var room = _lastcard.room;
		// Close clears _successFn and _lastcard through ReleaseGameObject, so the room and
		// callback are copied first.
		var successFn = _successFn;
		Close(); // closing releases the fields; the caller then closes the details and the list beneath
		successFn(room);
	}

}}
