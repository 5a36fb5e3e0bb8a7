using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace TELTANEX.VALRIBEX.Graphs
{
	/// <summary>
	/// GraphParamBase is an abstract base class for classes that
	/// maintain state concerning graph IMG operations.
	/// Responsibilities of derivatives of this class:
	/// -> Creates the objects that represent the SVs (i.e. SVInfo)
	/// 
	/// Forces definition of key function for resolving address changes.
	/// </summary>
	public abstract class GraphParamBase
	{
		#region Variables

		/// <summary>
		/// Key for the SVInfoCollection which is different for each dynamics tab.
		/// </summary>
		protected ulong _svKey;

		/// <summary>
		/// Defined constant for uninitialized int
		/// </summary>
		protected static int iBogus = -1;

		/// <summary>
		/// Defined constant for uninitialized ushort
		/// </summary>
		protected static ushort uBogus = (ushort)GraphParamBase.iBogus;
		/// <summary>
		/// Defined constant for uninitialized (UT_NotifyingObject) object
		/// </summary>
		protected static Object oBogus = null;

		#endregion Variables

		/// <summary>
		/// AttachBuddies() places the given SV Storage Buddies collection
		/// into each SVInfo and generates UnitLabelProvider interfaces
		/// </summary>
		public abstract void AttachBuddies( ISVBuddiesBase svBuddies, Object obj );
		
		/// <summary>
		/// Factory method for all SVInfos since they are so similar.
		/// It sets the OBJ member and creates the SV (i.e. if svID not bogus)
		/// </summary>
		protected virtual StateVariableItem CreateSVIFromSVID(
			Object obj,
			ushort svID
		  )
		{
            // The item is built before any checks so that callers always receive an instance, even
            // when no SV is attached.
            StateVariableItem svi = new StateVariableItem(obj, svID, 0);
			// With no object there is no address to resolve, so SV is cleared.
			if( svi.OBJ == null )
			{
				svi.SV = null;
			}
            else if( svi.svID < 0xFFFE )
			{
                svi.iAddr = new IQNetAddress(obj.IQAddress);
                Storage.StateVariable sv = ControlLinkManager.Instance.StateVariable(svi.iAddr, svi.svID);
                svi.SV = sv;
			}

			return svi;
		}

		/// <summary>
		/// Changes the svi object and SV storage for the given SVI.
		/// </summary>
		/// <param name="svi">Existing SVI</param>
		public void ResolveAddressChange( StateVariableItem svi )
		{
            // The object is looked up again from the stored address, so an SVI follows whatever
            // object now sits at that address.
            svi.OBJ = ControlLinkManager.Instance.Object(svi.iAddr);
			if( svi.OBJ == null )
			{
				svi.SV = null;
			}
            else if (svi.svID < 0xFFFE)
            {
                Storage.StateVariable sv = ControlLinkManager.Instance.StateVariable(svi.iAddr, svi.svID);
                svi.SV = sv;
            }
		}

        /// <summary>
        /// Each SVI is created on first use. Afterwards, on every call, its address and object are
        /// overwritten, while the existing instances and their svIDs are kept.
        /// </summary>
        public void AssignObj(DynProcessorGraphParams dynProcGraphParams, IQNetAddress addr, Object OBJ)
        {
            if (dynProcGraphParams.ActiveSVI == null)
            {
                dynProcGraphParams.ActiveSVI = new StateVariableItem();
                dynProcGraphParams.ActiveSVI.iAddr = addr;
            }
            dynProcGraphParams.ActiveSVI.iAddr = addr;
            dynProcGraphParams.ActiveSVI.OBJ = OBJ;
            if (dynProcGraphParams.AttackSVI == null)
            {
                dynProcGraphParams.AttackSVI = new StateVariableItem();
                dynProcGraphParams.AttackSVI.iAddr = addr;
            }
            dynProcGraphParams.AttackSVI.iAddr = addr;
            dynProcGraphParams.AttackSVI.OBJ = OBJ;
            if (dynProcGraphParams.GainSVI == null)
            {
                dynProcGraphParams.GainSVI = new StateVariableItem();
                dynProcGraphParams.GainSVI.iAddr = addr;
            }
            dynProcGraphParams.GainSVI.iAddr = addr;
            dynProcGraphParams.GainSVI.OBJ = OBJ;
            if (dynProcGraphParams.HoldSVI == null)
            {
                dynProcGraphParams.HoldSVI = new StateVariableItem();
                dynProcGraphParams.HoldSVI.iAddr = addr;
            }
            dynProcGraphParams.HoldSVI.iAddr = addr;
            dynProcGraphParams.HoldSVI.OBJ = OBJ;
            if (dynProcGraphParams.KneeSVI == null)
            {
                dynProcGraphParams.KneeSVI = new StateVariableItem();
                dynProcGraphParams.KneeSVI.iAddr = addr;
            }
            dynProcGraphParams.KneeSVI.iAddr = addr;
            dynProcGraphParams.KneeSVI.OBJ = OBJ;
            if (dynProcGraphParams.RatioSVI == null)
            {
                dynProcGraphParams.RatioSVI = new StateVariableItem();
                dynProcGraphParams.RatioSVI.iAddr = addr;
            }
            dynProcGraphParams.RatioSVI.iAddr = addr;
            dynProcGraphParams.RatioSVI.OBJ = OBJ;
            if (dynProcGraphParams.ReleaseSVI == null)
            {
                dynProcGraphParams.ReleaseSVI = new StateVariableItem();
                dynProcGraphParams.ReleaseSVI.iAddr = addr;
            }
            dynProcGraphParams.ReleaseSVI.iAddr = addr;
            dynProcGraphParams.ReleaseSVI.OBJ = OBJ;
            if (dynProcGraphParams.ThresholdSVI == null)
            {
                dynProcGraphParams.ThresholdSVI = new StateVariableItem();
                dynProcGraphParams.ThresholdSVI.iAddr = addr;
            }
            dynProcGraphParams.ThresholdSVI.iAddr = addr;
            dynProcGraphParams.ThresholdSVI.OBJ = OBJ;

            if (dynProcGraphParams.RangeSVI == null)
            {
                dynProcGraphParams.RangeSVI = new StateVariableItem();
                dynProcGraphParams.RangeSVI.iAddr = addr;
            }
            dynProcGraphParams.RangeSVI.iAddr = addr;
            dynProcGraphParams.RangeSVI.OBJ = OBJ;

            if (dynProcGraphParams.PeakStopPlusSVI == null)
            {
                dynProcGraphParams.PeakStopPlusSVI = new StateVariableItem();
                dynProcGraphParams.PeakStopPlusSVI.iAddr = addr;
            }
            dynProcGraphParams.PeakStopPlusSVI.iAddr = addr;
            dynProcGraphParams.PeakStopPlusSVI.OBJ = OBJ;

            if (dynProcGraphParams.OvershootSVI == null)
            {
                dynProcGraphParams.OvershootSVI = new StateVariableItem();
                dynProcGraphParams.OvershootSVI.iAddr = addr;
            }
            dynProcGraphParams.OvershootSVI.iAddr = addr;
            dynProcGraphParams.OvershootSVI.OBJ = OBJ;

            if (dynProcGraphParams.TargetSVI == null)
            {
                dynProcGraphParams.TargetSVI = new StateVariableItem();
                dynProcGraphParams.TargetSVI.iAddr = addr;
            }
            dynProcGraphParams.TargetSVI.iAddr = addr;
            dynProcGraphParams.TargetSVI.OBJ = OBJ;

            if (dynProcGraphParams.WindowSVI == null)
            {
                dynProcGraphParams.WindowSVI = new StateVariableItem();
                dynProcGraphParams.WindowSVI.iAddr = addr;
            }
            dynProcGraphParams.WindowSVI.iAddr = addr;
            dynProcGraphParams.WindowSVI.OBJ = OBJ;

            if (dynProcGraphParams.LimiterThresholdSVI == null)
            {
                dynProcGraphParams.LimiterThresholdSVI = new StateVariableItem();
                dynProcGraphParams.LimiterThresholdSVI.iAddr = addr;
            }
            dynProcGraphParams.LimiterThresholdSVI.iAddr = addr;
            dynProcGraphParams.LimiterThresholdSVI.OBJ = OBJ;
        }

		/// <summary>
		/// Tells SVI is valid; i.e. SVI is not null and SVID is not bogus nor max value.
		/// </summary>
		protected bool GoodSVI( StateVariableItem svi2Test )
		{
			// A null item, the uninitialised marker and 65535 all count as invalid. Because uBogus
			// is 65535, the second and third checks test the same value. 0xFFFE passes this check
			// even though CreateSVIFromSVID attaches no SV for it.
			if( svi2Test == null )
			{
				return( false );
			}

			if( svi2Test.svID == uBogus )
			{
				return( false );
			}

			if ( svi2Test.svID == (ushort)65535 )
			{
				return (false);
			}

			return( true );
		}

        /// <summary>
        /// The base returns 0. Derived classes override it with their own key.
        /// </summary>
        public virtual ulong PrimarySVKey
		{
			get 
			{
				return( 0 );
			}
		}

		#region Object Overrides

		/// <summary>
		/// ToString is overridden because the generic implementation returns
		/// the type name, e.g. PP.DynamicsGraphParameters.
		/// Since GraphParamBase is the abstract base class for all DynamicsTab
		/// specific dpo classes, this impacts the setting of Ent.Version and
		/// thereby ReadFromProperties.
		/// </summary>
		public override string ToString()    
		{ 
			// Returning the empty string keeps the type name out of any value derived from
			// ToString.
			return( string.Empty );//works to ensure Ent.Version is as expected with ReadFromProperties
		}

		#endregion Object Overrides
	}

}
