/*
 * Turns one custom-attribute message into DeviceInfoExplorerItem rows under a venue explorer item,
 * changing item.Children in place. It first removes any earlier row whose ID matches the label
 * built from the attribute ID. It then switches on that ID: software version strings are decoded
 * from big-endian UTF-16, audio card info becomes a parent row with one child per installed card,
 * and the CM1 version string is split into a version row and a sample-rate row. Any other
 * attribute is formatted by the mediator and added only when it has a meaningful value.
 */
using Foundation;
using System.Collections.Generic ;
using System.Text ;
using System.Linq ;
using System ;
using Utilities.Collections;
using Utilities ;

namespace Explorer
{
    /// <summary>
    /// Class to convert the responses from RALRAREXQueries to a list of DeviceInfoExplorerItem
    /// items. <see cref="DeviceInfoExplorerItem"/> for more details.
    /// </summary>
    public class RALRAREXInfoItemConverter
    {
        public static void AddCustomAttributeToRALRAREXInfoItem(ExplorerCustomAttributesReceivedMessage message, Foundation.Interfaces.IVenueExplorerItem item)
        {
            // The label is the enum member name with spaces, so a later message for the same
            // attribute finds and replaces the row it added before.
            string name = MakeBLUAttributeLabel(message.AttributeID) ;

            // Removing from the collection invalidates the enumerator, so the loop removes at most
            // one match and breaks at once.
            foreach (var tmpItem in item.Children)
            {
                if (tmpItem is Explorer.ViewModels.DeviceInfoExplorerItem)
                {
                    var tmpDeviceInfoLineItem = tmpItem as Explorer.ViewModels.DeviceInfoExplorerItem ;
                    if (tmpDeviceInfoLineItem.ID.Equals(name))
                    {
                        item.Children.Remove(tmpDeviceInfoLineItem) ;
                        break ;
                    }
                }

            }

            switch (message.AttributeID)
            {
                case (ushort)BLU_CUSTOM_ATTRIBUTES.BLU_SOFTWARE_VERSION_STRING:
                    {
                        byte[] value = message.Value as byte[] ;
                        // The replacement fallbacks turn bad byte sequences into replacement
                        // characters instead of throwing, and TrimEnd strips the trailing null
                        // padding of the fixed-size field.
                        Encoding encoder = Encoding.GetEncoding(
                            Encoding.BigEndianUnicode.CodePage,
                            new EncoderReplacementFallback(),
                            new DecoderReplacementFallback()
                        ) ;
                        string valueString = encoder.GetString(value).TrimEnd('\0') ;
                        // This row uses a fixed ID that differs from the generated label, so the
                        // removal loop above never finds it; it is removed here so that repeated
                        // messages replace the row instead of adding a copy.
                        var oldVersionItem = item.Children.OfType<Explorer.ViewModels.DeviceInfoExplorerItem>().FirstOrDefault(c => c.ID.Equals("Dante Software Version")) ;
                        if (oldVersionItem != null)
                            item.Children.Remove(oldVersionItem) ;
                        item.Children.Add(new ViewModels.DeviceInfoExplorerItem("Dante Software Version", valueString, item)) ;
                    }
                    break ;

                case (ushort)BLU_CUSTOM_ATTRIBUTES.AUDIO_CARD_INFO:
                    {
                        // Each byte in the returned array describes one card slot, and the array
                        // index gives the slot's position.
                        byte[] cards = Utilities.IOCardHelper.GetCardBytes(message.ClassID, (uint)message.Value) ;
                        var childItem = new ViewModels.DeviceInfoExplorerItem(name, "", item) ;
                        for (var i = 0; i < cards.Count(); i++)
                        {
                            // The slot letter comes from the index: index 0 gives "Card A" and
                            // index 2 gives "Card C".
                            string cardId = $"Card {((char)(i + 'A')).ToString()}" ;
                            string cardType = "" ;
                            switch (cards[i])
                            {

                                case (byte)AudioCardType.kAudioCardType_AnalogInput:
                                    cardType = "Analog Input" ;
                                    break ;

                                case (byte)AudioCardType.kAudioCardType_AnalogOutput:
                                    cardType = "Analog Output" ;
                                    break ;

                                case (byte)AudioCardType.kAudioCardType_DigitalInput:
                                    cardType = "Digital Input" ;
                                    break ;

                                case (byte)AudioCardType.kAudioCardType_DigitalOutput:
                                    cardType = "Digital Output" ;
                                    break ;

                                case (byte)AudioCardType.kAudioCardType_AEC_AnalogXdigitalInput:
                                    cardType = "AEC Input" ;
                                    break ;

                                case (byte)AudioCardType.kAudioCardType_TelephoneInput:
                                    cardType = "Telephone Input" ;
                                    break ;

                                case (byte)AudioCardType.kAudioCardType_VoIPInput:
                                    cardType = "VoIP Input" ;
                                    break ;

                                default:
                                    cardType = "Empty" ;
                                    break ;

                            }
                            // A byte of 0 adds no row. Any other byte that matches no listed type
                            // still adds a row, labelled "Empty".
                            if (cards[i] != 0)
                                childItem.Children.Add(new ViewModels.DeviceInfoExplorerItem(cardId, cardType, item)) ;
                        }
                        // The parent row is added even when no card rows were added under it.
                        item.Children.Add(childItem) ;
                    }
                    break ;
                case (ushort)BLU_CUSTOM_ATTRIBUTES.BLU_CM1_SOFTWARE_VERSION_STRING:
                    {
                        byte[] value = message.Value as byte[] ;
                        Encoding encoder = Encoding.GetEncoding(
                            Encoding.BigEndianUnicode.CodePage,
                            new EncoderReplacementFallback(),
                            new DecoderReplacementFallback()
                        ) ;
                        string valueString = encoder.GetString(value).TrimEnd('\0') ;
                        var textItems = valueString.Split('.') ;
                        if (textItems.Length == 4)
                        {
                            var version = $"{textItems [0]}.{textItems [1]}.{textItems [2]}" ;
                            var oldVersionItem = item.Children.OfType<Explorer.ViewModels.DeviceInfoExplorerItem>().FirstOrDefault(c => c.ID.Equals("CM1 Software Version")) ;
                            if (oldVersionItem != null)
                                item.Children.Remove(oldVersionItem) ;
                            item.Children.Add(new ViewModels.DeviceInfoExplorerItem("CM1 Software Version", version, item)) ;

                            // Uses the same remove-then-break pattern, so at most one old
                            // sample-rate row is dropped before the new one is added.
                            foreach (var tmpItem in item.Children)
                            {
                                if (tmpItem is Explorer.ViewModels.DeviceInfoExplorerItem)
                                {
                                    var tmpDeviceInfoLineItem = tmpItem as Explorer.ViewModels.DeviceInfoExplorerItem ;
                                    if (tmpDeviceInfoLineItem.ID.Equals("CM1 Sample Rate"))
                                    {
                                        item.Children.Remove(tmpDeviceInfoLineItem) ;
                                        break ;
                                    }
                                }

                            }
                            // Only "48" and "96" map to a rate; any other fourth part is shown as
                            // "Unsupported".
                            switch (textItems [3])
                            {
                                case "48":
                                    item.Children.Add(new ViewModels.DeviceInfoExplorerItem("CM1 Sample Rate", "48 kHz", item)) ;
                                    break ;
                                case "96":
                                    item.Children.Add(new ViewModels.DeviceInfoExplorerItem("CM1 Sample Rate", "96 kHz", item)) ;
                                    break ;
                                default:
                                    item.Children.Add(new ViewModels.DeviceInfoExplorerItem("CM1 Sample Rate", "Unsupported", item)) ;
                                    break ;
                            }
                        }
                    }
                    break ;

                // The neck switch has no special handling and uses the generic formatting path.
                case (ushort)BLU_CUSTOM_ATTRIBUTES.MIC_ARRAY_NECK_SWITCH:
                default:
                    {
                        var value = ConvertRALRAREXAttributeToString(message) ;
                        // A blank value or "0" adds nothing, so the attribute's row, if the loop
                        // above removed it, is simply gone.
                        if (!string.IsNullOrWhiteSpace(value) && !value.Trim().Equals("0"))
                            item.Children.Add(new ViewModels.DeviceInfoExplorerItem(name, value, item)) ;
                    }
                    break ;

            }

        }

        /// <summary>
        /// Formatting is handed to the mediator, so this path shows the same text the mediator
        /// produces.
        /// </summary>
        private static string ConvertRALRAREXAttributeToString(ExplorerCustomAttributesReceivedMessage message)
        {
            return DiscoveredVenueExplorerMediator.ConvertRALRAREXAttributeToString(message);
        }

        private static string MakeBLUAttributeLabel(ushort ID)
        {
            // Only IDs between the first and last listed attributes get an enum-based label; any
            // ID outside that range gets "Unknown", so all such rows share one label.
            if (ID >= (ushort)BLU_CUSTOM_ATTRIBUTES.BLU_SOFTWARE_VERSION_STRING &&
                    ID <= (ushort)BLU_CUSTOM_ATTRIBUTES.MIC_ARRAY_NECK_SWITCH)
            {
                BLU_CUSTOM_ATTRIBUTES label = (BLU_CUSTOM_ATTRIBUTES)ID;
                return label.ToString().Replace('_', ' ');
            }

            return "Unknown";
        }
    }
}
