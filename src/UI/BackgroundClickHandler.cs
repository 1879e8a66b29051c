/*
 * Catches pointer clicks on a UI object. On a popup's root it runs OnClick (tap outside the panel
 * closes the popup); on the panels it has no OnClick and just keeps their clicks from reaching the
 * root.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI
{
	public class BackgroundClickHandler : MonoBehaviour, IPointerClickHandler
	{
		public Action OnClick;

		public void OnPointerClick(PointerEventData eventData)
		{
			if (OnClick != null)
			{
				OnClick();
			}
		}
	}
}
