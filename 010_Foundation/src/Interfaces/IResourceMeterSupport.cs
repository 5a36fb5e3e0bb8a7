namespace Foundation.Interfaces
{
   /// <summary>
   /// Note that having the interface, does not mean the class uses a resource meter, controls do not
   /// have the meter as part of their UI.  It just makes it easy to see which processing objects need
   /// resource meters in the UI created for them.
   /// </summary>
   public interface IResourceMeterSupport
   {
      /// <summary>
      /// Maximum value of the meter; ResourceMeterValue is measured against it.
      /// </summary>
      double ResourceMeterMaxValue { get; }
      double ResourceMeterValue { get; }
      string ResourceMeterText { get; }
      string ResourceMeterSideText { get; }
		/// <summary>
		/// Each flag hides one part of the meter's UI.
		/// </summary>
		bool HideResourceMeter { get; }
		bool HidePercentageText { get; }
		bool HideProgressBar { get; }
		bool HideResourceMeterText { get; }
      bool HideSideText { get; }

      /// <summary>
      /// Mode enum that decides the meter's state.
      /// </summary>
      System.Enum StateMode { get; }

      ResourceMeterState ResourceMeterState { get; }
   }
}
