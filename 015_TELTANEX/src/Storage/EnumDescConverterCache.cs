/*
 * Memoizes enum description conversions. One EnumDescConverter per enum type is created on first
 * use and then reused. Each string-to-enum and enum-to-string result is stored under a key that
 * pairs the enum type with the input, so a repeated conversion does not call the converter again.
 * Both conversion methods reach GetConverter only on a cache miss, and no code here removes
 * entries.
 */
using TELTANEX.VALRIBEX.Storage.Interfaces;
using System;
using System.Collections.Generic;
using Utilities;

namespace Storage {

    public class EnumDescConverterCache : IEnumDescConverterCache {
        /// <summary>
        /// One converter per enum type, filled lazily by GetConverter.
        /// </summary>
        private Dictionary<Type, EnumDescConverter> _converterDictionary = null;
        /// <summary>
        /// Maps an (enum type, description) pair to a boxed enum value, which StringToEnum unboxes.
        /// </summary>
        private Dictionary<TwoParameterKey<Type, String>, object> _typeDescToEnumDictionary = null;
        /// <summary>
        /// Maps an (enum type, boxed value) pair to a description, with the type part keeping equal
        /// values of different enums apart.
        /// </summary>
        private Dictionary<TwoParameterKey<Type, object>, string> _typeEnumToDescDictionary = null;

        public EnumDescConverterCache() {
            _converterDictionary = new Dictionary<Type, EnumDescConverter>();
            _typeDescToEnumDictionary = new Dictionary<TwoParameterKey<Type, string>, object>();
            _typeEnumToDescDictionary = new Dictionary<TwoParameterKey<Type, object>, string>();
        }

        /// <summary>
        /// Gets a enumeration converter for the enum type.
        /// </summary>
        /// <returns></returns>
        public EnumDescConverter GetConverter<EnumType>() {
            Type enumType = typeof(EnumType);
            EnumDescConverter converter;
            // On a miss, TryGetValue leaves converter null, and the null check below treats that
            // as not yet created.
            _converterDictionary.TryGetValue(enumType, out converter);
            if(converter == null) {
                converter = new EnumDescConverter(enumType);
                _converterDictionary[enumType] = converter;
            }
            return converter;
        }

        /// <summary>
        /// Converts from formatted description to enum value.  The description is defined by <see cref="Utilities.DescriptionAttribute"/>.
        /// </summary>
        /// <param name="descr">Formatted description</param>
        /// <returns>Enum value</returns>
        public EnumType StringToEnum<EnumType>(String descr) {
            Type enumType = typeof(EnumType);

            // A null descr makes the key constructor throw ArgumentNullException, before any
            // lookup.
            TwoParameterKey<Type, string> dictionaryKey = new TwoParameterKey<Type, string>(enumType, descr);

            object cachedValue = null;
            if(!_typeDescToEnumDictionary.TryGetValue(dictionaryKey, out cachedValue)) {
                EnumDescConverter converter = GetConverter<EnumType>();
                // If the conversion throws, nothing is stored, so the next call tries the
                // converter again.
                cachedValue = converter.ConvertFromString(descr);
                _typeDescToEnumDictionary[dictionaryKey] = cachedValue;
            }
            return (EnumType)cachedValue;
        }

        /// <summary>
        /// Converts from an enum type to a formatted description.  The description is defined by <see cref="Utilities.DescriptionAttribute"/>.
        /// </summary>
        /// <param name="value">Enum value.</param>
        /// <returns>Formatted description.</returns>
        public String EnumToString<EnumType>(object value) {
            Type enumType = typeof(EnumType);

            // A null value throws here as well. Hits depend on the boxed value's Equals, so a
            // boxed int 2 and an enum member with value 2 are different keys.
            TwoParameterKey<Type, object> dictionaryKey = new TwoParameterKey<Type, object>(enumType, value);
            string cachedValue = null;
            if(!_typeEnumToDescDictionary.TryGetValue(dictionaryKey, out cachedValue)) {
                EnumDescConverter converter = GetConverter<EnumType>();
                cachedValue = converter.ConvertToString(value);
                _typeEnumToDescDictionary[dictionaryKey] = cachedValue;
            }
            return cachedValue;
        }

        /// <summary>
        /// Immutable pair key. Both parts must be non-null so that Equals and GetHashCode can call
        /// them without checks.
        /// </summary>
        private class TwoParameterKey<T, U> {
            private readonly T _firstKey;
            private readonly U _secondKey;

            public TwoParameterKey(T firstKey, U secondKey) {
                if(firstKey == null || secondKey == null) {
                    throw new ArgumentNullException();
                }
                _firstKey = firstKey;
                _secondKey = secondKey;
            }

            public T First {
                get {
                    return _firstKey;
                }
            }

            public U Second {
                get {
                    return _secondKey;
                }
            }

            public override bool Equals(object obj) {
                TwoParameterKey<T, U> k = obj as TwoParameterKey<T, U>;
                return k != null &&
                  _firstKey.Equals(k._firstKey) &&
                  _secondKey.Equals(k._secondKey);
            }

            public override int GetHashCode() {
                // XOR of both hashes, so equal pairs always give equal hashes, as Equals requires.
                return _firstKey.GetHashCode() ^ _secondKey.GetHashCode();
            }
        }
    }
}
