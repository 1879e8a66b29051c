/*
 * Extension methods that let a Unity UI slider stand in for any numeric range without changing the
 * slider's own min and max. Writing goes from number to a fraction of [min, max] to a slider
 * value. Reading goes from slider value to a fraction of the slider's range to a number, with an
 * optional snap of fractions near the middle. Both directions run through MathUtil.Uninterpolate
 * and MathUtil.Interpolate, and the FloatRange overloads only unpack range.from and range.to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Util
{
    /// <summary>
    /// Helper utils for dealing with normalized Unity UI sliders.
    /// Allows you to deal with slider as if it has a value range
    /// of any arbitrary min and max, including negatives, without
    /// changing the value range of the slider itself. 
    /// </summary>
    public static class SliderUtils
    {
        /// <summary>
        /// Takes a value in the given range, and sets it as the normalized
        /// value of the slider in a linear way such that the slider clamps
        /// to the normalized values 0 and 1 at the range's endpoints.
        /// </summary>
        public static void SetRangedValue(this Slider slidercomp, float value, FloatRange range)
        {
            // Assigning Slider.value clamps to the slider's min and max and fires onValueChanged,
            // so listeners run on every call.
            slidercomp.value = NumberToSliderValue(slidercomp, value, range.from, range.to);
        }

        /// <summary>
        /// Takes a value in the given range, and sets it as the normalized
        /// value of the slider in a linear way such that the slider clamps
        /// to the normalized values 0 and 1 at the range's endpoints.
        /// </summary>
        public static void SetRangedValue(this Slider slidercomp, float value, float min, float max)
        {
            slidercomp.value = NumberToSliderValue(slidercomp, value, min, max);
        }

        /// <summary>
        /// Takes the normalized value of the slider and maps it to a number
        /// in the given range, inverting SetRangedValue. This also applies
        /// a middle snap around the center of the slider.
        /// </summary>
        public static float GetRangedValue(this Slider slidercomp, FloatRange range)
        {
            // Reading back does not always return what SetRangedValue wrote: a value whose
            // fraction lands within the default 0.02 of the middle comes back as the middle value.
            return SliderValueToNumber(slidercomp, slidercomp.value, range.from, range.to);
        }

        /// <summary>
        /// Takes the normalized value of the slider and maps it to a number
        /// in the given range, inverting SetRangedValue. This also applies
        /// a middle snap around the center of the slider.
        /// </summary>
        public static float GetRangedValue(this Slider slidercomp, float min, float max)
        {
            return SliderValueToNumber(slidercomp, slidercomp.value, min, max);
        }
        
        /// <summary>
        /// Takes a value in the given range, and maps it to the value
        /// of the slider in a linear way such that min and max in the range map to the slider's
        /// defined min and max values.
        /// </summary>
        public static float NumberToSliderValue(Slider slidercomp, float value, float min, float max)
        {
            // No snapping is applied in this direction, unlike the reverse mapping.
            float temp = MathUtil.Uninterpolate(value, min, max);
            return MathUtil.Interpolate(temp, slidercomp.minValue, slidercomp.maxValue);
        }
        
        /// <summary>
        /// Takes a slider value and maps this to the number within range [min, max].
        /// Inverse of NumberToSliderValue with middle snapping applied iff middlesnap is positive.
        /// </summary>
        public static float SliderValueToNumber(Slider slidercomp, float slidervalue, float min, float max, float middlesnap = 0.02f)
        {
            float temp = MathUtil.Uninterpolate(slidervalue, slidercomp.minValue, slidercomp.maxValue);
            // With the default middlesnap of 0.02, fractions strictly between 0.48 and 0.52 become
            // 0.5, so 0.49 becomes 0.5 while 0.52 stays. A zero or negative middlesnap skips the
            // snap.
            if (middlesnap > 0 && Math.Abs(temp - 0.5f) < middlesnap)
            {
                temp = 0.5f;
            }
            return MathUtil.Interpolate(temp, min, max);
        }
    }
}
