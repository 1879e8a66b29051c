/*
 * A progress bar drawn with a non-interactive slider: percentage 0..1 maps onto the slider's range.
 */
using UnityEngine.UI;

namespace Game.UI
{
    public class ProgressBar
    {
        private readonly Slider _slider;

        public ProgressBar(Slider slider)
        {
            _slider = slider;
            // Interaction is turned off so the player cannot drag the bar.
            _slider.interactable = false;
        }

        public float percentage
        {
            get
            {
                float range = _slider.maxValue - _slider.minValue;
                // Equal min and max give 0 rather than a division by zero.
                return (range == 0) ? 0f : (_slider.value - _slider.minValue) / range;
            }
            set
            {
                // The value is clamped to 0..1 and then mapped onto the range. With a range of
                // 0..200, 0.25 sets 50 and 1.5 sets 200.
                float p = (value < 0f) ? 0f : (value > 1f ? 1f : value);
                _slider.value = _slider.minValue + (_slider.maxValue - _slider.minValue) * p;
            }
        }
    }
}
