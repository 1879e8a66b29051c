/*
 * Component holding one public script name string; it has no behaviour.
 */
using UnityEngine;

namespace Game.UI.Session.Ada
{
	public class AdaScriptButton : MonoBehaviour
	{
		public string ScriptName;
	}
}
