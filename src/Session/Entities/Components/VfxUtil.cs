/*
 * Spawns the one-shot build effect over a newly placed or relocated entity's footprint, when its
 * template has a vfx config. The effect destroys itself after a few seconds.
 */
using UnityEngine;
using Game.Entities.Config;
using Game.Session.Board;
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Components
{
    public static class VfxUtil
    {
        private const float BUILD_FX_SECONDS = 3f;

        public static void MaybeSpawnBuildFx(EntityTemplate template, GridPos pos)
        {
            if (template == null || template.vfx == null) { return; }
            var prefab = Game.serv.resources.GetOrLoadGlobalResource("Vfx " + VfxType.BuildFx);
            if (prefab == null) { return; }
            var go = Object.Instantiate(prefab);
            GridPos size = template.placement != null ? template.placement.size : new GridPos(1, 1);
            GridPosF center = new GridPosF(pos.x + size.x * 0.5f, pos.y + size.y * 0.5f);
            WorldPos wpos = Game.ctx.board.grid.GridPosFToWorldPos(center);
            go.transform.position = new Vector3(wpos.x, wpos.y, AnimationEntry.FindDepth(AnimationLayer.Foreground));
            Object.Destroy(go, BUILD_FX_SECONDS);
        }
    }
}
