// Stand-in for JBLLAC.LAC, the line-array calculator (another program of the maker, which no
// package registry serves). A plain stand-in that lets the code run: it calculates nothing.
using System.ComponentModel;

namespace JBLLAC
{
    public class LAC
    {
        public LAC(string hostName)
        {
        }

        // The calculator's frequency-response job; the stand-in has no response to work out.
        public void bgWorkerFR_DoWork(object sender, DoWorkEventArgs e)
        {
        }
    }
}
