using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Utilities
{
    /// <summary>
    /// Base of plain view models and data objects that tell bindings when a property changes.
    /// </summary>
    public abstract class NotificationBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }

    public static class NotificationBaseExtensions
    {
        /// <summary>
        /// Tells of a change to the property the expression names, e.g.
        /// <c>this.OnPropertyChanged(o => o.IsSelected)</c>.
        /// </summary>
        public static void OnPropertyChanged<T, TProperty>(this T source, Expression<Func<T, TProperty>> property)
            where T : NotificationBase
        {
            Expression body = property.Body;
            if (body is UnaryExpression)
                body = ((UnaryExpression)body).Operand;
            source.RaisePropertyChanged(((MemberExpression)body).Member.Name);
        }
    }
}
