namespace Foundation.Interfaces
{
	/// <summary>
	/// Defines an object that can say why its FromXML method was called.
	/// </summary>
	public interface IQueryFromXmlReason
	{
		SyncReasonType FromXmlReason { get; }
		FileLoadReasonSubtype FromXmlReasonSubtype { get; }
	}
}
