/// <summary>
/// IManager delivers a typed value to an IReceiver, which handles it in OnMessage.
/// </summary>
public interface IManager
{
    void SendMessage<T>(IReceiver target, T value);
}
public interface IReceiver
{
    void OnMessage<T>(T value);
}
