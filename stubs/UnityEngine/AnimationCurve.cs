// Stand-in for the engine's UnityEngine.AnimationCurve and Keyframe: a curve of keys, evaluated between them.
namespace UnityEngine
{
    /// <summary>
    /// One key of a curve: its value at a time.
    /// </summary>
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float _time, float _value)
        {
            time = _time;
            value = _value;
        }
    }

    /// <summary>
    /// A curve through keys sorted by time. Between two keys the value is interpolated straight, or
    /// eased (smoothstep) for a curve made by <see cref="EaseInOut"/>; before the first key and after
    /// the last it holds their values.
    /// </summary>
    public class AnimationCurve
    {
        private readonly Keyframe[] keys;
        private bool eased;

        public AnimationCurve(params Keyframe[] _keys)
        {
            keys = (Keyframe[])_keys.Clone();
            System.Array.Sort(keys, (_a, _b) => _a.time.CompareTo(_b.time));
        }

        /// <summary>From value0 at time0 to value1 at time1, slow at both ends (smoothstep).</summary>
        public static AnimationCurve EaseInOut(float _timeStart, float _valueStart, float _timeEnd, float _valueEnd)
        {
            AnimationCurve curve = new AnimationCurve(new Keyframe(_timeStart, _valueStart), new Keyframe(_timeEnd, _valueEnd));
            curve.eased = true;
            return curve;
        }

        /// <summary>The curve's value at a time.</summary>
        public float Evaluate(float _time)
        {
            if (_time <= keys[0].time)
            {
                return keys[0].value;
            }

            for (int i = 1; i < keys.Length; i++)
            {
                if (_time < keys[i].time)
                {
                    Keyframe from = keys[i - 1];
                    float t = (_time - from.time) / (keys[i].time - from.time);
                    if (eased)
                    {
                        t = t * t * (3f - 2f * t);
                    }

                    return from.value + (keys[i].value - from.value) * t;
                }
            }

            return keys[keys.Length - 1].value;
        }
    }
}
