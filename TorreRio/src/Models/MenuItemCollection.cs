/*
 * A collection of menu items with an observable Title and ImgName, which raises PropertyChanged
 * for HasItems when items are inserted, removed or cleared. Its OnPropertyChanged raises HasItems
 * ahead of any other property name, so a Title change notifies HasItems first and then Title.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TorreRio.Models
{
    public class MenuItemCollection<TItemType> : System.Collections.ObjectModel.Collection<MenuItem<TItemType>>, INotifyPropertyChanged
    {
        private string _title;
        private string _imgName;
        public string Title
        {
            get => _title; 
            set => SetProperty(ref _title, value);
        }
        public string ImgName
        {
            get => _imgName;
            set => SetProperty(ref _imgName, value);
        }
        public MenuItemCollection() : this(string.Empty) { }

        /// <summary>
        /// The parameterless constructor passes an empty string, which differs from the initial
        /// null, so ImgName is stored as empty while Title stays null.
        /// </summary>
        public MenuItemCollection(string imgName) : this(imgName, new List<MenuItem<TItemType>>()) { }

        public MenuItemCollection(string imgName, IList<MenuItem<TItemType>> list) : this(list)
        {
            // This runs in the constructor, before any handler can be attached, so no event
            // reaches listeners.
            ImgName = imgName;
        }

        /// <summary>
        /// Collection&lt;T&gt; wraps the given list without copying it, so changes made directly to
        /// that list skip InsertItem and raise no HasItems notification.
        /// </summary>
        public MenuItemCollection(IList<MenuItem<TItemType>> list) : base(list) { }

        bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;

        }
        /// <summary>
        /// This is recomputed on each read from Count, so it is true once at least one item is
        /// present.
        /// </summary>
        public bool HasItems => Count > 0;

        // Adding, removing and clearing items change HasItems.
        protected override void InsertItem(int index, MenuItem<TItemType> item)
        {
            base.InsertItem(index, item);
            OnPropertyChanged(nameof(HasItems));
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnPropertyChanged(nameof(HasItems));
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnPropertyChanged(nameof(HasItems));
        }



        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            // For any other name, this first recurses with HasItems, which skips this branch, so
            // the recursion stops after one level.
            if (propertyName != nameof(HasItems))
                OnPropertyChanged(nameof(HasItems));
            PropertyChangedEventHandler changed = PropertyChanged;
            if (changed == null)
                return;
            changed(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
