/*
 * Base for observable models. SetProperty stores a changed value, runs an optional callback and
 * raises PropertyChanged through OnPropertyChanged. That method also records property names in a
 * trace buffer of capacity 500, which GetPropertyChangeSequence filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TorreRio.Core.Collections;
using System.ComponentModel;

namespace TorreRio.Models
{
    public class BaseModel : IBaseModel, INotifyPropertyChanged
    {
        protected bool PropertyChangeTraceEnabled { get; set; } = true;
        protected CircularBuffer<string> PropertyChangeBuffer = new CircularBuffer<string>(500);
        /// <summary>
        /// Localize is virtual and is called here, so an override runs before the derived class's
        /// constructor body.
        /// </summary>
        public BaseModel()
        {
            Localize();
        }

        /// <summary>
        /// The explicit interface member forwards to the protected SetProperty, so callers holding
        /// IBaseModel get the same comparison and notification.
        /// </summary>
        bool IBaseModel.SetProperty<T>(ref T backingStore, T value, string propertyName, Action onChanged)
        {
            return SetProperty(ref backingStore, value, propertyName, onChanged);
        }
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            // An equal value returns false with no callback and no event; setting 5 over 5, for
            // example, changes nothing.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            
            // The callback sees the new value already stored and runs before listeners are
            // notified.
            onChanged?.Invoke();

            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Keeps only the listed names, drops repeats and returns at most count of them, in the
        /// buffer's enumeration order.
        /// </summary>
        protected string[] GetPropertyChangeSequence(int count, params string[] propertyNames) => PropertyChangeBuffer.Where(i=> propertyNames.Contains(i)).Distinct().Take(count).ToArray();

        public virtual void Localize() { }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            var changed = PropertyChanged;
            // With no subscribers the method returns here, so nothing is recorded in the trace.
            if (changed == null)
                return;
            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
            if (!PropertyChangeTraceEnabled)
                return;
            // A name is pushed only if it differs from the newest entry, so two Title changes in a
            // row record one entry.
            if (PropertyChangeBuffer.IsEmpty || PropertyChangeBuffer.Front() != propertyName)
                PropertyChangeBuffer.PushFront(propertyName);
        }
    }
}
