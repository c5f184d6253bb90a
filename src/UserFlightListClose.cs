/// <summary>
/// Parameterless void callback type; any matching method can be attached as a handler.
/// </summary>
public delegate void UserFlightListClose();
