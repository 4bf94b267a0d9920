// Stand-in for the Welririx framework (not the maker's code): events, their formula handlers, and formula validation.
using System;
using System.Collections.Generic;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core
{
    /// <summary>A formula (event handler); also the type of every business formula reference.</summary>
    public interface IEventHandler : IComponent
    {
        int HandlerKey { get; set; }
        string HandlerDisplayName { get; set; }
    }

    public interface IEventHandlerCollection : IComponentCollection { }

    /// <summary>An event of a business object, found by family, object and event name.</summary>
    public interface IWelririxEvent : IComponent
    {
        string ProductFamilyName { get; set; }
        string BusinessObjectName { get; set; }
        string Name { get; set; }
        IEventHandlerCollection AssociatedEvents { get; }
    }

    /// <summary>Row of table EventHandler(EventHandlerKey, WelririxEventKey, HandlerDisplayName, HandlerText).</summary>
    [Serializable]
    public class EventHandler : Business.Component, IEventHandler
    {
        public EventHandler() : base("EventHandler", "EventHandlerKey") { }

        public int HandlerKey { get { return Key; } set { Key = value; } }
        public string HandlerDisplayName { get { return GetString("HandlerDisplayName"); } set { Set("HandlerDisplayName", value); } }
        public string HandlerText { get { return GetString("HandlerText"); } set { Set("HandlerText", value); } }
        public int WelririxEventKey { get { return GetInt("WelririxEventKey"); } set { Set("WelririxEventKey", value); } }
    }

    /// <summary>The handlers of one event (WelririxEventKey), by display name.</summary>
    [Serializable]
    public class EventHandlerCollection : ComponentCollection<EventHandler>, IEventHandlerCollection
    {
        public int WelririxEventKey { get; set; }

        public override Result Load()
        {
            return LoadFromSql("SELECT * FROM EventHandler WHERE WelririxEventKey = @p0 ORDER BY HandlerDisplayName, EventHandlerKey", WelririxEventKey);
        }
    }

    /// <summary>Row of table WelririxEvent(WelririxEventKey, ProductFamilyName, BusinessObjectName, Name).</summary>
    [Serializable]
    public class WelririxEvent : Business.Component, IWelririxEvent
    {
        private readonly EventHandlerCollection m_handlers = new EventHandlerCollection();

        public WelririxEvent() : base("WelririxEvent", "WelririxEventKey") { }

        public string ProductFamilyName { get { return GetString("ProductFamilyName"); } set { Set("ProductFamilyName", value); } }
        public string BusinessObjectName { get { return GetString("BusinessObjectName"); } set { Set("BusinessObjectName", value); } }
        public string Name { get { return GetString("Name"); } set { Set("Name", value); } }

        /// <summary>The event's handlers; Load() reads those of the event loaded last.</summary>
        public IEventHandlerCollection AssociatedEvents
        {
            get { m_handlers.WelririxEventKey = Key; m_handlers.User = User; return m_handlers; }
        }

        /// <summary>Loads the event of the owner moniker's business object; an event that does not exist fails (6040).</summary>
        internal static Result LoadFor(IUser user, string ownerMoniker, string eventName, out WelririxEvent evt)
        {
            evt = new WelririxEvent { User = user, ProductFamilyName = Moniker.GetFamilyName(ownerMoniker),
                BusinessObjectName = Moniker.GetCompName(ownerMoniker), Name = eventName };
            Result res = evt.Load();
            if (res.IsSuccess && res.IsNoDataFound)
                return new Result(evt, 6040, ResultSeverity.Error, "Event '" + eventName + "' of " + ownerMoniker + " not found.");
            return res;
        }
    }

    /// <summary>Helpers for applets.</summary>
    public class AppletUtilities
    {
        /// <summary>
        /// Finds the formula named handlerDisplayName (trimmed, case-insensitive) among the handlers of the
        /// owner's event. Found: its key and exact name. Not found: key 0; an unknown event fails.
        /// </summary>
        public Result ValidateFormula(IUser user, string ownerMoniker, string eventName, string handlerDisplayName, out int handlerKey, out string handlerName)
        {
            handlerKey = NullDefault.IntDefault;
            handlerName = NullDefault.StringDefault;
            WelririxEvent evt;
            Result res = WelririxEvent.LoadFor(user, ownerMoniker, eventName, out evt);
            if (!res.IsSuccess) return res;
            IEventHandlerCollection handlers = evt.AssociatedEvents;
            res += handlers.Load();
            if (!res.IsSuccess) return res;
            string wanted = (handlerDisplayName ?? "").Trim();
            foreach (IEventHandler h in handlers)
            {
                if (string.Equals(h.HandlerDisplayName.Trim(), wanted, StringComparison.OrdinalIgnoreCase))
                {
                    handlerKey = h.HandlerKey;
                    handlerName = h.HandlerDisplayName;
                    return Result.Success;
                }
            }
            // An unknown name is no failure: the key stays 0, which callers report beside the box.
            return Result.Success;
        }
    }
}
