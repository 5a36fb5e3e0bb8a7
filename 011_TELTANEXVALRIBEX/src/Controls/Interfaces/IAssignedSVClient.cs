namespace TELTANEX.VALRIBEX.Controls.Interfaces
{
    using System;

    /// <summary>
    /// An editor of the parameters assigned to a widget: it holds the assigned items, tells when
    /// they change, and accepts only parameters the widget (of the given kind) can show.
    /// </summary>
    public interface IAssignedSVClient
    {
        StateVariableItem[] StateVariableItems { get; set; }

        event EventHandler SVAssignmentsChanged;

        eControlCompatibility ControlType { get; set; }

        TeltaNexSVControl SvControlToEdit { get; set; }
    }
}
