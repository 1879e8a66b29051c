/*
 * Selection settings: whether a tap can pick the entity, what kind of selection it is, and the
 * layer used to choose among entities under the tap (nearer layers win).
 */
using Game.Entities.Config;

namespace Game.Session.Entities.Config
{
    public class SelectionConfig : BaseConfig
    {
        public SelectionMode mode;
        public bool selectable = true;
        public AnimationLayer layer = AnimationLayer.Deco;

        public float FindSelectionDepth()
        {
            return AnimationEntry.FindDepth(layer);
        }
    }
}
