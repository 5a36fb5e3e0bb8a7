namespace Foundation.Interfaces
{
    public interface IImportRALRAREXEventLogController
    {
    }
}
