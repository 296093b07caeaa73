/*
 * Holds a four-part version number, reads it from dotted text, and compares, orders and prints it.
 * Equals and the == and != operators compare all four numbers, while CompareTo and the ordering
 * operators rank Major first, then Minor, then Build, then Revision. Instances are mutable, and
 * Clone gives a separate copy of the four ints.
 */
using System;
using System.Linq;

namespace Releaser.Model
{
    [Serializable]
    public class ModuleVersion : ICloneable, IComparable
    {
        #region properties

        public int Build { get; set; }
        public int Major { get; set; }

        public int Minor { get; set; }

        public int Revision { get; set; }

        #endregion properties

        public ModuleVersion()
        {
        }

        /// <summary>
        /// Reads a product version such as "1.2.3.4"; missing parts stay 0, and text after a
        /// part's digits (as in "3-beta" or "4+sha") is ignored.
        /// </summary>
        public ModuleVersion(string productVersion)
        {
            // Null becomes an empty string, so its single part has no digits, fails TryParse and
            // gives 0; the same happens to a part with no leading digit (such as "-3" or "x") or
            // one too large for int. For example, "1.2" yields [1, 2], and ElementAtOrDefault
            // fills Build and Revision with 0.
            var parts = (productVersion ?? string.Empty).Split('.')
                .Select(x => int.TryParse(new string(x.Trim().TakeWhile(char.IsDigit).ToArray()), out var number) ? number : 0)
                .ToArray();
            Major = parts.ElementAtOrDefault(0);
            Minor = parts.ElementAtOrDefault(1);
            Build = parts.ElementAtOrDefault(2);
            Revision = parts.ElementAtOrDefault(3);
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public int CompareTo(object version)
        {
            if (version == null)
                return 1;

            var other = (ModuleVersion)version;
            if (Major != other.Major)
                return Major.CompareTo(other.Major);
            if (Minor != other.Minor)
                return Minor.CompareTo(other.Minor);
            if (Build != other.Build)
                return Build.CompareTo(other.Build);
            return Revision.CompareTo(other.Revision);
        }

        public static bool operator !=(ModuleVersion v1, ModuleVersion v2)
        {
            if ((object)v1 != null && (object)v2 != null)
                return !v1.Equals(v2);
            else
                return !((object)v1 == null && (object)v2 == null);
        }

        /// <summary>
        /// The ordering operators throw NullReferenceException if either side is null, whereas
        /// CompareTo ranks null lowest.
        /// </summary>
        public static bool operator <(ModuleVersion v1, ModuleVersion v2)
        {
            if ((object)v1 != null && (object)v2 != null)
                return v1.CompareTo(v2) < 0;
            throw new NullReferenceException();
        }

        public static bool operator <=(ModuleVersion v1, ModuleVersion v2)
        {
            if ((object)v1 != null && (object)v2 != null)
                return v1.CompareTo(v2) <= 0;
            throw new NullReferenceException();
        }

        /// <summary>
        /// Two nulls are equal, and a null and a non-null are not.
        /// </summary>
        public static bool operator ==(ModuleVersion v1, ModuleVersion v2)
        {
            if ((object)v1 != null && (object)v2 != null)
                return v1.Equals(v2);
            return (object)v1 == null && (object)v2 == null;
        }

        public static bool operator >(ModuleVersion v1, ModuleVersion v2)
        {
            if ((object)v1 != null && (object)v2 != null)
                return v1.CompareTo(v2) > 0;
            throw new NullReferenceException();
        }

        public static bool operator >=(ModuleVersion v1, ModuleVersion v2)
        {
            if ((object)v1 != null && (object)v2 != null)
                return v1.CompareTo(v2) >= 0;
            throw new NullReferenceException();
        }

        public override bool Equals(object obj)
        {
            return obj is ModuleVersion version
                   && Major == version.Major
                   && Minor == version.Minor
                   && Build == version.Build
                   && Revision == version.Revision;
        }

        public override int GetHashCode()
        {
            return Major + Minor + Build + Revision;
        }

        public override string ToString()
        {
            return Major.ToString() + "." + Minor.ToString() + "." + Build.ToString() + "." + Revision.ToString();
        }

        public string ToString(int fieldCount)
        {
            // The value should be between 1 and 4, inclusive
            switch (fieldCount)
            {
                case 1:
                    return Major.ToString();

                case 2:
                    return Major + "." + Minor;

                case 3:
                    return Major + "." + Minor + "." + Build;

                case 4:
                    return Major + "." + Minor + "." + Build + "." + Revision;

                default:
                    return ToString();
            }
        }
    }
}
