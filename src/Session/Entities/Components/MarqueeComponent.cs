/*
 * Shows a text display on an entity. On add it instantiates the "Text Display" prefab under the
 * entity's GameObject, sizes and offsets its text from config, then calls Reset. Reset shows the
 * player's saved message, or a localized default that includes the uppercased building name, and
 * leaves the Closed layout off. SetText changes only the shown text, not the saved message.
 */
using TMPro;
using UnityEngine;
using MideTra.Math;
using Game.Entities.Config;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Util;

namespace Game.Session.Entities.Components
{
    public class MarqueeComponent : BaseComponent
    {
        public MarqueeComponent()
        {
        }

        public MarqueeConfig config { get { return _baseConfig as MarqueeConfig; } }

        public MarqueeData data { get { return _entity.data.marquee; } }

        public override void OnAfterEntityAdded(bool loaded)
        {
            base.OnAfterEntityAdded(loaded);
            _display = Instantiate(Resources.Load("Text Display"), _entity.go.transform) as GameObject;
            _text = UIUtil.GetTextMesh(_display, "Text");

            _text.rectTransform.sizeDelta = new Vector2(config.size.x, config.size.y);
            _text.rectTransform.anchoredPosition = new Vector2(config.offset.x, config.offset.y);

            Reset();
        }

        public override void OnBeforeEntityRemoved(bool shutdown)
        {
            Destroy(_display);
            _display = null;
            _text = null;
        }

        public void Reset()
        {
            if (data.playermessage != null) _text.text = data.playermessage;
            else
            {
                // The generator is reseeded with the entity id on each Reset before the localized
                // lookup.
                _rng.Init((uint)entity.id);
                var message = Services.Loc.Get(config.defaultmessage, _rng, "hotelname", Game.ctx.scenario.bldgname.ToUpper());
                _text.text = message;
            }

            // Every Reset ends with the Closed layout toggled off.
            SetState(false);
        }

        public void SetState(bool active)
        {
            _entity.components.sprite.ToggleLayout(Assets.LayoutType.Closed, active);
        }

        public void SetText(string input)
        {
            // A null input is ignored, and the saved player message is untouched, so Reset
            // restores it.
            if (input != null) _text.text = input;
        }
        
        static IRandom _rng = new NonRandomMock();

        GameObject _display;
        TextMeshProUGUI _text;  
    }
}
