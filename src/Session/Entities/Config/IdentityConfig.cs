/*
 * Identity of a template: its name (the template id used everywhere) and the mod it comes from
 * (null for built-in templates).
 */
namespace Game.Session.Entities.Config
{
    public class IdentityConfig : BaseConfig
    {
        public string template;
        public string modid;
    }
}
