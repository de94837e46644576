/// <summary>
/// Names three message kinds: Normal, Warning and Error, in that order.
/// </summary>
public enum LoggerMessageType
{
    Normal,
    Warning,
    Error
}
