namespace TELTANEX.VALRIBEX.Graphs
{
    using TELTANEX.VALRIBEX.Controls;

    /// <summary>The Addresses editor of an EQ graph: the graph builds its channels from the parameters chosen.</summary>
    public class EQGraphEditor : SVAddressEditorBase
    {
        public static bool EditGraph(TeltaNexSVControl graph)
        {
            return EditAddresses(graph, graph.AddStateVariables, false);
        }

        protected override bool Edit(TeltaNexSVControl control)
        {
            return EditGraph(control);
        }
    }

    /// <summary>The Addresses editor of a dynamics graph: the graph builds its channels from the parameters chosen.</summary>
    public class DynProcessorGraphEditor : SVAddressEditorBase
    {
        public static bool DisplayDynamicGraphWizard(TeltaNexDynProcessorGraph graph)
        {
            return EditAddresses(graph, graph.AddStateVariables, false);
        }

        protected override bool Edit(TeltaNexSVControl control)
        {
            return DisplayDynamicGraphWizard((TeltaNexDynProcessorGraph)control);
        }
    }
}
