/*
 * A service request a unit has open: the support task type and the sim time it was asked at.
 */
using Game.Session.Sim;

namespace Game.Session.Entities.Data
{
    public class ServiceRequestData
    {
        public SupportTaskType type;
        public float requested;
    }
}
