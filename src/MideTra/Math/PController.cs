/*
 * A proportional controller that moves a value toward its goal: each Update closes the gap by
 * gain times its size, at most maxvelocity per step, and keeps value and goal within [min, max].
 * Plain fields, so it is saved with the data that holds it.
 */
namespace MideTra.Math
{
    public class PController
    {
        public float min;
        public float max;
        public float gain;
        public float maxvelocity;

        public float current;
        public float goal;

        public PController() { }

        // value and goal start at 0, or at the bound nearest to it
        public PController(float min, float max, float gain, float maxvelocity)
        {
            this.min = min;
            this.max = max;
            this.gain = gain;
            this.maxvelocity = maxvelocity;
            this.current = Clamp(0f);
            this.goal = this.current;
        }

        private float Clamp(float v)
        {
            return v < min ? min : v > max ? max : v;
        }

        public void SetGoal(float goal)
        {
            this.goal = Clamp(goal);
        }

        public void SetGoalAndCurrent(float value)
        {
            this.goal = Clamp(value);
            this.current = this.goal;
        }

        public void Update()
        {
            float delta = (goal - current) * gain;
            if (delta > maxvelocity) { delta = maxvelocity; }
            if (delta < -maxvelocity) { delta = -maxvelocity; }
            current = Clamp(current + delta);
        }
    }
}
