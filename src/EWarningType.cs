// Warning types
public enum EWarningType
{
	/// <summary>
	/// Severity of a warning.
	/// </summary>
	Info,
	Warning,
	Error
}
