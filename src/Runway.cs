/// <summary>
/// Enum order is the stored value, so insert new runways only at the end.
/// </summary>
public enum Runway
{
    Rollfeld06, //Rollfeld 06
    Rollfeld24, //Rollfeld 24
    Rollfeld14L,//Rollfeld 14L
    Rollfeld14R,//Rollfeld 14R
    Rollfeld32L,//Rollfeld 32L
    Rollfeld32R //Rollfeld 32R
}
