// Scripts reach the game's services, session and settings by their bare names (serv, ctx, settings).
global using static Game.Game;
