namespace Foundation.Interfaces
{
    public enum SyncChoices
    {

    }
}
