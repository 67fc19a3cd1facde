using System;

// A simple Dictionary that can be serialized by Unity and then edited with AdvancedInspector
[Serializable]
public class PartDictionary : AdvancedInspector.UDictionary<Int32, Part>
{
}
