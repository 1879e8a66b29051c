/*
 * Loads a saved game, either by save id through the save/load service or from an already parsed
 * table, then pushes a GSStartSession screen with the resulting save file. The constructor used
 * fixes the load type, and the loading runs only on the first activation.
 */
using System.Collections;
using Game.Services.Filesystem;

// sends us to the GSStartSession gamescreen.
namespace Game.Screens
{
    public class GSLoadGame : GSBase
    {
        public enum LoadType
        {
            ByFileName,
            AlreadyParsed
        }

        private bool _first = true;
        private LoadType _loadtype;
        private Hashtable _parsedfile;
        private string _saveId;

        public GSLoadGame(string saveId)
        {
            _saveId = saveId;
            _parsedfile = null;
            _loadtype = LoadType.ByFileName;
        }

        public GSLoadGame(Hashtable parsedfile)
        {
            _saveId = null;
            _parsedfile = parsedfile;
            _loadtype = LoadType.AlreadyParsed;
        }

        public override void OnActivated()
        {
            base.OnActivated();
            // Later activations return here, so the save is not loaded and a second session screen
            // is not pushed.
            if (!_first) return;
            _first = false;

            SaveFile savefile = null;

            switch (_loadtype)
            {
                case LoadType.ByFileName:
                    savefile = Game.serv.saveload.LoadGame(_saveId);
                    break;
                case LoadType.AlreadyParsed:
                    // There is no file name on this path, only the parsed data.
                    savefile = new SaveFile(null, _parsedfile);
                    break;
                default:
                    Logger.Error("Unexpected load type: " + _loadtype);
                    break;
            }

            // This runs for every load type, so the session screen gets whatever savefile ends as,
            // null included.
            Game.serv.screens.Push(new GSStartSession(savefile));
        }
    }
}
