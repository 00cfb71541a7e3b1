// Stand-in for DevExpress.Mvvm.BindableBase (DevExpress MVVM framework): property storage and change notification.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace DevExpress.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        private Dictionary<string, object> propertyBag;

        public event PropertyChangedEventHandler PropertyChanged;

        public static string GetPropertyName<T>(Expression<Func<T>> expression)
        {
            return GetPropertyNameFast(expression);
        }

        internal static string GetPropertyNameFast(LambdaExpression expression)
        {
            Expression body = expression.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            if (body is MemberExpression member)
                return member.Member.Name;
            throw new ArgumentException("The expression must name a property.", nameof(expression));
        }

        protected T GetProperty<T>(Expression<Func<T>> expression)
        {
            return GetValue<T>(GetPropertyName(expression));
        }

        protected T GetValue<T>([CallerMemberName] string propertyName = null)
        {
            if (propertyBag != null && propertyBag.TryGetValue(propertyName, out object value))
                return (T)value;
            return default;
        }

        protected bool SetProperty<T>(Expression<Func<T>> expression, T value)
        {
            return SetValue(value, null, GetPropertyName(expression));
        }

        protected bool SetProperty<T>(Expression<Func<T>> expression, T value, Action changedCallback)
        {
            return SetValue(value, changedCallback, GetPropertyName(expression));
        }

        protected bool SetValue<T>(T value, [CallerMemberName] string propertyName = null)
        {
            return SetValue(value, null, propertyName);
        }

        protected bool SetValue<T>(T value, Action changedCallback, [CallerMemberName] string propertyName = null)
        {
            propertyBag ??= new Dictionary<string, object>();
            if (propertyBag.TryGetValue(propertyName, out object old) && EqualityComparer<T>.Default.Equals((T)old, value))
                return false;
            propertyBag[propertyName] = value;
            RaisePropertyChanged(propertyName);
            changedCallback?.Invoke();
            return true;
        }

        protected bool SetProperty<T>(ref T storage, T value, Expression<Func<T>> expression)
        {
            return SetProperty(ref storage, value, GetPropertyName(expression));
        }

        protected bool SetProperty<T>(ref T storage, T value, Expression<Func<T>> expression, Action changedCallback)
        {
            return SetProperty(ref storage, value, GetPropertyName(expression), changedCallback);
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref storage, value, propertyName, null);
        }

        protected bool SetProperty<T>(ref T storage, T value, Action changedCallback, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref storage, value, propertyName, changedCallback);
        }

        protected bool SetValue<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref storage, value, propertyName, null);
        }

        protected bool SetValue<T>(ref T storage, T value, Action changedCallback, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref storage, value, propertyName, changedCallback);
        }

        protected bool SetProperty<T>(ref T storage, T value, string propertyName, Action changedCallback)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            changedCallback?.Invoke();
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> expression)
        {
            RaisePropertyChanged(GetPropertyName(expression));
        }

        protected void RaisePropertiesChanged(params string[] propertyNames)
        {
            if (propertyNames == null || propertyNames.Length == 0)
            {
                RaisePropertyChanged(string.Empty);
                return;
            }
            foreach (string name in propertyNames)
                RaisePropertyChanged(name);
        }
    }
}
