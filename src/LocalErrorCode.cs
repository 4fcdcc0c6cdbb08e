/// <summary>
/// Local result codes: Success is zero, and the other members are 1 to 3.
/// </summary>
public enum LocalErrorCode
{
    Success = 0,
    GeneralError = 1,
    DayChanged = 2,
    NotImplemented = 3,
}
