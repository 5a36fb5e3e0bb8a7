/*
 * Control kinds from Label (0) to CustomControl (4), numbered in order.
 */
namespace Foundation
{
	public enum PropertyControlType
	{
		Label,

		ComboBox,

		TextBox,

		NumericSpinControl,

		CustomControl
	}
}
