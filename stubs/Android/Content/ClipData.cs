// Stands in for android.content.ClipData: the items, each a Uri, that a picker hands back.
using System.Collections.Generic;

namespace Android.Content
{
    public class ClipData : Java.Lang.Object
    {
        private readonly List<Item> _items = new List<Item>();

        public ClipData(string label, string[] mimeTypes, Item item)
        {
            _items.Add(item);
        }

        public int ItemCount => _items.Count;

        public void AddItem(Item item) => _items.Add(item);

        public Item GetItemAt(int index) => _items[index];

        public class Item : Java.Lang.Object
        {
            public Item(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }
        }
    }
}
