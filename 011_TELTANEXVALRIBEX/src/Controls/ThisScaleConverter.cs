using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace TELTANEX.VALRIBEX.Controls
{
	#region ThisScaleConverter
	/// <summary>
	/// The ThisScaleConverter is a type converter that .NET will check for, and use to convert what ever we tell it
	/// to whatever .NET wants. Each ICustomScale object (TeltaNexSliderH, TeltaNexTextBox, TeltaNexSegMeter, TeltaNexSegMeterH) will
	/// have one of these defined.
	/// </summary>
	public class ThisScaleConverter : TypeConverter
	{
		#region Overriden COnversion Methods
		/// <summary>
		/// Says whether it can convert from the given type. It can't convert from a string, so returns false for it.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Scale settings are edited only through CustomScaleEditor, so the property grid must
			// not offer text entry for this value.
			if (sourceType == typeof(string))
				return false;
			return base.CanConvertFrom(context,sourceType);
		}
		/// <summary>
		/// No string -> object conversion defined.
		/// </summary>
		public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			// Returns null for any string rather than a parsed object, matching CanConvertFrom
			// refusing strings.
			if (value is string)
				return null;
			return base.ConvertFrom(context,culture,value);
		}
		/// <summary>
		/// Returns whether this object can be converted to a different type.  TeltaNexSliderH can be converted to
		/// a string and to an InstanceDescription
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context,Type destinationType) 
		{
			if (destinationType == typeof(System.String)) 
				return true;
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) 
				return true;
			return base.CanConvertTo(context,destinationType); 
		}
		/// <summary>
		/// This is the main conversion point for ThisScaleConverter.  It can convert to a string, or to
		/// an InstanceDescriptor.
		/// </summary>
		public override Object ConvertTo(ITypeDescriptorContext context,CultureInfo culture,Object value,Type destinationType) 
		{
			if (destinationType == typeof(System.String)) 
			{
				ICustomScale o = (ICustomScale)value;
				string s = null;
				// A ScaleMode outside these three cases leaves s null, so null is returned.
				switch(o.ScaleMode)
				{
					case CustomScaleMode.None:
						s = "<none>";
						break;
					case CustomScaleMode.RealValues:
						s = "Real Values";
						break;
					case CustomScaleMode.Arbitrary:
						s = "Arbitrary";
						break;
				}
				return s;
			}
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				// The descriptor uses the runtime type's parameterless constructor. Passing false
				// marks it incomplete, so the designer serializer also writes the individual
				// property values after constructing the object.
				Type type	= value.GetType();
				ConstructorInfo ci	= type.GetConstructor(Type.EmptyTypes);
				return new InstanceDescriptor(ci,null,false);
			}
			return base.ConvertTo(context,culture,value,destinationType);
		}
		#endregion
	}
	#endregion
}
