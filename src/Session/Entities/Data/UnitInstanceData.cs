/*
 * One tenant "recipe": the template it moves into and its own name. Move-in candidates are these;
 * a unit keeps the one that moved in.
 */
using MideTra.Math;
using Game.Services;
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Data
{
    public class UnitInstanceData
    {
        public string template;
        public string name;

        public EntityTemplate FindTemplate()
        {
            return Game.ctx.entityman.FindTemplate(template);
        }

        public void SetNameEscaped(string newname)
        {
            name = EscapeName(newname);
        }

        public void ForceRandomizeName(UnitConfig config, IRandom rng)
        {
            string key = config.locname ?? config.loccat;
            if (key != null) { SetNameEscaped(Loc.Get(key, rng)); }
        }

        public static UnitInstanceData MakeDebug(string name, string template)
        {
            return new UnitInstanceData { name = name, template = template };
        }

        // names end up in rich text: keep tags out
        public static string EscapeName(string s)
        {
            return s == null ? null : s.Replace("<", "").Replace(">", "");
        }
    }
}
