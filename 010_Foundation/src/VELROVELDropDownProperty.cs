/*
 * Extends SelectableProperty with an on/off flag, IsOn, and takes a second lambda that names a
 * bool property.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Foundation
{
	public interface IAKGDropDownProperty : ISelectableProperty
	{
		bool IsOn { get; }
	}

	public class VELROVELDropDownProperty : SelectableProperty, IAKGDropDownProperty
	{
		private System.Reflection.PropertyInfo _propertyInfo;
		private Func<object> _targetGetter;
		private bool _isOn = false;

		public VELROVELDropDownProperty(object obj, Func<IEnumerable<object>> itemsSource,
			Expression<Func<object>> property, Expression<Func<bool>> boolProperty)
			: base(obj, itemsSource, property)
		{
			_propertyInfo = (((MemberExpression)boolProperty.Body).Member as System.Reflection.PropertyInfo);
			// The owner of the bool property, such as obj in () => obj.Enabled, is compiled into a
			// getter. A static property has no owner expression, so its getter returns null.
			var targetExpr = ((MemberExpression)boolProperty.Body).Expression;
			_targetGetter = targetExpr == null ? (Func<object>)(() => null)
				: Expression.Lambda<Func<object>>(Expression.Convert(targetExpr, typeof(object))).Compile();
		}

		public bool IsOn
		{
			get
			{
				object obj = _targetGetter();
				bool val = (bool)(_propertyInfo.GetValue(obj, null));
				// The result is _isOn, the value last assigned through the setter (false until
				// then), not the reflected value read just above.
				val = _isOn;
				return val;
			}
			set
			{
				_isOn = value;

				this.RaisePropertyChanged("IsOn");
			}
		}
	}
}
