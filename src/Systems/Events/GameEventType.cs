/*
 * Kinds of game event grouped by subject: startup, player creation and destruction, mode changes,
 * construction and breakage, move-ins, trash, goals and world state changes. Values are implicit,
 * with None as zero.
 */
namespace Game.Systems.Events
{
    public enum GameEventType
    {
        None,
        GameStartedWithoutLoading,
        GameStartedFinishedLoading,

        EntityAfterCreatedByPlayer,
        EntityBeforeDestroyedByPlayer,
        EntityAfterDestroyedByPlayer,

        DefaultModeAfterStarted,

        PaintModeAfterStarted,
        PaintModeCursorMoved,
        PaintModeBeforeEnded,

        EntityConstructionFinish,
        EntityBroken,
        EntityUnbroken,

        ApartmentMoveIn,
        ApartmentMoveOut,

        TrashAdded,

        GoalProgress,

        GoldenAgeChanged,
        RandomEventChanged,
    }
}
