/*
 * Builds a multi-line text summary of one state variable for a dialog: six labelled lines for ID,
 * name, default and current value, minimum and maximum.
 */
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
   public class StateVariableExplorerDialogViewModel
   {
      private StateVariable _sv;
      public StateVariableExplorerDialogViewModel(StateVariable sv)
      {
         _sv = sv;
      }

      public string Content
      {
         get
         {
            // Rebuilt on every read, so the current value is the one at the moment the property is
            // read.
            var content = string.Format("ID: {0}\nName: {1}\nDefault Value: {2}\nCurrent Value: {3}\nMin: {4}\nMax: {5}",
                                        _sv.ID,
                                        _sv.Name,
                                        _sv.ParameterDefaultValue,
                                        _sv.ParameterValue,
                                        _sv.ParameterMin,
                                        _sv.ParameterMax);

            // handle all object types with additional info
            var additionalInfoSV = _sv as IProvideAdditionalSVInfo;
            if (additionalInfoSV != null)
            {
               // Variables that implement IProvideAdditionalSVInfo get their formatted info
               // appended after one more newline.
               content = string.Format("{0}\n{1}",
                                       content,
                                       additionalInfoSV.FormattedSVInfo);
            }

            return content;
         }
      }
   }
}
