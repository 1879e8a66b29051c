/*
 * Reflection helpers for saving and loading an object's parts. Every member that holds an
 * ISaveLoadProvider is saved under the member's name into one hashtable. On load, each provider's
 * sub-table is handed back to it by the same name. A single-key deserialize helper and autosave ID
 * generation share the same global services.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using MideTra.Serializer;
using MideTra.SION;

namespace Game.Services
{
	public static class SaveLoadUtils
	{
		// Iterate over each member of a given object that has the given attribute
		// This is useful for stuff like iterating over all members of an object that have attribute X
		// And adding them to an object, or grabbing some other aggregate piece of data from that object
		public static void ForEachOfType<T>(object obj, Action<MemberInfo, T> proc)
			where T : class
		{
			// Members are chosen by TypeUtils. Members whose value is null or not a T are skipped.
			List<MemberInfo> members = TypeUtils.GetMembersByType<T>(obj);
			foreach(var m in members)
			{
				T val = TypeUtils.GetValue(m, obj) as T;
				if(val != null)
				{
					proc(m, val);
				}
			}
		}

		public static Hashtable SaveMembersByName(object obj)
		{
			var results = new Hashtable();
			// The result maps each member name to that provider's saved data; LoadMembersByName
			// reads the same keys back.
			ForEachOfType<ISaveLoadProvider>(obj, (member, provider)=>{
				// Any name collisions here should be well intentioned since it's the same ISaveLoadProvider
				// implementation that's getting serialized, not each individual save loaded provider member
				results[member.Name] = provider.Save();
			});

			return results;
		}

		public static void LoadMembersByName(object obj, Hashtable data)
		{
			ForEachOfType<ISaveLoadProvider>(obj, (member, provider)=>{
				// Providers with no entry, or whose entry is not a Hashtable, are left as they
				// are.
				if(data.ContainsKey(member.Name))
				{
					Hashtable provData = data[member.Name] as Hashtable;
					if(provData != null)
						provider.Load(provData);
				}
			});
		}

		// Helper to deserialize a single key with a parameterized deserialize & function proc
		public static void DeserializeSingleKey<T>(this Hashtable data, string key, Action<T> proc)
		{
			if(data.ContainsKey(key))
			{
				var o = Game.serv.serializer.Deserialize(data[key], typeof(T));
				// The callback is skipped when the key is missing or the deserialized value is not
				// a T.
				if(o is T)
					proc((T)o);
			}
		}

		/// <summary>
		/// Scenarios with an ID get their autosave ID from the scenario service; custom ones use
		/// the building name with file-unsafe characters replaced.
		/// </summary>
		internal static string GenerateAutosaveID(Session.ScenarioConfig scenario)
		{
			// If it's a regular scenatio with some unique ID, pass that ID to the scenario service to let it
			// know about generating a new ID
			if(scenario.scenarioid != null)
				return Game.serv.scenarios.GenerateScenarioAutosaveID(scenario.scenarioid);

			// Custom scenarios we generate from the building name
			return Game.serv.saveload.NormalizeSaveID(scenario.bldgname);
		}
	}
}
