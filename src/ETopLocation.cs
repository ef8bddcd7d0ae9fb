/// <summary>
/// Location values 0 to 2 follow declaration order, and NoLocation stands apart at 1337.
/// </summary>
public enum ETopLocation
{
    Park,
    School,
    House,

    NoLocation = 1337,
}
