/*
 * Static checks for whether a state variable may be used in presets or in media configuration.
 * Both reject developer-only variables, schedule-typed variables and variables flagged as not
 * allowed in snapshots.
 */
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Venue;

using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
   public static class StateVariableHelper
   {

      public static bool SVIsPresetable(StateVariable sv)
      {
         if(sv == null)
         {
            return false;
         }

         // Sensors are also rejected; a remaining variable passes if it has the SNAPSHOT flag, or
         // without it when at least one venue server exists.
         return !sv.IsSensor &&
                !sv.IsDeveloperOnly &&
                sv.DataType != eSvValueTypes.Schedule &&
                !sv.Flags2.HasFlag(SVFLAGS2.SNAPSHOT_NOT_ALLOWED) &&
                ((sv.Flags2 & SVFLAGS2.SNAPSHOT) != 0 || VenueServerHelper.Instance.AtLeastOneServerExists());
      }

      public static bool SVIsAllowedForMediaConfiguration(this IDeviceStateVariable sv)
      {
         // Null returns false; sensors and servers aren't considered here, but SEND_ONLY variables
         // are rejected.
         return sv != null &&
                !sv.IsDeveloperOnly &&
                sv.DataType != eSvValueTypes.Schedule &&
                !sv.Flags2.HasFlag(SVFLAGS2.SNAPSHOT_NOT_ALLOWED) &&
                !sv.Flags2.HasFlag(SVFLAGS2.SEND_ONLY);

      }
   }
}
