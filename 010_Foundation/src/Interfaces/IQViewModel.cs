/*
 * Disposable view model with a settable ISimpleObject wrapper that supplies property descriptors
 * for a grid.
 */
using System;
using System.ComponentModel;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
   public interface IQViewModel : IDisposable
	{
		ISimpleObject Wrapper { get; set; }
      PropertyDescriptorCollection GetPropertiesForGrid();
	}
}
