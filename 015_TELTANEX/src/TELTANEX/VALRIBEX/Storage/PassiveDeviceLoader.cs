using Foundation.Interfaces;
using Utilities;
using System.IO;
using Foundation;

namespace TELTANEX.VALRIBEX.Storage
{
    public class PassiveDeviceLoader
    {
        /// <summary>
        /// Scans the files looking for .deviceinfo files that can serve as no-frills devices that can open companion
        /// creator apps, etc.  The naming convention we're going to use is the following:
        /// myBrandName.DeviceName.deviceinfo
        /// </summary>
        /// <param name="host"></param>
        /// <param name="pic"></param>
        public static void LoadPassiveDevices(IProductHost host, ProductInfoCollection pic)
        {

            string inTorbevelMode = RegistryAccess.GetStringRegistryValue("Torbevel", false.ToString());

            TeltaNexApplication.InTorbevelMode = inTorbevelMode.Equals(true.ToString());


            // The first character must be a letter, digit, slash, underscore or hyphen, so a file
            // name starting with a dot never matches.
            DirectoryFileScanner scanner = new DirectoryFileScanner(@"^[a-zA-Z0-9/_\-][a-zA-Z0-9/_\-\.\w\s]+\.deviceinfo");

            scanner.WalkDirectory(TeltaNexStrings.StartupPath);

            foreach (FileInfo fi in scanner.FileList)
            {
                // For "Brand.Device.deviceinfo" this gives ["Brand", "Device"]; any extra dotted
                // parts after the second token are ignored.
                string[] tokenized = Path.GetFileNameWithoutExtension(fi.Name).Split(new string[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
                if (tokenized.Length >= 2)// then we are in the proper format.
                {
                    string productName = tokenized[1];
                    // Names already in the catalog are skipped, so a description file cannot
                    // override a registered product.
                    if (!pic.Contains(productName))
                    {
                        IProductInfo pInfo = new ProductInfo(productName, 8001, productName);
                        pInfo.GroupName = tokenized[0];
                        pInfo.LoadDeviceInfo();
                        if (!host.IsDeviceUnsupported(pInfo.ProductName))
                        {
                            // Composite is checked first, so a description marked both composite
                            // and passive is added as is, without the passive class. A description
                            // that is none of the three kinds is never added.
                            if (pInfo.IsComposite)
                            {
                                host.AddProduct(pInfo);
                            }
                            else if (pInfo.IsPassive)
                            {
                                AddPassiveProduct(host, pInfo);
                            }
                            else if(pInfo.IsBlank)
                            {
                                AddBlankProduct(host, pInfo);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Loads a generic speaker into the host.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="speaker"></param>
        /// <param name="deviceInfo">If an existing device info file is passed in, it will be used instead of generating
        /// a new one.</param>
        public static void LoadGenericSpeaker(IProductHost host, IGenericSpeaker speaker, DeviceInfo deviceInfo = null)
        {
            // The speaker name serves as both product names; the group name places it under the
            // generic brand.
            ProductInfo pInfo = new ProductInfo(speaker.Name, 8001, speaker.Name);
            pInfo.GroupName = GenericSpeakerHelpers.GenericBrandName;
            if(deviceInfo == null)
            {
                pInfo.LoadDeviceInfo();
            }
            else
            {
                pInfo.DeviceInfo = deviceInfo;
            }
            AddPassiveProduct(host, pInfo);
        }

        /// <summary>
        /// Loads a generic speaker from file.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="speakerName"></param>
        public static void LoadGenericSpeaker(IProductHost host, string speakerName)
        {
            string fileName = Path.GetFileNameWithoutExtension(speakerName);
            // When the name has no dot, IndexOf gives -1 and Substring(0) keeps the whole name;
            // otherwise only the text after the first dot is kept, so "Brand.Speaker" becomes
            // "Speaker".
            int dotIndex = fileName.IndexOf('.');
            string finalName = fileName.Substring(dotIndex + 1);

            ProductInfo pInfo = new ProductInfo(finalName, 8001, finalName);
            pInfo.GroupName = GenericSpeakerHelpers.GenericBrandName;
            pInfo.LoadDeviceInfo();
            AddPassiveProduct(host, pInfo);
        }

        /// <summary>
        /// Adds a passive product to the product host of choice.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="productInfo"></param>
        static void AddPassiveProduct(IProductHost host, IProductInfo productInfo)
        {
            // product is passive
            productInfo.AssemblyClassName = typeof(PassiveDevice).FullName;
            // The class name and module path point creation at the built-in passive device type
            // instead of an external library (the module of this loader holds it).
            productInfo.DllFileName = typeof(PassiveDeviceLoader).Module.FullyQualifiedName;
            host.AddProduct(productInfo);
        }

        /// <summary>
        /// Same as above, but for blank devices.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="productInfo"></param>
        static void AddBlankProduct(IProductHost host, IProductInfo productInfo)
        {
            productInfo.AssemblyClassName = typeof(global::Storage.BlankDevice).FullName;
            productInfo.DllFileName = typeof(global::Storage.BlankDevice).Module.FullyQualifiedName;
            host.AddProduct(productInfo);
        }
    }
}
