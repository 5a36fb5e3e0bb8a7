/*
 * Undoable rename of a link: Execute applies the new name and Unexecute the old one, both through
 * one helper that looks up the link by key each time, sets its name and announces NAME_CHANGED.
 */
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.Linking.Undo
{
    public class HiQnetLinkingUndoObjectChangeName : ICommand,ILoadContrioServer
    {
        private IHiQnetLinkServicePackage _hqLinkServicePackage;
        private IVenueElementKey _hqLinkKey;
        private string _oldName;
        private string _newName;
        public HiQnetLinkingUndoObjectChangeName(IVenueElementKey linkKey, string oldName, string newName, IHiQnetLinkServicePackage hqLinkServicePackage)
        {
            _hqLinkKey = linkKey;
            _oldName = oldName;
            _newName = newName;
            _hqLinkServicePackage = hqLinkServicePackage;
        }
        #region ICommand Members
        public bool Execute()
        {
            return ChangeNameTo(_newName);
        }
        public bool Unexecute()
        {
            return ChangeNameTo(_oldName);
        }
        /// <summary>
        /// Always returns true; the link is found afresh on every call, so the command does not
        /// depend on holding a particular link object.
        /// </summary>
        private bool ChangeNameTo(string name)
        {
            IHiQnetLinkObject hqLinkObject = _hqLinkServicePackage.HQLinkManager.FindLink(_hqLinkKey);
            hqLinkObject.Name = name;
            _hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkChanged(_hqLinkKey, LinkChangeType.NAME_CHANGED);
            return true;
        }
        #endregion
    }
}
