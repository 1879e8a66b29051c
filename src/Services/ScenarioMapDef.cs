/*
 * One page of the scenario maps popup: its picture, the pins that open scenarios, the buttons
 * (and drag direction) that lead to other maps, the pack that owns it and its info box.
 */
using System.Collections.Generic;
using Game.Services.Platform;
using UnityEngine.EventSystems;

namespace Game.Services
{
	public class ScenarioMapDef
	{
		public class PinDef
		{
			public string scenario;
			public float x;
			public float y;
		}

		public class ButtonDef
		{
			public string button;
			public string map;
			public MoveDirection dir = MoveDirection.None;
		}

		public class InfoDef
		{
			public string locname;
			public string locdesc;
			public string locshort;
			public float x;
			public float y;
		}

		public string id;
		public string image;
		public bool defaultmap;
		public bool iaps;
		public PackID pack = PackID.None;
		public MoveDirection movedir = MoveDirection.None;
		public InfoDef info;
		public List<PinDef> pins = new List<PinDef>();
		public List<ButtonDef> buttons = new List<ButtonDef>();

		public ButtonDef FindButton(MoveDirection dir)
		{
			return buttons.Find(b => b.dir == dir);
		}

		public bool IsPackOwned()
		{
			return pack == PackID.None || Game.serv.iap.handler.IsOwned(pack);
		}
	}
}
