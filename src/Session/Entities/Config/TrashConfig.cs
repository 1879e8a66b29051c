/*
 * Trash settings of a template: the component takes no settings; the config marks that it has one.
 */
namespace Game.Session.Entities.Config
{
    public class TrashConfig : BaseConfig
    {
    }
}
