using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Media3D;
using Foundation.Interfaces;
using Caliburn.Micro;
using Foundation.Events;
using Foundation.Undo;

namespace Foundation.Interfaces.PMComponents
{
	/// <summary>
	/// Defines the <see cref="IDropAt{T}" />
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public interface IDropAt<T>
	{
		#region Methods
		/// <summary>
		/// The DropAt
		/// </summary>
		/// <param name="point">The <see cref="Point"/></param>
		/// <param name="surface">The <see cref="ISurface"/></param>
		void DropAt(Point point, ISurface surface);
		#endregion Methods
	}
}
