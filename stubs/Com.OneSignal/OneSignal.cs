// Stands in for Com.OneSignal (push notifications): OneSignal.Current.StartInit(...)...EndInit(),
// IdsAvailable and SendTags. No push service is reached: the builder's handlers are kept, the
// player id is made once and kept in a file for the install (folder JALDERIA_DATA, else the temp
// folder), and the tags sent are kept readable.
using System;
using System.Collections.Generic;
using System.IO;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal.Abstractions
{
    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public class OSNotification
    {
    }

    public class OSNotificationOpenedResult
    {
    }

    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public interface IOneSignal
    {
        XamarinBuilder StartInit(string appID);
        void IdsAvailable(IdsAvailableCallback idsAvailable);
        void SendTags(IDictionary<string, string> keyValues);
    }

    /// <summary>Collects the settings between StartInit and EndInit.</summary>
    public class XamarinBuilder
    {
        readonly OneSignalImplementation owner;

        internal XamarinBuilder(OneSignalImplementation owner, string appID)
        {
            this.owner = owner;
            AppId = appID;
        }

        public string AppId { get; }
        public NotificationReceived NotificationReceivedHandler { get; private set; }
        public NotificationOpened NotificationOpenedHandler { get; private set; }
        public OSInFocusDisplayOption InFocusDisplayOption { get; private set; } = OSInFocusDisplayOption.InAppAlert;

        public XamarinBuilder HandleNotificationReceived(NotificationReceived handler) { NotificationReceivedHandler = handler; return this; }
        public XamarinBuilder HandleNotificationOpened(NotificationOpened handler) { NotificationOpenedHandler = handler; return this; }
        public XamarinBuilder InFocusDisplaying(OSInFocusDisplayOption option) { InFocusDisplayOption = option; return this; }

        public void EndInit() => owner.Init(this);
    }
}

namespace Com.OneSignal
{
    public static class OneSignal
    {
        public static IOneSignal Current { get; } = new OneSignalImplementation();
    }

    public class OneSignalImplementation : IOneSignal
    {
        string playerId;

        /// <summary>The settings of the last EndInit; null before it.</summary>
        public XamarinBuilder Settings { get; private set; }
        public IDictionary<string, string> Tags { get; } = new Dictionary<string, string>();

        public XamarinBuilder StartInit(string appID) => new XamarinBuilder(this, appID);

        internal void Init(XamarinBuilder builder)
        {
            Settings = builder;
            Console.WriteLine($"[OneSignal] init {builder.AppId}");
        }

        /// <summary>Calls back at once with this install's player id; there is no push token.</summary>
        public void IdsAvailable(IdsAvailableCallback idsAvailable) => idsAvailable(PlayerId, null);

        public void SendTags(IDictionary<string, string> keyValues)
        {
            foreach (var tag in keyValues)
            {
                Tags[tag.Key] = tag.Value;
                Console.WriteLine($"[OneSignal] tag {tag.Key}={tag.Value}");
            }
        }

        public string PlayerId
        {
            get
            {
                if (playerId != null)
                    return playerId;
                var folder = Environment.GetEnvironmentVariable("JALDERIA_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.GetTempPath();
                Directory.CreateDirectory(folder);
                var file = Path.Combine(folder, "onesignal-player-id");
                if (File.Exists(file))
                    playerId = File.ReadAllText(file).Trim();
                if (string.IsNullOrEmpty(playerId))
                {
                    playerId = Guid.NewGuid().ToString();
                    File.WriteAllText(file, playerId);
                }
                return playerId;
            }
        }
    }
}
