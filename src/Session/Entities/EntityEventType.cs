/*
 * Names the two entity events: enabled and disabled.
 */
using UnityEngine;

namespace Game.Session.Entities
{
	public enum EntityEventType {
		EntityEnabled,
		EntityDisabled
	}
}
