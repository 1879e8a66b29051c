/*
 * Residence settings: which of the template's layouts are for households with children.
 */
using System.Collections.Generic;

namespace Game.Session.Entities.Config
{
    public class ResidenceConfig : BaseConfig
    {
        public List<string> kidlayouts;
    }
}
