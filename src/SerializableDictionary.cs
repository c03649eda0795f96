using System;
using System.Collections.Generic;

/// <summary>
/// A Dictionary that the data assets can hold; subclass it per key and value type.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
