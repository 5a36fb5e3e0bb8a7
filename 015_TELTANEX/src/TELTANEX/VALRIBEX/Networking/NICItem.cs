namespace TELTANEX.VALRIBEX.Networking
{
   /// <summary>
   /// A network adapter the program may go online through, as listed in the network options and
   /// stored in the preferences. The stored form is the tab-separated fields IP address, MAC
   /// address, "DHCP"/"Static", name and description; the IP address comes first because it is
   /// the adapter's key.
   /// </summary>
   public class NICItem
   {
      /// <summary>The entry that stands for every adapter; its name field reads "All Adapters".</summary>
      public static readonly NICItem AllAdapters = new NICItem { Name = "All Adapters" };

      public NICItem()
      {
         IPAddr = MACAddr = IsDHCP = Name = Description = string.Empty;
      }

      /// <summary>Reads the stored form; fields it lacks stay empty.</summary>
      public NICItem(string ethInfo)
         : this()
      {
         string[] fields = (ethInfo ?? string.Empty).Split('\t');
         IPAddr = fields[0];
         if (fields.Length > 1) MACAddr = fields[1];
         if (fields.Length > 2) IsDHCP = fields[2];
         if (fields.Length > 3) Name = fields[3];
         if (fields.Length > 4) Description = fields[4];
      }

      public string IPAddr { get; set; }
      public string MACAddr { get; set; }
      public string IsDHCP { get; set; }
      public string Name { get; set; }
      public string Description { get; set; }

      public override string ToString()
      {
         return string.Join("\t", IPAddr, MACAddr, IsDHCP, Name, Description);
      }

      public override bool Equals(object obj)
      {
         NICItem other = obj as NICItem;
         return other != null && other.ToString() == ToString();
      }

      public override int GetHashCode()
      {
         return ToString().GetHashCode();
      }
   }
}
