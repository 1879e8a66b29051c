/*
 * Stores quest goals keyed by string id. Save passes each goal through the shared serializer and
 * returns the results in a Hashtable under the same keys. Populate reverses this, deserializing
 * each entry. An entry whose key is not a string, or whose value does not deserialize to a
 * BaseGoal, is logged and skipped. Populate adds to or overwrites the existing dictionary and does
 * not clear it first.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Session.Sim;
using MideTra.Serializer;

namespace Game.Session.Quests
{
	//Utilizes custom serialization inside the MideTra serializer codebase
	public class GoalData
	{
		public Dictionary<string, BaseGoal> goals { get; private set; }

		public GoalData()
		{
			goals = new Dictionary<string, BaseGoal>();
		}

		public Hashtable Save()
		{
			Serializer ser = serv.serializer;
			Hashtable hashtable = new Hashtable();
			foreach(var pair in goals)
			{
				object value = ser.Serialize(pair.Value, true);
				hashtable[pair.Key] = value;
			}
			return hashtable;
		}

		public void Populate(Hashtable source)
		{
			Serializer ser = serv.serializer;
			foreach(object key in source.Keys)
			{
				string str = key as string;
				BaseGoal goal = ser.Deserialize(source[key], null) as BaseGoal;
				if(str != null && goal != null)
					goals[str] = goal;
				else
					Logger.Warning("Malformed serialized goal: " + key);
			}
		}
	}
}
