/*
 * Pooled publish/subscribe hub for game events: Send queues a pooled GameEvent that Update later
 * delivers in first-in, first-out order, while SendImmediate delivers it at once. Initialize
 * builds one listener set for each GameEventType value, and must run before any other call. Each
 * event object goes back to the pool as soon as its listeners have run. The queue is drained
 * before a save and again on Release.
 */
using System;
using System.Collections.Generic;
using Game.Session;
using Game.Session.Board;
using Game.Session.Sim;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Services;
using Game.Services.Settings;
using Game.Util;
using M = Game.Session.Sim.Money;
using UnityEngine;
using MideTra.Utils;

namespace Game.Systems.Events {

public class EventBus : BaseManager, ISaveLoadObserver {
	private ObjectPool<GameEvent> _pool;
	private Queue<GameEvent> _queue;
	private Dictionary<GameEventType, HashSet<Action<GameEvent>>> _listeners;

	#region Lifetime
	public EventBus() {}

	public override List<Type> GetManagerDependencies() { return new List<Type>(); }

	public override void Initialize(SessionContext ctx) {
		base.Initialize(ctx);
		_pool = new ObjectPool<GameEvent>();
		_pool.Initialize();
		_queue = new Queue<GameEvent>();
		_listeners = new Dictionary<GameEventType, HashSet<Action<GameEvent>>>();
		foreach(GameEventType type in Enum.GetValues(typeof(GameEventType))) {
			_listeners[type]= new HashSet<Action<GameEvent>>();
		}
	}

	public override void Release() {
		// Listener sets are emptied before this final drain, so any events still queued are only
		// returned to the pool and never reach a listener.
		foreach(HashSet<Action<GameEvent>> set in _listeners.Values) { set.Clear(); }
		DispatchAll();
		_pool.Release();
		_listeners.Clear();
		_listeners = null;
		_queue = null;
		_pool = null;
		base.Release();
	}

	public override void Update() {
		base.Update();
		DispatchAll();
	}

	#endregion

	#region API

	private void DispatchAll() {
		// Count is checked on every pass, so events that listeners Send during dispatch are
		// handled within this same drain.
		while(_queue.Count > 0) {
			var gev = _queue.Dequeue();
			DispatchAndFree(gev);
		}
	}

	private void DispatchAndFree(GameEvent gev) {
		var set = GetListener(gev.type);
		if(set != null) {
			// A listener must not add or remove a listener of this same type during dispatch,
			// because changing a HashSet while it is being enumerated throws.
			foreach(var listener in set) {
				listener(gev);
			}
		} else {
			Logger.Error("Invalid game event type: " + gev.type);
		}
		// The event is returned to the pool after dispatch, so listeners should copy any fields
		// they need rather than keep the object.
		_pool.Free(gev);
	}

	private HashSet<Action<GameEvent>> GetListener(GameEventType type) {
		return _listeners.FindOrNull(type);
	}

	public bool AddListener(GameEventType type, Action<GameEvent> listener) {
		var set = GetListener(type);
		return set != null && set.Add(listener);
	}

	public bool RemoveListener(GameEventType type, Action<GameEvent> listener) {
		var set = GetListener(type);
		return set != null && set.Remove(listener);
	}

	public void RemoveAllListeners(GameEventType type) {
		var set = GetListener(type);
		if(set != null) { set.Clear(); }
	}

	public void Send(GameEventType type, int eid=0, GridPos? pos = null, string ctx=null) {
		var gev = _pool.Allocate();
		gev.Set(type, eid, pos, ctx);
		_queue.Enqueue(gev);
	}

	public void SendImmediate(GameEventType type, int eid=0, GridPos? pos = null, string ctx=null) {
		var gev = _pool.Allocate();
		gev.Set(type, eid, pos, ctx);
		DispatchAndFree(gev);
	}

	#endregion

    #region ISaveLoadObserver
    public void OnBeforeSave() {
	    DispatchAll();
    }

    public void OnAfterLoad() {
    }
    #endregion
}

public class GameEvent : IObjectPoolElement {
	public GameEventType type;
	public int eid;
	public GridPos? pos;
	public string context;

	public GameEvent() { }

	public void Set(GameEventType type, int eid, GridPos? pos, string context=null) {
		this.type = type;
		this.eid = eid;
		this.pos = pos;
		this.context = context;
	}

	public void Set(GameEventType type, string context) {
		this.type = type;
		this.eid = 0;
		this.pos = null;
		this.context = context;
	}

	public void Reset() {
		Set(GameEventType.None, 0, null);
	}
}

} // end ns
