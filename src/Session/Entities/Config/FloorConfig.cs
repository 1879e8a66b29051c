/*
 * Floor settings of a floor template: its floor type, how far it may extend past the floor below,
 * its build cost by location, and the animation names of its pieces (built and under construction,
 * above and below ground, skybridge).
 */
using System.Collections.Generic;
using Game.Session.Board;
using Game.Systems.Values;

namespace Game.Session.Entities.Config
{
    public class FloorConfig : BaseConfig
    {
        public FloorType floortype;
        public int extension;
        public SmartValueLocationBasedConfig floorbuildcost;

        public List<string> piecesabove;
        public List<string> piecesbelow;
        public List<string> ucabove;
        public List<string> ucbelow;
        public List<string> skybridge;
        public List<string> ucskybridge;
    }
}
