/*
 * Resource kinds, from JSON and SION files to text, zipped text, Prolog and PNG files.
 */
namespace Game.Util
{
    public enum ResourceType
    {
        JSONFile,
        SIONFile,
        Text,
        TextZip,
        PrologFile,
        PngFile,
    }
}
