// A small working replacement of PureMVC (single core), written from the client's calls: one
// shared registry of mediators and proxies behind every Facade; a notification reaches each
// registered mediator that lists its name.
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Interfaces
{
    public interface INotification
    {
        string Name { get; }
        object Body { get; set; }
    }

    public interface IMediator
    {
        string MediatorName { get; }
        IList<string> ListNotificationInterests();
        void HandleNotification(INotification notification);
        void OnRegister();
        void OnRemove();
    }

    public interface IProxy
    {
        string ProxyName { get; }
        void OnRegister();
    }
}

namespace PureMVC.Core
{
    /// <summary>The one registry that every Facade shares.</summary>
    public static partial class Registry
    {
        internal static readonly Dictionary<string, IMediator> Mediators = new Dictionary<string, IMediator>();
        internal static readonly Dictionary<string, IProxy> Proxies = new Dictionary<string, IProxy>();

        public static void Clear()
        {
            Mediators.Clear();
            Proxies.Clear();
        }
    }
}

namespace PureMVC.Patterns
{
    using PureMVC.Core;

    public partial class Notification : INotification
    {
        public Notification(string name, object body = null, string type = null)
        {
            Name = name;
            Body = body;
            Type = type;
        }

        public string Name { get; }
        public object Body { get; set; }
        public string Type { get; set; }
    }

    public partial class Facade
    {
        static Facade instance;

        public static Facade Instance
        {
            get { return instance ??= new Facade(); }
        }

        public void RegisterMediator(IMediator mediator)
        {
            if (Registry.Mediators.ContainsKey(mediator.MediatorName)) return;
            Registry.Mediators[mediator.MediatorName] = mediator;
            mediator.OnRegister();
        }

        public IMediator RetrieveMediator(string name)
        {
            return Registry.Mediators.TryGetValue(name, out var m) ? m : null;
        }

        public bool HasMediator(string name)
        {
            return Registry.Mediators.ContainsKey(name);
        }

        public IMediator RemoveMediator(string name)
        {
            if (!Registry.Mediators.TryGetValue(name, out var m)) return null;
            Registry.Mediators.Remove(name);
            m.OnRemove();
            return m;
        }

        public void RegisterProxy(IProxy proxy)
        {
            Registry.Proxies[proxy.ProxyName] = proxy;
            proxy.OnRegister();
        }

        public IProxy RetrieveProxy(string name)
        {
            return Registry.Proxies.TryGetValue(name, out var p) ? p : null;
        }

        public void SendNotification(string name, object body = null, string type = null)
        {
            // Only mediators hear the notification; this stub runs no commands, whereas PureMVC's
            // SendNotification also executes a command registered for the name.
            var note = new Notification(name, body, type);
            // PureMVC notifies from a copy of its observer list, so it still reaches a mediator
            // removed earlier in the same round; the check below skips such a mediator instead.
            foreach (var m in new List<IMediator>(Registry.Mediators.Values))
            {
                // A mediator removed by an earlier one in this round hears nothing more.
                if (!Registry.Mediators.ContainsValue(m)) continue;
                // Interests are read again at every notification, whereas PureMVC reads them once
                // at registration, so a later change to a mediator's list takes effect here.
                if (m.ListNotificationInterests().Contains(name)) m.HandleNotification(note);
            }
        }
    }

    public partial class Notifier
    {
        protected Facade Facade
        {
            get { return Facade.Instance; }
        }

        public void SendNotification(string name, object body = null, string type = null)
        {
            Facade.SendNotification(name, body, type);
        }
    }

    public partial class Mediator : Notifier, IMediator
    {
        public const string NAME = "Mediator";

        public Mediator(string name = NAME, object viewComponent = null)
        {
            MediatorName = name ?? NAME;
            ViewComponent = viewComponent;
        }

        public string MediatorName { get; protected set; }
        public object ViewComponent { get; set; }

        public virtual IList<string> ListNotificationInterests()
        {
            return new List<string>();
        }

        public virtual void HandleNotification(INotification notification)
        {
        }

        public virtual void OnRegister()
        {
        }

        public virtual void OnRemove()
        {
        }
    }

    public partial class Proxy : Notifier, IProxy
    {
        public const string NAME = "Proxy";

        public Proxy(string name = NAME, object data = null)
        {
            ProxyName = name ?? NAME;
            Data = data;
        }

        public string ProxyName { get; protected set; }
        public object Data { get; set; }

        public virtual void OnRegister()
        {
        }
    }
}
