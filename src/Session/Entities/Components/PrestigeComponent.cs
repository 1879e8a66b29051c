/*
 * Computes an entity's prestige as a value that moves from a start value to an end value over a
 * configured number of days of unit age. Also applies a configured penalty to the sim's prestige
 * total when the unit moves out or is evicted.
 */
using Game.Session.Entities.Config;
using Game.Session.Sim;
using Game.Systems.Values;
using Game.Util;

namespace Game.Session.Entities.Components
{
	public class PrestigeComponent : BaseComponent
	{
		#region convenience
		
		public PrestigeConfig config			{ get { return _baseConfig as PrestigeConfig; } }
		
		#endregion
		
		/// <summary>
		/// Disabled entities give 0. The factor is unit age divided by days, clamped to 0..1. With
		/// no days or no unit data, the factor stays 0 and the start value is used.
		/// </summary>
		public float FindCurrentPrestige()
		{
			if ( !_entity.enabled )
			{
				return 0f;
			}
		
			float factor = 0f;
			float minPrestige = config.start.Evaluate(_entity);
			float maxPrestige = config.end.Evaluate(_entity);
			float ageInDays = config.days.Evaluate(_entity);
			if ( minPrestige != maxPrestige && ageInDays == 0f )
			{
				Logger.Warning("Prestige config for " + _entity.GetUniqueName() + " has start and end values, it also needs to specify days");
			}

			if ( ageInDays != 0f && _entity.data.unit != null )
			{
				float unitAge = (float) _entity.data.unit.GetUnitAgeInDays();
				factor = MathUtil.Clamp(unitAge / ageInDays, 0f, 1f);
			}

			float currentPrestige = MathUtil.Interpolate(factor, minPrestige, maxPrestige);
			return currentPrestige;
		}

		public float FindMoveOutPenalty(bool wasEvicted)
		{
			SmartValueConfig config = wasEvicted ? this.config.penaltyeviction : this.config.penaltymoveout;
			// A missing penalty config counts as zero, and ApplyMoveOutPenalty skips a zero
			// penalty.
			return  config != null ? config.Evaluate(_entity) : 0f;
		}

		public void ApplyMoveOutPenalty(bool wasEvicted)
		{
			float penalty = FindMoveOutPenalty(wasEvicted);
			if (penalty != 0f)
			{
				Game.ctx.sim.prestige.ApplyPrestigePenalty( penalty );
			}
		}
	}
}
