/*
 * Collects device IDs while compiler-report updates are suspended and sends them in one call.
 * MarkForUpdate stores the latest report object and adds each device ID once. FinalDispose passes
 * the list to that report and resets both static fields.
 */
using System;
using System.Collections.Generic;
using Foundation.Interfaces;

namespace Foundation
{
    [Serializable]
    public class CompilerReportSuspendAction : SuspendAction
    {
        
        private static ICompilerReport _compiler;
        private static List<Guid> _devicelist;

        public CompilerReportSuspendAction() :
            base(SuspendActionType.COMPILER_REPORT)
        {
        }

        public override void FinalDispose()
        {
            if(_compiler != null && _devicelist != null)
            {
               _compiler.UpdateCompilerReport( _devicelist);
               _compiler = null;
               _devicelist.Clear();
               _devicelist = null;
            }
        }

        public static bool IsSuspended()
        {
            return ActionIsSuspended(SuspendActionType.COMPILER_REPORT);
        }

        /// <summary>
        /// The report object is overwritten on every call, so the last one passed receives all
        /// devices; duplicates are found by a linear scan. Example: marking X, Y, X stores [X, Y].
        /// </summary>
        public static void MarkForUpdate(ICompilerReport compiler, Guid deviceId)
        {
            _compiler= compiler;

            if(_devicelist == null)
            {
                _devicelist = new List<Guid>();
            }
            else
            {
                foreach (Guid id in _devicelist)
                {
                    if( id == deviceId )
                    {
                        return;
                    }
                }
            }
            _devicelist.Add(deviceId);
        }
    }
}
