namespace AccessControl
{
    /// <summary>
    /// A row header of the access control grid: its label and the row it stands at.
    /// </summary>
    public interface IAcGridRowHeader
    {
        string Name { get; }
        int RowIndex { get; set; }
    }
}
