/*
 * Wraps one property of an object as a selected value plus a list of choices. The property comes
 * from a lambda such as () => obj.Prop, and SelectedItem reads and writes it by reflection on the
 * object that GetObjectFromUndoStore returns. That is the undo store's object when the wrapped
 * object offers a non-null one, and the wrapped object otherwise. GetValue and SetValue forward to
 * SelectedItem after a TelnetLog.Assert that the component is the wrapped object, and setters
 * raise PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Foundation
{
	public class SelectableProperty : ISelectableProperty
	{
		private Func<IEnumerable<object>> _itemsSource;
		private object _object;
		private bool _isEnabled = true;
		private System.Reflection.PropertyInfo _propertyInfo;

		public SelectableProperty(object obj, Func<IEnumerable<object>> itemsSource,
			Expression<Func<object>> property)
		{
			if (itemsSource == null || obj == null || property == null)
			{
				throw new ArgumentException("Null argument passed to 'SelectableProperty'");
			}
			_itemsSource = itemsSource;
			_object = obj;
			// Only a member-access body works here; other bodies make the cast throw
			// InvalidCastException. For example, () => obj.Count on an int property has a Convert
			// node as its body. A field instead of a property leaves _propertyInfo null, so
			// SelectedItem then reads null and its setter writes nothing.
			_propertyInfo = (((MemberExpression)property.Body).Member as System.Reflection.PropertyInfo);
		}

		public IEnumerable<object> ItemsSource
		{
			get
			{
				// The function runs on every read, so the choices reflect their source at that
				// moment.
				return _itemsSource();
			}
		}

		public object SelectedItem
		{
			get
			{
				if (_propertyInfo != null)
				{
					var obj = this.GetObjectFromUndoStore();
					return _propertyInfo.GetValue(obj, null);
				}
				return null;
			}
			set
			{
				if (_propertyInfo != null)
				{
					var obj = this.GetObjectFromUndoStore();
					_propertyInfo.SetValue(obj, value, null);
				}
				this.RaisePropertyChanged("SelectedItem");
			}
		}

		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				_isEnabled = value;
				this.RaisePropertyChanged("IsEnabled");
			}
		}

		public string PropertyName
		{
			get
			{
				return _propertyInfo.Name;
			}
		}

		#region IPropertyWrapper interface

		public object GetValue(object component)
		{
			TelnetLog.Assert(_object == component, "Getting the value of the wrong component");
			return this.SelectedItem;
		}

		public void SetValue(object component, object newValue)
		{
			TelnetLog.Assert(_object == component, "Setting the value of the wrong component");
			this.SelectedItem = newValue;
		}

		public object Component
		{
			get
			{
				return _object;
			}
		}

		private object GetObjectFromUndoStore()
		{
			Foundation.Interfaces.IHaveUndoStore hasUndoStore = _object as Interfaces.IHaveUndoStore;
			if (hasUndoStore != null)
			{
				object obj = hasUndoStore.GetFromUndoStore();
				if (obj != null)
				{
					return obj;
				}
			}
			return _object;
		}

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
