using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// NavigationObjectList, derived from List<T>, explicitly defined as a Data Contract enabled class.
/// </summary>
[Serializable]
[CollectionDataContract(Namespace = "")]
public class NavigationObjectList : List<object>
{
    /// <summary>
    /// Parameterless constructor keeps the list creatable by serializers that build an empty
    /// collection and then add items.
    /// </summary>
    public NavigationObjectList() : base() { }

    public NavigationObjectList(IEnumerable<object> items) : base(items) { }
}
