/*
 * Saved state of a path connector: whether its door is open, and whether someone asked it to open.
 */
namespace Game.Session.Entities.Data
{
    public class PathData
    {
        public bool open;
        public bool openrequested;
    }
}
