/*
 * Serializable min and max ranges for floats and ints, each with a curve that shapes
 * interpolation, plus a field attribute carrying slider bounds. Lerp maps t through the curve and
 * then between min and max. Random draws uniformly and ignores the curve, while RandomLerp draws
 * through the curve.
 */
using UnityEngine;

[System.Serializable]
public class FloatRange
{
    public float min;
    public float max = 1;
    /// <summary>
    /// The default linear curve makes Lerp a plain linear interpolation.
    /// </summary>
    public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    public FloatRange()
    {

    }

    public FloatRange(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    public float Lerp(float t)
    {
        return Mathf.Lerp(min, max, curve.Evaluate(t));
    }

    public float InverseLerp(float t)
    {
        // Ignores the curve; it maps a value back to 0 to 1 linearly.
        return Mathf.InverseLerp(min, max, t);
    }

    public float Random()
    {
        return UnityEngine.Random.Range(min, max);
    }

    public float RandomLerp()
    {
        return Lerp(UnityEngine.Random.Range(0f, 1f));
    }

    public float Random(System.Random random)
    {
        // Draws min plus a fraction of the span; min 2, max 6 and a draw of 0.25 give 3.
        return min + (float)random.NextDouble() * (max - min);
    }
}

[System.Serializable]
public class IntRange
{
    public int min;
    public int max = 100;
    public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    public IntRange()
    {

    }

    public IntRange(int min, int max)
    {
        this.min = min;
        this.max = max;
    }

    public bool Contains(int value)
    {
        return value >= min && value <= max;
    }

    public int Lerp(float t)
    {
        // Rounds the curved result, so 0 to 100 at t 0.254 on the default curve gives 25.4 and
        // then 25.
        return Mathf.RoundToInt(Mathf.Lerp(min, max, curve.Evaluate(t)));
    }

    public int Random()
    {
        // The int overload of Random.Range excludes max, so 0 to 100 gives 0 to 99, while Contains
        // counts max as inside.
        return UnityEngine.Random.Range(min, max);
    }

    public int RandomLerp()
    {
        return Lerp(UnityEngine.Random.Range(0f, 1f));
    }

    public int Random(System.Random random)
    {
        // Also excludes max.
        return random.Next(min, max);
    }
}

/// <summary>
/// Usable only on fields, once per field.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class RangeSlider : PropertyAttribute
{
    public float min;
    public float max;

    public RangeSlider(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
