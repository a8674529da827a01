// Stands in for android.app.Notification, its Builder, NotificationChannel and NotificationManager:
// what a notification shows, and the channels the app created.
using Android.Content;
using Android.StandIn;

namespace Android.App
{
    public enum NotificationImportance
    {
        Default = 3,
        High = 4
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; private set; }
        public string ContentTitle { get; private set; }
        public string ContentText { get; private set; }
        public string Ticker { get; private set; }
        public int SmallIcon { get; private set; }
        public int Priority { get; private set; }
        public PendingIntent ContentIntent { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title) => Set(() => _notification.ContentTitle = title);
            public Builder SetContentText(string text) => Set(() => _notification.ContentText = text);
            public Builder SetContentIntent(PendingIntent intent) => Set(() => _notification.ContentIntent = intent);
            public Builder SetSmallIcon(int icon) => Set(() => _notification.SmallIcon = icon);
            public Builder SetTicker(string tickerText) => Set(() => _notification.Ticker = tickerText);
            public Builder SetPriority(int priority) => Set(() => _notification.Priority = priority);

            public Notification Build() => _notification;

            private Builder Set(System.Action set)
            {
                set();
                return this;
            }
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel) => Phone.AddNotificationChannel(channel);
    }
}
