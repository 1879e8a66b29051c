/*
 * Saved state of a residence: its household, or null while nobody lives there.
 */
namespace Game.Session.Entities.Data
{
    public class ResidenceData
    {
        public ResidentSetData residents;
    }
}
