/*
 * Serves as a hash key built from a state variable's class ID and its parent's. Two keys are equal
 * when they agree on own class ID, parent class ID, whether the parent is a NodeManager and, only
 * under a NodeManager, the variable's name. Keys whose parent class ID is in the special set
 * compare on own class ID alone. GetHashCode follows the same split, so equal keys always hash
 * alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{   
    public class StateVariableUnitDataCacheKey
    {
        /// <summary>
        /// A parent with one of these class IDs switches the key to comparing own class ID only.
        /// </summary>
        private static readonly HashSet<ushort> PRODUCTS_THAT_REQUIRE_FALSE_ASSUMPTION = new HashSet<ushort> { (ushort)ClassIDs.IP_Address_UNO_WAP };
        private ushort? _parentClassId;
        private bool _parentIsNodeManager;
        private string _name;
        private ushort _myClassId;
        private bool _requiresFalseAssumption;

        public StateVariableUnitDataCacheKey(StateVariable stateVariable)
        {
            if (stateVariable.Parent != null)
            {
                _parentIsNodeManager = stateVariable.Parent is NodeManager;
                _parentClassId = stateVariable.Parent.ClassID;
                if (PRODUCTS_THAT_REQUIRE_FALSE_ASSUMPTION.Contains(_parentClassId.Value))
                {
                    _requiresFalseAssumption = true;
                }
            }
            else
            {
                _parentIsNodeManager = false;
                _parentClassId = null;
            }

            // The name is kept only under a NodeManager parent, so elsewhere it has no effect on
            // equality.
            _name = _parentIsNodeManager ? stateVariable.Name : null;            
            _myClassId = stateVariable.ClassID;
        }
        
        public override int GetHashCode()
        {
            if (_requiresFalseAssumption)
            {
                return _myClassId;
            }
            return GetReasonableHashCode();
        }

        private int GetReasonableHashCode()
        {
            if (_parentClassId.HasValue)
            {
                if (_parentIsNodeManager)
                {
                    int manager = (int) _parentClassId.Value;
                    int name = _name.GetHashCode();
                    // Node-manager variables mix in the name because Equals tells them apart by
                    // it.
                    return manager ^ name;
                }

                int parentClassId = _parentClassId.Value;
                // For example, own class ID 3 under parent class ID 2 hashes to 3 | (2 << 16) =
                // 131075.
                return _myClassId | (parentClassId << 16);
            }

            return _myClassId;
        }

        public override bool Equals(object obj)
        {
            StateVariableUnitDataCacheKey stateVariableUnitDataCacheKey = obj as StateVariableUnitDataCacheKey;
            if (stateVariableUnitDataCacheKey != null)
            {
                // A flagged key never equals an unflagged one, even when their class IDs match.
                if (_requiresFalseAssumption != stateVariableUnitDataCacheKey._requiresFalseAssumption)
                {
                    return false;
                }
                if (_requiresFalseAssumption)
                {
                    return _myClassId == stateVariableUnitDataCacheKey._myClassId;
                }
                return Equals(_parentClassId, stateVariableUnitDataCacheKey._parentClassId) &&
                    _parentIsNodeManager == stateVariableUnitDataCacheKey._parentIsNodeManager &&
                    Equals(_name, stateVariableUnitDataCacheKey._name) &&
                    _myClassId == stateVariableUnitDataCacheKey._myClassId;
            }
            return false;
        }

        public override string ToString()
        {
            if (_parentClassId.HasValue)
                return String.Format("ClassID = {0} Parent ClassID = {1}",  _myClassId, _parentClassId);
            return String.Format("ClassID = {0}",  _myClassId);
        }
    }
}
