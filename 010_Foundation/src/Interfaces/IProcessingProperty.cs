/*
 * Property contract tied to a parent IProcessingObject that exposes its type, read and write
 * access, validity and change notification.
 */
using System.ComponentModel;

namespace Foundation.Interfaces
{
	public interface IProcessingProperty : IExposableVariable, IHighPriorityNotifier, INotifyPropertyChanged
	{
		ProcessingPropertyType PpType { get; }
		bool IsReadable { get; }
		bool IsWritable { get; }
		IProcessingObject Parent { get; }
		bool IsValid { get; }

	}
}
