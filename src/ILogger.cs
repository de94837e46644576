/// <summary>
/// Takes the game's log messages; Logger shows them in its list.
/// </summary>
public interface ILogger
{
    void PushMessage(string message, LoggerMessageType type = LoggerMessageType.Normal);
}
