/*
 * Event space settings: the work hours its preparation takes.
 */
namespace Game.Session.Entities.Config
{
    public class EventSpaceConfig : BaseConfig
    {
        public float setupworkhours = 2f;
    }
}
