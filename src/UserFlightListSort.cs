/// <summary>
/// Callback type that receives the flight list form and a flag passed as bSortChange.
/// </summary>
public delegate void UserFlightListSort(FormUserFlightList xList, bool bSortChange);
