/*
 * Coordinates identity changes during deserialization. Each identity is scoped by host type,
 * identity type and an optional field name, and a recorded change from an old identity to a new
 * one can later be queried from either side or looked up by the old identity. CreatingCopy tells
 * whether a copy is being made. Callers can subscribe for completion or leave a breadcrumb
 * callback on an old identity, and DeserializationComplete and the AllCallbacksFinished event mark
 * the end.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IDeserializationCoordinator
    {
        bool CreatingCopy { get; }
        /// <summary>
        /// Takes the serialized identity and a key factory, and returns an identity of the same
        /// type for the given host type and field.
        /// </summary>
        IdentityType AutoAssignIdentity<HostType, IdentityType>(IdentityType serializedIdentity, Func<IdentityType> keyFactory, string fieldName = null);
        void RecordIdentityChange<HostType, IdentityType>(IdentityType oldIdentity, IdentityType newIdentity, string fieldName = null);
        bool HasSomeoneChangedFrom<HostType, IdentityType>(IdentityType oldIdentity, string fieldName = null);
        bool HasSomeoneChangedTo<HostType, IdentityType>(IdentityType newIdentity, string fieldName = null);
        IdentityType FindChangedIdentity<HostType, IdentityType>(IdentityType oldIdentity, string fieldName = null);

        void SubscribeForDeserializationCompletion(DeserializationCompletionCallback callback);
        void DeserializationComplete();
        void LeaveBreadcrumbForIdentityChange<HostType, IdentityType>(IdentityType oldIdentity,
            DeserializationBreadcrumbCallback deserializationBreadcrumbCallback);
        event AllCallbacksFinished AllCallbacksFinished;
    }
}
