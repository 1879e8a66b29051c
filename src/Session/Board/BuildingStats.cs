/*
 * Measurements of the building on the board, recounted from the grid by SpaceTracker: floor
 * extent (highest and lowest floor, leftmost and rightmost column) and tile counts.
 */
namespace Game.Session.Board
{
    public class BuildingStats
    {
        public int maxFloor;
        public int minFloor;
        public int leftCap;
        public int rightCap;
        public int floorTiles;
        public int skybridgeTiles;
        public int plazaTiles;

        public bool SameAs(BuildingStats other)
        {
            return maxFloor == other.maxFloor && minFloor == other.minFloor && leftCap == other.leftCap &&
                rightCap == other.rightCap && floorTiles == other.floorTiles &&
                skybridgeTiles == other.skybridgeTiles && plazaTiles == other.plazaTiles;
        }

        public void CopyFrom(BuildingStats other)
        {
            maxFloor = other.maxFloor;
            minFloor = other.minFloor;
            leftCap = other.leftCap;
            rightCap = other.rightCap;
            floorTiles = other.floorTiles;
            skybridgeTiles = other.skybridgeTiles;
            plazaTiles = other.plazaTiles;
        }
    }
}
