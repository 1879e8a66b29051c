/*
 * One member of a household: the person template, the spawned person's id (0 until spawned),
 * gender and whether an adult.
 */
namespace Game.Session.Entities.Data
{
    public class ResidentData
    {
        public string tmpl;
        public int id;
        public Gender gender;
        public bool adult = true;
    }
}
