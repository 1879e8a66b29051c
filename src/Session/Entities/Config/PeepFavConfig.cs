/*
 * Weights a person gives when picking a place to visit: its favourite, a new place (younger than
 * newageindays) and any other place.
 */
namespace Game.Session.Entities.Config
{
    public class PeepFavConfig
    {
        public float favvotes = 1f;
        public float newvotes = 1f;
        public float defaultvotes = 1f;
        public float newageindays = 3f;
    }
}
