// Stand-in for the line-array calculator's enumerations (namespace JBLLAC), as the program uses them.
namespace JBLLAC
{
    // Ordered so that the program's ranges (VT4887ADP_AN..VT4889ADP_DA, VT4886..VT4889PLUS) hold.
    public enum BoxTypes
    {
        None,
        VT4880ADP_AN,
        VT4880ADP_CN,
        VT4880ADP_DA,
        VT4880,
        VT4880A,
        VT4881ADP_AN,
        VT4881ADP_CN,
        VT4881ADP_DA,
        VT4881A,
        VT4882DP_AN,
        VT4882DP_CN,
        VT4882DP_DA,
        VT4882,
        VT4883,
        VT4886,
        VT4887ADP_AN,
        VT4887ADP_CN,
        VT4887ADP_DA,
        VT4887,
        VT4887A,
        VT4888DP_AN,
        VT4888DP_CN,
        VT4888DP_DA,
        VT4888,
        VT4889ADP_AN,
        VT4889ADP_CN,
        VT4889ADP_DA,
        VT4889,
        VT4889PLUS,
        VT4889M4,
        VTXV20AN,
        VTXV25,
        VTXV25CS,
        VTXV25II,
        VTXV25IICS,
        VTXS28AN,
        VTXG28AN,
        VTXS25AN,
    }

    public enum CrossoverModes
    {
        None,
        Unknown,
        Bw6,
        Bw12,
        Bw18,
        Bw24,
        Bu12,
        Bu18,
        Lr12,
        Lr24,
        Bu6_Mirror,
        Bw12_Mirror,
        Bw18_Mirror,
        Bw24_Mirror,
        Lr12_Mirror,
        Lr24_Mirror,
        Ln36_Mirror,
        Last,
    }

    public enum DSPmode
    {
        Horzizontal,
        Vertical,
        Subwoofer,
        Mono,
    }
}
