/*
 * Serializable save record pairing a format version with a list of material selections.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct VehicleCharacterData
{
    public Int32 version;
    public List<MaterialFromListData> materialSelections;
}
