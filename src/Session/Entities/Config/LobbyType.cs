/*
 * Two lobby placements, Default and InLobby, with Default as the zero value.
 */
namespace Game.Session.Entities.Config
{
    public enum LobbyType
    {
        Default,
        InLobby,
    }
}
