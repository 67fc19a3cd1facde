/*
 * A periodic action whose condition check always returns false.
 */
using DG.Common;
using TMPro;
using UnityEngine;
public class CheckUserRate : PeriodicActionWithContidion {
  public float minutesAfterStartup = 100f;

  public override bool Condition()
  {
    return false;
  }
}
