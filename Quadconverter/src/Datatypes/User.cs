/*
 * Holds one user read from the attributes of the current XML element: ID, caption, name, password,
 * user group and four flags. Create reads only attributes and leaves the reader position
 * unchanged.
 */
using System;
using System.Xml;

namespace Quadconverter.Datatypes
{
    public class User
    {
        #region Properties

        public long ID { get; private set; }

        public string Caption { get; private set; }

        public string Name { get; private set; }

        public string Password { get; private set; }

        public ulong UserGroup { get; private set; }

        /// <summary>
        /// Set only when the attribute text equals "true", ignoring case, like rsy, rsu and rno.
        /// </summary>
        public bool su { get; private set; }

        public bool rsy { get; private set; }

        public bool rsu { get; private set; }

        public bool rno { get; private set; }

        #endregion

        #region Constructor

        public User()
        {
            this.Caption = string.Empty;
            this.Name = string.Empty;
            this.Password = string.Empty;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// ID and UserGroup keep 0 when their attributes are missing or not numbers; caption, name
        /// and password become null when absent, replacing the constructor's empty strings.
        /// </summary>
        internal static User Create(XmlReader xml)
        {
            User user = new User();
            long parseID;
            if (long.TryParse(xml.GetAttribute("id"), out parseID))
                user.ID = parseID;
            user.Caption = xml.GetAttribute("caption");
            user.Name = xml.GetAttribute("name");
            user.Password = xml.GetAttribute("pw");
            // Flag values such as "True" or "TRUE" give true; "1" or "yes" give false.
            user.rsy = xml.GetAttribute("rsy").ToLower() == "true";
            user.rsu = xml.GetAttribute("rsu").ToLower() == "true";
            user.rno = xml.GetAttribute("rno").ToLower() == "true";
            user.su = xml.GetAttribute("su").ToLower() == "true";
            ulong usrgrp;
            if (ulong.TryParse(xml.GetAttribute("usergrp"), out usrgrp))
                user.UserGroup = usrgrp;

            return user;
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            return Caption + " [" + ID + "]";
        }

        #endregion
    }
}
