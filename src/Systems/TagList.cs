/*
 * A list of tag strings with checks for whether it holds any or all of another tag list, each done
 * through List.Contains per candidate.
 */
using System.Diagnostics;
using MideTra;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Systems
{
	[DebuggerDisplay( "TagList: {ToDebugString()}" )]
	public class TagList : List<string>
	{
		public TagList() { }

		public TagList( IEnumerable<string> source ) : base( source ) { }

		/// <summary>
		/// An empty candidate list gives false here, while ContainsAllOf gives true for it.
		/// </summary>
		public bool ContainsAtLeastOneOf( TagList candidates )
		{
			for ( int i = 0, size = candidates.Count; i < size; ++i ) {
				if (Contains(candidates[i]))
					return true;
			}
			return false;
		}

		public bool ContainsAllOf( TagList candidates )
		{
			for (int i = 0, size = candidates.Count; i < size; ++i) {
				if (!Contains(candidates[i]))
					return false;
			}
			return true;
		}

		internal string ToDebugString()
		{
			return string.Join( " ", ToArray() );
		}
	}
}
