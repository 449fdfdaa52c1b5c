/*
 * Carries a setting's current and desired values with callbacks that apply a value and announce
 * the change. Set applies the given value, or the desired one when none is given; SetAndNotify
 * then calls Notify, which is skipped if the setter throws.
 */
using System;

namespace Utilities
{
    public class SettingData<T>
    {
        public readonly T CurrentValue;
        public readonly T DesiredValue;
        public readonly Action<T> _Set;
        public readonly Action Notify;

        public SettingData(T currentValue, T desiredValue, Action<T> set, Action notify)
        {
            CurrentValue = currentValue;
            DesiredValue = desiredValue;
            _Set = set;
            Notify = notify;
        }

        public void Set(T value)
        {
            _Set.Invoke(value);
        }

        public void Set()
        {
            _Set.Invoke(DesiredValue);
        }

        public void SetAndNotify(T value)
        {
            _Set.Invoke(value);
            Notify.Invoke();
        }

        public void SetAndNotify()
        {
            SetAndNotify(DesiredValue);
        }
    }
}
