/*
 * A base view model for placed controls. It holds location, size, rotation and brushes, raises
 * PropertyChanged for them, and offers its properties to a property grid. At construction it
 * reflects over the concrete type's public properties and maps every name listed in a DependsUpon
 * attribute to the properties that carry that attribute. OnPropertyChanged then also raises
 * notifications for those dependents. Dispose drops the map and calls OnDispose for subclass
 * cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

using System.Diagnostics;
using System.ComponentModel;
using Foundation.Interfaces;

namespace Components.ViewModels
{
    public abstract class QViewModel
        : INotifyPropertyChanged
        , IQViewModel
        , IDisposable
    {
        protected Point _location;
        protected Size _size;
        /// <summary>
        /// The defaults are a white background and a black foreground, and each instance gets its
        /// own brush objects.
        /// </summary>
        private Brush _backgroundBrush = new SolidColorBrush(Colors.White);
        private Brush _foregroundBrush = new SolidColorBrush(Colors.Black);
        protected double _rotation;

        /// <summary>
        /// Maps a property name to the names of the properties whose DependsUpon attribute lists
        /// it.
        /// </summary>
        private Dictionary<string, List<string>> _dependentProperties;

        protected QViewModel()
        {
            // Runs in the base constructor but uses GetType(), so the properties of the concrete
            // derived type are included.
            FindDependentProperties();
        }

        public ISimpleObject Wrapper { get; set; }

        private void FindDependentProperties()
        {
            _dependentProperties = new Dictionary<string, List<string>>();
            foreach (PropertyInfo prop in this.GetType().GetProperties())
            {
                var dependents = prop.GetCustomAttributes(typeof(DependsUponAttribute), true)
                    .Cast<DependsUponAttribute>();

                foreach (var dependent in dependents)
                {
                    foreach (string dependency in dependent.Dependencies)
                    {
                        // For example, a property Total marked [DependsUpon("Price", "Quantity")]
                        // is added under both Price and Quantity. A second dependent of Price is
                        // appended to Price's existing list.
                        if (_dependentProperties.ContainsKey(dependency))
                        {
                            _dependentProperties[dependency].Add(prop.Name);
                        }
                        else
                        {
                            _dependentProperties[dependency] = new List<string> { prop.Name };
                        }
                    }
                }
            }
        }

        #region Picture Properties
        [DisplayName("Location")]
        [Description("The location of the control.")]
        [Category("Appearance")]
        public Point Location
        {
            get
            {
                return _location;
            }

            set
            {
                // Each assignment raises PropertyChanged, even when the value is unchanged.
                _location = value;
                this.OnPropertyChanged("Location");
            }
        }

        [DisplayName("Size")]
        [Description("The size of the control.")]
        [Category("Appearance")]
        public Size Size
        {
            get
            {
                return _size;
            }

            set
            {
                _size = value;
                this.OnPropertyChanged("Size");
            }
        }

        [DisplayName("Rotation")]
        [Description("The angle of rotation (in degrees) for the control.")]
        [Category("Appearance")]
        public double Rotation
        {
            get
            {
                return _rotation;
            }

            set
            {
                _rotation = value;
                this.OnPropertyChanged("Rotation");
            }
        }

        [DisplayName("Background Color")]
        [Description("The background color for the control.")]
        [Category("Appearance")]
        [System.ComponentModel.Editor(
            "TELTANEX.VALRIBEX.WPFControls.ColorEditor", // TELTANEXControlLibrary.ColorEditor, <- this type shows in the UI editor
             typeof(System.Drawing.Design.UITypeEditor))]
        public System.Windows.Media.Brush Background
        {
            get { return _backgroundBrush; }
            set
            {
                _backgroundBrush = value;
                this.OnPropertyChanged("Background");
            }
        }

        [DisplayName("Foreground Color")]
        [Description("The foreground color for the control.")]
        [Category("Appearance")]
        [System.ComponentModel.Editor(
            "TELTANEX.VALRIBEX.WPFControls.ColorEditor", // TELTANEXControlLibrary.ColorEditor, <- this type shows in the UI editor
            typeof(System.Drawing.Design.UITypeEditor))]
        public System.Windows.Media.Brush Foreground
        {
            get { return _foregroundBrush; }
            set
            {
                _foregroundBrush = value;
                this.OnPropertyChanged("Foreground");
            }
        }
        #endregion

        #region Support...INotifyPropertyChanged
        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are dropped from builds without
        /// DEBUG. Even in a DEBUG build, an unknown name throws only when
        /// ThrowOnInvalidPropertyName is true.
        /// </summary>
        [Conditional("DEBUG"), DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real, 
            // public instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        /// <summary>
        /// This stays false unless a subclass overrides it, because nothing here calls the private
        /// setter.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is raised when there are no subscribers. Dependents are raised before the
        /// property itself, so in the Total example, setting Price raises Total first and then
        /// Price.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.VerifyPropertyName(propertyName);

            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                if (_dependentProperties.ContainsKey(propertyName))
                {
                    var dependents = _dependentProperties[propertyName];
                    foreach (var dependent in dependents)
                    {
                        handler(this, new PropertyChangedEventArgs(dependent));
                    }
                }

                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion 
        #endregion

        /// <summary>
        /// Clears the dependency map before OnDispose runs.
        /// </summary>
        public virtual void Dispose()
        {
            if (_dependentProperties != null)
            {
                _dependentProperties.Clear();
                _dependentProperties = null;
            }

            this.OnDispose();
        }

        protected virtual void OnDispose()
        {
            
        }

        #region protected class DependsUponAttribute
        /// <summary>
        /// Lists the properties whose change also changes the marked property. A single name binds
        /// to the first constructor, and several names bind to the params constructor.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        protected class DependsUponAttribute
            : Attribute
        {
            public List<string> Dependencies { get; private set; }

            public DependsUponAttribute(string dependent)
            {
                this.Dependencies = new List<string>();
                Dependencies.Add(dependent);
            }

            public DependsUponAttribute(params string[] dependencies)
            {
                this.Dependencies = dependencies.ToList();
            }
        }
        #endregion

        #region IQViewModel
        /// <summary>
        /// Passing false means the properties come from a custom type descriptor if the instance
        /// provides one.
        /// </summary>
        public virtual PropertyDescriptorCollection GetPropertiesForGrid()
        {
            return TypeDescriptor.GetProperties(this, false);
        }
        #endregion
    }
}
