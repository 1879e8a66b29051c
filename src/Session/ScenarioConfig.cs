/*
 * Settings of one game session: building name, seed, board and lot, starting money and economy,
 * and the scenario/tutorial flags. Saved with the session under the "scenario" key.
 */
using Game.Services;
using Game.Services.Settings;

namespace Game.Session
{
    public class ScenarioConfig
    {
        // Values the new game summary picks for a fresh sandbox session
        public class NewGameParameters
        {
            public string bldgname;
            public uint rngseed;
            public string scenarioid;
            public bool unlimited;
            public bool randomevents = true;
            public ScenarioDefinition.BackdropStyle backdrop = ScenarioDefinition.BackdropStyle.Default;
        }

        public string scenarioid;     // null for a sandbox game
        public string bldgname;
        public uint rngseed;
        public bool unlimited;
        public bool randomevents = true;
        public bool tutorial;
        public ScenarioDefinition.BackdropStyle backdrop = ScenarioDefinition.BackdropStyle.Default;
        public StartupSettings startup = new StartupSettings();
        public BoardSettings board = new BoardSettings();

        public ScenarioConfig()
        {
        }

        public static ScenarioConfig MakeForNewGame(StartupSettings startup, BoardSettings board, NewGameParameters p)
        {
            return new ScenarioConfig
            {
                scenarioid = p.scenarioid,
                bldgname = p.bldgname,
                rngseed = p.rngseed,
                unlimited = p.unlimited,
                randomevents = p.randomevents,
                backdrop = p.backdrop,
                tutorial = false,
                startup = startup,
                board = board,
            };
        }

        // A session started from a scenario definition keeps the definition's id, backdrop and
        // starting values; board comes from the scenario's file or the default board.
        public static ScenarioConfig MakeForScenario(ScenarioDefinition def, BoardSettings board, string bldgname, uint rngseed)
        {
            return new ScenarioConfig
            {
                scenarioid = def.id,
                bldgname = bldgname,
                rngseed = rngseed,
                unlimited = false,
                randomevents = true,
                backdrop = def.backdrop,
                tutorial = false,
                startup = def.starting,
                board = board,
            };
        }
    }
}
