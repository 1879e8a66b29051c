/*
 * A loading dock user: a provider counts its bays and how many are claimed; a consumer knows
 * whether it got a bay. The dock tracker hands out the bays.
 */
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Components
{
    public class DockComponent : BaseComponent
    {
        public DockConfig config { get { return _baseConfig as DockConfig; } }

        public int providerBaysTotal { get { return config.action == DockConfig.Action.Provides ? config.amount : 0; } }
        public int providerBaysClaimed { get; private set; }
        public bool consumerHasBayAssigned { get; private set; }

        public void OnProviderUpdate(int claimed)
        {
            providerBaysClaimed = claimed;
        }

        public void OnConsumerUpdate(bool assigned)
        {
            consumerHasBayAssigned = assigned;
        }
    }
}
