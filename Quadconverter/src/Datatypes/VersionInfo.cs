/*
 * Identifies an add-on by type, developer ID and ID, parsed from a "developer-id" identifier, and
 * orders and compares add-ons by those three values only. Name and Version take no part in
 * equality, ordering or hashing. The operators route through Equals and CompareTo and handle null
 * operands themselves.
 */
using System;

namespace Quadconverter.Datatypes
{
    public class VersionInfo : IComparable<VersionInfo>
    {
        #region Properties

        public int DeveloperID { get; private set; }

        public int ID { get; private set; }

        public AddonType AddonType { get; private set; }

        public string Name { get; private set; }

        public string Version { get; private set; }

        /// <summary>
        /// Rebuilds the identifier from the parsed numbers, so "07-012" comes back as "7-12".
        /// </summary>
        public string Identifier { get { return DeveloperID + "-" + ID; } }

        #endregion

        #region Constructor

        public VersionInfo(AddonType type, string identifier, string name, string version)
        {
            this.AddonType = type;
            this.SplitIdentifier(identifier);
            this.Name = name;
            this.Version = version;
        }

        #endregion

        #region Public Methods

        public void SplitIdentifier(string identifier)
        {
            // Example: "12-345" gives DeveloperID 12 and ID 345, while "12" leaves ID unchanged. A
            // part that is not a number leaves its field unchanged, and text after a second dash
            // is ignored.
            string[] split = identifier.Split('-');
            int parsed;
            if (int.TryParse(split[0], out parsed))
                this.DeveloperID = parsed;

            if (split.Length > 1 && int.TryParse(split[1], out parsed))
                this.ID = parsed;
        }
        #endregion

        #region Operators

        public static bool operator ==(VersionInfo @this, VersionInfo other)
        {
            // Two null operands are equal; a single null operand is not.
            if (object.ReferenceEquals(@this, other)) return true;
            if (((object)@this == null) || ((object)other == null)) return false;
            return @this.Equals(other);
        }

        public static bool operator !=(VersionInfo @this, VersionInfo other)
        {
            return !(@this == other);
        }

        public static bool operator >(VersionInfo @this, VersionInfo other)
        {
            // With a null operand, both > and < return false.
            if (object.ReferenceEquals(@this, other)) return false;
            if (((object)@this == null) || ((object)other == null)) return false;
            return @this.CompareTo(other) > 0;
        }

        public static bool operator <(VersionInfo @this, VersionInfo other)
        {
            if (object.ReferenceEquals(@this, other)) return false;
            if (((object)@this == null) || ((object)other == null)) return false;
            return @this.CompareTo(other) < 0;
        }

        #endregion

        #region Overrides

        public int CompareTo(VersionInfo other)
        {
            // Orders first by AddonType, then DeveloperID, then ID; only the sign of the result is
            // meaningful.
            if (this.AddonType != other.AddonType) return this.AddonType - other.AddonType;
            if (this.DeveloperID != other.DeveloperID) return this.DeveloperID - other.DeveloperID;
            return this.ID - other.ID;
        }

        public bool Equals(VersionInfo other)
        {
            if (other == null) return false;
            return this.CompareTo(other) == 0;
        }

        public override bool Equals(object obj)
        {
            VersionInfo other = obj as VersionInfo;
            if (other == null) return false;
            return this.Equals(other);
        }

        public override int GetHashCode()
        {
            // Uses the same three fields as CompareTo, so equal instances hash equally.
            return this.AddonType.GetHashCode() ^ this.DeveloperID ^ this.ID;
        }

        #endregion
    }
}
