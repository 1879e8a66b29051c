/*
 * A grant that is carried out with Perform and described as text.
 */
namespace Game.Systems.Grants
{
    public interface IGrant
    {
        void Perform();

        string Describe();
    }
}
