// Stand-in for LeanTween: value tweens run on the engine's frame loop, calling back each frame and at the end.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LTDescr
{
    internal GameObject owner;
    internal float from, to, time, elapsed;
    internal Action<float> update;
    internal Action complete;
    public LTDescr setOnUpdate(Action<float> onUpdate) { update = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { complete = onComplete; return this; }
}

public class LeanTween
{
    internal static readonly List<LTDescr> tweens = new();

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var d = new LTDescr { owner = gameObject, from = from, to = to, time = time };
        tweens.Add(d);
        return d;
    }

    internal static void Tick()
    {
        foreach (var d in tweens.ToList())
        {
            if (!d.owner)
            {
                tweens.Remove(d);
                continue;
            }
            d.elapsed = Math.Min(d.elapsed + Time.deltaTime, d.time);
            d.update?.Invoke(d.from + (d.to - d.from) * d.elapsed / d.time);
            if (d.elapsed < d.time) continue;
            tweens.Remove(d);
            d.complete?.Invoke();
        }
    }
}
