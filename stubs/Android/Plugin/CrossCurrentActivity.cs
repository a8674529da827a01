// Stands in for Plugin.CurrentActivity: the activity in front, which the phone sets as it resumes
// one.
using Android.App;
using Android.StandIn;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        private sealed class CurrentActivityImplementation : ICurrentActivity
        {
            public Activity Activity
            {
                get => Phone.CurrentActivity;
                set => Phone.CurrentActivity = value;
            }
        }
    }
}
