/*
 * Script step that ends a visit: the person, back at the street, leaves the tower for good.
 */
namespace Game.AI.Actions
{
    public class ActionDespawn : GameAction
    {
        public ActionDespawn()
        {
        }

        public override GameAction Clone()
        {
            return new ActionDespawn();
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            Stop(true);
            Game.ctx.sim.peeps.KillAndRemovePeep(context.agent.id);
        }
    }
}
