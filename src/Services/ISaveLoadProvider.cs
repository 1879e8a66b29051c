/*
 * Declares an object that writes its state into a Hashtable and reads it back from one.
 */
using System.Collections;

namespace Game.Services
{
	///
	/// Interface to save/load data from main savefile.
	/// 
	public interface ISaveLoadProvider
	{
		Hashtable Save();
		void Load( Hashtable data );
	}
}
