/*
 * Unity-serializable dictionary from integer keys to PartCollider layouts.
 */
using System;

[Serializable]
public class PartColliderDictionary : AdvancedInspector.UDictionary<Int32, PartCollider>
{
}
