/*
 * Base of every component config of an entity template. Configs are plain classes with public
 * fields, filled by the serializer from the Entities data file.
 */
namespace Game.Session.Entities.Config
{
    public class BaseConfig : UnityEngine.Object
    {
    }
}
