/*
 * Holds two YesOrNo settings for renaming the Dante card and its channels.
 */
using System.Windows;
using Foundation.Interfaces;

namespace Foundation
{
	public interface ISoundwebLondonNodeWithDante
	{
		YesOrNo RenameDanteCard { get; set; }
		YesOrNo RenameDanteChannels { get; set; }
	}
}
