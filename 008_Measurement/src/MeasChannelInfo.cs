/*
 * Adapts a measurement parameter to the MeasurementInfo view model by routing Name through the
 * wrapped parameter's DisplayName. Renaming here renames the parameter itself, while the other
 * display settings stay in the base class.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{ 
    public class MeasChannelInfo : MeasurementInfo
    {
        #region --- Fields---
        private IMeasurementParam _model;
        #endregion

        #region --- Constructors ---------

        public MeasChannelInfo(IMeasurementParam model)
        {
            GuardClause.Confirm("MeasurementParamViewModel c'tor", model);
            _model = model;  
        }
        #endregion
         
        public override string Name
        {
            get { return _model.DisplayName; }
            set
            {
                // Writes and notifies only on an actual change, matching the base class setters.
                if (_model.DisplayName != value)
                {
                    _model.DisplayName = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }
    }
}
