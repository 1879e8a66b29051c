/*
 * Empty space settings: which kind of tenant can move into it.
 */
namespace Game.Session.Entities.Config
{
    public class EmptySpaceConfig : BaseConfig
    {
        public EmptySpaceType type;
    }
}
