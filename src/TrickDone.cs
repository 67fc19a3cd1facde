using UnityEngine;
using System;
using Object = UnityEngine.Object;

/// <summary>
/// Has a public parameterless constructor to satisfy the new() constraint of BelderaEvent.
/// </summary>
public class TrickDone : BelderaEvent<TrickDone>
{
    public Beldera.JSONBase.TrickInfo trick;
    public TrickDone(Beldera.JSONBase.TrickInfo trick)
    {
        this.trick = trick;
    }

    public TrickDone()
    {
    }
}
