/*
 * Support and service task kinds, numbered explicitly in bands: build, repair and trash tasks
 * below 20, service kinds in the 20s, 40s and 60s, and the event performance task at 69.
 */
namespace Game.Session.Sim
{
    public enum SupportTaskType
    {
        None = 0,

        TaskRepair = 1,
        TaskBuild = 2,
        TaskRemove = 3,
        TaskRenovate = 5,
        TaskTrashCollect = 6,
        TaskTrashDestroy = 7,

        TaskBuildWall = 19,

        ServiceCourier = 20,
        ServiceJanitor = 21,
        ServiceSupplies = 22,
        ServiceWater = 23,
        ServiceCopy = 24,
        ServiceComputer = 25,
        ServiceCatering = 26,
        ServicePrinter = 27,
        ServiceStorage = 28,
        ServiceFitness = 29,
        ServiceSecurity = 30,
        ServiceHelicopter = 31,
        ServiceLimo = 32,
        ServiceCustodian = 33,

        ServiceHandyman = 40,
        ServicePlumber = 41,
        ServiceDogs = 42,
        ServiceCleaning = 43,
        ServiceLaundry = 44,
        ServiceDrycleaning = 45,
        ServiceDaycare = 46,
        ServiceDogdaycare = 47,
        ServiceGym = 48,
        ServiceYoga = 49,

        ServiceHotelHousekeeping = 60,
        ServiceHotelRoomService = 61,
        ServiceHotelLuggage = 62,
        ServiceHotelSpa = 63,

        TaskEventPerformance = 69,

        /// <summary>
        /// TOTAL_TYPES is 80, which is above the largest member (69), so a table of TOTAL_TYPES
        /// entries indexed by a member's number fits every kind; new members must stay below 80 for
        /// that to hold.
        /// </summary>
        TOTAL_TYPES = 80,
    }
}
