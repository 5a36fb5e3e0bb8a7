/*
 * Turns a compile result into the text shown by a resource usage dialog. The constructor stores
 * the result and parses its DSP resource lists once. That parse picks a one- or two-column layout
 * and builds the rows in DSPPercentages. The other properties read the stored result afresh on
 * every get. Each row pairs a resource name with one or two percentages, which FormatAsPercent
 * builds from a used and total count.
 */
namespace Controls
{
    using System.Collections.Generic;
    using System.Windows;

    using Caliburn.Micro;

    using Foundation;
    using Foundation.Events;
    using Foundation.Interfaces;

    public class ResourceUsageDialogViewModel : Screen
    {
        /// <summary>
        /// Kept for the life of the dialog, because several properties read from it on every get
        /// instead of copying values at construction.
        /// </summary>
        private CompileResultEventArgs _compileResult;

        public ResourceUsageDialogViewModel(CompileResultEventArgs compileResult)
        {
            _compileResult = compileResult;
            // Runs before anything binds to the view, so DSPPercentages and the two visibility
            // flags are already set when the dialog is shown.
            ParseDSPResults();
            DisplayName = "Advanced Resource Usage";
        }

        /// <summary>
        /// One display row: a resource name and its percentage for one DSP. The second percentage
        /// stays null unless two DSPs are shown.
        /// </summary>
        public class DisplayablePercentageValue
        {
            public DisplayablePercentageValue(string name, string percentageValue, string secondPercentageValue = null)
            {
                Name = name;
                PercentageValue = percentageValue;
                SecondPercentageValue = secondPercentageValue;
            }

            public string Name { get; private set; }

            public string PercentageValue { get; private set; }

            public string SecondPercentageValue { get; private set; }
        }

        public string WorstCaseUsage
        {
            get
            {
                return _compileResult.Result;
            }
        }

        public string DSPName { get; private set; }

        public string DSPName2 { get; private set; }

        public string DRAM
        {
            get
            {
                return FormatAsPercent(_compileResult.DRAM.Item1, _compileResult.DRAM.Item2);
            }
        }

        public string DelayCompensationPrimitives
        {
            get
            {
                return _compileResult.DelayCompensationPrimitives.ToString();
            }
        }

        public string OutputLatency
        {
            get
            {
                return _compileResult.Latency.Item1 + " " + _compileResult.Latency.Item2;
            }
        }

        public List<DisplayablePercentageValue> DSPPercentages { get; private set; }

        public Visibility SingleColumnVisible { get; private set; }

        public Visibility DoubleColumnVisible { get; private set; }

        /// <summary>
        /// Divides in double arithmetic, so the int counts passed by the parsers are not truncated.
        /// The "P1" format multiplies by 100 and keeps one decimal, e.g. 3 of 8 gives 0.375, shown
        /// as 37.5 % in the current culture's style. A zero bottom yields a non-finite double
        /// rather than an exception.
        /// </summary>
        private string FormatAsPercent(double top, double bottom)
        {
            const string format = "P1";

            return string.Format("{0:" + format + "}", top / bottom);
        }

        private void ParseDSPResults()
        {
            int DSPCount = _compileResult.dspResources.Count;
            // Only one or two DSPs have a layout. Any other count is reported and leaves
            // DSPPercentages, both names and both visibility flags unset.
            if (DSPCount < 1 || DSPCount > 2)
            {
                TelnetLog.Fail("Unexpected number of DSP's encountered. Should be either 1 or 2, but there were " + DSPCount);
            }
            else if (DSPCount == 1)
            {
                // With one DSP only the single-column view is shown, and its heading comes from
                // DSPName2 while DSPName stays unset.
                SingleColumnVisible = Visibility.Visible;
                DoubleColumnVisible = Visibility.Hidden;
                DSPName2 = "DSP";
                DSPPercentages = ParseSingleColumn(_compileResult.dspResources[0]);
            }
            else if (DSPCount == 2)
            {
                // Two DSPs show the double-column view, headed DSP0 and DSP1, with two percentages
                // in each row.
                SingleColumnVisible = Visibility.Hidden;
                DoubleColumnVisible = Visibility.Visible;
                DSPName = "DSP0";
                DSPName2 = "DSP1";
                DSPPercentages = ParseTwoColumns(_compileResult.dspResources[0], _compileResult.dspResources[1]);
            }
        }

        private List<DisplayablePercentageValue> ParseSingleColumn(List<System.Tuple<string, int, int>> columnData)
        {
            List<DisplayablePercentageValue> series = new List<DisplayablePercentageValue>();

            // Each tuple is a name, a used count and a total count, so Item2 over Item3 gives the
            // percentage. Rows keep the input order.
            foreach(var element in columnData)
            {
                series.Add(new DisplayablePercentageValue(element.Item1, FormatAsPercent(element.Item2, element.Item3)));
            }

            return series;
        }

        private List<DisplayablePercentageValue> ParseTwoColumns(List<System.Tuple<string, int, int>> column1, List<System.Tuple<string, int, int>> column2)
        {
            // Rows are matched by index, so both lists must name the same resources in the same
            // order. A length mismatch is only reported, and the loop below still runs over
            // column1's count.
            if(column1.Count != column2.Count)
            {
                TelnetLog.Fail("DSP lists are not the same length, can't makea properly formatted column");
            }

            List<DisplayablePercentageValue> series = new List<DisplayablePercentageValue>();

            for(int i = 0; i < column1.Count; i++)
            {
                var element1 = column1[i];
                var element2 = column2[i];
                // The row name is taken from the first list; a mismatch is only reported through
                // the assert.
                TelnetLog.Assert(element1.Item1.Equals(element2.Item1), "Found different names for same element");

                string firstPercentage = FormatAsPercent(element1.Item2, element1.Item3);
                string secondPercentage = FormatAsPercent(element2.Item2, element2.Item3);

                series.Add(new DisplayablePercentageValue(element1.Item1, firstPercentage, secondPercentage));
            }

            return series;
        }
    }
}
