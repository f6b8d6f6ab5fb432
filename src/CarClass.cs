/// <summary>
/// Car classes, with underlying values rising from C at 0 to S at 3.
/// </summary>
public enum CarClass
{
    C,
    B,
    A,
    S
}
