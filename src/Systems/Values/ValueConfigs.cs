/*
 * Configs that turn a base value into a final number by passing it through an ordered chain of
 * modifiers, each receiving the previous result. A null mods list or the ignoremodifiers cheat
 * setting leaves the base value unchanged. The variants differ in what a modifier receives:
 * nothing, an entity, or a grid position and template. The GameStateOnly paths apply only the
 * modifiers that also implement IGameStateModifier.
 */
using System;
using Game.Session.Entities;
using System.Collections.Generic;

namespace Game.Systems.Values
{

	public class GameStateModifierConfig
	{
		public float value; // Base value of the config
		public List<IGameStateModifier> mods; // Should be shared config, do NOT duplicate

		public float Evaluate()
		{
			float evaluated = value;

			if ( mods != null && !Game.serv.globals.settings.cheats.ignoremodifiers ) {
				for ( int i = 0, size = mods.Count; i < size; i++ ) {
					IGameStateModifier mod = mods[ i ];
					// Order matters: with base 10, adding 5 and then doubling gives 30, while
					// doubling first gives 25.
					evaluated = mod.Apply( evaluated );
				}
			}

			return evaluated;
		}
	}

	[Serializable]
	public class SmartValueConfig
	{
		public float value; // Base value of the config
		public List<ISmartValueModifier> mods; // Should be shared config, do NOT duplicate

		/// <summary>
		/// The callback receives each modifier and the change it made; e.g. a step from 10 to 12
		/// reports 2.
		/// </summary>
		public float Evaluate( Entity e, Action<ISmartValueModifier, float> callback = null ) // Callback triggers once per mod for reporting modifier stats
		{
			float evaluated = value;

			if ( mods != null && !Game.serv.globals.settings.cheats.ignoremodifiers ) {
				for ( int i = 0, size = mods.Count; i < size; i++ ) {
					ISmartValueModifier mod = mods[ i ];
					float modified = mod.Apply( evaluated, e );
					if (callback != null)
						callback(mod, modified - evaluated);
					evaluated = modified;
				}
			}

			return evaluated;
		}
		/// <summary>
		/// Needs no entity: modifiers that are not also IGameStateModifier are skipped rather than
		/// applied.
		/// </summary>
		public float EvaluateGameStateOnly()
		{
			float evaluated = value;

			if ( mods != null && !Game.serv.globals.settings.cheats.ignoremodifiers ) {
				for ( int i = 0, size = mods.Count; i < size; i++ ) {
					IGameStateModifier mod = mods[ i ] as IGameStateModifier;
					if (mod != null)
						evaluated = mod.Apply(evaluated);
				}
			}

			return evaluated;
		}
	}

	public class SmartValueList : List<ISmartValueModifier>
	{
		/// <summary>
		/// Has no base value of its own; the caller's value is passed through each modifier in list
		/// order.
		/// </summary>
		public float Apply( float value, Entity e )
		{
			if ( !Game.serv.globals.settings.cheats.ignoremodifiers ) {
				for ( int i = 0, size = Count; i < size; i++ ) {
					ISmartValueModifier mod = this[ i ];
					value = mod.Apply( value, e );
				}
			}
			return value;
		}
	}

	public class SmartValueLocationBasedConfig
	{
		public float value; // Base value of the config
		public List<ILocationBasedModifier> mods; // Should be shared config, do NOT duplicate

		public float Evaluate( Session.Board.GridPos pos, Session.Entities.Config.EntityTemplate template, Action<ILocationBasedModifier, float> callback = null ) // Callback triggers once per mod for reporting modifier stats
		{
			float evaluated = value;

			if ( mods != null && !Game.serv.globals.settings.cheats.ignoremodifiers ) {
				for ( int i = 0, size = mods.Count; i < size; i++ ) {
					ILocationBasedModifier mod = mods[ i ];
					float modified = mod.Apply( evaluated, pos, template );
					if (callback != null)
						callback(mod, modified - evaluated);
					evaluated = modified;
				}
			}

			return evaluated;
		}

		/// <summary>
		/// Location-based modifiers that are not also IGameStateModifier are skipped, so no
		/// position or template is needed.
		/// </summary>
		public float EvaluateGameStateOnly()
		{
			float evaluated = value;

			if ( mods != null && !Game.serv.globals.settings.cheats.ignoremodifiers ) {
				for ( int i = 0, size = mods.Count; i < size; i++ ) {
					IGameStateModifier mod = mods[ i ] as IGameStateModifier;
					if (mod != null)
						evaluated = mod.Apply(evaluated);
				}
			}

			return evaluated;
		}
	}
}
