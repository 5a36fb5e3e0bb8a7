/*
 * Returns the values of an enum type except those whose declared field carries [Browsable(false)],
 * so a list can hide some members.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Utilities.Converters
{
   public class BrowsableEnumConverter 
    {
        public static Array GetValues( Type enumeration)
        {
            Array enumValues = Enum.GetValues( enumeration );
            ArrayList displayValues = new ArrayList();
            foreach ( Enum value in enumValues )
            {
                // The field is looked up by the value's name, and a value with no matching field
                // is left out.
                System.Reflection.FieldInfo fi = enumeration.GetField( value.ToString() );
                if ( null != fi )
                {
                    BrowsableAttribute[] ba = (BrowsableAttribute[])fi.GetCustomAttributes( typeof( BrowsableAttribute ), true );
                    // A missing attribute counts as browsable, so untagged values are kept.
                    if ( ba.Length <= 0 || ba[0].Browsable ) 
                        displayValues.Add( value );
                }
            }
            return displayValues.ToArray();
        }
    }
}
