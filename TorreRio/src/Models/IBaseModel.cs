using System;

namespace TorreRio.Models
{
    public interface IBaseModel
    {
        bool SetProperty<T>(ref T backingStore, T value, string propertyName, Action onChanged);
    }
}
