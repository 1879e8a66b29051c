/*
 * Names the two entity events: enabled and disabled.
 */
using Game.Loader;
using UnityEngine;

namespace Game.Session.Entities
{
	public enum EntityEventType {
		EntityEnabled,
		EntityDisabled
	}
}
