/*
 * Start creates a Manager and passes itself and AnyEnum.Zero to the generic SendMessage, which
 * hands the value straight back to this receiver's empty generic OnMessage.
 */
using UnityEngine;

public class AOTProblemExample : MonoBehaviour, IReceiver
{
    //1.enum怎么通用泛型;2.懒得拆十几个Message了。
    public enum AnyEnum
    {
        Zero,
        One
    }

    private void Start()
    {
        IManager manager = new Manager();

        manager.SendMessage(this, AnyEnum.Zero);
    }

    public void OnMessage<T>(T value)
    {
    }
}

public class Manager : IManager
{
    public void SendMessage<T>(IReceiver target, T value)
    {
        target.OnMessage(value);
    }
}
