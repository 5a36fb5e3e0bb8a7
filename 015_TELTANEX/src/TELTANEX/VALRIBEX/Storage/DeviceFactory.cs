/*
 * Creates venue devices by product name through NodeCollectionManager, after checking the name
 * against a product information collection that all factory instances share. The constructor that
 * takes a collection must run first; the parameterless constructor only checks that a collection
 * was stored earlier. An unknown product name throws StorageNodeException. If creation throws, the
 * factory removes any node registered under the address, logs the failure and returns null.
 */
using System;
using Foundation;
using Foundation.Interfaces;
using EventLog;
using Utilities;
using TELTANEX.VALRIBEX.Storage.Exceptions;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    public class DeviceFactory : IDeviceFactory
    {
        /// <summary>
        /// Static, so each constructor call with a collection replaces it for every existing and
        /// future instance.
        /// </summary>
        private static ProductInfoCollection _products;

        /// <summary>
        /// Sets the shared collection of product information.
        /// </summary>
        /// <param name="p"></param>
        public DeviceFactory(ProductInfoCollection p)
        {
            _products = p;
        }

        /// <summary>
        /// This constructor should only be called when the products collection has already been set.
        /// </summary>
        public DeviceFactory()
        {
            if (_products == null)
            {
                throw new InvalidOperationException("You must create a device factory with a products collection before you can call this constructor.");
            }
        }

        public IVenueDevice MakeDevice(String productName, UInt16 address, string parentName)
        {
            IVenueDevice device = null;
            // Only names in the shared collection are created; any other name throws below, before
            // creation is tried.
            if (_products.Contains(productName))
            {
                try
                {
                    device = NodeCollectionManager.CreateProduct(string.Empty, productName, address, false, null, false);
                }
                catch (Exception e)
                {
                    // Clears any node left registered under this address so that the failed device
                    // does not stay in the flat node list; if no node is found, that is only
                    // logged.
                    NodeCollectionManager nodeCollect = NodeCollectionManager.Instance;
                    if (nodeCollect != null)
                    {
                        INode node = nodeCollect.GetByHiQnetAddress(address);
                        if (node != null)
                        {
                            nodeCollect.FlatNodes.Remove(node.Key);
                        }
                        else
                        {
                            TelnetLog.Fail("Tried to remove a flatnode but couldn't find it");
                        }
                    }
                    string title = "Could not create product " + productName + ".";
                    string message = TeltaNexStrings.MissingDllWarning + e.Message;
                    // Turned off before the Log call, so this failure is recorded without that
                    // setting switched on.
                    TeltaNexLog.MsgBoxOut = false;
                    TeltaNexLog.Log(address, logType.DevFail, logCategory.Foundation, logPriority.log, DateTime.Now, title, message);
                    Dialog<Answer> myOkDialog =
                        new Dialog<Answer>(DialogType.miscretry, title, message, Answer.Ok);
                }
            }
            else
            {
                throw new StorageNodeException("No Product Information found.") { NodeName = String.Empty, NodeAddress = address, ClassName = productName };
            }

            // Null when creation threw, so callers must check the result before using it.
            return device;
        }

    }
}
